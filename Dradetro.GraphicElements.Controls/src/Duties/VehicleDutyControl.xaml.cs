/*
 * Wraps the DutyControlVisualLayer declared in XAML as dutyControl and sets it up for vehicle
 * duties. It also re-publishes that layer's work block and trip events through its own public
 * events. Nearly all state, including duties, levels, selection and zoom, lives in the inner
 * layer; the properties and most methods here only pass through to it. The constructor must run
 * InitializeComponent before anything else, because it creates dutyControl. Each re-raised event
 * checks for subscribers first, so a host that subscribes to nothing gets no calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// Interaction logic for VehicleDutyControl.xaml
    /// </summary>
    public partial class VehicleDutyControl : UserControl
    {
        #region Delegates

        /// <summary>
        /// Raised with no arguments when the inner layer reports that every work block has been
        /// deselected.
        /// </summary>
        public delegate void DeselectAllWorkBlocksDelegate();

        public delegate void WorkBlockControlDeleteEventDelegate();

        /// <summary>
        /// Receives -1 as workBlockId when the inner layer reports the trip with no work block (see
        /// WorkBlockControlDeleteTripDelegate).
        /// </summary>
        public delegate void WorkBlockControlDeleteTripEventDelegate(int dutyId, int workBlockId, int tripId);

        public delegate void WorkBlockControlEditTripEventDelegate(int dutyId, int workBlockId, int tripId);

        public delegate void WorkBlockControlJoinEventDelegate();

        /// <summary>
        /// Carries the ids of the selected work blocks; SelectWorkBlock sends a one-element list.
        /// </summary>
        public delegate void WorkBlockControlSelectedDelegate(List<int> workBlockIds);

        public delegate void WorkBlockControlViewTripEventDelegate(int dutyId, int workBlockId, int tripId);

        /// <summary>
        /// Carries the ids of the work blocks selected in the inner layer, collected when it asks
        /// for a new duty.
        /// </summary>
        public delegate void WorkBlockInsertNewDutyDelegate(List<int> workBlockIds);
        
        #endregion Delegates
        
        #region Events

        public event WorkBlockControlDeleteEventDelegate OnWorkBlockControlDeleteEventDelegate;

        public event WorkBlockControlDeleteTripEventDelegate OnWorkBlockControlDeleteTripEventDelegate;

        public event DeselectAllWorkBlocksDelegate DeselectAllWorkBlocks;

        public event WorkBlockControlViewTripEventDelegate OnWorkBlockControlViewTripEventDelegate;

        public event WorkBlockControlEditTripEventDelegate OnWorkBlockControlEditTripEventDelegate;

        public event WorkBlockControlSelectedDelegate OnWorkBlockSelectedEventDelegate;

        public event WorkBlockInsertNewDutyDelegate OnWorkBlockInsertNewDutyDelegate;
        #endregion Events

        #region Public Properties

        #region ScheduleControl

        /// <summary>
        /// Gives direct access to the inner schedule layer, which holds the designer element
        /// collections and the canvas that UpdateWorkBlocks clears.
        /// </summary>
        public ScheduleControlVisualLayer ScheduleControl
        {
            get { return dutyControl.scheduleControl; }
        }

        #endregion ScheduleControl

        public List<Duty> Duties
        {
            get { return dutyControl.Duties; }
            set { dutyControl.Duties = value; }
        }

        public bool IsDrawingWorkBlock
        {
            get { return dutyControl.IsDrawingWorkBlock; }
            set { dutyControl.IsDrawingWorkBlock = value; }
        }

        public List<int> SchedulesNodes
        {
            get { return dutyControl.SchedulesNodes; }
            set { dutyControl.SchedulesNodes = value; }
        }

        public DutyControlVisualLayer DutyControl
        {
            get { return dutyControl; }
        }

        /// <summary>
        /// Fixed row height of 40, not read from the inner layer.
        /// </summary>
        public double RowDefaultHeight
        {
            get { return 40; }
        }

        public bool IsInserting { get { return dutyControl.IsInsertingWorkBlock; } set { dutyControl.IsInsertingWorkBlock = value; } }

        private DateTime _startTime;
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// The subscriptions below are made once and never removed, so they last as long as this
        /// control and its inner layer.
        /// </summary>
        public VehicleDutyControl()
        {
            InitializeComponent();

            // Sets the vehicle-duty type on both the duty layer and, at the end of the
            // constructor, on its schedule layer.
            dutyControl.ScheduleControlType = ScheduleControlTypes.VehicleDuties;

            dutyControl.OnWorkBlockDeleteDelegate += WorkBlockDelete;
            dutyControl.OnWorkBlockDeleteTripDelegate += WorkBlockControlDeleteTripDelegate;
            dutyControl.OnWorkBlockViewTripDelegate += WorkBlockControlViewTripDelegate;
            dutyControl.OnWorkBlockEditTripDelegate += WorkBlockControlEditTripDelegate;
            dutyControl.OnWorkBlockSelectedDelegate += WorkBlockSelectedDelegate;
            dutyControl.OnWorkBlockInsertNewDutyDelegate += WorkBlockControlInsertNewDutyDelegate;
            dutyControl.OnDeselectAllWorkBlocks += dutyControl_OnDeselectAllWorkBlocks;

            // These are resource keys and a header label key for the add-level button and
            // expander, not literal display text.
            dutyControl.scheduleControl.ImgAddLevelResourceName = "ImgSrcAddVehicleDuty";
            dutyControl.scheduleControl.LabelAddLevelResourceName = "AddVehicleDuty";
            dutyControl.scheduleControl.LabelControlType = "VehicleDutyExpanderHeader";

            dutyControl.IsDrawingWorkBlock = IsDrawingWorkBlock;

            dutyControl.ScheduleControl.ScheduleControlType = ScheduleControlTypes.VehicleDuties;
        }
        #endregion Constructors

        #region Public Methods

        public void StartEmtpy()
        {
            dutyControl.StartEmpty();
        }

        public void Start()
        {
            dutyControl.Start();
        }

        public void RefreshHours(int numberColumns)
        {
            dutyControl.RefreshHours(numberColumns);
        }

        public void IncreaseHoursZoom()
        {
            dutyControl.IncreaseHoursZoom();
        }

        public void DecreaseHoursZoom()
        {
            dutyControl.DecreaseHoursZoom();
        }

        public void IncreaseLevelsZoom()
        {
            dutyControl.IncreaseLevelsZoom();
        }

        public void DecreaseLevelsZoom()
        {
            dutyControl.DecreaseLevelsZoom();
        }

        public void IncreaseZoom()
        {
            dutyControl.IncreaseZoom();
        }

        public void DecreaseZoom()
        {
            dutyControl.DecreaseZoom();
        }

        public void UpdateLevels(bool updatePosition)
        {
            dutyControl.UpdateLevels(updatePosition);
        }

        public void UpdateLevel(int id)
        {
            dutyControl.UpdateLevel(id);
        }

        /// <summary>
        /// Recomputes the heights, stores them on the inner layer and returns that same dictionary
        /// instance, so changes a caller makes to the result also change the stored heights.
        /// </summary>
        public OrderedDictionary GetLevelsHeight()
        {
            dutyControl.LevelsHeights = dutyControl.GetLevelsHeight();
            return dutyControl.LevelsHeights;
        }

        /// <summary>
        /// Keeps the caller's dictionary instance as the inner layer's stored heights before
        /// applying it.
        /// </summary>
        public void SetLevelsVisuals(OrderedDictionary dictionary)
        {
            dutyControl.LevelsHeights = dictionary;
            dutyControl.SetLevelsVisuals(dictionary);
        }

        /// <summary>
        /// Rebuilds the work block visuals from scratch. The three element collections and the
        /// canvas are emptied first so that InsertCanvasElements fills empty containers. The forced
        /// collection reclaims the discarded visuals before new ones are created.
        /// </summary>
        public void UpdateWorkBlocks()
        {
            dutyControl.scheduleControl.DesignerElements.Clear();
            dutyControl.scheduleControl.GroupDesignerElements.Clear();
            dutyControl.scheduleControl.TripsDesignerElements.Clear();
            dutyControl.scheduleControl.CanvasArea.ClearChildren();
            System.GC.Collect();
            dutyControl.InsertCanvasElements();
        }

        public void UpdateTrip(Trip trip)
        {
            dutyControl.UpdateTrip(trip);
        }

        /// <summary>
        /// A null work block id is passed to the inner layer with no work block.
        /// </summary>
        public void RemoveTrip(Trip trip)
        {
            RemoveTrip(trip, null);
        }

        public void RemoveTrip(Trip trip, int? workBlockId)
        {
            dutyControl.RemoveTrip(trip, workBlockId);
        }

        /// <summary>
        /// Selects in the inner layer, then notifies subscribers with only the work block id; for
        /// example, SelectWorkBlock(7, 3) raises the event with [7], and the duty id 3 is not
        /// passed on.
        /// </summary>
        public void SelectWorkBlock(int workBlockId, int graphicParentDutyId)
        {
            dutyControl.SelectWorkBlock(workBlockId, graphicParentDutyId);
            if (OnWorkBlockSelectedEventDelegate != null)
            {
                var listSelected = new List<int> { workBlockId };
                OnWorkBlockSelectedEventDelegate(listSelected);
            }
        }

        /// <summary>
        /// Expects Resources to hold at least one merged dictionary whose first merged dictionary
        /// is the color dictionary; otherwise the index access throws. Setting Source reloads that
        /// dictionary for the chosen scheme. The inner layer gets the same scheme, and UpdateLayout
        /// then forces a layout pass so the new brushes show at once.
        /// </summary>
        internal void SetResource(string colorScheme)
        {
            var dicRoot = Resources.MergedDictionaries[0];
            var colorDictionary = dicRoot.MergedDictionaries[0];
            colorDictionary.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);

            dutyControl.SetResource(colorScheme);

            UpdateLayout();
        }

        public void ShowHideHoursLines(bool visible)
        {
            dutyControl.ShowHideHoursLines(visible);
        }

        internal void ClosePopUp()
        {
            dutyControl.ClosePopUp();
        }

        public void ClearInsertingWorkBlock()
        {
            dutyControl.ClearInsertingWorkBlock();
        }

        public void LockWorkBlocks(bool isLock)
        {
            dutyControl.LockWorkBlocks(isLock);
        }

        #endregion Public Methods

        #region Event Handlers

        private void dutyControl_OnDeselectAllWorkBlocks()
        {
            if (DeselectAllWorkBlocks != null)
            {
                DeselectAllWorkBlocks();
            }
        }

        private void WorkBlockDelete()
        {
            if (OnWorkBlockControlDeleteEventDelegate != null)
            {
                OnWorkBlockControlDeleteEventDelegate();
            }
        }

        /// <summary>
        /// Turns the nullable work block id into a plain int, using -1 for null; for example, (5,
        /// null, 12) is raised as (5, -1, 12).
        /// </summary>
        private void WorkBlockControlDeleteTripDelegate(int dutyId, int? workBlockId, int tripId)
        {
            if (OnWorkBlockControlDeleteTripEventDelegate != null)
            {
                var workBlockIdInt = workBlockId.HasValue ? workBlockId.Value : -1;
                OnWorkBlockControlDeleteTripEventDelegate(dutyId, workBlockIdInt, tripId);
            }
        }

        private void WorkBlockControlViewTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnWorkBlockControlViewTripEventDelegate != null)
            {
                OnWorkBlockControlViewTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void WorkBlockControlEditTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnWorkBlockControlEditTripEventDelegate != null)
            {
                OnWorkBlockControlEditTripEventDelegate(dutyId, workBlockId, tripId);
            }
        }

        private void WorkBlockSelectedDelegate(List<int> workBlockIds)
        {
            if (OnWorkBlockSelectedEventDelegate != null)
            {
                OnWorkBlockSelectedEventDelegate(workBlockIds);
            }
        }

        /// <summary>
        /// The inner layer's request carries no ids, so they are read here from its current
        /// SelectedItems. Each selected item's DomainData must be a WorkBlock, or the cast throws.
        /// The list is built only when someone is subscribed; an empty selection raises the event
        /// with an empty list.
        /// </summary>
        private void WorkBlockControlInsertNewDutyDelegate()
        {
            if (OnWorkBlockInsertNewDutyDelegate != null)
            {
                List<int> workBlockIds = new List<int>();
                foreach (DesignerElementVisualLayer item in dutyControl.SelectedItems)
                {
                    var workBlock = ((WorkBlock)item.DomainData);
                    workBlockIds.Add(workBlock.Id);
                }
                OnWorkBlockInsertNewDutyDelegate(workBlockIds);
            }
        }

        #endregion Event Handlers
    }
}
