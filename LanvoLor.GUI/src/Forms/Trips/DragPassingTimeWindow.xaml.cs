using System.Windows;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.GUI.Forms.Trips
{
    /// <summary>
    /// Asked when a passing time of a trip is dragged in the schedule: OK gives the passing time
    /// its new time and tells whether (and to which trips) the shift is to be propagated.
    /// </summary>
    public partial class DragPassingTimeWindow
    {
        private readonly Trip _trip;
        private readonly PassingTime _passingTimeToEdit;
        private readonly int _index;

        /// <summary>
        /// passingTimeToEdit is a copy of the trip's passing time at the given position in its
        /// ordered passing times; time is its new time in seconds.
        /// </summary>
        public DragPassingTimeWindow(GlDocument glDocument, int time, PassingTime passingTimeToEdit, Trip trip, int index)
        {
            InitializeComponent();
            _trip = trip;
            _passingTimeToEdit = passingTimeToEdit;
            _index = index;
            _passingTimeToEdit.Time = time;
            txtPassingTime.Text = string.Format("{0} {1:00}:{2:00}", passingTimeToEdit.Node.Name, _passingTimeToEdit.Hour, _passingTimeToEdit.Min);
        }

        public bool IsToPropagate
        {
            get { return PassingTimesPropagate != PassingTimesPropagate.DoNotPropagate; }
        }

        public PassingTimesPropagate PassingTimesPropagate
        {
            get
            {
                if (rbAllShiftMaintainProportion.IsChecked == true)
                    return PassingTimesPropagate.AllShiftMaintainProportion;
                if (rbAllShiftAndPathMaintainProportion.IsChecked == true)
                    return PassingTimesPropagate.AllShiftAndPathMaintainPropotion;
                if (rbAllShiftAndPathIgnoreProportion.IsChecked == true)
                    return PassingTimesPropagate.AllShiftAndPathIgnorePropotion;
                return PassingTimesPropagate.DoNotPropagate;
            }
        }

        public PropagationOrientation PropagationOrientation
        {
            get
            {
                if (rbPreviousTrips.IsChecked == true)
                    return PropagationOrientation.PreviousTrips;
                if (rbLaterTrips.IsChecked == true)
                    return PropagationOrientation.LaterTrips;
                return PropagationOrientation.AllTrips;
            }
        }

        /// <summary>
        /// Gives a passing time of another trip its new time.
        /// </summary>
        public void PropagatePassingTimes(Trip trip, PassingTime passingTime, int newTime)
        {
            passingTime.Time = newTime;
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            _trip.OrderedPassingTimes[_index].Time = _passingTimeToEdit.Time;
            DialogResult = true;
        }

        private void RadioButtonDoNotPropagate_Checked(object sender, RoutedEventArgs e)
        {
            // Checked fires while InitializeComponent sets IsChecked, before the group box exists.
            if (groupBoxPropagationOrientation != null)
                groupBoxPropagationOrientation.IsEnabled = false;
        }

        private void RadioButtonDoNotPropagate_Unchecked(object sender, RoutedEventArgs e)
        {
            groupBoxPropagationOrientation.IsEnabled = true;
        }
    }
}
