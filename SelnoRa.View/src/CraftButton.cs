/*
 * Button that draws a craft outline from BoatModel.CraftPath, filled in LineColor and scaled to
 * the button's height. Each click moves CraftType to the next Trackee.Craft value and repaints
 * before the Click handlers run. Text is the craft's name only while ShowText is on.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// A button that shows a craft outline in the line colour. Each click moves to the next craft
    /// before the Click handlers run, so they read the new CraftType.
    /// </summary>
    public class CraftButton : Button
    {
        private Trackee.Craft _craftType;
        private string _lineColor = "White";
        private bool _showText;

        public Trackee.Craft CraftType
        {
            get { return _craftType; }
            set { _craftType = value; Invalidate(); }
        }

        public string LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; Invalidate(); }
        }

        public bool ShowText
        {
            get { return _showText; }
            set { _showText = value; Invalidate(); }
        }

        public override string Text
        {
            get { return _showText ? BoatModel.CraftName(_craftType) : string.Empty; }
            // Every assignment is discarded, including the designer's, because the getter builds
            // the text.
            set { }
        }

        public void SetImage(Trackee trackee)
        {
            // Sets the field directly; the CraftType setter that follows repaints for both
            // changes.
            _lineColor = trackee.LineColor;
            CraftType = trackee.CraftType;
        }

        protected override void OnClick(EventArgs e)
        {
            int count = Enum.GetValues(typeof(Trackee.Craft)).Length;
            // Wraps to the first craft after the last, and relies on the enum's values running
            // from 0 to count-1. With 4 crafts, value 3 goes to 0.
            CraftType = (Trackee.Craft)(((int)_craftType + 1) % count);
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Works on a clone so that transforming it leaves the path BoatModel returns
            // untouched.
            using (GraphicsPath path = (GraphicsPath)BoatModel.CraftPath(_craftType).Clone())
            {
                RectangleF bounds = path.GetBounds();
                // A flat or empty path is not drawn, which also avoids dividing by zero below.
                if (bounds.Width <= 0 || bounds.Height <= 0) return;
                // The longer side fits Height-6: a 30 px button and a 48 by 12 path give a scale
                // of 0.5.
                float scale = (Height - 6) / Math.Max(bounds.Width, bounds.Height);
                using (Matrix m = new Matrix())
                {
                    // Matrix calls prepend by default, so points are moved to the origin first,
                    // then scaled, then shifted 6 px right and 3 px down.
                    m.Translate(6, 3);
                    m.Scale(scale, scale);
                    m.Translate(-bounds.X, -bounds.Y);
                    path.Transform(m);
                }
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (Brush brush = new SolidBrush(Color.FromName(_lineColor)))
                    e.Graphics.FillPath(brush, path);
                e.Graphics.DrawPath(Pens.Black, path);
            }
        }
    }
}
