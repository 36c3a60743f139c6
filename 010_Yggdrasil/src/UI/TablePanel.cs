/*
 * Lays out child controls as stacked rows. AddRow appends a TablePanelRow below the current one
 * and makes it current, and AddColumn adds a control to the current row and refreshes it. AddRow
 * must run before AddColumn or IsRowFull, because both read the current row.
 */
namespace Yggdrasil.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    using Lust;

    using Microsoft.Xna.Framework;

    public sealed class TablePanel : ContainerControl
    {
        #region Fields

        private TablePanelRow currentRow;

        private Padding cellPadding;

        #endregion

        public Boolean IsRowFull
        {
            get
            {
                return currentRow.Controls.Count >= currentRow.ColumnCount;
            }
        }

        public TablePanelRow CurrentRow
        {
            get
            {
                return currentRow;
            }
        }

        public Boolean FillCell { get; set; }

        public Boolean CenterInCell { get; set; }

        public Int32 RowSize { get; set; }

        public Padding CellPadding
        {
            get
            {
                return cellPadding;
            }
            set
            {
                cellPadding = value;
                // Each child is cast to TablePanelRow by the foreach loop, so any other kind of
                // child throws InvalidCastException.
                foreach (TablePanelRow row in Controls)
                    row.TextPadding = CellPadding;
            }
        }

        #region Constructors and Finalizer

        public TablePanel()
            : base()
        {
        }

        #endregion

        #region Methods

        public void AddRow(Int32 columnCount)
        {
            // The first row starts at 0, spans the width minus twice the horizontal padding, is
            // RowSize tall and uses the default theme. Later rows sit below the current row with
            // vertical padding between, and copy its size and styles.
            Int32 relativeY = currentRow == null ? 0 : currentRow.Y + currentRow.Height + CellPadding.Top + CellPadding.Bottom;
            Point relativeSize = currentRow == null ? new Point(Width - CellPadding.Horizontal * 2, RowSize) : currentRow.Size;
            KeyValuePair<ControlState, IStyle>[] relativeStyle = currentRow == null ? UIEnvironment.DefaultTheme : currentRow.Styles.ToArray();

            // A column count of 0 reuses the current row's count, which requires an existing row.
            TablePanelRow newRow = new TablePanelRow(this, columnCount == 0 ? currentRow.ColumnCount : columnCount);
            newRow.Position = new Point(CellPadding.Left, relativeY + CellPadding.Top);
            newRow.Size = relativeSize;
            newRow.TextPadding = CellPadding;
            FlatStyle.ApplyStyles(newRow, relativeStyle);
            Controls.Add(newRow);

            currentRow = newRow;
        }

        public void AddColumn(Control control)
        {
            currentRow.Controls.Add(control);
            currentRow.Refresh();
        }

        #endregion
    }
}
