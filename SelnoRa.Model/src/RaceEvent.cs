/*
 * Models a timestamped flag signal for a fleet with value equality over all four fields, plus
 * string constants for event keys, actions and signal names.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// A race-committee flag signal; equal events are the same signal, so a list keeps it once.
    /// </summary>
    public class RaceEvent
    {
        public DateTime Utc;
        public string Action;
        public string Fleet;
        public string Signal;

        public RaceEvent(DateTime utc, string action, string fleet, string signal)
        {
            Utc = utc;
            Action = action;
            Fleet = fleet;
            Signal = signal;
        }

        public override bool Equals(object obj)
        {
            RaceEvent other = obj as RaceEvent;
            // String == compares by value, so two nulls match; DateTime == compares ticks only,
            // ignoring Kind.
            return other != null && Utc == other.Utc && Action == other.Action && Fleet == other.Fleet && Signal == other.Signal;
        }

        public override int GetHashCode()
        {
            // Action is left out and nulls hash as empty, so events differing only in Action
            // collide, but equal events still hash alike.
            return Utc.GetHashCode() ^ (Signal ?? "").GetHashCode() ^ (Fleet ?? "").GetHashCode();
        }
    }

    public static class RaceEventKeys {
        public const string Type = "type";
        public const string Text = "text";
    }

    public static class RaceEventActions
    {
        public const string Raise = "Raise";
        public const string Lower = "Lower";
        /// <summary>
        /// Empty, not null: Equals treats an empty Action and a null one as different.
        /// </summary>
        public const string None = "";
    }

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
