/*
 * Maps years, months and event names onto paths under the track root, lists those folders in
 * sorted order, and creates or deletes events and tracks. The track root uses the
 * SELNORA_DOCUMENTS environment variable when set, otherwise the Documents folder; the other
 * program folders sit under local application data. No path is cached: each folder property
 * combines and creates its path again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SelnoRa.Framework
{
    // The race library "My Tracks" (year "yyyy" / month "MMM" / event "ddd%d Name" folders, each event
    // holding Event.xml and its tracks) and the program's own folders. Folder properties end with a
    // separator and are created when first asked for.
    public static class TrackLibrary
    {
        private const string _eventDataFile = "Event.xml";
        /// <summary>
        /// The first three characters (backslash, slash, colon) are path separators and are
        /// replaced only for file names; the rest are always replaced.
        /// </summary>
        private const string _invalidChars = "\\/:*?\"<>|";

        public static string TrackRoot { get { return Folder(Environment.GetEnvironmentVariable("SELNORA_DOCUMENTS") ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Tracks"); } }
        public static string LoadedTracksDir { get { return Folder(TrackRoot, "Loaded Tracks"); } }
        public static string BackupDir { get { return Folder(AppDataDir, "Backup"); } }
        public static string ErrorDir { get { return Folder(AppDataDir, "Errors"); } }
        public static string LicenseDir { get { return Folder(AppDataDir, "License"); } }
        public static string InstallPath { get { return WithSeparator(AppDomain.CurrentDomain.BaseDirectory); } }

        private static string AppDataDir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelnoRa"); } }

        private static string Folder(string parent, string name)
        {
            string path = Path.Combine(parent, name);
            // CreateDirectory succeeds when the folder already exists, so every read of a folder
            // property may create it afresh.
            Directory.CreateDirectory(path);
            return WithSeparator(path);
        }

        private static string WithSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        private static string[] SubFolders(string path)
        {
            if (!Directory.Exists(path))
                return new string[0];
            return Directory.GetDirectories(path).Select(Path.GetFileName).ToArray();
        }

        public static string[] RootFolders()
        {
            int year;
            // Only four-digit numeric names count as years; for names of equal length made of
            // digits, ordinal order is numeric order.
            string[] years = SubFolders(TrackRoot).Where(y => y.Length == 4 && int.TryParse(y, out year)).ToArray();
            Array.Sort(years, StringComparer.Ordinal);
            return years;
        }

        // Months in calendar order.
        public static string[] SecondaryFolders(string year)
        {
            DateTime month;
            // Names are parsed as abbreviated month names in the current culture, so they must
            // match what CreateEventPath writes with ToString("MMM").
            return SubFolders(Path.Combine(TrackRoot, year))
                .Where(m => DateTime.TryParseExact(m, "MMM", null, DateTimeStyles.None, out month))
                .OrderBy(m => DateTime.ParseExact(m, "MMM", null).Month).ToArray();
        }

        public static string[] EventFolders(string year, string month)
        {
            string[] events = SubFolders(Path.Combine(TrackRoot, year, month));
            // Names are compared as text ignoring case, so folders named by EventFolderName sort
            // by day-name text rather than by date.
            Array.Sort(events, StringComparer.OrdinalIgnoreCase);
            return events;
        }

        public static string GetEventPath(string year, string month, string eventName)
        {
            return Path.Combine(TrackRoot, year, month, eventName);
        }

        public static string GetEventDataPath(string eventPath)
        {
            return Path.Combine(eventPath, _eventDataFile);
        }

        public static string GetEventDataPath(string year, string month, string eventName)
        {
            return GetEventDataPath(GetEventPath(year, month, eventName));
        }

        // nameContext is the event folder name.
        public static string CreateEventPath(DateTime startLocal, string nameContext)
        {
            // Year and month come from the local start, matching RootFolders and SecondaryFolders;
            // missing parent folders are created along with the event folder.
            string path = GetEventPath(startLocal.ToString("yyyy"), startLocal.ToString("MMM"), nameContext);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void DeleteEvent(string year, string month, string eventName)
        {
            DeleteEvent(GetEventPath(year, month, eventName));
        }

        public static void DeleteEvent(string eventPath)
        {
            // Recursive delete of the event folder and every file in it; a missing folder is
            // ignored.
            if (Directory.Exists(eventPath))
                Directory.Delete(eventPath, true);
        }

        public static void DeleteTrack(string trackPath)
        {
            File.Delete(trackPath);
        }

        public static string LoadedTrackPath(DateTime firstTime, string trackeeName)
        {
            // A timestamp prefix then the cleaned trackee name, so separators in the name become
            // underscores and cannot form subfolders.
            return Path.Combine(LoadedTracksDir, firstTime.ToString("yyyyMMdd_HHmmss") + "_" + ReplaceInvalidChars(trackeeName, '_', true) + ".csv");
        }

        // With fileName set, path separators are replaced as well.
        public static string ReplaceInvalidChars(string s, char repl, bool fileName)
        {
            char[] chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                int ix = _invalidChars.IndexOf(chars[i]);
                // Control characters and non-separator characters are always replaced. For
                // example, "a/b:c" stays as it is when fileName is false and becomes "a_b_c" when
                // it is true.
                if (chars[i] < ' ' || ix >= 3 || (ix >= 0 && fileName))
                    chars[i] = repl;
            }
            return new string(chars);
        }

        // The folder of an event starting at start (local time): its day, then its name, e.g. "Sat14 Gulf Rally".
        public static string EventFolderName(DateTime start, string name)
        {
            // The % keeps the final d a separate day-of-month specifier, so day 7 gives "7" with
            // no leading zero.
            return start.ToString("ddd%d") + " " + name;
        }

        // The name to give a new event starting at start, or "" when it is empty or already taken.
        public static string ValidateCandidateEventName(DateTime start, string name)
        {
            // Cleaning happens before the emptiness test, so a name of only spaces is rejected,
            // while invalid characters become underscores.
            name = ReplaceInvalidChars(name.Trim(), '_', true);
            if (name.Length == 0)
                return "";
            string folder = EventFolderName(start, name);
            // Compared ignoring case against the existing folders of the start's year and month,
            // so a name that differs only in case counts as taken.
            foreach (string existing in EventFolders(start.ToString("yyyy"), start.ToString("MMM")))
                if (string.Equals(existing, folder, StringComparison.OrdinalIgnoreCase))
                    return "";
            return name;
        }

        // Copies a licence file into the licence folder. Its format is not part of this project: Register reads none.
        public static void InstallLicense(string licFilePath)
        {
            // Overwrites any file of the same name already in the licence folder.
            File.Copy(licFilePath, Path.Combine(LicenseDir, Path.GetFileName(licFilePath)), true);
        }
    }
}
