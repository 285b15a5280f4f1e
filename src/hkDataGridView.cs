using System;
using System.Linq;
using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// A DataGridView with helpers for grids that are rebuilt row by row.
    /// </summary>
    public class hkDataGridView : DataGridView
    {
        /// <summary>
        /// When true, the first time the grid is shown its last column is sized to fill the width
        /// the other columns leave.
        /// </summary>
        public bool FixLastColumnOnFirstShow { get; set; }

        /// <summary>
        /// When true, that fill leaves a vertical scroll bar's width free at the right.
        /// </summary>
        public bool UseDummyScrollbar { get; set; }

        /// <summary>
        /// True once the grid has been shown.
        /// </summary>
        private bool m_shown;

        /// <summary>
        /// Removes every row.
        /// </summary>
        public void ClearAll()
        {
            Rows.Clear();
        }

        /// <summary>
        /// Appends a row holding a copy of the values, so the caller may reuse the array.
        /// </summary>
        public void AddRow(string[] values)
        {
            Rows.Add((object[])values.Clone());
        }

        /// <summary>
        /// Makes the cell the current one; a negative row or column leaves no current cell.
        /// </summary>
        public void HiliteCell(int row, int column)
        {
            CurrentCell = (row < 0 || column < 0) ? null : Rows[row].Cells[column];
        }

        /// <summary>
        /// Sizes the last column on the first show when FixLastColumnOnFirstShow is set.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && !m_shown && FixLastColumnOnFirstShow && ColumnCount > 0)
            {
                DataGridViewColumn last = Columns[ColumnCount - 1];
                int others = Columns.Cast<DataGridViewColumn>().Where(column => column != last).Sum(column => column.Width);
                last.Width = Math.Max(last.MinimumWidth, ClientSize.Width - others - (UseDummyScrollbar ? SystemInformation.VerticalScrollBarWidth : 0));
            }
            m_shown |= Visible;
        }
    }
}
