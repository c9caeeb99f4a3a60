using System;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    // Remembers estimated wind speed and direction, used to display average bearing when viewing telemetry
    // history.
    public class WindData : XmlDelegate
    {
        /// <summary>
        /// One wind estimate, stored as an offset from the reference time. Speed is kept in whole
        /// metres per hour and capped at 200000, which is 200 km/h.
        /// </summary>
        public class WindEntry
        {
            public TimeSpan TimeOffset;
            public int Bearing;
            private int _speedMtrph;
            public WindEntry(TimeSpan timeOffset, int bearing , double speedKmh)
            {
                TimeOffset = timeOffset;
                Bearing = bearing;
                // The cast truncates, so 12.3456 km/h is stored as 12345 and read back as 12.345.
                // A speed of -1 is stored as -1000 and reads back as -1.0.
                _speedMtrph = (int)Math.Min(1000.0 * speedKmh, 200000);
            }
            public WindEntry Clone()
            {
                return new WindEntry(TimeOffset , Bearing , SpeedKmh);
            }
            public double SpeedKmh
            {
                get { return _speedMtrph / 1000.0; }
                set { _speedMtrph = (int)Math.Min(1000.0 * value, 200000);  }
            }
        }
        private DateTime _referenceTime;
        /// <summary>
        /// -1 means no speed has been set; the getter returns 0 for any value of 0 or below.
        /// </summary>
        private int _speedMtrph = -1;
        /// <summary>
        /// -1 means no bearing has been nominated.
        /// </summary>
        private int _nominatedBearing = -1;
        private List<WindEntry> _data = new List<WindEntry>();
        // Running average of estimated wind in initial race leg(s) to identify natural lift to first mark
        private int _estimateCount = 0;
        private double _estimateSinTotal = 0;
        private double _estimateCosTotal = 0;

        private static WindEntry _emptyWindEntry;

        public static WindEntry EmptyWindEntry { get { return _emptyWindEntry; } }

        static WindData()
        {
            // Bearing -1 and speed -1 mark the entry as holding no wind.
            _emptyWindEntry = new WindEntry(TimeSpan.FromSeconds(0.0), -1, -1.0);
        }

        public WindData(DateTime referenceTime)
        {
            _referenceTime = referenceTime;
        }

        public void Restore(StreamingXmlReader xr)
        {
            if ( xr.CurrentElement != "Wind" )
            {
                throw new InvalidOperationException("Cannot restore WindData from " + xr.CurrentElement + " tag");
            }
            // This may get called more than once (and so use the latest values), so clear first.
            _data.Clear();

            xr.RegisterAndUseDelegate(this, "Wind");
        }

        public void UpdateReferenceTime(DateTime referenceTime)
        {
            // Moving the reference time shifts every offset by the same amount in the other
            // direction, so each absolute time stays the same.
            TimeSpan adjustment = referenceTime.Subtract( _referenceTime );
            for (int i = 0; i < _data.Count; i++)
            {
                _data[i].TimeOffset -= adjustment;
            }
            _referenceTime = referenceTime;
        }

        /// <summary>
        /// Wind at the start of the current track being displayed. This is noted using SetWind(), but only following
        /// a change in direction, so may not be known.  Note that this is normal in GPS-speed-derived data and
        /// should be inferred from a subsequent change in bearing.  The result if this fails, is to just take the
        /// wind as stable after the first interval.
        /// Estimated wind is used for the first entry of the table when the user selects to view only one entry:
        /// Every other entry shows a change, but the first entry has nothing by which to infer a change of bearing.
        /// </summary>
        public int EstimatedBearing
        {
            // The order of priority is the first recorded entry, then the running average, then
            // the nominated bearing. The running average is a circular mean, so bearings either side
            // of north, such as 350 and 10, average to 0.
            get { return (_data.Count > 0) ? _data[0].Bearing : (_estimateCount == 0) ? _nominatedBearing : CircularMeanBearing(); }
            set
            {
                // Discount -1 since this comes from initializing the TrackData record for the first leg.
                if (value != -1)
                {
                    _estimateCount++;
                    _estimateSinTotal += Math.Sin(TtMath.DegreesToRadians(value));
                    _estimateCosTotal += Math.Cos(TtMath.DegreesToRadians(value));
                }
            }
        }

        public bool EstimateAvailable { get { return _estimateCount > 0 || _data.Count > 0; } }

        public int NominatedBearing
        {
            get { return _nominatedBearing; }
            set
            {
                // Negative values other than -1 are ignored and leave the current value.
                if (value == -1)    // Clear
                {
                    _nominatedBearing = -1;
                }
                else if (value >= 0 )
                {
                    // Bearings are wrapped, so 370 is stored as 10.
                    _nominatedBearing = value % 360;
                }
            }
        }

        public double SpeedKmh
        {
            get { return (_speedMtrph <= 0) ? 0 : _speedMtrph / 1000.0; }
            set { _speedMtrph = (int)Math.Min(1000.0 * value, 200000);  }
        }

        public WindEntry[] ListWindEntries()
        {
            WindEntry[] windEntries = new WindEntry[_data.Count];
            for (int i = 0; i < _data.Count; i++)
            {
                // Copies are returned so callers cannot change the stored entries.
                windEntries[i] = _data[i].Clone();
            }
            return windEntries;
        }

        public int CountWindEntries { get { return _data.Count; } }

        public void ClearWindEntries()
        {
            _data.Clear();
        }

        public void ClearWindEntry(int index)
        {
            if ( index >= 0 && index < _data.Count )
            {
                _data.RemoveAt(index);
            }
        }

        public bool SetWind(DateTime time, int bearing , double speedKmh)
        {
            TimeSpan offset = time.Subtract(_referenceTime);
            // Entries more than an hour before the reference time are rejected and return false.
            if (offset.TotalSeconds < -1*60*60 ) // More than an hour before the reference time?
            {
                return false;
            }
            var entry = new WindEntry(offset, bearing , speedKmh);
            // The list is kept sorted by offset. A new entry within 60 seconds of an existing one
            // replaces it, so there is at most one entry per minute.
            for (int i = 0; i < _data.Count; i++)
            {
                if (OffsetsAreEquivalent(offset, _data[i].TimeOffset, 60))
                {
                    _data[i] = entry;   // Replace
                    return true;
                }
                // Is this the right place to insert?
                if (offset < _data[i].TimeOffset)
                {
                    _data.Insert(i, entry);
                    return true;
                }
            }
            _data.Add(entry);
            return true;
        }

        private bool OffsetsAreEquivalent(TimeSpan offset1, TimeSpan offset2, int toleranceSec)
        {
            return Math.Abs((offset1 - offset2).TotalSeconds) < toleranceSec;
        }

        private int CircularMeanBearing()
        {
            return TtMath.AddAngles((int)Math.Round(TtMath.RadiansToDegrees(Math.Atan2(_estimateSinTotal, _estimateCosTotal))), 0);
        }

        public WindEntry GetWind(DateTime time)
        {
            if (_data.Count != 0)
            {
                TimeSpan offset = time.Subtract(_referenceTime);
                int count = _data.Count;
                while( count > 0 )
                {
                    count--;
                    // The search runs from the latest entry. When no entry is early enough, entry
                    // 0 is used only if no estimated bearing exists.
                    if ((offset >= _data[count].TimeOffset) || ( count == 0 && EstimatedBearing == -1))
                    {
                        // This is a copy of the stored entry, so the speed filled in below is
                        // not written into the list.
                        WindEntry rr = _data[count].Clone();
                        if (rr.SpeedKmh <= 0)
                        {
                            // Wind speed may be unknown for an entry, e.g. for the first leg of a course.
                            // Instead of 0.0, take the latest wind speed in this case.
                            rr.SpeedKmh = SpeedKmh;
                        }
                        return rr;
                    }
                }
            }
            // Without a usable entry, the wind is built from the estimated bearing and the overall
            // speed.
            return new WindEntry(new TimeSpan(0), EstimatedBearing, SpeedKmh);
        }

        /// <summary>
        /// Prepare a Wind element for adding within TTX
        /// </summary>
        /// <param name="xw">TTX TrackDataList file</param>
        /// 
        public void Save(StreamingXmlWriter xw)
        {
            // Nothing is saved when there are no entries, no speed and no bearing, so Restore only
            // runs when a Wind element exists.
            if (_data.Count == 0 && _speedMtrph <= 0 && _nominatedBearing == -1)
            {
                return;
            }
            xw.WriteStartElement("Wind");
            // The reference time is formatted with a literal Z, without converting it to UTC
            // first.
            xw.WriteAttributeString("RefTime", _referenceTime.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat));
            if ( _speedMtrph > 0 )
            {
                // The speed is written with the current culture, while reading uses
                // TtMath.ParseDouble, so the two may format numbers differently.
                xw.WriteAttributeString( "SpeedKmh" , SpeedKmh.ToString());
            }
            if (_nominatedBearing != -1)
            {
                xw.WriteAttributeString("NominatedBearing", _nominatedBearing.ToString());
            }
            foreach (WindEntry entry in _data)
            {
                xw.WriteStartElement("Entry");
                xw.WriteAttributeString("Offset", entry.TimeOffset.TotalSeconds.ToString());
                // Entries with unknown speed leave out the attribute and read back as speed 0.
                if ( entry.SpeedKmh != -1.0 )
                {
                    xw.WriteAttributeString("SpeedKmh", entry.SpeedKmh.ToString());
                }
                xw.WriteValue( entry.Bearing.ToString() );
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }

        #region XmlDelegate
        public void ReadXmlStartElement(string elementName, Dictionary<String, String> attributes, StreamingXmlReader reader)
        {
            if (elementName == "Wind")
            {
                if (attributes.ContainsKey("RefTime"))
                {
                    string referenceTimeStr = attributes["RefTime"];
                    _referenceTime = DateUtils.DateFromDateTimeString(referenceTimeStr);
                }
                if (attributes.ContainsKey("SpeedKmh"))
                {
                    string speedStr = attributes["SpeedKmh"];
                    SpeedKmh = TtMath.ParseDouble(speedStr);
                }
                if (attributes.ContainsKey("NominatedBearing"))
                {
                    int b = -1;
                    // An unreadable value sets b to 0, which nominates bearing 0; it does not
                    // clear the bearing.
                    Int32.TryParse(attributes["NominatedBearing"], out b);
                    NominatedBearing = b;
                }
            }
        }

        public void ReadXmlEndElement( string elementName , string content , StreamingXmlReader reader)
        {
            if (elementName == "Entry")
            {
                int bearing = 0;
                double speedKmh = 0;
                TimeSpan timeOffset = TimeSpan.FromSeconds(0);
                if (reader.CurrentAttributes.ContainsKey("Offset"))
                {
                    double offset = TtMath.ParseDouble(reader.CurrentAttributes["Offset"]);
                    // Offsets too large to be seconds are taken as ticks.
                    if (Math.Abs(offset) > TimeSpan.TicksPerSecond)
                    {
                        // Some over-writing has been corrupting offsets, which are now overflowing the
                        // TimeSpan constructor:  Adjust.
                        offset /= TimeSpan.TicksPerSecond;
                    }
                    timeOffset = TimeSpan.FromSeconds(offset);
                }
                if (reader.CurrentAttributes.ContainsKey("SpeedKmh"))
                {
                    speedKmh = TtMath.ParseDouble(reader.CurrentAttributes["SpeedKmh"]);
                }
                // An entry whose content is not an integer bearing is dropped. Entries are
                // appended in file order, without the sorting and merging that SetWind does.
                if (Int32.TryParse(content, out bearing))
                {
                    var entry = new WindEntry(timeOffset , bearing, speedKmh);
                    _data.Add(entry);
                }
            }
        }
        #endregion
    }
}
