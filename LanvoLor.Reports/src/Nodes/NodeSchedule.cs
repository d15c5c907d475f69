/*
 * Collects passing minutes, grouped by hour, for one node and line pair. AddPassingTime appends a
 * minute to the bucket for its hour and creates the bucket on first use. GetPassingsTime returns
 * one hour's minutes sorted, and GetMinHour and GetMaxHour scan the buckets to find the hour
 * range.
 */
using System.Collections.Generic;
using LanvoLor.Domain.Network;

namespace LanvoLor.Reports.Nodes
{
    public class NodeSchedule
    {
        #region -- Properties --

        private List<PassingsTimeForHour> _times;

        public Node Node { get; set; }

        public Line Line { get; set; }

        public List<PassingsTimeForHour> PassingsTimeForHours
        {
            get { return _times; }
            set { _times = value; }
        }

        #endregion

        #region -- Constructor --

        public NodeSchedule()
        {
            _times = new List<PassingsTimeForHour>();
        }

        #endregion

        #region -- Class Methods --

        public int GetMinHour()
        {
            // An empty schedule returns int.MaxValue here and int.MinValue from GetMaxHour, so the
            // minimum comes out greater than the maximum.
            int min = int.MaxValue;
            foreach (PassingsTimeForHour t in _times)
            {
                if (min > t.Hour)
                {
                    min = t.Hour;
                }
            }
            return min;
        }

        public int GetMaxHour()
        {
            int max = int.MinValue;
            foreach (PassingsTimeForHour t in _times)
            {
                if (max < t.Hour)
                {
                    max = t.Hour;
                }
            }
            return max;
        }

        public bool Verify(Node node, Line line)
        {
            if (Node == node && Line == line)
            {
                return true;
            }
            return false;
        }

        public void AddPassingTime(int hour, int min)
        {
            bool found = false;
            // The loop keeps going after a match, so if the setter supplied two buckets with the
            // same hour, the minute goes into both. Repeated minutes are kept.
            foreach (PassingsTimeForHour t in _times)
            {
                if (t.Hour == hour)
                {
                    t.PassingsTime.Add(min);
                    found = true;
                }
            }
            if (!found)
            {
                var passings = new PassingsTimeForHour {Hour = hour};
                passings.PassingsTime.Add(min);
                _times.Add(passings);
            }
        }

        public List<int> GetPassingsTime(int hour)
        {
            foreach (PassingsTimeForHour t in _times)
            {
                if (t.Hour == hour)
                {
                    // Sorts in place and returns the stored list itself, so any change the caller
                    // makes affects the schedule. An hour with no bucket yields null.
                    t.PassingsTime.Sort();
                    return t.PassingsTime;
                }
            }
            return null;
        }

        #endregion
    }
}
