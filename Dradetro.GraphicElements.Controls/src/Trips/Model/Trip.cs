/*
 * Holds a trip's passing times, colors and the ids that link it to duties and work blocks. Its
 * start and end times are worked out from the first and last active passing times rather than
 * stored. Every list starts empty, so a new trip can be queried without null checks.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Trips.Model
{
    public class Trip
    {
        #region Private Fields

        private List<WorkBlockTime> _workBlocksTimes;

        private List<int> _lineIds = new List<int>();

        #endregion Private Fields

        #region Constructors

        public Trip()
        {
            WorkBlocksTimes = new List<WorkBlockTime>();
            VehicleDutyIds = new List<int>();
            PassingTimes = new List<PassingTime>();
            IsVisible = true;
        }

        #endregion Constructors

        #region Public Properties

        public Brush DriverDutyColor { get; set; }

        /// <summary>
        /// Uses the last active passing time, or 0 if none is active; for times 100 (inactive),
        /// 120, 180 (active) and 200 (inactive), EndTime is 180.
        /// </summary>
        public int EndTime
        {
            get
            {
                var lastPassingTime = GetLastActivePassingTime();
                if (lastPassingTime != null)
                {
                    return lastPassingTime.Time;
                }
                return 0;
            }
        }

        public int Id { get; set; }

        public bool IsEmpty { get; set; }

        public bool IsStraightLine { get; set; }

        public List<PassingTime> PassingTimes { get; set; }

        /// <summary>
        /// Uses the first active passing time, or 0 if none is active; with the same example,
        /// StartTime is 120. An empty list also gives 0.
        /// </summary>
        public int StartTime
        {
            get
            {
                var firstPassingTime = GetFirstActivePassingTime();
                if (firstPassingTime != null)
                {
                    return firstPassingTime.Time;
                }
                return 0;
            }
        }

        public Brush VehicleDutyColor { get; set; }

        public Brush LineColor { get; set; }

        public List<int> VehicleDutyIds { get; set; }

        public List<WorkBlockTime> WorkBlocksTimes
        {
            get { return _workBlocksTimes; }
            set { _workBlocksTimes = value; }
        }

        public List<int> LineIds
        {
            get { return _lineIds; }
            set { _lineIds = value; }
        }

        public bool IsVisible { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Copies list references, not list contents, so both trips then share the same
        /// PassingTimes, WorkBlocksTimes and VehicleDutyIds lists. LineIds and IsVisible keep this
        /// instance's values.
        /// </summary>
        public void Copy(Trip trip)
        {
            Id = trip.Id;
            IsEmpty = trip.IsEmpty;
            IsStraightLine = trip.IsStraightLine;
            PassingTimes = trip.PassingTimes;
            DriverDutyColor = trip.DriverDutyColor;
            VehicleDutyColor = trip.VehicleDutyColor;
            LineColor = trip.LineColor;
            WorkBlocksTimes = trip.WorkBlocksTimes;
            VehicleDutyIds = trip.VehicleDutyIds;
        }

        public List<PassingTime> GetAllActivePassingTime()
        {
            // Returns a new list that holds the same PassingTime objects, in their original order.
            return PassingTimes.FindAll(o => o.IsActive);
        }

        public PassingTime GetFirstActivePassingTime()
        {
            return PassingTimes.Find(o => o.IsActive);
        }

        /// <summary>
        /// Returns -1 when no passing time is active; in the example above it returns 1.
        /// </summary>
        public int GetFirstActivePassingTimeIndex()
        {
            return PassingTimes.FindIndex(o => o.IsActive);
        }

        public PassingTime GetLastActivePassingTime()
        {
            return PassingTimes.FindLast(o => o.IsActive);
        }

        public int GetLastActivePassingTimeIndex()
        {
            // Returns -1 when no passing time is active; in the example above it returns 2.
            return PassingTimes.FindLastIndex(o => o.IsActive);
        }

        #endregion Public Methods
    }
}
