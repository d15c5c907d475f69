/*
 * Code-behind of a user control that wraps a dutyControl layer. It forwards nearly every call and
 * property to that layer and relays the layer's work block events as its own events. The
 * constructor sets the driver-duty type on the layer and its schedule control, subscribes the
 * relay handlers and sets the resource keys for the add-level image, label and header. Each relay
 * raises its event only when something has subscribed. The insert-new-duty relay first groups the
 * selected work block ids by parent duty. StartTime is only stored and returned here, and
 * RowDefaultHeight is a fixed 40.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DriverDutyControl : UserControl
    {
        #region Events
        
        public delegate void ResizeWorkBlockCompletedEventDelegate(int dutyId, int workBlockId, int time1, int time2);
        
        public event ResizeWorkBlockCompletedEventDelegate OnWorkBlockResizeCompletedEventDelegate;
        
        public delegate void WorkBlockControlsJoinEventDelegate();

        public delegate void WorkBlockControlDeleteEventDelegate();

        public event WorkBlockControlDeleteEventDelegate OnWorkBlockControlDeleteEventDelegate;
        
        /// <summary>
        /// Unlike the view and edit delegates, the work block id here is nullable, so handlers must
        /// accept null.
        /// </summary>
        public delegate void WorkBlockControlDeleteTripEventDelegate(int dutyId, int? workBlockId, int tripId);

        public event WorkBlockControlDeleteTripEventDelegate OnWorkBlockControlDeleteTripEventDelegate;

        public delegate void WorkBlockControlViewTripEventDelegate(int dutyId, int workBlockId, int tripId);

        public event WorkBlockControlViewTripEventDelegate OnWorkBlockControlViewTripEventDelegate;

        public delegate void WorkBlockControlEditTripEventDelegate(int dutyId, int workBlockId, int tripId);

        public event WorkBlockControlEditTripEventDelegate OnWorkBlockControlEditTripEventDelegate;

        public delegate void DeselectAllWorkBlocksDelegate();

        /// <summary>
        /// Raised whenever the layer raises OnDeselectAllWorkBlocks, through
        /// dutyControl_OnDeselectAllWorkBlocks.
        /// </summary>
        public event DeselectAllWorkBlocksDelegate DeselectAllWorkBlocks;

        public delegate void WorkBlockSelectedDelegate(List<int> workBlockIds);

        #endregion
        #region Properties
        private DateTime _startTime;
        /// <summary>
        /// Reads the layer's scheduleControl field; the constructor and the other methods set
        /// members on both dutyControl.ScheduleControl and dutyControl.scheduleControl.
        /// </summary>
        public ScheduleControlVisualLayer ScheduleControl
        {
            get { return dutyControl.scheduleControl; }
        }
        
        /// <summary>
        /// No copy is kept: getting and setting act on the layer's own list, and UpdateWorkBlocks
        /// iterates that same list.
        /// </summary>
        public List<Duty> Duties
        {
            get { return dutyControl.Duties; }
            set { dutyControl.Duties = value; }
        }

        public DutyControlVisualLayer DutyControl
        {
            get { return dutyControl; }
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

        public bool IsInserting
        {
            get { return dutyControl.IsInsertingWorkBlock; }
            set { dutyControl.IsInsertingWorkBlock = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        
        public double RowDefaultHeight
        {
            get { return 40d; }
        }

        #endregion
        public DriverDutyControl()
        {
            InitializeComponent();
            // Both the layer and its schedule control get the driver-duty type, each through its
            // own property.
            dutyControl.ScheduleControlType = ScheduleControlTypes.DriverDuties;
            dutyControl.ScheduleControl.ScheduleControlType = ScheduleControlTypes.DriverDuties;
            
            // Registering events
            dutyControl.OnWorkBlockDeleteDelegate +=WorkBlockControlDeleteDelegate;
            dutyControl.OnWorkBlockDeleteTripDelegate += WorkBlockControlDeleteTripDelegate;
            dutyControl.OnWorkBlockViewTripDelegate += WorkBlockControlViewTripDelegate;
            dutyControl.OnWorkBlockEditTripDelegate += WorkBlockControlEditTripDelegate;
            dutyControl.OnWorkBlockSelectedDelegate += OnWorkBlockSelectedDelegate;
            dutyControl.OnDeselectAllWorkBlocks += dutyControl_OnDeselectAllWorkBlocks;

            // These are resource key names, not display text; the schedule control resolves them.
            dutyControl.scheduleControl.ImgAddLevelResourceName = "ImgSrcAddDriverDuty";
            dutyControl.scheduleControl.LabelAddLevelResourceName = "AddDriverDuty";
            dutyControl.scheduleControl.LabelControlType = "DriverDutyExpanderHeader";

            dutyControl.IsDrawingWorkBlock = IsDrawingWorkBlock;
            dutyControl.OnWorkBlockInsertNewDutyDelegate += WorkBlockControlInsertNewDutyDelegate;
        }

        /// <summary>
        /// Forwards to the layer's StartEmpty.
        /// </summary>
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
        
        /// <summary>
        /// Update level when resource Added
        /// </summary>
        public void UpdateLevels(bool updatePosition)
        {
            dutyControl.UpdateLevels(updatePosition);            
        }

        public void UpdateLevel(int id)
        {
            dutyControl.UpdateLevel(id);
        }

        public OrderedDictionary GetLevelsHeight()
        {
            // The layer's heights are computed again and stored in its LevelsHeights, and that
            // same dictionary is returned, so edits to the result change the layer's copy.
            dutyControl.LevelsHeights = dutyControl.GetLevelsHeight();

            return dutyControl.LevelsHeights;
        }

        public void SetLevelsVisuals(OrderedDictionary dictionary)
        {
            // Takes a dictionary shaped like the one GetLevelsHeight returns.
            dutyControl.SetLevelsVisuals(dictionary);
        }

        /// <summary>
        /// Update workBlocks when resource Added/Deleted
        /// </summary>
        public void UpdateWorkBlocks()
        {
            // The order matters: the three element collections and the canvas area's children are
            // emptied first, then the canvas elements are inserted again, and only then is each
            // duty passed to UpdateDutyState.
            dutyControl.scheduleControl.DesignerElements.Clear();
            dutyControl.scheduleControl.GroupDesignerElements.Clear();
            dutyControl.scheduleControl.TripsDesignerElements.Clear();
            dutyControl.scheduleControl.CanvasArea.ClearChildren();

            dutyControl.InsertCanvasElements();

            foreach (Duty duty in Duties)            
                dutyControl.UpdateDutyState(duty);            
        }

        public void UpdateTrip(Trip trip)
        {
            dutyControl.UpdateTrip(trip);
        }

        public void RemoveTrip(Trip trip)
        {
           // A null work block id is passed on to the layer's RemoveTrip.
           RemoveTrip(trip, null);
        }

        public void RemoveTrip(Trip trip, int? workBlockId)
        {
            dutyControl.RemoveTrip(trip, workBlockId);
        }

        public void SelectWorkBlock(int workBlockId, int graphicParentDutyId)
        {
            dutyControl.SelectWorkBlock(workBlockId, graphicParentDutyId);
        }

        public void SelectDriverDuty(int id)
        {
            dutyControl.SelectDuty(id);
        }

        internal void SetResource(string colorScheme)
        {
            // This relies on a fixed layout: the control's first merged dictionary must itself
            // contain, as its first merged dictionary, the color scheme dictionary. Indexing
            // throws if either one is absent.
            ResourceDictionary resourceDic = this.Resources.MergedDictionaries[0];
            ResourceDictionary colorSchemeDic = resourceDic.MergedDictionaries[0];
            // Changing Source reloads that dictionary from the URI for the named scheme. The layer
            // then switches its own resources, and UpdateLayout refreshes the control at once.
            colorSchemeDic.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);
            
            this.dutyControl.SetResource(colorScheme);
            this.UpdateLayout();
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

        private void dutyControl_OnDeselectAllWorkBlocks()
        {
            // Relays the layer's deselect-all notification with no arguments.
            if (DeselectAllWorkBlocks != null)
                DeselectAllWorkBlocks();
        }

        #region Events Handlers
        private void WorkBlockControlDeleteDelegate()
        {
            // Relays the layer's delete notification with no arguments, only when this event has
            // subscribers.
            if (OnWorkBlockControlDeleteEventDelegate != null)
                OnWorkBlockControlDeleteEventDelegate();
        }

        private void WorkBlockControlDeleteTripDelegate(int dutyId, int? workBlockId, int tripId)
        {
            // Passes the ids on unchanged, including a null work block id.
            if (OnWorkBlockControlDeleteTripEventDelegate != null)
                OnWorkBlockControlDeleteTripEventDelegate(dutyId, workBlockId, tripId);
        }
        private void WorkBlockControlViewTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnWorkBlockControlViewTripEventDelegate != null)
                OnWorkBlockControlViewTripEventDelegate(dutyId, workBlockId, tripId);
        }

        private void WorkBlockControlEditTripDelegate(int dutyId, int workBlockId, int tripId)
        {
            if (OnWorkBlockControlEditTripEventDelegate != null)
                OnWorkBlockControlEditTripEventDelegate(dutyId, workBlockId, tripId);
        }
        
        private void OnWorkBlockSelectedDelegate(List<int> workBlockIds) { }

        private void WorkBlockControlInsertNewDutyDelegate()
        {
            // The grouping work runs only when this event has subscribers.
            if (OnWorkBlockInsertNewDutyDelegate != null)
            {
                Dictionary<int, List<int>> dutiesWorkBlocks = new Dictionary<int, List<int>>();
                
                // Every selected element must carry a WorkBlock as DomainData, because the direct
                // cast throws otherwise. For example, blocks (duty 3, id 7), (duty 3, id 8) and
                // (duty 5, id 2) produce {3: [7, 8], 5: [2]}.
                foreach (DesignerElementVisualLayer designerElement in dutyControl.SelectedItems)
                {
                    WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                    
                    // The first block of a duty creates its list, and later blocks of that duty
                    // append to it in selection order.
                    if (dutiesWorkBlocks.ContainsKey(workBlock.GraphicParentDutyId))
                    {
                        dutiesWorkBlocks[workBlock.GraphicParentDutyId].Add(workBlock.Id);
                    }
                    else
                    {
                        dutiesWorkBlocks.Add(workBlock.GraphicParentDutyId, new List<int>() { workBlock.Id });  
                    }
                }
                // Raised once per call, and with an empty dictionary when nothing is selected.
                OnWorkBlockInsertNewDutyDelegate(dutiesWorkBlocks);
            }
        }

        /// <summary>
        /// Keys are GraphicParentDutyId values, and each list holds work block ids in the order
        /// they were selected.
        /// </summary>
        public delegate void WorkBlockInsertNewDutyDelegate(Dictionary<int, List<int>> dutiesWorkBlocks);
        
        public event WorkBlockInsertNewDutyDelegate OnWorkBlockInsertNewDutyDelegate;
        #endregion
    }
}
