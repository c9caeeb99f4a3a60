/*
 * Combo box whose items are colour names, drawn as a colour swatch next to the name.
 * Color.FromName turns each name into the swatch's fill.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Owner-drawn list of the track colours: a swatch and the colour name for each item.
    /// </summary>
    public class ColorListBox : ComboBox
    {
        public void SelectColor(string colorName)
        {
            // IndexOf gives -1 for a name not in the list, which clears the selection.
            SelectedIndex = Items.IndexOf(colorName);
        }

        public string SelectedColorName
        {
            // Null when nothing is selected.
            get { return SelectedItem as string; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // The index is -1 when there is no item to draw, so only the background and focus are
            // painted.
            if (e.Index >= 0)
            {
                string name = Items[e.Index].ToString();
                // A swatch 24 px wide, inset 2 px from the item's left, top and bottom edges.
                Rectangle swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 24, e.Bounds.Height - 4);
                // Color.FromName gives an unknown name a colour with all components zero, so only
                // the black outline shows.
                using (Brush brush = new SolidBrush(Color.FromName(name)))
                    e.Graphics.FillRectangle(brush, swatch);
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                TextRenderer.DrawText(e.Graphics, name, Font, new Point(swatch.Right + 4, e.Bounds.Y), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
