/*
 * A base form that can paint a light blue to white vertical gradient across the top half of its
 * client area when a subclass sets GradientBackground.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SelnoRa.View
{
    public class TTForm : Form
    {
        public TTForm()
            : base()
        {
        }

        protected bool GradientBackground { get; set; }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TTForm));
            this.SuspendLayout();
            // 
            // TTForm
            // 
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TTForm";
            this.ResumeLayout(false);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base call paints the normal background first, and the gradient is drawn over
            // only its upper half.
            base.OnPaintBackground(e);

            if (GradientBackground)
            {
                const int SHIM = 20;
                int w = ClientRectangle.Width, h = ClientRectangle.Height;

                // Below 100 pixels in either dimension, the plain background is left as it is.
                if (w < SHIM * 5 || h < SHIM * 5)
                    return;

                int x = w / 2, y = h / 2;
                Point startPoint = new Point(x, 0);
                // The gradient runs straight down from the top edge to the vertical midpoint, so
                // the 600-pixel-high area fades over its top 300 pixels.
                Point endPoint = new Point(x, y);

                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(startPoint, endPoint,
                  Color.LightBlue, Color.GhostWhite))
                {
                    e.Graphics.FillRectangle(gradientBrush,
                      ClientRectangle.X, ClientRectangle.Y, w, y);
                }
            }
        }
    }
}
