/*
 * Pairs a fleet name with its start time. WithStartTime and WithFleet return new entries instead
 * of changing fields. Comparison uses start time only, so sorting orders entries by start.
 */
using System;
using SelnoRa.Model;

namespace SelnoRa.View
{
    internal class StartEntry : IComparable<StartEntry>
    {
        private string _fleet;
        private DateTime _startTime;

		public StartEntry( string fleet, DateTime startTime )
		{
            _fleet = fleet;
            _startTime = startTime;
		}

		public string Name
		{
			get
			{
                return _fleet;
			}
		}

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
        }

        public StartEntry WithStartTime(DateTime start)
        {
            return new StartEntry(_fleet, start);
        }

        public StartEntry WithFleet(string fleet)
        {
            return new StartEntry(fleet, _startTime);
        }
      
        public override string ToString()
        {
            // Formats the time as 24-hour hours:minutes:seconds, for example 14:05:00 after the
            // fleet name.
            return String.Format("{0}:  {1:HH:mm:ss}", _fleet, _startTime);
        }

        /// <summary>
        /// Two fleets starting at the same moment compare equal, and a null argument throws when
        /// its field is read.
        /// </summary>
        public int CompareTo(StartEntry other)
        {
            return _startTime.CompareTo(other._startTime);
        }
    }
}
