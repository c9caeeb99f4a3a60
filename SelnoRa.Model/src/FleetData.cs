/*
 * Holds one fleet's name, start offset and course, a string array, and orders fleets by start
 * offset alone.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class FleetData : IComparable<FleetData>
    {
        #region private members
        private string _name;
        private TimeSpan _startOffset;
        private string[] _course;
        #endregion

        #region Creation
        public FleetData(string name, TimeSpan startOffset, string[] course)
        {
            _name = name;
            _startOffset = startOffset;
            Course = course;
        }
        #endregion
        #region Public Properties
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string[] Course
        {
            get
            {
                return _course;
            }
            set
            {
                // Stores a shallow copy, so later changes to the caller's array leave this fleet
                // unchanged; the constructor goes through this setter too, and null stays null.
                _course = value == null ? null : (string[])value.Clone();
            }
        }
        public TimeSpan StartOffset
        {
            get
            {
                return _startOffset;
            }
            set
            {
                _startOffset = value;
            }
        }

        #endregion

        #region IComparable<FleetData> Members

        /// <summary>
        /// Earlier start offsets sort first; name and course play no part, and other must not be
        /// null because its field is read directly.
        /// </summary>
        public int CompareTo(FleetData other)
        {
            if (_startOffset < other._startOffset)
            {
                return -1;
            }
            else if (_startOffset == other._startOffset)
            {
                return 0;
            }
            return 1;
        }

        #endregion
    }
}
