/*
 * Keeps stat definitions in a list, which sets their order, and in a key map for lookup; both are
 * static and guarded by one lock on the list. DefineStat adds a stat only once, while
 * DefineCustomStat replaces any definition with the same key. Lookups go by key or by tag name and
 * index. The StatDef objects handed out are the stored instances, not copies.
 */
using System.Collections.Generic;

namespace SelnoRa.Framework
{
    // Registry of the custom statistics that log records may carry beyond position and time.
    public class StatDictionary
    {
        public class StatDef
        {
            public string Key { get; set; }
            public string Name { get; set; }
            public string TagName { get; set; }
            public int TagIndex { get; set; }
            public int DateIndex { get; set; }
            public int TimeIndex { get; set; }
            public string Units { get; set; }
            public string Format { get; set; }
            public double DefaultValue { get; set; }
            /// <summary>
            /// Example: Name Speed with Units kn gives "Speed (kn)"; empty Units gives the name
            /// alone.
            /// </summary>
            public string LongName { get { return string.IsNullOrEmpty(Units) ? Name : Name + " (" + Units + ")"; } }
        }

        private static readonly List<StatDef> _defs = new List<StatDef>();
        private static readonly Dictionary<string, StatDef> _byKey = new Dictionary<string, StatDef>();

        // Defines a stat once; later calls with the same key do nothing.
        public static void DefineStat(string key, string name, string units, string format, double defaultValue)
        {
            lock (_defs)
            {
                if (!_byKey.ContainsKey(key))
                    Add(new StatDef { Key = key, Name = name, TagName = key.Replace(' ', '_'), Units = units, Format = format, DefaultValue = defaultValue });
            }
        }

        public static void DefineCustomStat(string key, string name, string tagName, int tagIndex, int dateIndex, int timeIndex, string units, string format, double defaultValue)
        {
            lock (_defs)
            {
                StatDef old;
                if (_byKey.TryGetValue(key, out old))
                    _defs.Remove(old);
                Add(new StatDef { Key = key, Name = name, TagName = tagName, TagIndex = tagIndex, DateIndex = dateIndex, TimeIndex = timeIndex, Units = units, Format = format, DefaultValue = defaultValue });
            }
        }

        /// <summary>
        /// Callers must hold the lock on _defs.
        /// </summary>
        private static void Add(StatDef def)
        {
            _defs.Add(def);
            _byKey[def.Key] = def;
        }

        public static bool Defined(string key)
        {
            lock (_defs)
                return _byKey.ContainsKey(key);
        }

        internal static StatDef Find(string key)
        {
            StatDef def;
            lock (_defs)
                return _byKey.TryGetValue(key, out def) ? def : null;
        }

        /// <summary>
        /// Returns the first match in list order, and def is left unchanged when nothing matches.
        /// </summary>
        public static bool FindTag(string tagName, int tagIndex, ref StatDef def)
        {
            lock (_defs)
                foreach (StatDef d in _defs)
                    if (d.TagName == tagName && d.TagIndex == tagIndex)
                    {
                        def = d;
                        return true;
                    }
            return false;
        }

        // Every defined stat, for export and for sample files alike.
        public static IEnumerable<StatDef> ListCustomStats(bool forExport)
        {
            lock (_defs)
                return new List<StatDef>(_defs);
        }

        public static string FormatValue(StatDef def, double value)
        {
            return value.ToString(def.Format, TtMath.NumberFormat);
        }
    }
}
