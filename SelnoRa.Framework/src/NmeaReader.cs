/*
 * Turns NMEA lines into fix builders owned by the caller: Read applies each decoded sentence to
 * the builder it is given, and passing a different builder object is what resets the per-fix
 * state, so the caller swaps builders after each NewLogRecordEvent. Between calls the reader keeps
 * a held sentence, the last fired builder and the time of the fix in progress. PTTAC sets the
 * name, details and colour, and PTTCD defines a custom stat in StatDictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelnoRa.Framework
{
    public delegate void NewLogRecordDelegate(LogRecordBuilder record);

    // Reads NMEA text line by line into the caller's builder. An RMC sentence completes a fix and
    // fires NewLogRecordEvent; stat lines ($PTTCS) after it and sentences of the same time still go
    // to that fix. Without RMC, a timed sentence (GGA) of another time ends the fix: it fires the event
    // and is kept until the next Read puts it into the new builder. Also reads $PTTAC and $PTTCD.
    public class NmeaReader
    {
        public event NewLogRecordDelegate NewLogRecordEvent;

        public string Name { get; private set; }
        public string Details { get; private set; }
        public string Color { get; private set; }

        /// <summary>
        /// A time sentence that ended the previous fix, replayed at the start of the next Read.
        /// </summary>
        private string _heldType;
        private string[] _heldFields;
        private LogRecordBuilder _builder;
        /// <summary>
        /// The builder an RMC just completed; stats and same-time sentences that follow go to it or
        /// are ignored.
        /// </summary>
        private LogRecordBuilder _fired;
        private bool _hasTime;
        private DateTime _time;

        public void Read(string line, ref DateTime timeReference, LogRecordBuilder current)
        {
            // A new builder object starts a fresh fix with no time yet.
            if (current != _builder)
            {
                _builder = current;
                _hasTime = false;
            }
            // The held sentence goes in before the new line, so it dates the new fix first.
            if (_heldType != null)
            {
                string type = _heldType;
                _heldType = null;
                Apply(type, _heldFields, ref timeReference);
            }
            string sentenceType;
            string[] fields;
            if (NmeaCoder.Decode(ref line, out sentenceType, out fields))
                Apply(sentenceType, fields, ref timeReference);
        }

        private void Apply(string type, string[] fields, ref DateTime timeReference)
        {
            if (type == "PTTAC" && fields.Length >= 3)
            {
                Name = fields[0];
                Details = fields[1];
                Color = fields[2];
            }
            else if (type == "PTTCD" && fields.Length >= 9)
            {
                NumberFormatInfo nf = TtMath.NumberFormat;
                StatDictionary.DefineCustomStat(fields[0], fields[1], fields[2], int.Parse(fields[3], nf), int.Parse(fields[4], nf),
                    int.Parse(fields[5], nf), fields[6], fields[7], double.Parse(fields[8], nf));
            }
            else if (type == "PTTCS" && fields.Length >= 1)
            {
                // Before any time sentence of the next fix, stats belong to the fix an RMC just
                // fired.
                LogRecordBuilder target = !_hasTime && _fired != null ? _fired : _builder;
                int i = 1;
                foreach (StatDictionary.StatDef def in StatDictionary.ListCustomStats(true))
                {
                    // Values map in order to the custom stats with the tag's name; an empty value
                    // is skipped but still uses its slot, and stats left over when the fields run
                    // out get nothing.
                    if (def.TagName != fields[0] || i >= fields.Length)
                        continue;
                    if (fields[i].Length > 0)
                        target.SetValue(def.Key, TtMath.ParseDouble(fields[i]));
                    i++;
                }
            }
            else if (type.Length == 5 && (type.EndsWith("RMC") || type.EndsWith("GGA")))
            {
                DateTime utc;
                // RMC passes its fields for their date; GGA uses the reference. A time that fails
                // to parse drops the sentence.
                if (!ReadTime(type.EndsWith("RMC") ? fields : null, fields.Length > 0 ? fields[0] : "", timeReference, out utc))
                    return;
                // E.g. an RMC fires 12:00:01 and a GGA of 12:00:01 follows: it describes the same
                // fix and is ignored.
                if (!_hasTime && _fired != null && utc == _time)
                    return;
                if (_hasTime && utc != _time)
                {
                    // A new fix: the finished one goes out, this sentence waits for the next builder.
                    _heldType = type;
                    _heldFields = fields;
                    _hasTime = false;
                    NewLogRecordDelegate handler = NewLogRecordEvent;
                    if (handler != null)
                        handler(_builder);
                    return;
                }
                _hasTime = true;
                _time = utc;
                // The reference moves with each fix, so later GGA sentences take their date from
                // it.
                timeReference = utc;
                _builder.utc = utc;
                _fired = null;
                if (type.EndsWith("GGA"))
                {
                    ApplyGga(fields);
                    return;
                }
                ApplyRmc(fields);
                // RMC completes the fix at once; clearing _hasTime lets a following same-time
                // sentence be recognised and ignored.
                _fired = _builder;
                _hasTime = false;
                NewLogRecordDelegate done = NewLogRecordEvent;
                if (done != null)
                    done(_builder);
            }
        }

        // RMC carries its own date; GGA takes the reference date, a day on if the time went back past midnight.
        private static bool ReadTime(string[] rmcFields, string time, DateTime timeReference, out DateTime utc)
        {
            utc = DateTime.MinValue;
            TimeSpan tod;
            if (time.Length < 6 || !TimeSpan.TryParseExact(time.Substring(0, 6), "hhmmss", TtMath.DateTimeFormat, out tod))
                return false;
            double fraction;
            // Digits after the seconds are a fraction, e.g. 123519.50 gives 12:35:19.500.
            if (time.Length > 6 && double.TryParse("0" + time.Substring(6), NumberStyles.Float, TtMath.NumberFormat, out fraction))
                tod = tod.Add(TimeSpan.FromMilliseconds(Math.Round(fraction * 1000)));
            DateTime date;
            if (rmcFields != null && rmcFields.Length > 8
                && DateTime.TryParseExact(rmcFields[8], "ddMMyy", TtMath.DateTimeFormat, DateTimeStyles.None, out date))
            {
                utc = DateTime.SpecifyKind(date.Date + tod, DateTimeKind.Utc);
                return true;
            }
            utc = DateTime.SpecifyKind(timeReference.Date + tod, DateTimeKind.Utc);
            // More than 12 hours back means midnight passed: a reference of 23:59:58 and a time of
            // 000001 give 00:00:01 of the next day.
            if (utc < DateTime.SpecifyKind(timeReference, DateTimeKind.Utc).AddHours(-12))
                utc = utc.AddDays(1);
            return true;
        }

        private void ApplyRmc(string[] f)
        {
            if (f.Length < 8)
                return;
            // Status A marks a usable fix; the RMC speed is in knots and is converted here, and
            // the course is in degrees.
            _builder.ValidCode = f[1] == "A" ? LogRecord.Valid.SPS : LogRecord.Valid.Invalid;
            ApplyPosition(f[2], f[3], f[4], f[5]);
            if (f[6].Length > 0)
                _builder.speed = TtMath.SpeedKmh(TtMath.ParseDouble(f[6]));
            if (f[7].Length > 0)
                _builder.Bearing = TtMath.ParseDouble(f[7]);
        }

        private void ApplyGga(string[] f)
        {
            if (f.Length < 6)
                return;
            ApplyPosition(f[1], f[2], f[3], f[4]);
            // Quality 0 marks no fix; otherwise a valid code already set, e.g. by RMC, is kept,
            // and an invalid one becomes DGPS for 2 or SPS for other values.
            if (f[5] == "0")
                _builder.ValidCode = LogRecord.Valid.Invalid;
            else if (!_builder.IsValid)
                _builder.ValidCode = f[5] == "2" ? LogRecord.Valid.DGPS : LogRecord.Valid.SPS;
        }

        private void ApplyPosition(string lat, string ns, string lon, string ew)
        {
            // Short or empty fields leave the old position.
            if (lat.Length < 4 || lon.Length < 5)
                return;
            _builder.lat = ParsePosition(lat, 2) * (ns == "S" ? -1 : 1);
            _builder.lon = ParsePosition(lon, 3) * (ew == "W" ? -1 : 1);
        }

        private static double ParsePosition(string text, int degDigits)
        {
            // Degrees then minutes: e.g. 4807.038 with two degree digits gives 48 + 7.038 / 60 =
            // 48.1173.
            return TtMath.ParseDouble(text.Substring(0, degDigits)) + TtMath.ParseDouble(text.Substring(degDigits)) / 60.0;
        }
    }
}
