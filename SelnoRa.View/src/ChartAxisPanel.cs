using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
	/// Panel that sits over the Speed and Heading charts - it will paint the Y axis for the charts
	/// </summary>
    class ChartAxisPanel : Panel
    {
        #region private data
        private System.ComponentModel.Container components = null;

        private Chart _chart1;
        private Chart _chart2;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartAxisPanel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Sets the background color for the panel
        /// </summary>
        /// <param name="color">Text-based color name</param>
        public void SetBackGroundColor(string color)
        {
            this.BackColor = Color.FromName(color);
        }

        /// <summary>
        /// Sets one or more Chart objects. If one is null then only one Y axis will be shown
        /// </summary>
        /// <param name="chart1">Chart 1</param>
        /// <param name="chart2">Chart 2</param>
        public void SetCharts(Chart chart1, Chart chart2)
        {
            _chart1 = chart1;
            _chart2 = chart2;
            this.Invalidate();
        }

        /// <summary>
        /// Overrides OnPaint to draw the chart Y axes
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The axis is drawn against the right edge of the panel; this is a static value,
            // shared by every ChartYAxis.
            ChartYAxis.XOffset = ClientRectangle.Width - 1;

            // Render the Y axes onto the control
            if (_chart1 != null && _chart2 != null)
            {
                // With two charts the height is split in half with a 5-pixel gap: for Height 205,
                // heightOffset is 100 and the second axis starts at y = 105.
                var topSpaceOffset = 5; // space between two panels
                var heightOffset = (ClientRectangle.Height - topSpaceOffset) / 2;
                ChartPlotter.DrawYAxis(_chart1, e.Graphics, 0, ForeColor);
                ChartPlotter.DrawYAxis(_chart2, e.Graphics, heightOffset + topSpaceOffset, ForeColor);
            }
            else if (_chart1 != null)
            {
                ChartPlotter.DrawYAxis(_chart1, e.Graphics, 0, ForeColor);
            }
            else if (_chart2 != null)
            {
                ChartPlotter.DrawYAxis(_chart2, e.Graphics, 0, ForeColor);
            }
           
        }
    }
}
