/*
 * Label whose Text is built from a format string and an argument array, and which can report its
 * measured text size as its width and height. Setting either Format or Values rebuilds Text at
 * once, and each text change and each Update remeasures it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;

namespace Yggdrasil.UI
{
	public sealed class FormattedLabel : Control
	{
		private int autoSizeWidth = 0;
		private int autoSizeHeight = 0;
		private string format = string.Empty;
		private object[] values = null;

		/// <summary>
		/// With AutoSize the getter returns the measured width, though the setter still stores the
		/// value in the base control.
		/// </summary>
		public override int Width
		{
			get
			{
				if (AutoSize)
					return autoSizeWidth;
				return base.Width;
			}
			set
			{
				base.Width = value;
			}
		}

		public override int Height
		{
			get
			{
				if (AutoSize)
					return autoSizeHeight;
				return base.Height;
			}
			set
			{
				base.Height = value;
			}
		}

		public string Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
				if (Values == null || Values.Length == 0)
					Text = value;
				else
					Text = string.Format(value, Values);
			}
		}

		public object[] Values
		{
			get
			{
				return values;
			}
			set
			{
				values = value;
				// Without values the format is shown as written, so its braces are not
				// interpreted.
				if (value == null || value.Length == 0)
					Text = Format;
				else
					Text = string.Format(Format, value);
			}
		}

		public bool AutoSize
		{
			get;
			set;
		}

		public FormattedLabel()
			: base()
		{

		}

		private void UpdateSize()
		{
			if (AutoSize && Font != null)
			{
				var size = Font.MeasureString(Text);
				autoSizeWidth = (int)size.X;
				autoSizeHeight = (int)size.Y;
			}
		}

		protected override void OnTextChanged()
		{
			UpdateSize();

			base.OnTextChanged();
		}

		public override void Update(float delta)
		{
			UpdateSize();
			base.Update(delta);
		}
	}
}
