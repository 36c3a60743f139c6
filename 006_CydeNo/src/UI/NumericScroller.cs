/*
 * A scroller whose value is its index, shown as that number after each index change.
 */
using System;

using Yggdrasil.UI;

namespace CydeNo.UI
{
	public sealed class NumericScroller : ScrollerBase<Int32>
	{
		public override int Value
		{
			get { return this.Index; }
		}

		public NumericScroller() { }

		protected override void OnIndexChanged()
		{
			base.OnIndexChanged();

			this.Text = this.Value.ToString();
		}
	}
}
