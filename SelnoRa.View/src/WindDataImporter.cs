/*
 * Lets the user pick a CSV of wind readings and loads them into an event's wind record. Headers
 * are matched case-insensitively to find the time, bearing and optional speed columns. Each row's
 * time of day is moved onto the event's start date and stored as UTC, together with the bearing
 * and a speed in km/h. The return value is the number of rows stored, or 0 if the user cancels or
 * the headers are unusable. The folder last chosen is kept in a static field, so every importer in
 * the process opens there next time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    public class WindDataImporter
    {
        private EventData _eventData;
        /// <summary>
        /// Starts in the user's Personal folder and is updated after each successful file choice.
        /// </summary>
        private static string _windDataLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public WindDataImporter(EventData ed)
        {
            _eventData = ed;
        }

        public int ImportWindData()
        {
            using (OpenFileDialog openDlg = new OpenFileDialog())
            {
                openDlg.InitialDirectory = _windDataLocation;
                openDlg.Filter = "CSV files|*.csv";
                openDlg.Title = "Select a CSV file containing Wind Data";
                openDlg.CheckPathExists = true;
                if (openDlg.ShowDialog() != DialogResult.OK)
                    return 0;

                _windDataLocation = Path.GetDirectoryName(openDlg.FileName);
                CsvReaderHelper reader = new CsvReaderHelper(openDlg.FileName);

                int timeColumn = -1;
                int utcColumn = -1;
                int bearingColumn = -1;
                int kmhColumn = -1;
                int knotsColumn = -1;

                // If a header name appears more than once, the last column with that name wins.
                // SPEED and SPEEDKMH both fill the km/h slot.
                for (int i = 0; i < reader.Headers.Count; ++i)
                {
                    switch (reader.Headers[i].ToUpperInvariant())
                    {
                        case "TIME":
                            timeColumn = i;
                            break;
                        case "UTC":
                            utcColumn = i;
                            break;
                        case "BEARING":
                            bearingColumn = i;
                            break;
                        case "SPEEDKMH":
                        case "SPEED":
                            kmhColumn = i;
                            break;
                        case "SPEEDKNOTS":
                            knotsColumn = i;
                            break;
                        default:
                            break;
                    }
                }

                // Requires at least two columns, a TIME or UTC column, and a BEARING column. Speed
                // columns are optional.
                if (reader.Headers.Count < 2 || (timeColumn == -1 && utcColumn == -1) || bearingColumn == -1)
                {
                    ShowHelpMessage();
                    return 0;
                }

                int recordCount = 0;

                foreach (List<string> record in reader.Data)
                {
                    DateTime time;
                    // When both TIME and UTC columns exist, TIME is used. A row whose time does
                    // not parse is skipped and not counted.
                    if (timeColumn != -1)
                    {
                        if (!DateTime.TryParse(record[timeColumn], TtMath.DateTimeFormat, DateTimeStyles.AssumeLocal, out time))
                            continue;
                    }
                    else
                    {
                        if (!DateTime.TryParse(record[utcColumn], TtMath.DateTimeFormat, DateTimeStyles.AssumeUniversal, out time))
                            continue;
                        else
                            time = time.ToLocalTime();
                    }

                    // Only the time of day from the file is kept, so a date in the file is
                    // ignored. For example, a UTC value of 13:30 read on a machine one hour ahead
                    // of UTC becomes 14:30 local, is placed on the event's start date, and is
                    // stored as 13:30 UTC on that date.
                    time = _eventData.StartLocalTime.Date + time.TimeOfDay;
                    time = time.ToUniversalTime();
                    double bearing = TtMath.ParseDouble(record[bearingColumn]);
                    ++recordCount;
                    // Stays -1 when the file has no speed column, and the (int) cast keeps it as
                    // -1 when passed to SetWind. km/h is preferred when both speed columns are
                    // present.
                    double speed = -1;
                    if (kmhColumn != -1)
                    {
                        speed = TtMath.ParseDouble(record[kmhColumn]);
                    }
                    else if (knotsColumn != -1)
                    {
                        double knots = TtMath.ParseDouble(record[knotsColumn]);
                        speed = TtMath.SpeedKmh(knots);
                    }
                    // The casts truncate toward zero, so a bearing of 247.9 is stored as 247.
                    _eventData.Wind.SetWind(time, (int)bearing, (int)speed);
                }

                // Compares the number of stored rows with the total row count, so the message also
                // shows how many rows were skipped.
                MessageBox.Show(recordCount + " wind records of " + reader.Data.Length + " have been successfully imported into event " + _eventData.NameContext);
                return recordCount;
            }
        }

        /// <summary>
        /// Called only when the header check fails. It lists the accepted column names for the
        /// user.
        /// </summary>
        void ShowHelpMessage()
        {
            MessageBox.Show ("The WindData CSV file must contain comma separated column entries headed TIME (or UTC) and BEARING.\n" +
                "Time data must be time in format HH:MM or HH:MM:SS.  Bearing data must be numeric degrees.\n" +
                "Wind speed may also be supplied, in columns headed SPEEDKMH, or SPEEDKNOTS", 
                "Invalid WindData File", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
