namespace Yggdrasil.UI
{
    using System;

    using Microsoft.Xna.Framework;

    public sealed class TablePanelRow : ContainerControl
    {
        public Int32 ColumnCount { get; private set; }

        private Boolean fillOppositeSide = false;

        private Boolean centerOnOppositeSide = false;

        public TablePanelRow(TablePanel panel, Int32 columnCount)
        {
            Parent = panel;
            ColumnCount = columnCount;
        }

        private void OnOrientationChanged()
        {
            Refresh();
        }

        private void OnFillOppositeSideChanged()
        {
            Refresh();
        }

        private void OnCenterOnOppositeSideChanged()
        {
            Refresh();
        }

        protected override void OnPaddingChanged()
        {
            Refresh();
        }

        protected internal override void ControlAdded(Object sender, ControlEventArgs args)
        {
            // At most ColumnCount children fit, and the one that passes the count throws.
            if (Controls.Count > ColumnCount)
                throw new InvalidOperationException(String.Format("Cannot add another control; the TablePanelRow can only accept {0} controls.", ColumnCount));

            base.ControlAdded(sender, args);
            Refresh();
        }

        protected internal override void ControlRemoved(Object sender, ControlEventArgs args)
        {
            base.ControlRemoved(sender, args);
            Refresh();
        }

        public override void Refresh()
        {
            base.Refresh();

            // An empty row leaves nothing to place and avoids dividing by zero columns.
            if (Controls.Count <= 0)
                return;

            // Example: Width 200, left and right padding 5, two columns. Width becomes 210 and
            // childWidth (210 - 20) / 2 = 95 by integer division, so the children sit at x 5 and
            // 110.
            Int32 width = Width + TextPadding.Horizontal;// Because the panel sizes itself and the focus rectangle based on padding and padding. We want the padding to be usable, so we add it back in.
            Int32 height = Height;
            Int32 columns = Math.Min(ColumnCount, Controls.Count);
            Single childWidth = (width - TextPadding.Horizontal *  columns) / columns; // We cannot determine the width of the children until there are >0 controls.
            Single childHeight = (Single)height - TextPadding.Vertical;
            Single runningX = 0f; // We cannot determine the X of the children until there are >0 controls.
            Single runningY = (Single)TextPadding.Top;  // We cannot determine the Y of the children until there are >0 controls.
            for (Int32 i = 0; i < Math.Min(ColumnCount, Controls.Count); i++)
            {
                Control child = Controls[i];
                // Parent must be a TablePanel. Without FillCell a child keeps its own height, and
                // with CenterInCell it is centered vertically inside the padded row.
                if (!((TablePanel)Parent).FillCell)
                    childHeight = child.Height;

                runningX += TextPadding.Left;
                child.Position = new Point((Int32)runningX, (Int32)(((TablePanel)Parent).CenterInCell ? TextPadding.Top + ((Single)Height - TextPadding.Vertical - childHeight) / 2 : runningY));
                child.Size = new Point((Int32)childWidth, (Int32)childHeight);
                runningX += childWidth + TextPadding.Right;
            }
        }
    }
}
