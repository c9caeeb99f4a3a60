using System;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Key names for the fields of a race event.
    /// </summary>
    public static class RaceEventKeys {
        public const string Type = "type";
        public const string Text = "text";
    }

    public static class RaceEventActions
    {
        public const string Raise = "Raise";
        public const string Lower = "Lower";
        /// <summary>
        /// The empty string stands for an event that neither raises nor lowers a flag.
        /// </summary>
        public const string None = "";
    }

    /// <summary>
    /// Signal names are stored as plain strings, so they must match exactly, case included.
    /// </summary>
    public static class RaceEventSignals {
        public const string Watch = "Watch";
        public const string Warning = "Warning";
        public const string Prep = "Prep";
        public const string GeneralRecall = "GeneralRecall";
        public const string Postpone = "Postpone";
        public const string Abandon = "Abandon";
        public const string Alert = "Alert";
    }

}
