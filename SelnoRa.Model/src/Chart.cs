/*
 * Builds time-series charts of one derived value per log record for every active track, over the
 * leg of the current track. CreateCharts takes the start and end times of the current track's leg,
 * copies each active track's records between those times into a PlotData, and passes the shared
 * list to CreateChart, which picks a Chart subclass by ChartType. Initialize then calls the
 * subclass's GetValue for every record and stores the results as ints scaled by Divisor, along
 * with the value range and time range. Consumers divide by Divisor to get back the real value, and
 * read ReferenceLines for optional horizontal lines.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Base class for a chart
    ///
    /// One chart consists of a set of one or more PlotData objects plus the axes for that data set.
    /// </summary>
    public class Chart
    {
        /// <summary>
        /// One track's slice of records for a chart, with its line color and whether it belongs to
        /// the track data list's current track.
        /// </summary>
        public class PlotData
        {
            #region Public variables
            /// <summary>
            /// If this PlotData is this data set?
            /// </summary>
            public bool IsCurrent;

            /// <summary>
            /// The line color for this data (track) set
            /// </summary>
            public string LineColor;

            /// <summary>
            /// The leg-based contiguous set of LogRecords in this data set
            /// </summary>
            public LogRecord[] Records;

            #endregion
        }

        /// <summary>
        /// The values 0 to 7 match the positions in ChartNames. VMG is an alias with the same value
        /// as VMGToCourse. Custom1 to Custom4 (8 to 11) select CustomStats entries 0 to 3 in
        /// CreateChart.
        /// </summary>
        public enum ChartType
        {
            None = 0,
            Speed = 1,
            SpeedCumulative = 2,
            Deviation = 3,
            DeviationCumulative = 4,
            VMGToCourse = 5,
            VMG = VMGToCourse,
            VMGToWind = 6,
            WindSpeed = 7,
            Custom1 = 8,
            Custom2 = 9,
            Custom3 = 10,
            Custom4 = 11,
        };

        #region Private variables
        /// <summary>
        /// Defines the list of chart names (corresponding to the chart type enum)
        /// </summary>
        private static readonly string[] _chartNames = { "None", "Speed", "Speed - Cumulative", "Deviation", "Deviation - Cumulative", "VMG Relative to Course", "VMG Relative to Wind", "Wind Speed" };
        #endregion

        #region Public accessors
        /// <summary>
        /// Each name's index equals the ChartType value it labels, for the first eight values only;
        /// there are no names for the custom types. This returns the static array itself, not a
        /// copy.
        /// </summary>
        public static string[] ChartNames { get { return _chartNames; } }
 
        /// <summary>
        /// Long name for chart
        /// </summary>
        public string LongName { get; private set; }
        /// <summary>
        /// Short name - used for trace tooltips
        /// </summary>
        public string ShortName { get; private set; }

        /// <summary>
        /// Chart Y axis: minimum y value for this chart
        /// </summary>
        public int MinValue { get; private set; }
        /// <summary>
        /// Chart Y axis: maximum y value for this chart
        /// </summary>
        public int MaxValue { get; private set; }
        /// <summary>
        /// Chart X axis: start time for this chart
        /// </summary>
        public DateTime MinTime { get; private set; }
        /// <summary>
        /// Chart X axis: end time for this chart
        /// </summary>
        public DateTime MaxTime { get; private set; }

        /// <summary>
        /// The chart x-axis representation
        /// </summary>
        public ChartXAxis XAxis { get; set; }

        /// <summary>
        /// The chart y-axis representation
        /// </summary>
        public ChartYAxis YAxis { get; set; }

        /// <summary>
        /// Track Data List
        /// </summary>
        public TrackDataList TdList { get; private set; }

        /// <summary>
        /// Plot Data
        /// </summary>
        public List<PlotData> PlotDataList { get; private set; }

        /// <summary>
        /// Derived value of each plot point
        /// </summary>
        public List<int[]> Values { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializing Constructor - creates Chart from a list of plot data
        /// </summary>
        /// <param name="longName">Chart's long name</param>
        /// <param name="shortName">Chart's short name</param>
        /// <param name="tdList">Parent Track Data List</param>
        /// <param name="plotDataList">Plot Data List</param>
        /// <param name="initialize">True to initialise the chart values immediately</param>
        public Chart(string longName, string shortName, TrackDataList tdList, List<PlotData> plotDataList, bool initialize = true)
        {

            LongName = longName;
            ShortName = shortName;
            // Because the range starts at 0, it always includes zero: values that all lie between
            // 50000 and 80000 give MinValue 0 and MaxValue 80000.
            MinValue = 0;
            MaxValue = 0;
            TdList = tdList;
            PlotDataList = plotDataList;

            // Values must exist before Initialize runs, because Initialize appends one array to it
            // per PlotData.
            Values = new List<int[]>();
            // Passing false lets a subclass set the fields its GetValue reads before the values
            // are computed.
            if ( initialize )
                Initialize();
        }
            

        /// <summary>
        /// Initialises Chart
        /// </summary>
        protected void Initialize()
        {
            // Set up axes ranges - set min to value of first entry, which will, in any case,
            // get overwritten as we loop through the data values
            MinTime = System.DateTime.Now;
            // These flags record whether a real record time has been stored yet. If no plot has
            // any records, MinTime and MaxTime stay at the current time.
            bool minTimeFirstSetting = false;

            MaxTime = System.DateTime.Now;
            bool maxTimeFirstSetting = false;

            // The min and max time values on the x axis of the chart should match the minimum and maximum
            // times associated with the racers.
            for (int pd = 0; pd < PlotDataList.Count; pd++)
            {
                PlotData plot = PlotDataList[pd];
                int[] values = new int[plot.Records.Length];
                // Arrays are appended in PlotDataList order, so Values[pd][i] is the value of
                // PlotDataList[pd].Records[i].
                Values.Add(values);

                for (int i = 0; i < plot.Records.Length; i++)
                {
                    LogRecord r = plot.Records[i];
                    // This is a virtual call made from the base class; the base implementation
                    // throws, so every subclass must override it.
                    int v = GetValue(r);
                    values[i] = v;

                   
                    if (v < MinValue)
                        MinValue = v;
                    if (v > MaxValue)
                        MaxValue = v;
                    // Only each plot's first record is checked for the earliest time, which relies
                    // on Records being in time order. MinTime becomes the earliest first record
                    // across all plots.
                    if (i == 0)
                    {
                        if (!minTimeFirstSetting)
                        {
                            MinTime = r.utc;
                            minTimeFirstSetting = true;
                        }
                        else if (r.utc < MinTime) MinTime = r.utc;
                    }
                    // Only each plot's last record is checked for MaxTime. For a one-record plot,
                    // both this branch and the one above run on the same record.
                    if (i + 1 == plot.Records.Length)
                    {
                        if (!maxTimeFirstSetting)
                        {
                            MaxTime = r.utc;
                            maxTimeFirstSetting = true;
                        }
                        else if (r.utc > MaxTime) MaxTime = r.utc;
                    }
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Both output charts are null after any early return. The two charts are built from the
        /// same PlotData list and the same leg totals.
        /// </summary>
        public static void CreateCharts(TrackDataList tdList, Chart.ChartType chart1Type, Chart.ChartType chart2Type, out Chart chart1, out Chart chart2)
        {
            chart1 = chart2 = null;
            if (tdList == null)
                return;

            Track current = tdList.CurrentTrack;
            if (current == null)
                return;

            // Limit the x-range to the appropriate leg
            int legStartIndex = current.LegStart + 1;
            // The leg's first plotted record is LegStart + 1. If that index is past LegEnd, the
            // leg has nothing to plot.
            int legEndIndex = current.LegEnd;
            if (legStartIndex > legEndIndex)
                return;

            // Plot each track in the list - we do this by mapping the track records onto the 
            // times of the current track
            List<Chart.PlotData> plotDataList = new List<Chart.PlotData>();
            DateTime tStart = current[legStartIndex].utc;
            LogRecord rEnd = current[legEndIndex];
            // The totals come from the leg's last record; only the deviation charts use them, for
            // their reference lines.
            LogTotals totals = rEnd.GetTotals(LogRecord.Total.Leg);
            DateTime tEnd = rEnd.utc;
            for (int t = 0; t < tdList.Count; t++)
            {
                if (!tdList.IsActive(t))
                    continue;

                Chart.PlotData plotData = new Chart.PlotData();
                // Marks the track at the list's current index so it can be drawn differently.
                plotData.IsCurrent = t == tdList.CurrentIndex;
                plotData.LineColor = tdList[t].Trackee.LineColor;
                Track plotTrack = tdList[t].CurrentTrack;

                // Every track is clipped by time rather than by index, so the other tracks line up
                // with the current track's leg window.
                int idx1 = plotTrack.FindPointAtTime(tStart);
                int idx2 = plotTrack.FindPointAtTime(tEnd);
                // For example, idx1 = 40 and idx2 = 45 give len 6, which copies records 40 to 45.
                // A track with fewer than two records in the window is left out of the chart.
                int len = 1 + idx2 - idx1;
                if (len < 2)
                    continue;

                plotData.Records = new LogRecord[len];
                for (int i = 0; i < len; i++)
                    plotData.Records[i] = plotTrack[idx1 + i];

                plotDataList.Add(plotData);
            }
            // If no active track has at least two records in the window, neither chart is created.
            if (plotDataList.Count == 0)
                return;


            // Create the charts
            chart1 = CreateChart(chart1Type, plotDataList, tdList, totals);
            chart2 = CreateChart(chart2Type, plotDataList, tdList, totals);
        }

        /// <summary>
        /// Returns null for None, for any value that is not handled, for the deviation types when
        /// legTotals is null, and for a custom type whose index is not below the CustomStats count.
        /// </summary>
        public static Chart CreateChart(ChartType chartType, List<PlotData> plotDataList, TrackDataList tdList, LogTotals legTotals)
        {
            Chart chart = null;
            switch (chartType)
            {
                case ChartType.Speed:
                    chart = new SpeedChart(tdList, plotDataList);
                    break;
                case ChartType.SpeedCumulative:
                    chart = new CumSpeedChart(tdList, plotDataList);
                    break;
                case ChartType.Deviation:
                    if (legTotals == null)
                        return null;
                    chart = new DeviationChart(tdList, plotDataList, legTotals.PortDeviation, legTotals.StbdDeviation);
                    break;
                case ChartType.DeviationCumulative:
                    if (legTotals == null)
                        return null;
                    chart = new CumDeviationChart(tdList, plotDataList, legTotals.PortDeviation, legTotals.StbdDeviation);
                    break;
                case ChartType.VMGToCourse:
                    chart = new VmgChartCourse(tdList, plotDataList);
                    break;
                case ChartType.VMGToWind:
                    chart = new VmgChartWind(tdList, plotDataList);
                    break;
                case ChartType.WindSpeed:
                    chart = new ChartWindSpeed(tdList, plotDataList);
                    break;
                case ChartType.Custom1:
                case ChartType.Custom2:
                case ChartType.Custom3:
                case ChartType.Custom4:
                    // Maps a custom type to its stat index; for example, Custom3 (10) minus
                    // Custom1 (8) gives 2, the third custom stat.
                    int idxCustom = (int)chartType - (int)ChartType.Custom1;
                    if (idxCustom < tdList.CustomStats.Count)
                    {
                        SelnoRa.Framework.StatDictionary.StatDef statdef = tdList.CustomStats[idxCustom];
                        chart = new CustomStatChart(tdList, plotDataList, statdef);
                    }
                    break;

            }
            return chart;
        }
        /// <summary>
        /// Map an x value to a time in milliseconds
        /// </summary>
        /// <param name="x">Current X value</param>
        /// <returns>Time in milliseconds</returns>
        public int GetTimeMs(int x)
        {
            // Converting an x value to a time depends on an x-axis having been assigned; until
            // then this returns 0.
            if (XAxis != null)
                return XAxis.GetMs(x);
            return 0;
        }

        /// <summary>
        /// A subclass must override this before the base constructor runs Initialize, or chart
        /// creation throws.
        /// </summary>
        public virtual int GetValue(LogRecord record)
        {
            throw new InvalidOperationException("Base Chart.GetValue() method called");
        }

        /// <summary>
        /// The scale factor for storing fractional values as ints: a speed of 12.3456 is stored as
        /// 123456.
        /// </summary>
        public virtual double Divisor
        {
            get { return 10000.0; }
        }

        /// <summary>
        /// Null means the chart has no reference lines; the deviation charts return two values,
        /// port first and starboard second.
        /// </summary>
        public virtual int[] ReferenceLines
        {
            get { return null; }
        }
        #endregion
    }

    #region Derived charts

    public class SpeedChart : Chart
    {
        public SpeedChart(TrackDataList tdList, List<PlotData> plotDataList) : base(String.Format("Speed ({0})", Settings.DefaultSpeedUnitsName), Settings.DefaultSpeedUnitsName, tdList, plotDataList, true) { }

        public override int GetValue(LogRecord record)
        {
            // The speed is converted to the display units and then truncated after scaling: 7.25
            // becomes 72500.
            return (int)(TtUtils.LocalizedSpeed(record.speed) * Divisor);
        }
    }

    public class CumSpeedChart : Chart
    {
        public CumSpeedChart(TrackDataList tdList, List<PlotData> plotDataList) : base(String.Format("Cum. Speed ({0})", Settings.DefaultSpeedUnitsName), String.Format("Cum. {0}", Settings.DefaultSpeedUnitsName), tdList, plotDataList, true)
        {
        }

        public override int GetValue(LogRecord record)
        {
            // This uses the running race totals at this record, not the leg totals.
            LogTotals totals = record.GetTotals(LogRecord.Total.Race);
            double hoursAfterStart = totals.Time.TotalHours;
            double cumSpeed = 0;
            // At zero elapsed hours the value stays 0, so the division is never by zero.
            if (hoursAfterStart != 0)
            {
                // The distance is divided by 1000 and then by the elapsed hours: a distance of
                // 15000 after 2 hours gives 7.5 before unit conversion.
                cumSpeed = (totals.Distance / (1000.0 * hoursAfterStart));
            }
            return (int)(TtUtils.LocalizedSpeed(cumSpeed) * Divisor);
        }
    }

    public class DeviationChart : Chart
    {
        /// <summary>
        /// The leg's port and starboard deviations, which are only used as reference lines.
        /// </summary>
        double _legPortDeviation;
        double _legStbdDeviation;
        public DeviationChart(TrackDataList tdList, List<PlotData> plotDataList, double legPortDeviation, double legStbdDeviation) : base("Deviation (deg)", "Dev", tdList, plotDataList, true)
        {
            _legPortDeviation = legPortDeviation;
            _legStbdDeviation = legStbdDeviation;
        }

        public override int GetValue(LogRecord record)
        {
            return (int)(Divisor * record.Deviation);
        }

        public override int[] ReferenceLines
        {
            // A new array is built on each access, with the same scaling as the plotted values so
            // the lines share the y axis.
            get { return new int[2] { (int)(_legPortDeviation * Divisor), (int)(_legStbdDeviation * Divisor) }; }
        }
    }

    public class CumDeviationChart : Chart
    {
        double _legPortDeviation;
        double _legStbdDeviation;
        public CumDeviationChart(TrackDataList tdList, List<PlotData> plotDataList, double legPortDeviation, double legStbdDeviation) : base("Cum. Deviation (deg)", "Cum Dev.", tdList, plotDataList, true)
        {
            _legPortDeviation = legPortDeviation;
            _legStbdDeviation = legStbdDeviation;
        }

        public override int GetValue(LogRecord record)
        {
            LogTotals totals = record.GetTotals(LogRecord.Total.Race);
            // Plots the running total for the tack being sailed at this record: port deviation on
            // port tack, and starboard deviation on any other tack.
            if (totals.SailingTack == LogTotals.Tack.Port)
                return (int)(Divisor * totals.PortDeviation);
            else
                return (int)(Divisor * totals.StbdDeviation);
        }
        public override int[] ReferenceLines
        {
            get { return new int[2] { (int)(_legPortDeviation * Divisor), (int)(_legStbdDeviation * Divisor) }; }
        }
    }

    public class VmgChartCourse : Chart
    {
        public VmgChartCourse(TrackDataList tdList, List<PlotData> plotDataList) : base(String.Format("Vmg to Course ({0})", Settings.DefaultSpeedUnitsName), Settings.DefaultSpeedUnitsName, tdList, plotDataList, true) 
        {}

        public override int GetValue(LogRecord record)
        {
            double v = TtUtils.LocalizedSpeed(record.VmgKmh) * Divisor;
            return (int)v;
        }
    }

    public class VmgChartWind : Chart
    {
        public VmgChartWind(TrackDataList tdList, List<PlotData> plotDataList) : base(String.Format("Vmg to Wind ({0})", Settings.DefaultSpeedUnitsName), Settings.DefaultSpeedUnitsName, tdList, plotDataList, true) { }

        public override int GetValue(LogRecord record)
        {
            double v = 0;
            // The wind bearing comes from the track data list's current wind. A value of -1 means
            // no wind is set, and then every value is 0.
            int wind = TdList.CurrentWind.Bearing;
            if (wind != -1)
            {
                double veer = TtMath.Veer(record.Bearing, wind);
                // The absolute value makes both upwind and downwind progress plot as positive.
                v = Math.Abs(TtMath.Vmg(record.speed, veer));
            }
            return (int)(TtUtils.LocalizedSpeed(v) * Divisor);
        }
    }

    public class ChartWindSpeed : Chart
    {
        public ChartWindSpeed (TrackDataList tdList, List<PlotData> plotDataList) : base(String.Format("Wind Speed ({0})", Settings.DefaultSpeedUnitsName), Settings.DefaultSpeedUnitsName, tdList, plotDataList, true) { }

        public override int GetValue(LogRecord record)
        {
            double v = 0;
            // Without event data the value is 0. Otherwise the wind is looked up at the record's
            // time, and a negative speed is clamped to 0.
            if (TdList.EventData != null)
            {
                WindData.WindEntry windEntry = TdList.EventData.Wind.GetWind(record.utc);
                v = windEntry.SpeedKmh;
                if (v < 0)
                    v = 0;
            }
            return (int)(TtUtils.LocalizedSpeed(v) * Divisor);
        }
    }

    public class CustomStatChart : Chart
    {
        private SelnoRa.Framework.StatDictionary.StatDef _statDef;
        /// <summary>
        /// Initialization is deferred so that _statDef is set before Initialize calls GetValue,
        /// which reads _statDef.Key.
        /// </summary>
        public CustomStatChart(TrackDataList tdList, List<PlotData> plotDataList, SelnoRa.Framework.StatDictionary.StatDef def)
            : base(def.LongName, def.Name, tdList, plotDataList,false)
        {
            _statDef = def;
            Initialize();
        }
        public override int GetValue(LogRecord record)
        {
            // Reads the record's value for this stat's key and scales it the same way as the
            // built-in charts.
            return (int)(record.value(_statDef.Key) * Divisor);
        }

    }
    #endregion
}
