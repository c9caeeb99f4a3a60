/*
 * Keeps an array of leg boundary indexes. The constructor pre-fills it, and Add then overwrites
 * slots from the first onward in call order. Once the pre-filled slots are used up, Add grows the
 * array by one slot per call. Clear only rewinds the write position, so the next Add starts again
 * at slot 0 without erasing stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoRa.Framework;

namespace SelnoRa.Model {
    public class LegData {
        private int[] _legs;
        private int _currentLeg;

        /// <summary>
        /// Slot 0 gets firstIndex and every other slot gets lastIndex; for example numLegs 3,
        /// firstIndex 5 and lastIndex 90 give [5, 90, 90]. A _currentLeg of -1 means nothing has
        /// been added yet.
        /// </summary>
        public LegData(int numLegs, int firstIndex, int lastIndex) {
            _currentLeg = -1;
            _legs = new int[numLegs];
            if(numLegs > 0) {
                _legs[0] = firstIndex;
                for(int leg = 1; leg < numLegs; ++leg) {
                    _legs[leg] = lastIndex;
                }
            }
        }

        public void Add(int index) {
            // An index lower than the last one added is dropped, so indexes written by Add stay
            // non-decreasing.
            if((_currentLeg != -1) && (_legs[_currentLeg] > index))       /* Ignore submarker indexes */
                return;
            if(++_currentLeg < _legs.Length)
                _legs[_currentLeg] = index;
            else {
                int[] moreLegs = new int[_currentLeg + 1];
                TtUtils.ArrayCopy(_legs, moreLegs, _legs.Length);
                moreLegs[_currentLeg] = index;
                _legs = moreLegs;
            }
        }

        public bool Contains(int index) {
            return _legs.Contains(index);
        }

        public void Sort() {
            List<int> unsorted = new List<int>(_legs);
            unsorted.Sort();
            _legs = unsorted.ToArray();
        }

        public int firstLeg {
            get { return (_legs.Length > 0) ? _legs[0] : 0; }
        }

        public int NextLeg {
            get { return _currentLeg + 1; }
        }

        public int lastLeg {
            get { return (_legs.Length > 0) ? _legs[_legs.Length - 1] : 0; }
        }

        public int Count {
            get { return _legs.Length; }
        }

        public int this[int ix] {
            get { return _legs[ix]; }
            set { _legs[ix] = value; }
        }

        public void Clear() {
            _currentLeg = -1;
        }
    }
}
