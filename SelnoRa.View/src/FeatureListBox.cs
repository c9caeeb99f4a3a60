/*
 * Owner-drawn list box that shows, for each row, a licence status in a coloured first column and a
 * feature name in the second. Populate fills the rows and the parallel arrays that OnDrawItem
 * reads by row index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace SelnoRa.View {
    /// <summary>
    /// Simple listbox with two columns, feature and licensed
    /// </summary>
    class FeatureListBox : ListBox {
        /// <summary>
        /// X offset in pixels where the second column's text starts.
        /// </summary>
        float _col1Width = 74;
        String[] _col1 = new String[] { " " };
        String[] _col2 = new String[] { " " };

        Brush[] _brush1 = new Brush[] { Brushes.Red };

        public FeatureListBox() {
            DrawMode = DrawMode.OwnerDrawFixed;

            Items.Clear();
        }

        public void Populate(bool[] col1, String[] col2) {
            Items.Clear();
            Items.AddRange(col2);

            // The status texts and brushes are rebuilt at col2's length, so all three arrays stay
            // index-aligned with Items.
            _col1 = new string[col2.Length];
            _brush1 = new Brush[col2.Length];
            _col2 = col2;
            for (int i = 0; i < _col2.Length; i++) {
                // A missing or false flag, including when col1 is shorter than col2, shows "No
                // License" in red.
                if ((col1.Length > i) && col1[i]) {
                    _col1[i] = "Licensed";
                    _brush1[i] = Brushes.DarkGreen;
                } else {
                    _col1[i] = "No License";
                    _brush1[i] = Brushes.Red;
                }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e) {
            base.OnSelectedIndexChanged(e);
            // Repaints all rows so the silver highlight drawn in OnDrawItem follows the selection.
            Invalidate();
        }

        protected override void OnDrawItem(DrawItemEventArgs e) {
            base.OnDrawItem(e);
            // A negative index has no item behind it, so nothing is drawn.
            if (e.Index < 0) {
                return;
            }
            var s1 = _col1[e.Index];
            var s2 = _col2[e.Index];
            var rt = e.Bounds;
            if (e.Index == SelectedIndex) {
                e.Graphics.FillRectangle(Brushes.Silver, rt);
            }

            e.Graphics.DrawString(s1, Font, _brush1[e.Index], rt.X, rt.Y);
            e.Graphics.DrawString(s2, Font, Brushes.Black, rt.X + _col1Width, rt.Y);
        }
    }
}
