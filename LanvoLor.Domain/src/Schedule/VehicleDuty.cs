using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using LanvoLor.Domain.Config;
using Dradetro.FieldValues.Base;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues.Changes;
using System.Linq;

namespace LanvoLor.Domain.Schedule
{

    /// <summary>
    /// Class rerpesenting a vehicle duty
    /// </summary>
    [Serializable]
    public sealed class VehicleDuty : GLElement
    {
        /// <summary>
        /// Name of element
        /// </summary>
        public static int NameFieldIndex;

        /// <summary>
        /// Color for duty
        /// </summary>
        public static int ColorFieldIndex;

        /// <summary>
        /// Collection of depots for duty
        /// </summary>
        public static int DepotsFieldIndex;

        /// <summary>
        /// Notes for duty
        /// </summary>
        public static int NotesFieldIndex;

        /// <summary>
        /// Work blocks field index
        /// </summary>
        public static int WorkBlocksFieldIndex;

        /// <summary>
        /// Collection of parameter values
        /// </summary>
        public static int ParametersValuesFieldIndex;

        /// <summary>
        /// Type of entity
        /// </summary>
        public static EntityType EntityType;

        public bool IsValidated { get; set; }

        /// <summary>
        /// The negated length rules reject an empty name and any name of 41 or more characters, so
        /// 1 to 40 characters are valid.
        /// </summary>
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_VehicleDuty_Name_Empty")]
        [StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_VehicleDuty_Name_Less40Chars")]
        [NotNullValidator(MessageTemplate = "0$Domain_VehicleDuty_Name_Empty")]
        public string Name
        {
            get { return Get<string>(NameFieldIndex); }
            set
            {
                Set(NameFieldIndex, value);
                OnPropertyChanged("Name");
            }
        }

        public SolidColorBrush Color
        {
            get { return Get<SolidColorBrush>(ColorFieldIndex); }
            set
            {
                Set(ColorFieldIndex, value);
                OnPropertyChanged("Color");
            }
        }

        public int Depots
        {
            get { return Get<int>(DepotsFieldIndex); }
            set
            {
                Set(DepotsFieldIndex, value);
                OnPropertyChanged("Depots");
            }
        }

        public string Notes
        {
            get { return Get<string>(NotesFieldIndex); }
            set
            {
                Set(NotesFieldIndex, value);
                OnPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// List of WorkBlock that form the duty
        /// </summary>
        public ICollection<WorkBlock> WorkBlocks
        {
            get
            {
                ObservableCollection<WorkBlock> _workBlocks = new ObservableCollection<WorkBlock>();
                foreach (IElement element in GetElements("WorkBlocks"))
                {
                    _workBlocks.Add((WorkBlock)element);
                }
                return _workBlocks;
            }
        }

        /// <summary>
        /// WorkBlocks ordered by their start time
        /// </summary>
        public List<WorkBlock> OrderedWorkBlocks
        {
            get
            {
                List<WorkBlock> _workBlocks = new List<WorkBlock>();
                foreach (IElement element in GetElements("WorkBlocks"))
                {
                    _workBlocks.Add((WorkBlock)element);
                }
                // The comparison subtracts start times, so StartTime must have a value on every
                // block or .Value throws; for example, starts 480 and 300 give 180, placing the
                // block at 300 first.
                _workBlocks.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });
                return _workBlocks;
            }
        }

        /// <summary>
        /// List of Trips the duty is responsible for
        /// </summary>
        public List<Trip> Trips
        {
            get
            {
                List<Trip> _trips = new List<Trip>();
                foreach (WorkBlock workBlock in WorkBlocks)
                {
                    foreach (Trip trip in workBlock.Trips)
                    {
                        // A trip covered by several blocks appears once; Contains makes this
                        // quadratic in the number of trips.
                        if (!_trips.Contains(trip))
                            _trips.Add(trip);
                    }
                }
                return _trips;
            }
        }

        /// <summary>
        /// List of Trips the duty is responsible ordered by their StartTimeInt value
        /// </summary>
        public List<Trip> OrderedTrips
        {
            get
            {
                List<Trip> _trips = Trips;
                // Trips builds a fresh list, so sorting it in place does not reorder any stored
                // collection.
                _trips.Sort(delegate(Trip t1, Trip t2) { return t1.StartTimeInt - t2.StartTimeInt; });
                return _trips;
            }
        }

        /// <summary>
        /// For Copy&Paste
        /// </summary>
        public bool IsCopy { get; set; }

        /// <summary>
        ///  Indicate whether duty is selected
        /// </summary>
        public States DutyState { get; set; }

        /// <summary>
        /// The different content for the different states
        /// </summary>
        public List<string> DutyStateContent { get; set; }
        
        /// <summary>
        /// State for validation window and Property Grid
        /// </summary>
        public string DutyValidationWindowStateText { get; set; }
        
        /// <summary>
        /// Content for validation window based on duty state
        /// </summary>
        public string DutyValidationWindowStateContent { get; set; }

        public ICollection<ParameterValue> ParametersValues
        {
            get
            {
                ObservableCollection<ParameterValue> _parameterValues = new ObservableCollection<ParameterValue>();
                foreach (IElement element in GetElements("ParametersValues"))
                {
                    _parameterValues.Add((ParameterValue)element);
                }
                return _parameterValues;
            }
        }

        public int ParametersValuesCount
        {
            get { return GetCount("ParametersValues"); }
        }

        public VehicleDutyParameters Parameters { get; set; }

        /// <summary>
        /// Field indexes are resolved once from the type's field names; the accessors rely on these
        /// names existing in the model.
        /// </summary>
        static VehicleDuty()
        {
            EntityType = GL.Model.VehicleDutyType;
            NameFieldIndex = EntityType.GetIndex("Name");
            ColorFieldIndex = EntityType.GetIndex("Color");
            DepotsFieldIndex = EntityType.GetIndex("Depots");
            NotesFieldIndex = EntityType.GetIndex("Notes");
            WorkBlocksFieldIndex = EntityType.GetIndex("WorkBlocks");
            ParametersValuesFieldIndex = EntityType.GetIndex("ParametersValues");
        }

        /// <summary>
        /// Constructor for duty
        /// </summary>
        /// <param name="id"></param>
        public VehicleDuty(int id)
            : base(GL.Model.VehicleDutyType, id)
        {
        }

        public VehicleDuty(IDomainWorld world)
            : base(world, GL.Model.VehicleDutyType)
        {
        }

        /// <summary>
        /// A new value marks the duty as not validated, so validation must run again.
        /// </summary>
        public ParameterValue CreateParameterValue()
        {
            ParameterValue parameterValue = (ParameterValue)CreateElement("ParametersValues");
            IsValidated = false;
            return parameterValue;
        }

        public void AddParameterValue(ParameterValue parameterValue)
        {
            AddElement(ParametersValuesFieldIndex, parameterValue);
        }

        public bool RemoveParameterValue(ParameterValue parameterValue)
        {
            return RemoveElement(ParametersValuesFieldIndex, parameterValue);
        }

        public void RemoveLastParameterValue(Parameter parameter)
        {
            // Throws when the duty holds no value for this parameter, because the index becomes
            // -1.
            List<ParameterValue> parametersValues = ParametersValues.Where(parametersValue => parametersValue.Parameter == parameter).ToList();

            RemoveParameterValue(parametersValues[parametersValues.Count - 1]);
        }

        public ParameterValue GetParameterValue(int listIndex)
        {
            return (ParameterValue)GetElement(ParametersValuesFieldIndex, listIndex);
        }

        public ParameterValue GetParameterValue(string parameterValueKey)
        {
            return ParametersValues.FirstOrDefault(parameterValue => parameterValue.GetKey() == parameterValueKey);
        }

        public int GetParameterValueCount(Parameter parameter)
        {
            int count = 0;

            foreach (ParameterValue parameterValue in ParametersValues)
            {
                if (parameterValue.Parameter == parameter)
                    count++;
            }

            return count;
        }

        public List<ParameterValue> GetParametersValues(Parameter parameter)
        {
            List<ParameterValue> resultList = new List<ParameterValue>();

            foreach (ParameterValue parameterValue in ParametersValues)
            {
                if (parameterValue.Parameter == parameter)
                    resultList.Add(parameterValue);
            }

            return resultList;
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public void ClearParameterValues()
        {
            IsValidated = false;
            ClearElements(ParametersValuesFieldIndex);
        }

        public ParameterValue GetLastParameterValue()
        {
            int lastIndex = -1;
            ParameterValue lastParameterValue = null;
            foreach (ParameterValue parameterValue in ParametersValues)
            {
                // The largest Id is taken, not the last in enumeration order; with no values this
                // returns null.
                if (parameterValue.Id > lastIndex)
                {
                    lastParameterValue = parameterValue;
                    lastIndex = parameterValue.Id;
                }
            }
            return lastParameterValue;
        }

        public bool ContainsParameterValue(int parameterValueId)
        {
            return ParametersValues.Any(block => block.Id == parameterValueId);
        }

        /// <summary>
        /// Creates a new WorkBlock for the Trip
        /// </summary>
        /// <param name="trip">Trip for which we want to create a new WorkBlock</param>
        public void CreateWorkBlock(Trip trip, WorkBlock worldWorkBlock)
        {
            //Check if Trip is overlapping an existing WorkBlock
            List<WorkBlock> overlappingWorkBlocks = new List<WorkBlock>();
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                //Trip start or end contained in workBlock
                if ((trip.StartTimeInt >= workBlock.StartTime && trip.StartTimeInt <= workBlock.EndTime) || (trip.EndTimeInt >= workBlock.StartTime && trip.EndTimeInt <= workBlock.EndTime))
                {
                    overlappingWorkBlocks.Add(workBlock);
                }
            }
            //There are overlapping workBlocks
            if (overlappingWorkBlocks.Count > 0)
            {
                foreach (WorkBlock workBlock in overlappingWorkBlocks)
                {
                    //Adjust start
                    if (trip.EndTimeInt > workBlock.StartTime && trip.StartTimeInt <= workBlock.StartTime)
                    {
                        workBlock.AdjustWorkBlockStart(trip);
                    }
                    //Adjust end
                    else if (trip.StartTimeInt < workBlock.EndTime && trip.EndTimeInt >= workBlock.EndTime)
                    {
                        workBlock.AdjustWorkBlockEnd(trip);
                    }
                }
                // A new block is still created for the trip after the overlapping blocks are
                // stretched, so the trip can end up in more than one block.
                CreateNewWorkBlockForTrip(trip, worldWorkBlock);
            }
            //No overlapping workBlocks
            else
            {
                CreateNewWorkBlockForTrip(trip, worldWorkBlock);
            }
        }

        /// <summary>
        /// Creates a WorkBlock element with the given start and end time
        /// </summary>
        /// <param name="startTime">Start time of the WorkBlock</param>
        /// <param name="endTime">End time of the WorkBlock</param>
        /// <returns>WorkBlock element contained in duty</returns>
        public WorkBlock CreateWorkBlock(int startTime, int endTime)
        {
            WorkBlock element = (WorkBlock)CreateElement("WorkBlocks");
            element.StartTime = startTime;
            element.EndTime = endTime;
            return element;
        }

        /// <summary>
        /// Creates an empty WorkBlock
        /// </summary>
        /// <returns></returns>
        public WorkBlock CreateWorkBlock()
        {
            return (WorkBlock)CreateElement("WorkBlocks");
        }

        /// <summary>
        /// Adds an existing WorkBlock to duty
        /// </summary>
        /// <param name="workBlock">WorkBlock element</param>
        public void AddWorkBlock(WorkBlock workBlock)
        {
            AddElement(WorkBlocksFieldIndex, workBlock);
        }

        public override void AddElement(int fieldIndex, IElement element)
        {
            if (fieldIndex == WorkBlocksFieldIndex)
            {
                base.AddElement(WorkBlocksFieldIndex, element);
                //Update back the reference of element
                WorkBlock workBlock = (WorkBlock)element;
                // Any existing back-reference with the same Id is dropped before this duty is
                // added, so the block never lists the same duty twice after re-adding.
                foreach (VehicleDuty vehicleDuty in workBlock.VehicleDuties)
                {
                    if (vehicleDuty.Id == this.Id)
                    {
                        workBlock.RemoveVehicleDuty(vehicleDuty);
                        break;
                    }
                }
                workBlock.AddVehicleDuty(this);
            }
            else
            {
                base.AddElement(fieldIndex, element);
            }
        }

        /// <summary>
        /// Removes existing WorkBlock from duty
        /// </summary>
        /// <param name="workBlock">WorkBlock element</param>
        public bool RemoveWorkBlock(WorkBlock workBlock)
        {
            return RemoveElement(WorkBlocksFieldIndex, workBlock);
        }
       
        public override bool RemoveElement(int fieldIndex, IElement element)
        {
            // The index is looked up again rather than read from WorkBlocksFieldIndex; both come
            // from the same field name.
            if (fieldIndex == GL.Model.VehicleDutyType.GetIndex("WorkBlocks"))
            {
                bool result = base.RemoveElement(GL.Model.VehicleDutyType.GetIndex("WorkBlocks"), element);
                //Update back the reference of element
                WorkBlock workBlock = (WorkBlock)element;
                // The reverse link is removed only while the block belongs to a world; otherwise
                // only the duty's own removal result is returned.
                if (workBlock.World != null)
                    return result && workBlock.RemoveVehicleDuty(this);
                return result;
            }
            return base.RemoveElement(fieldIndex, element);
            
        }

        /// <summary>
        /// Returns the WorkBlock with chosen id
        /// </summary>
        /// <param name="id">Id of requested WorkBlock</param>
        /// <returns>WorkBlock designated by id</returns>
        public WorkBlock GetWorkBlock(int id)
        {
            return (WorkBlock)GetElement("WorkBlocks", string.Format("{0}:{1}", "WorkBlock", id));
        }

        /// <summary>
        /// Returns the WorkBlock that contains the time specified
        /// </summary>
        /// <param name="time">Time integer</param>
        /// <returns>WorkBlock with contained time</returns>
        public WorkBlock GetWorkBlockByTime(int time)
        {
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                // Bounds are inclusive, and when blocks touch the first one enumerated wins.
                if (workBlock.StartTime <= time && workBlock.EndTime >= time)
                {
                    return workBlock;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public void ClearWorkBlocks()
        {
            ClearElements(WorkBlocksFieldIndex);
        }

        /// <summary>
        /// Gets the WorkBlock with largest id from world
        /// </summary>
        /// <returns></returns>
        public WorkBlock GetLastWorkBlock()
        {
            int lastIndex = -1;
            WorkBlock lastWorkBlock = null;
            foreach (WorkBlock node in WorkBlocks)
            {
                if (node.Id > lastIndex)
                {
                    lastWorkBlock = node;
                    lastIndex = node.Id;
                }
            }
            return lastWorkBlock;
        }

        /// <summary>
        /// Checks if a WorkBlock with chosen Id exists in element
        /// </summary>
        /// <param name="workBlockId">Id of WorkBlock we want to check</param>
        /// <returns>True if exists, false otherwise</returns>
        public bool ContainsWorkBlock(int workBlockId)
        {
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                if (workBlock.Id == workBlockId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the two workblocks given as parameter. It takes the end part of the second workblock and adds it to the first one
        /// </summary>
        /// <param name="workBlock1"></param>
        /// <param name="workBlock2"></param>
        public WorkBlock MergeWorkBlocks(WorkBlock workBlock1, WorkBlock workBlock2)
        {
            //Add the end part of the second workblock to the first one
            workBlock1.EndTime = workBlock2.EndTime;
            workBlock1.EndNode = workBlock2.EndNode;
            ICollection<Trip> existingTrips = workBlock1.Trips;
            //Add trips that aren't contained yet
            foreach (Trip trip in workBlock2.Trips)
            {
                // Trips already in the first block are skipped so a merged block holds each trip
                // once.
                if (!existingTrips.Contains(trip))
                {
                    workBlock1.AddTrip(trip);
                }
            }

            return workBlock1;
        }

        /// <summary>
        /// Returns a list of the node's work blocks ordered by their starting time
        /// </summary>
        /// <returns></returns>
        public List<WorkBlock> GetWorkBlocksByStartingTime()
        {
            List<WorkBlock> list = new List<WorkBlock>();
            foreach (WorkBlock node in WorkBlocks)
            {
                list.Add(node);
            }
            list.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });
            return list;
        }

        /// <summary>
        /// Creates a new WorkBlock for a trip that is not overlapping any other WorkBlock
        /// </summary>
        /// <param name="trip">Trip for which we want to create a new WorkBlock</param>
        private void CreateNewWorkBlockForTrip(Trip trip, WorkBlock workBlock)
        {
            workBlock.StartNode = trip.StartNode;
            workBlock.StartTime = trip.StartTimeInt;
            workBlock.EndNode = trip.EndNode;
            workBlock.EndTime = trip.EndTimeInt;
            // The trip is added to the block before the block joins the duty, which then sets the
            // block's back-reference to this duty.
            workBlock.AddTrip(trip);        
            AddWorkBlock(workBlock);
        }

        /// <summary>
        /// Returns a list of WorkBlocks in wich the given Trip resides
        /// </summary>
        /// <param name="trip">Trip to be checked</param>
        public List<WorkBlock> GetWorkBlocks(Trip trip)
        {
            List<WorkBlock> list = new List<WorkBlock>();
            foreach (WorkBlock duty in WorkBlocks)
            {
                foreach (WorkBlock workBlock in trip.WorkBlocks)
                {
                    // Blocks are matched by key, not by reference, so copies of the same block
                    // still match.
                    if (workBlock.GetKey() == duty.GetKey())
                    {
                        list.Add(duty);
                        break;
                    }
                    
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the status of trip's coverage by work blocks in list     
        /// </summary>
        /// <param name="trip">Trip to check coverage</param>
        /// <returns>Status of coverage</returns>
        public Covers TripCovered(Trip trip)
        {
            bool isCovered=false;
            foreach (WorkBlock node in WorkBlocks)
            {
                if (trip.StartTimeInt >= node.StartTime && trip.EndTimeInt <= node.EndTime)
                {
                    return Covers.TripFullyCovered;
                }
                else if ((trip.StartTimeInt < node.StartTime && trip.EndTimeInt >= node.StartTime) || (trip.StartTimeInt <= node.EndTime && trip.EndTimeInt > node.EndTime))
                {
                    isCovered = true;
                }
            }
            if (isCovered)
            {
                // Reached only when no single block fully holds the trip but at least one overlaps
                // an edge of it; adjacent blocks decide between multi-block coverage and partial
                // coverage.
                return trip.GetFullyContainedAdjacent(OrderedWorkBlocks) == true? Covers.TripFullyCoveredMultiWorkBlocks : Covers.TripPartiallyCovered;
            }
            else
            {
                return Covers.NotCovered;
            }
        }

        /// <summary>
        /// Returns the workBlock with higher time that has either StartTime or EntTime equals to Trip StartTimeInt or EndTimeInt
        /// </summary>
        /// <param name="trip"></param>
        /// <returns></returns>
        public WorkBlock GetTripLastWorkBlock(Trip trip)
        {
            WorkBlock lastWorkBlock = null;
            List<WorkBlock> tripWorkBlocks = trip.OrderedWorkBlocks;
            foreach (WorkBlock workBlock in OrderedWorkBlocks)
            {
                //If its contained in the trip's OrderedWorkBlock
                if (tripWorkBlocks.Contains(workBlock))
                {
                    //if and there's no last assigned workblock or the current workblock has greater start time than the previous assigned
                    if (lastWorkBlock == null || workBlock.StartTime.Value > (lastWorkBlock.StartTime.Value))
                    lastWorkBlock = workBlock;
                }
            }
            return lastWorkBlock;
        }

        /// <summary>
        /// Returns the workBlock with lower time that has either StartTime or EntTime equals to Trip StartTimeInt or EndTimeInt, or with equals startTime or endTime        
        /// </summary>
        /// <param name="trip"></param>
        /// <returns></returns>
        public WorkBlock GetTripFirstWorkBlock(Trip trip)
        {                                   
                foreach (WorkBlock workBlock in OrderedWorkBlocks)
                {
                    //First workBlock contained in trips's work blocks order by starting time
                    if (trip.OrderedWorkBlocks.Contains(workBlock))
                    {
                        return workBlock;
                    }
                    
                }
            
                return null;
            
        }

        /// <summary>
        /// The trip is added to the WorkBlock with the largest EndTime, that has either (StartTime or EndTime TripStartTimeInt or EndTimeInt)               
        /// </summary>
        /// <param name="tripToAdd">Trip to add to previous workBlock</param>
        /// <param name="previousTrip">Tirp used to calculate previous WorkBlock</param>
        /// <param name="adjustEnd">false for no adjustment</param>
        public WorkBlock AddTripToPreviousWorkBlock(Trip tripToAdd, Trip previousTrip, bool adjustEnd)
        {
            return AddTripToPreviousWorkBlock(tripToAdd, previousTrip, adjustEnd, null);
        }

        public WorkBlock AddTripToPreviousWorkBlock(Trip tripToAdd, Trip previousTrip, bool adjustEnd, WorkBlock newWorldWorkBlock)
        {
            WorkBlock lastWorkBlock = GetTripLastWorkBlock(previousTrip);
            if (lastWorkBlock != null)
            {                                                
                lastWorkBlock.AddTrip(tripToAdd);
                if (adjustEnd)
                {
                    lastWorkBlock.AdjustWorkBlockEnd(tripToAdd);
                    lastWorkBlock.EndNode = tripToAdd.EndNode;
                }
                else if (newWorldWorkBlock != null)
                {                    
                    // A new block is added only when the trip ends past the existing block, and it
                    // spans from that block's end to the trip's end, e.g. end 600 and trip end 660
                    // give 600–660.
                    if (lastWorkBlock.EndTime < tripToAdd.EndTimeInt)
                    {
                        //Adjust start time of new workBlock accordingly
                        newWorldWorkBlock.StartTime = lastWorkBlock.EndTime;
                        newWorldWorkBlock.EndTime = tripToAdd.EndTimeInt;
                        newWorldWorkBlock.AddTrip(tripToAdd);
                        AddWorkBlock(newWorldWorkBlock);
                    }
                }
            }
            return lastWorkBlock;
        }

        /// <summary>
        /// The trip is added to the workblock with lowest Start time, that has either (StartTime or EndTime TripStartTimeInt or EndTimeInt) 
        /// </summary>
        /// <param name="tripToAdd">Trip to add to next workBlock</param>
        /// <param name="earliestTrip">Tirp used to calculate next WorkBlock</param>
        /// <param name="adjustEnd">false for no adjustment</param>
        public WorkBlock AddTripToNextWorkBlock(Trip tripToAdd, Trip earliestTrip, bool adjustEnd)
        {
            return AddTripToNextWorkBlock(tripToAdd, earliestTrip, adjustEnd, null);
        }

        /// <summary>
        /// The third argument adjusts the start here, despite the three-argument overload naming it
        /// adjustEnd.
        /// </summary>
        public WorkBlock AddTripToNextWorkBlock(Trip tripToAdd, Trip earliestTrip, bool adjustStart, WorkBlock newWorldWorkBlock)
        {
            WorkBlock earliestWorkBlock = GetTripFirstWorkBlock(earliestTrip);

            if (earliestWorkBlock != null)
            {
                earliestWorkBlock.AddTrip(tripToAdd);
                if (adjustStart)
                {
                    earliestWorkBlock.AdjustWorkBlockStart(tripToAdd);
                    earliestWorkBlock.StartNode = tripToAdd.StartNode;
                }
                else if (newWorldWorkBlock != null)
                {
                    // Mirror of the end case: the new block spans from the trip's start up to the
                    // start of the earliest block.
                    if (earliestWorkBlock.StartTime > tripToAdd.StartTimeInt)
                    {
                        newWorldWorkBlock.StartTime = tripToAdd.StartTimeInt;
                        newWorldWorkBlock.EndTime = earliestWorkBlock.StartTime;
                        newWorldWorkBlock.AddTrip(tripToAdd);
                        AddWorkBlock(newWorldWorkBlock);
                    }
                }
            }
            return earliestWorkBlock;
        }

        /// <summary>
        /// Returns a list of WorkBlocks ordered by the starting time where the given trip resides
        /// </summary>
        /// <param name="trip">Trip to be checked</param>
        public List<WorkBlock> GetTripWorkBlocks(Trip trip)
        {
            List<WorkBlock> list = new List<WorkBlock>();
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                //Trip contained in Workblock
                if (trip.StartTimeInt >= workBlock.StartTime && trip.EndTimeInt <= workBlock.EndTime)
                {
                    // A block fully holding the trip short-circuits and is returned alone,
                    // discarding any partial matches found earlier.
                    return new List<WorkBlock> { workBlock };
                }
                //Trip partially contained in workBlock                
                else if ((trip.StartTimeInt < workBlock.StartTime && trip.EndTimeInt > workBlock.StartTime) || (trip.StartTimeInt < workBlock.EndTime && trip.EndTimeInt > workBlock.EndTime))
                {
                    list.Add(workBlock);
                }
            }
            list.Sort(delegate(WorkBlock wb1, WorkBlock wb2) { return wb1.StartTime.Value - wb2.StartTime.Value; });
            return list;
        }
    }
}
