/*
 * Lets the user edit a comma-separated file in a grid and save it back. The constructor reads the
 * file. Its first non-comment line becomes the column list, with any missing reference headers
 * added after it. The remaining lines fill the rows. While the user edits, new rows take their
 * defaults from the registered generators, and each finished cell edit runs through that column's
 * validators. OK rewrites the whole file: kept comment lines first, then the header line, then
 * every row whose key cell has text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// Grid editor for a CSV file such as a competitor schedule. New rows get their default values
    /// from the row generators, entered cells are cleaned by the column validators in the order
    /// they were added, and OK writes the file back (comment lines kept, rows without a key dropped).
    /// </summary>
    public class CsvEditor : TTForm
    {
        public delegate string RowValueGenerator();
        /// <summary>
        /// Gets the cell text, or null when the cell holds no string, and returns the cleaned text.
        /// Each validator's result becomes the next validator's input.
        /// </summary>
        public delegate string ColumnValidator(string value);

        private readonly string _csvPath;
        private readonly string _keyColumn;
        /// <summary>
        /// Holds every line starting with "#", wherever it appeared in the file. They are written
        /// back together above the header line on save.
        /// </summary>
        private readonly List<string> _comments = new List<string>();
        private readonly Dictionary<string, RowValueGenerator> _generators = new Dictionary<string, RowValueGenerator>();
        private readonly Dictionary<string, List<ColumnValidator>> _validators = new Dictionary<string, List<ColumnValidator>>();
        private string _clearColumn;

        public CsvEditor(string csvPath, string title, string description, string keyColumn, string[] referenceHeaders)
        {
            InitializeComponent();
            _csvPath = csvPath;
            _keyColumn = keyColumn;
            Text = title;
            lbDescription.Text = description;

            List<string> headers = null;
            List<string[]> rows = new List<string[]>();
            if (File.Exists(csvPath))
            {
                foreach (string line in File.ReadAllLines(csvPath))
                {
                    // The first non-comment line is the header, trimmed and upper-cased, so " Name
                    // , start" gives NAME and START. Blank lines after it are skipped.
                    if (line.StartsWith("#")) _comments.Add(line);
                    else if (headers == null) headers = line.Split(',').Select(h => h.Trim().ToUpper()).ToList();
                    else if (line.Trim().Length != 0) rows.Add(line.Split(','));
                }
            }
            if (headers == null) headers = new List<string>();
            // Drops empty header names, such as the one a trailing comma leaves. Reference headers
            // are then matched against the upper-cased names exactly as given.
            headers.RemoveAll(h => h.Length == 0);
            foreach (string h in referenceHeaders)
                if (!headers.Contains(h)) headers.Add(h);

            foreach (string h in headers) grid.Columns.Add(h, h);
            // Fields past the last header are cut off, so a five-field row under three headers
            // keeps only its first three fields.
            foreach (string[] row in rows)
                grid.Rows.Add(row.Take(headers.Count).Cast<object>().ToArray());
        }

        public void SetRowValueGenerator(string column, RowValueGenerator generator)
        {
            // A later call for the same column replaces the earlier generator.
            _generators[column] = generator;
        }

        public void AddColumnValidator(string column, ColumnValidator validator)
        {
            if (!_validators.ContainsKey(column)) _validators[column] = new List<ColumnValidator>();
            _validators[column].Add(validator);
        }

        public void SetClearColumn(string column)
        {
            _clearColumn = column;
            btClear.Text = "Clear " + column;
            // The button shows only if the column exists in the grid, which the constructor has
            // already built.
            btClear.Visible = grid.Columns.Contains(column);
        }

        private void grid_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            // Generators whose column is not in the grid are skipped.
            foreach (KeyValuePair<string, RowValueGenerator> gen in _generators)
                if (grid.Columns.Contains(gen.Key)) e.Row.Cells[gen.Key].Value = gen.Value();
        }

        private void grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            List<ColumnValidator> validators;
            if (!_validators.TryGetValue(grid.Columns[e.ColumnIndex].Name, out validators)) return;
            DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            string value = cell.Value as string;
            // Validators run in the order they were added. A null final result is stored as "".
            foreach (ColumnValidator validator in validators) value = validator(value);
            cell.Value = value ?? "";
        }

        private void btClear_Click(object sender, EventArgs e)
        {
            // The grid's uncommitted new row is skipped.
            foreach (DataGridViewRow row in grid.Rows)
                if (!row.IsNewRow) row.Cells[_clearColumn].Value = "";
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Commits the cell being edited so its value is in the grid before the rows are read.
            grid.EndEdit();
            StringBuilder sb = new StringBuilder();
            foreach (string comment in _comments) sb.AppendLine(comment);
            // Columns are written in grid order: file headers first, then any appended reference
            // headers.
            sb.AppendLine(string.Join(",", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name)));
            foreach (DataGridViewRow row in grid.Rows)
            {
                // Rows with an empty key cell are dropped. The file has no quoting, so commas
                // inside values become spaces, e.g. "Smith, J" is saved as "Smith  J".
                if (row.IsNewRow || string.IsNullOrEmpty(row.Cells[_keyColumn].Value as string)) continue;
                sb.AppendLine(string.Join(",", row.Cells.Cast<DataGridViewCell>().Select(c => (c.Value as string ?? "").Replace(",", " "))));
            }
            File.WriteAllText(_csvPath, sb.ToString(), Encoding.UTF8);
        }

        private void InitializeComponent()
        {
            this.lbDescription = new System.Windows.Forms.Label();
            this.grid = new System.Windows.Forms.DataGridView();
            this.btClear = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            this.lbDescription.AutoSize = true;
            this.lbDescription.Location = new System.Drawing.Point(12, 9);
            this.grid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                             | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.grid.Location = new System.Drawing.Point(12, 30);
            this.grid.Size = new System.Drawing.Size(760, 380);
            this.grid.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.grid_DefaultValuesNeeded);
            this.grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.grid_CellEndEdit);
            this.btClear.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btClear.Location = new System.Drawing.Point(12, 420);
            this.btClear.Size = new System.Drawing.Size(120, 23);
            this.btClear.Visible = false;
            this.btClear.Click += new System.EventHandler(this.btClear_Click);
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(616, 420);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.Text = "Save";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(697, 420);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(784, 454);
            this.Controls.Add(this.lbDescription);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.btClear);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbDescription;
        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Button btClear;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
