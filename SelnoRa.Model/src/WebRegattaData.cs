/*
 * Plain data classes shaped like a regatta listing. Each RegattaInfo pairs one RegattaMeta with an
 * array of RaceMeta, and the public lowercase fields hold the values as received. Race start and
 * end times are stored as Unix-time strings and converted to DateTime on demand. The only
 * behaviour beyond holding data is those conversions and the ToString overrides.
 */
using System;
using System.Xml.Serialization;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Object implementing web regatta information.
    /// Contains information about a logical grouping of race sessions (races),
    /// one for each race start.
    /// </summary>
    public sealed class WebRegattaData
    {
        public sealed class RegattaMeta
        {
            public string name = string.Empty;
            public string startdate = string.Empty;
            public string comment = string.Empty;
            public string tags = string.Empty;
            public bool lockimage;
            public int rgid;
        }

        public sealed class RaceMeta
        {
            public int seq = 1;
            public string name = string.Empty;
            public string startutc = string.Empty;   // unix UTC_time
            public string endutc = string.Empty;     // unix UTC_time
            public int rgid;
            public int raceid;
            public int state;
            public int updateinterval;
            public int updatewindow;

            /// <summary>
            /// Int64.Parse throws FormatException on the default empty string, so call this only
            /// after startutc has been filled with a number.
            /// </summary>
            public DateTime GetStartUtc()
            {
                long ax = Int64.Parse(startutc);
                return ax.FromUxTimeUtc();
            }

            /// <summary>
            /// Same rule as GetStartUtc: endutc must hold a numeric value first.
            /// </summary>
            public DateTime GetEndUtc()
            {
                long ax = Int64.Parse(endutc);
                return ax.FromUxTimeUtc();
            }

            public override string ToString()
            {
                return name;
            }
        }

        public sealed class RegattaInfo
        {
            public RegattaMeta rgmeta;
            public RaceMeta[] races;

            /// <summary>
            /// Throws NullReferenceException if rgmeta has not been set.
            /// </summary>
            public override string ToString()
            {
                return rgmeta.name;
            }
        }

        public RegattaInfo[] regattas;
    }
}
