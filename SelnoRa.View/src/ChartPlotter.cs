/*
 * Renders a time-series chart with GDI+. Draw builds the axes, plots each data series as a
 * polyline over a horizontally scrolled window, then adds a current-time marker and dotted
 * reference lines. The Y axis is stored on the chart the first time and reused after that. The X
 * axis is rebuilt on every call from the chart's time span, the scroll offset and the width.
 * DrawYAxis is called separately with a vertical shift, and it draws only once Draw has created
 * the Y axis.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SelnoRa.Model;

namespace SelnoRa.View
{
	static internal class ChartPlotter
	{
        public static void Draw(Chart chart, Graphics graphics, Rectangle chartRect, DateTime currentUtc, 
                                Color foreColor, int xOffset, int xWidth)
		{
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			// Determine how much room we need for axis names and ticks.  Assume all charts share same draw panel.
			string longName = chart.LongName;
			// Below 150 pixels of height, the short name is used for the Y-axis label.
			if (chartRect.Height < 150)  // Then use short names for everybody.
			{
				longName = chart.ShortName;
			}

            // The Y axis is built only once and then reused, so later calls with a different
            // chartRect size or value range keep the first scale.
            if (chart.YAxis == null)
            {
                chart.YAxis = new ChartYAxis(longName, chartRect.Width, chartRect.Height, chart.MinValue, chart.MaxValue, chart.Divisor);
            }

            // Work on the X-axis
            TimeSpan duration = chart.MaxTime - chart.MinTime;
            // The X range is in milliseconds. The divisor of 1000 passed below turns it into
            // seconds for the tick label, and the X axis sits at the Y position of value 0.
            int range = (int)duration.TotalMilliseconds;
            chart.XAxis = new ChartXAxis("Time", chartRect.Width, chartRect.Height, chart.YAxis.GetY(0), 0, range, 1000, xOffset, xWidth);
            DrawXAxis(chart, graphics, foreColor);

			using (Pen pen = new Pen(foreColor, .5f))
			{
				// Plot the data
				for (int i = 0; i < chart.PlotDataList.Count; i++)
				{
					Chart.PlotData plotData = chart.PlotDataList[i];
					pen.Color = Color.FromName(plotData.LineColor);
					int[] records = chart.Values[i];

                    // start and width map the scroll window onto sample indices, on the basis that
                    // samples are spread evenly over xWidth pixels. Example: 1000 samples, xWidth
                    // 2000, xOffset 500 and chart width 800 give start 250 and width 400; 350
                    // samples remain, so width becomes 402.
                    int start = xOffset * records.Length / xWidth;
                    int width = chartRect.Width * records.Length / xWidth;

                    // end counts the samples after the visible window. One or two extra points are
                    // taken so the line runs past the right edge, and when none remain, width is
                    // cut to the samples that are left.
                    int end = records.Length - (start + width);
                    if (end > 1)
                    {
                        width += 2;
                    }
                    else if (end == 1)
                    {
                        width++;
                    }
                    else
                    {
                        width = records.Length - (start);
                    }

                    Point[] points = new Point[width];
                    for (int index = 0; index < width; index++)
                    {
                        // X comes from the plotData.Records timestamps while Y comes from
                        // chart.Values, so both lists must line up index for index.
                        TimeSpan t = plotData.Records[start + index].utc - chart.MinTime;
                        int x = chart.XAxis.GetX((int)t.TotalMilliseconds);
                        int y = chart.YAxis.GetY(records[start + index]);

                        // When the first point lies left of the panel, it is moved to x = 0 and
                        // its y is interpolated along the segment to the second point. Example:
                        // (-10, 100) to (10, 50) gives y = 100 + (-50)·10/20 = 75. The zero check
                        // avoids dividing by zero when both points share an x.
                        if (index == 1 && points[0].X < 0)
                        {
                            int lastX = points[0].X;
                            int lastY = points[0].Y;
                            points[0].X = 0;
                            if (x - lastX != 0)
                            {
                                points[0].Y = lastY + (y - lastY) * -lastX / (x - lastX);
                            }
                        }

                        points[index] = new Point(x, y);
                    }

                    // DrawLines needs at least two points.
                    if (width > 1)
                    {
                        if (plotData.IsCurrent)
                        {
                            // The current series is drawn thicker. The pen is then left at 1.5 for
                            // the series and lines drawn after it.
                            pen.Width = 2.5F;
                            graphics.DrawLines(pen, points);
                            pen.Width = 1.5F;
                        }
                        else
                        {
                            graphics.DrawLines(pen, points);
                        }
                    }
				}

				pen.Color = Color.DarkGray;

				// Draw current time line
                TimeSpan ts = currentUtc - chart.MinTime;
                int xBase = chart.XAxis.GetX((int)ts.TotalMilliseconds);
                int yBase = chart.YAxis.GetY(0);

				// The time line runs from value 0, or from MinValue when the range goes negative,
				// up to MaxValue.
				if (chart.MinValue < 0)
				{
					yBase = chart.YAxis.GetY(chart.MinValue);
				}

				graphics.DrawLine(pen, xBase, yBase, xBase, chart.YAxis.GetY(chart.MaxValue));

                int[] referenceLines = chart.ReferenceLines;

                if (referenceLines != null)
				{
					foreach(int line in referenceLines)
					{
						DrawReferenceLine(chart, graphics, chartRect, line);
					}
				}
			}
		}

		/// <summary>
		/// Draws a dotted horizontal line across the full chart width at the given value. It uses
		/// the color of the first current series, or dim gray if no series is current.
		/// </summary>
		private static void DrawReferenceLine(Chart chart, Graphics graphics, Rectangle chartRect, int value)
		{
			if (chart.YAxis == null)
			{
				return;
			}

			int y = chart.YAxis.GetY(value);

			Color color = Color.DimGray;
			
			foreach (Chart.PlotData plotData in chart.PlotDataList)
			{
				if (plotData.IsCurrent)
				{
					color = Color.FromName(plotData.LineColor);
					break;
				}
			}

			using (Pen pen = new Pen(color, .5F))
			{
				pen.DashStyle = DashStyle.Dot;
				graphics.DrawLine(pen, 0, y, chartRect.Width, y);
			}
		}

		/// <summary>
		/// Draws the axis line, the tick marks and a label stating the tick spacing in seconds.
		/// </summary>
		static private void DrawXAxis(Chart chart, Graphics graphics, Color foreColor)
		{
			double delta = 1.0;

			ChartXAxis xAxis = chart.XAxis;

			using (Pen pen = new Pen(foreColor, 1))
			{
				graphics.DrawLine(pen, 0, xAxis.YPosition, xAxis.Width, xAxis.YPosition);
				// With the values Draw passes, Range is in milliseconds and Divisor is 1000, so
				// unitSeconds is the span in seconds.
				double unitSeconds = xAxis.Range / xAxis.Divisor;
				// delta is the number of seconds covered by 20 pixels, rounded up to a multiple of
				// 5. Example: 3600 s over 1000 pixels gives 72, raised to 75. A zero span gives 0,
				// and the loop then draws no ticks.
				delta = 20 * unitSeconds / xAxis.DisplayWidth;  // 20 may be replaced with Pixels per tick
				delta = 5 * Math.Ceiling(delta / 5);

				for (double i = delta; i < unitSeconds; i += delta)
				{
					int x = (int)(i * (xAxis.Divisor * 100) / xAxis.Factor) - xAxis.Start;
					graphics.DrawLine(pen, x, xAxis.YPosition - 1, x, xAxis.YPosition + 3);
				}
			}

			using (Font font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular))
			{
				// The label starts 100 pixels left of the axis's right end, LabelOffset below the
				// axis, and reads for example "Time (tick=75sec)".
				Point offset = new Point(xAxis.Width - 100, xAxis.YPosition + xAxis.LabelOffset);
				string name = xAxis.Name + " (tick=" + delta.ToString("F0") + "sec)";

				using (Brush brush = new SolidBrush(foreColor))
				{
					graphics.DrawString(name, font, brush, offset);
				}
			}
		}

		/// <summary>
		/// Draws the vertical axis line, the axis name rotated to read bottom-to-top, and the
		/// maximum value, plus the minimum value when it is negative. Both values are divided by
		/// Divisor and truncated to int. Returns without drawing if Draw has not yet created the Y
		/// axis.
		/// </summary>
		static public void DrawYAxis(Chart chart, Graphics graphics, int yShift, Color forecolor)
		{
			ChartYAxis yAxis = chart.YAxis;

			if (yAxis == null)
			{
				return;
			}

			using (Pen pen = new Pen(forecolor, 1))
			{
				graphics.DrawLine(pen, ChartYAxis.XOffset, yShift + yAxis.Height - yAxis.YOffset, ChartYAxis.XOffset, 0);
			}

			using (Font font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular))
			{
				Point offset = new Point(20 + yAxis.YOffset - yAxis.Height, yAxis.LabelOffset);
				// The translate and rotate apply only to the name. Restoring before the value
				// labels keeps those upright and positioned by yShift directly.
				GraphicsState restoreState = graphics.Save();
				graphics.TranslateTransform(0, yShift);
				graphics.RotateTransform(-90);

				using (Brush brush = new SolidBrush(forecolor))
				{
					graphics.DrawString(yAxis.Name, font, brush, offset);
					graphics.Restore(restoreState);

					offset = new Point(0, yShift + yAxis.LabelOffset);
					int value = (int)(yAxis.Max / yAxis.Divisor);
					graphics.DrawString(value.ToString(), font, brush, offset);

					if (yAxis.Min < 0)
					{
						offset = new Point(0, yShift + yAxis.Height - 15);
						value = (int)(yAxis.Min / yAxis.Divisor);
						graphics.DrawString(value.ToString(), font, brush, offset);
					}
				}
			}
		}
	}
}
