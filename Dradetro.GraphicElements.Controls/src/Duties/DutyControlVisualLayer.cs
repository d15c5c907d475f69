/*
 * Declares, on a partial UserControl, the delegate signatures for callbacks about duties, levels
 * and work blocks, with ids passed as ints and optional ids as nullable ints. It also holds two
 * static size values and a small internal record that ties a duty, a work block and an optional
 * trip together.
 */
using System.Collections.Generic;
using Dradetro.GraphicElements.Controls.Duties.Model;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static and not readonly, so one value is shared by every instance and a change affects
        /// them all.
        /// </summary>
        private static int _workBlockLabelsSize = 8;
        private static int _workBlockControlMinSize = 22;

        public delegate void DutiesListDelegate();

        public delegate void ElementSelectedDelegate();

        public delegate void LevelActivateDutyWorkBlocksDelegate(int callingDutyId);

        public delegate void LevelClickDelegate(int levelId);

        public delegate void LevelControlBreakDutyWorkblocksDelegate(int dutyId);

        public delegate void LevelControlGenerateCrewTravelTimesDelegate(int dutyId);

        public delegate void LevelControlGenerateNewColorDelegate(int dutyId);

        public delegate void LevelControlJoinDutyWorkblocksDelegate(int dutyId);

        public delegate void LevelControlMouseDoubleClickDelegate(int dutyId);

        public delegate void FillColorChangedDelegate(int dutyId, System.Windows.Media.SolidColorBrush newColor);

        public delegate void LevelDeactivateDutyWorkBlocksDelegate(int callingDutyId);

        public delegate void LevelDeleteDelegate(int callingDutyId);

        public delegate void LevelEditDelegate(int callingDutyId);

        public delegate void LevelJoinWorkBlocksDelegate(int callingDutyId);

        public delegate void LevelMouseLeftButtonDownDelegate(object sender);

        /// <summary>
        /// Passes the level's index before and after the move together with its id.
        /// </summary>
        public delegate void LevelMovedDelegate(int oldIndex, int newIndex, int levelId);

        public delegate void OnDeselectAllWorkBlocksDelegate();

        public delegate void WorkBlockActivateDelegate(IEnumerable<int> workBlockIds);

        public delegate void WorkBlockBreakDelegate(int dutyId, int time);

        public delegate void WorkBlockCreateDelegate(int dutyId, int startTime, int endTime);

        public delegate void WorkBlockDeactivateDelegate(IEnumerable<int> workBlockIds);

        public delegate void WorkBlockDeleteDelegate();

        public delegate void WorkBlockDeleteDutyDelegate(List<int> workBlockIds);

        /// <summary>
        /// The work block id is nullable, while the duty and trip ids are required.
        /// </summary>
        public delegate void WorkBlockDeleteTripDelegate(int dutyId, int? workBlockId, int tripId);

        public delegate void WorkBlockDeleteTripsDelegate(int workBlockId);

        public delegate void WorkBlockDisassociateDutyDelegate(List<int> workBlockIds);

        /// <summary>
        /// The second duty id is nullable, so a double-click can be reported without one.
        /// </summary>
        public delegate void WorkBlockDoubleClickDelegate(int dutyId, int workBlockId, int? otherDutyId);

        public delegate void WorkBlockDutySelectedDelegate(int? dutyId);

        public delegate void WorkBlockEditDelegate(int dutyId, int workBlockId);

        public delegate void WorkBlockEditTripDelegate(int dutyId, int workBlockId, int tripId);

        public delegate void WorkBlockInsertCurrentDutyDelegate(List<int> workBlockIds);

        public delegate void WorkBlockInsertNewDutyDelegate();

        /// <summary>
        /// Besides the ids, reports the control type and whether a button is pressed on entry.
        /// </summary>
        public delegate void WorkBlockMouseEnter(int dutyId, int workBlockId, ScheduleControlTypes scheduleControlType,
            bool isPressed);

        public delegate void WorkBlockMouseLeave(int dutyId, int workBlockId, ScheduleControlTypes scheduleControlType);

        public delegate void WorkBlockMouseRightButtonClick(ScheduleControlTypes scheduleControlType);

        /// <summary>
        /// Carries one time value and a flag choosing which edge it applies to.
        /// </summary>
        public delegate void WorkBlockResizeCompletedEventDelegate(int dutyId, int workBlockId, int time1,
            bool resizeEnd);

        public delegate void WorkBlockSelectedDelegate(List<int> workBlockIds);

        public delegate void WorkBlockSnapToTripEndDelegate(int dutyId, int workBlockId);

        public delegate void WorkBlockSnapToTripStartDelegate(int dutyId, int workBlockId);

        public delegate void WorkBlockViewTripDelegate(int dutyId, int workBlockId, int tripId);

        /// <summary>
        /// The nullable flag allows a third state besides true and false.
        /// </summary>
        public delegate void WorkBlocksJoinDelegate(bool? isStart);
    }

    /// <summary>
    /// TripId is nullable, so an entry can name a work block with no trip.
    /// </summary>
    internal class DutyWorkBlockTrip
    {
        public int DutyId { get; set; }
        public int WorkBlockId { get; set; }
        public int? TripId { get; set; }
    }
}
