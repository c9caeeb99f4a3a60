using System;
using System.Collections.Generic;

namespace SelnoRa.Model
{
    /// <summary>
    /// Chart selection name/type tuple
    /// </summary>
    public class ChartSelection
    {
        private string _name;
        private Chart.ChartType _type;

        public ChartSelection(String name, Chart.ChartType type)
        {
            _name = name;
            _type = type;
        }

        public Chart.ChartType ChartType
        {
            get { return _type; }
        }

        public override string ToString()
        {
            return _name;
        }

        public static ChartSelection[] SelectionData(TrackDataList trackDataList, Chart.ChartType excludeType)
        {
            List<ChartSelection> s = new List<ChartSelection>();
            // The built-in ChartType values follow Chart.ChartNames. "None" at index 0 is offered
            // too, unless it is the excluded type.
            for (int i = 0; i < Chart.ChartNames.Length; ++i)
            {
                Chart.ChartType t = (Chart.ChartType)i;
                if (t != excludeType)
                    s.Add(new ChartSelection(Chart.ChartNames[i], t));
            }
            // Only the first four custom stats get a chart type, which maps to Custom1 to Custom4
            // (values 8 to 11). Any stats after that are not offered.
            for (int i = 0; i < 4 && i < trackDataList.CustomStats.Count; ++i)
            {
                SelnoRa.Framework.StatDictionary.StatDef statdef = trackDataList.CustomStats[i];
                Chart.ChartType t = Chart.ChartType.Custom1 + i;       // This code allows up to 4 custom stats
                if (t != excludeType)
                    s.Add(new ChartSelection(statdef.LongName, t));
            }
            return s.ToArray();
        }
    }
}
