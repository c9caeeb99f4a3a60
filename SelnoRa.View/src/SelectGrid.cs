/*
 * A DataGridView that keeps one logical selected row, tracked in its own field, on top of the
 * control's per-cell selection. Clicking a cell moves the row highlight to that cell's row. A
 * click in column 0 is undone instead. The _inOperation flag stops the selection and row-removal
 * handlers from reacting to changes this class makes itself. Columns 4 and 5 sort numerically when
 * both values parse as integers.
 */
using System;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// This datagridview is designed to support a single currently selected row in which any cell in the row can participate.
    /// </summary>
    internal class SelectGrid : DataGridView
    {
        /// <summary>
        /// The row this class treats as selected. It is independent of which cells the base control
        /// reports as selected.
        /// </summary>
        DataGridViewRow _selectedRow;
        /// <summary>
        /// Set while this class is changing selection or rows itself. The SetSelectedRowCore calls
        /// raise SelectionChanged again, and without the flag OnSelectionChanged would re-enter.
        /// </summary>
        bool _inOperation;
        public SelectGrid()
        {
            SelectionMode = DataGridViewSelectionMode.CellSelect;
        }

        public int SelectedRow
        {
            get { return _selectedRow == null ? -1 : _selectedRow.Index; }
            set
            {
                // Setting the current index again is a no-op. Setting -1 only forgets the row in
                // the field.
                if (_selectedRow != null && _selectedRow.Index == value)
                    return;
                if (value == -1)
                {
                    _selectedRow = null;
                    return;
                }

                // An index at or beyond Rows.Count is ignored, and the current row stays selected.
                if (value < Rows.Count)
                {
                    _inOperation = true;
                    DataGridViewRow row = Rows[value];

                    if (_selectedRow != row)
                    {
                        try
                        {
                            // Deselects the old row before marking the new one, so at most one row
                            // shows as selected.
                            if (_selectedRow != null)
                                SetSelectedRowCore(_selectedRow.Index, false);
                            _selectedRow = row;
                            SetSelectedRowCore(_selectedRow.Index, true);
                        }
                        catch (NullReferenceException)
                        {
                        }
                    }
                    _inOperation = false;
                }
            }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (_inOperation)
            {
                return;
            }

            if (SelectedCells.Count != 0)
            {
                _inOperation = true;
                DataGridViewCell cell = SelectedCells[0];

                // The first selection adopts the clicked cell's row without any further checks.
                if (_selectedRow == null)
                {
                    _selectedRow = Rows[cell.RowIndex];
                    SetSelectedRowCore(cell.RowIndex, true);
                }
                else
                {
                    if (cell.ColumnIndex == 0)
                    {
                        // Cells in column 0 never take part in selection, so selecting one there
                        // is cancelled.
                        cell.Selected = false;
                    }
                    else
                    {
                        if (_selectedRow.Index != cell.RowIndex)
                        {
                            int oldIndex = _selectedRow.Index;
                            try
                            {
                                SetSelectedRowCore(oldIndex, false);
                            }
                            catch (NullReferenceException)
                            {
                                // If deselecting the old row throws, the row is taken out and put
                                // back at the same index. This runs with _inOperation set, so
                                // OnRowsRemoved leaves the field alone.
                                Rows.Remove(_selectedRow);
                                Rows.Insert(oldIndex, _selectedRow);
                            }
                            _selectedRow = Rows[cell.RowIndex];
                            SetSelectedRowCore(cell.RowIndex, true);
                        }
                    }
                }
                _inOperation = false;
            }
            base.OnSelectionChanged(e);
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            // A removal made from outside forgets the selected row, because its index may no
            // longer point at the same row.
            if (!_inOperation)
                _selectedRow = null;
        }

        protected override void OnSortCompare(DataGridViewSortCompareEventArgs e)
        {
            base.OnSortCompare(e);
            // Compares integers instead of text, so 9 sorts before 10 rather than after "10". If
            // either value fails to parse, the result from base.OnSortCompare stands.
            if (e.Column.Index == 4 || e.Column.Index == 5)
            {
                int a, b;
                if (int.TryParse(e.CellValue1.ToString(), out a) && int.TryParse(e.CellValue2.ToString(), out b))
                {
                    e.SortResult = a.CompareTo(b);
                    e.Handled = true;
                }
            }
        }
    }
}
