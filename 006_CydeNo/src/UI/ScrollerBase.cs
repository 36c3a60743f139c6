/*
 * Base for a horizontal picker that shows a value between a "<" and a ">" button, with subclasses
 * turning the integer Index into Value. The buttons, and clicks on the label, step the index with
 * wrap-around between MinimumIndex and MaximumIndex. Each step fires OnIndexChanged, which
 * refreshes the layout and passes Value to IndexChanged. Text and text format flags live on the
 * inner label, which draws the text itself.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Yggdrasil.UI;
using Lust;
using Wrath;

namespace CydeNo.UI
{
	public abstract class ScrollerBase<TValue> : AutoSizingControl
	{
		private Button previousButton;
		private Button nextButton;
		private Label displayLabel;
		private int index;
		private int minIndex;
		/// <summary>
		/// The default range is 0 to 100.
		/// </summary>
		private int maxIndex = 100;

		public abstract TValue Value { get; }

		protected bool PreviousButtonIsEnabled
		{
			get { return previousButton.IsEnabled; }
			set { previousButton.IsEnabled = value; }
		}
		protected bool NextButtonIsEnabled
		{
			get { return nextButton.IsEnabled; }
			set { nextButton.IsEnabled = value; }
		}

		public override string Text
		{
			get { return displayLabel.Text; }
			set { displayLabel.Text = value; }
		}

		public bool PreviousButtonIsVisible
		{
			get { return previousButton.IsVisible; }
			set { previousButton.IsVisible = value; }
		}
		public bool NextButtonIsVisible
		{
			get { return nextButton.IsVisible; }
			set { nextButton.IsVisible = value; }
		}
		public bool ButtonsAreVisible
		{
			get { return NextButtonIsVisible && PreviousButtonIsVisible; }
			set { NextButtonIsVisible = PreviousButtonIsVisible = value; }
		}

		public virtual int Index
		{
			get { return index; }
			// Unlike the bounds below, assigning Index fires OnIndexChanged even when the value is
			// unchanged, and nothing clamps it to the range.
			set { index = value; OnIndexChanged(); }
		}
		public virtual int MinimumIndex
		{
			get { return minIndex; }
			set
			{
				// Range changes fire their hooks only on a real change, and they leave a current
				// Index that falls outside the new range as it is.
				if (minIndex != value)
				{
					minIndex = value;
					OnMinimumIndexChanged();
				}
			}
		}
		public virtual int MaximumIndex
		{
			get { return maxIndex; }
			set
			{
				if (maxIndex != value)
				{
					maxIndex = value;
					OnMaximumIndexChanged();
				}
			}
		}

		public Action<TValue> IndexChanged { get; set; }

		public ScrollerBase()
		{
			InternalControls.Add(previousButton = new Button()
			{
				Name = "previousButton",
				Parent = this,
				Clicked = delegate(Control control, MouseButton button, int x, int y)
				{
					SelectPreviousValue();
				},
				Text = "<",
				TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top
			});
			FlatStyle.ApplyStyles(previousButton, UIEnvironment.GetStyles("previous-button"));

			InternalControls.Add(nextButton = new Button()
			{
				Name = "nextButton",
				Parent = this,
				Clicked = delegate(Control control, MouseButton button, int x, int y)
				{
					SelectNextValue();
				},
				Text = ">",
				TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top
			});

			FlatStyle.ApplyStyles(nextButton, UIEnvironment.GetStyles("next-button"));

			InternalControls.Add(displayLabel = new Label()
			{
				Name = "displayLabel",
				Parent = this,
				AutoSize = false,
				TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top
			});
		}

		protected virtual void OnIndexChanged()
		{
			this.Refresh();

			if (IndexChanged != null)
				IndexChanged(this.Value);
		}
		protected virtual void OnMinimumIndexChanged()
		{

		}
		protected virtual void OnMaximumIndexChanged()
		{

		}

		protected override void OnTextFormatFlagsChanged()
		{
			this.displayLabel.TextFormatFlags = this.TextFormatFlags;

			base.OnTextFormatFlagsChanged();
		}

		protected override void OnDrawText(Renderer renderer, string overrideText = null)
		{
			/* Intentionally left blank: handled by child label control. */
		}

		public virtual void SelectPreviousValue()
		{
			// At the minimum it wraps to the maximum, so with range 0 to 100, stepping back from 0
			// gives 100; otherwise it goes down one, never below the minimum.
			if (this.Index == this.MinimumIndex)
			{
				this.Index = this.MaximumIndex;
				return;
			}

			this.Index = Math.Max(this.Index - 1, this.MinimumIndex);
		}

		public virtual void SelectNextValue()
		{
			// Mirror case: at the maximum it wraps to the minimum; otherwise it steps up one,
			// capped at the maximum.
			if (this.Index == this.MaximumIndex)
			{
				this.Index = this.MinimumIndex;
				return;
			}

			this.Index = Math.Min(this.Index + 1, this.MaximumIndex);
		}

		public override void Refresh()
		{
			base.Refresh();

			// The buttons are squares as tall as the control, pinned to each end, and the label
			// fills the width between the visible ones. A hidden button gives its space back to
			// the label.
			this.previousButton.Size = this.nextButton.Size = new Point(this.Height, this.Height);

			this.previousButton.X = 0;
			this.previousButton.Y = (this.Height - this.previousButton.Height) / 2;

			this.nextButton.X = this.Bounds.Width - this.nextButton.Width;
			this.nextButton.Y = this.previousButton.Y;
			

			this.displayLabel.AutoSize = false;
			this.displayLabel.Width = this.Width;
			this.displayLabel.Height = this.Height;
			this.displayLabel.X = 0;
			this.displayLabel.Y = 0;


			if (this.NextButtonIsVisible)
				this.displayLabel.Width -= this.nextButton.Width;
			if (this.PreviousButtonIsVisible)
			{
				this.displayLabel.X = this.previousButton.X + this.previousButton.Width; ;
				this.displayLabel.Width -= this.previousButton.Width;
			}
		}

		protected override void CalculateSize()
		{
			// The width is the text plus one line height per visible button, which matches the
			// square buttons that Refresh sizes to the control's height.
			int sizeX = Font.MeasureWidth(Text);
			if (NextButtonIsVisible)
				sizeX += Font.CharacterSet.LineHeight;
			if (PreviousButtonIsVisible)
				sizeX += Font.CharacterSet.LineHeight;

			SetAutoSizeValues(sizeX, Font.CharacterSet.LineHeight);
		}

		protected override void OnClick(MouseButton mouseButton, Point position)
		{
			// Clicks on the label also cycle the value: left steps forward, right steps back, and
			// other buttons only reach the base handler.
			if (this.displayLabel.Contains(position))
			{
				if (mouseButton == MouseButton.Left)
				{
					SelectNextValue();
				}
				else if (mouseButton == MouseButton.Right)
				{
					SelectPreviousValue();
				}
			}

			base.OnClick(mouseButton, position);
		}
	}
}
