namespace LanvoLor.Domain.Schedule
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Dradetro.FieldValues.Base;
    using LanvoLor.Domain.Network;
    using Dradetro.FieldValues.Changes;
    using Dradetro.WPF.UI.Converters;

    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

    [Serializable]
    [HasSelfValidation]
    public sealed class WorkBlock : GLElement
    {
        #region Constructors
        /// <summary>
        /// Creates a new element in a new domain world
        /// </summary>
        /// <param name="id">Element identifier</param>
        public WorkBlock(int id)
            : base(Model.WorkBlockType, id)
        {
            IsActive = true;
        }
        /// <summary>
        /// Creates a new element in the passed domain world
        /// </summary>
        /// <param name="world">The world that will contain the element created</param>
        public WorkBlock(IDomainWorld world)
            : base(world, Model.WorkBlockType)
        {
            IsActive = true;
        }
        #endregion

        #region FieldIndexes
        public const int MinumumWorkBlockDuration = 60;

        public static int StartTimeFieldIndex;
        public static int StartNodeFieldIndex;
        public static int EndTimeFieldIndex;
        public static int EndNodeFieldIndex;
        public static int NotesFieldIndex;
        public static int IsCrewTravelTimeFieldIndex;
        public static int IsActiveFieldIndex;
        public static int TripsFieldIndex;
        public static int VehicleDutiesFieldIndex;
        public static int DriverDutiesFieldIndex;
        #endregion


        /// <summary>
        /// Gets or sets a value that indicates if this workblock is active
        /// </summary>
        public bool IsActive 
        {
            get { return Get<bool>(IsActiveFieldIndex); }
            set 
            {
                Set<bool>(IsActiveFieldIndex, value);
                OnPropertyChanged("IsActive"); 
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the start time characteristic for
        /// a work block.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_WorkBlock_StartTimeNull")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_WorkBlock_StartTimeInvalid")]
        public int? StartTime
        {
            get { return Get<int?>(StartTimeFieldIndex); }
            set 
            {
                Set(StartTimeFieldIndex, value);
                OnPropertyChanged("StartTime");               
            }
        }
        /// <summary>
        /// Gets or sets a value indicating the end time characteristic for
        /// a work block.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_WorkBlock_EndTimeNull")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_WorkBlock_EndTimeInvalid")]
        public int? EndTime
        {
            get { return Get<int?>(EndTimeFieldIndex); }
            set 
            {
                Set(EndTimeFieldIndex, value);
                OnPropertyChanged("EndTime");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating the start node characteristic for
        /// a work block.
        /// </summary>
        public Node StartNode
        {
            get { return Get<Node>(StartNodeFieldIndex); }
            set 
            {
                Set(StartNodeFieldIndex, value);
                OnPropertyChanged("StartNode");
            }
        }       
        /// <summary>
        /// Gets or sets a value indicating the end node characteristic for
        /// a work block.
        /// </summary>
        public Node EndNode
        {
            get { return Get<Node>(EndNodeFieldIndex); }
            set 
            {
                Set(EndNodeFieldIndex, value);
                OnPropertyChanged("EndNode");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating the notes characteristic for
        /// a work block.
        /// </summary>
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
        /// Gets or sets a value indicating if the work block represents the
        /// crew travel time
        /// </summary>
        public bool IsCrewTravelTime
        {
            get { return Get<bool>(IsCrewTravelTimeFieldIndex); }
            set 
            {
                Set(IsCrewTravelTimeFieldIndex, value);
                OnPropertyChanged("IsCrewTravelTime");
            }
        }
        /// <summary>
        /// Gets a list containing all the work block trips
        /// </summary>
        public ICollection<Trip> Trips
        {
            get 
            {
                // A new collection is built on every read, so adding to or removing from the
                // returned list does not change the block; use AddTrip and RemoveTrip.
                ObservableCollection<Trip> list = new ObservableCollection<Trip>();

                foreach (IElement element in GetElements("Trips"))
                {
                    list.Add((Trip)element);
                }

                return list;
            }
        }
        /// <summary>
        /// Gets a list containing all the work block ordered trips
        /// </summary>
        public ICollection<Trip> OrderedTrips
        {
            get
            {
                List<Trip> list = new List<Trip>();

                foreach (IElement element in GetElements("Trips"))
                {
                    list.Add((Trip)element);
                }

                // Sorted by start time, with end time breaking ties; a fresh list is built each
                // call.
                return list.OrderBy(t1 => t1.StartTimeInt).ThenBy(t2 => t2.EndTimeInt).ToList();
            }
        }
        /// <summary>
        /// Gets a list containing all the vehicle duties
        /// </summary>
        public ICollection<VehicleDuty> VehicleDuties
        {
            get 
            {
                ObservableCollection<VehicleDuty> list = new ObservableCollection<VehicleDuty>();

                foreach (IElement element in GetElements("VehicleDuties"))
                {
                    list.Add((VehicleDuty)element);
                }

                return list;
            }
        }
        /// <summary>
        /// Gets a list containing all the driver duties
        /// </summary>
        public ICollection<DriverDuty> DriverDuties
        {
            get 
            {
                ObservableCollection<DriverDuty> list = new ObservableCollection<DriverDuty>();

                foreach (IElement element in GetElements("DriverDuties"))
                {
                    list.Add((DriverDuty)element);
                }

                return list;
            }
        }
        public bool IsCopy { get; set; }

        public string Name
        {
            get 
            {
                IntTimeConverter converter = new IntTimeConverter();
                string startNode = StartNode != null ? StartNode.ShortName : string.Empty;
                string endNode = EndNode != null ? EndNode.ShortName : string.Empty;
                // Missing nodes render as empty text, giving e.g. "(08:00) - B(09:30)".
                return string.Format("{0}({1}) - {2}({3})", startNode, converter.ConvertIntToTime(StartTime, "hh:mm"), endNode, converter.ConvertIntToTime(EndTime, "hh:mm"));     
            }
        
        }
        /// <summary>
        /// Gets the workblock duration
        /// </summary>
        public int Duration
        {
            get
            {
                // Throws InvalidOperationException when either time is null; a block whose end
                // precedes its start gives a negative duration.
                return EndTime.Value - StartTime.Value;
            }
        }

        #region EntityType
        public static EntityType EntityType;
        static WorkBlock()
        {
            EntityType = Model.WorkBlockType;

            StartTimeFieldIndex = EntityType.GetIndex("StartTime");
            EndTimeFieldIndex = EntityType.GetIndex("EndTime");
            StartNodeFieldIndex = EntityType.GetIndex("StartNode");
            EndNodeFieldIndex = EntityType.GetIndex("EndNode");
            TripsFieldIndex = EntityType.GetIndex("Trips");
            VehicleDutiesFieldIndex = EntityType.GetIndex("VehicleDuties");
            DriverDutiesFieldIndex = EntityType.GetIndex("DriverDuties");
            NotesFieldIndex = EntityType.GetIndex("Notes");
            IsCrewTravelTimeFieldIndex = EntityType.GetIndex("IsCrewTravelTime");
            IsActiveFieldIndex = EntityType.GetIndex("IsActive");
        }

        #endregion
        [SelfValidation]
        public void ValidateWorkBlock(ValidationResults results)
        {
            // A comparison with a null time is false in C#, so the null checks only make the
            // intent explicit; missing times are reported by the NotNull validators instead.
            if (EndTime < StartTime && EndTime != null && StartTime != null)
            {
                results.AddResult(new ValidationResult("Domain_WorkBlock_EndTimeGreaterThenStartTime", this, "EndTime", null, null));
            }

            // A crew travel block needs both nodes; one combined result is raised when both are
            // missing so the user sees a single message.
            if (IsCrewTravelTime)
            {
                if (StartNode == null && EndNode == null)
                {
                    results.AddResult(new ValidationResult("Domain_WorkBlock_CrewTravelTime_StartEndNodeNull", this, "StartNode" + "," + "EndNode", null, null));
                }
                else if (StartNode == null)
                {
                    results.AddResult(new ValidationResult("Domain_WorkBlock_CrewTravelTime_StartNodeNull", this, "StartNode", null, null));
                }
                else if (EndNode == null)
                {
                    results.AddResult(new ValidationResult("Domain_WorkBlock_CrewTravelTime_EndNodeNull", this, "EndNode", null, null));
                }
            }
        }
        /// <summary>
        /// Adds new vehicle duty to this workblock.
        /// </summary>
        /// <param name="vehicleDuty">Vehicle duty to add</param>
        public void AddVehicleDuty(VehicleDuty vehicleDuty)
        {
            AddElement(VehicleDutiesFieldIndex, vehicleDuty);
        }
        /// <summary>
        /// Removes a vehicle duty
        /// </summary>
        /// <param name="vehicleDuty">Vehicle duty to remove</param>
        /// <returns>A bool is true when vehicle duty was removed</returns>
        public bool RemoveVehicleDuty(VehicleDuty vehicleDuty)
        {
            return RemoveElement(VehicleDutiesFieldIndex, vehicleDuty);
        }
        /// <summary>
        /// Gets the vehicle duty from the specified list index.
        /// </summary>
        /// <param name="listIndex">List index.</param>
        /// <returns>Returns the vehicle duty</returns>
        public VehicleDuty GetVehicleDuty(int listIndex)
        {
            return (VehicleDuty)GetElement(VehicleDutiesFieldIndex, listIndex);
        }
        /// <summary>
        /// Gets the vehicle duty by its key. If not found return null.
        /// </summary>
        /// <param name="vehicleDutyKey">Vehicle duty key.</param>
        /// <returns>Returns the vehicle duty.</returns>
        public VehicleDuty GetVehicleDuty(string vehicleDutyKey)
        {
            foreach (VehicleDuty vehicleDuty in VehicleDuties)
            {
                if (vehicleDuty.GetKey() == vehicleDutyKey)
                {
                    return vehicleDuty;
                }
            }
            return null;
        }
        /// <summary>
        /// Clear all vehicle duties.
        /// </summary>
        public void ClearVehicleDuties()
        {
            ClearElements(VehicleDutiesFieldIndex);
        }
        /// <summary>
        /// Adds new driver duty to this workblock
        /// </summary>
        /// <param name="driverDuty">Driver duty to add</param>
        public void AddDriverDuty(DriverDuty driverDuty)
        {
            AddElement(DriverDutiesFieldIndex, driverDuty);
        }
        /// <summary>
        /// Removes a driver duty
        /// </summary>
        /// <param name="driverDuty">Driver duty to remove</param>
        /// <returns>A boolean is true when driver duty was removed</returns>
        public bool RemoveDriverDuty(DriverDuty driverDuty)
        {
            return RemoveElement(DriverDutiesFieldIndex, driverDuty);
        }
        /// <summary>
        /// Gets the driver duty from the specified list index.
        /// </summary>
        /// <param name="listIndex">List index.</param>
        /// <returns>Returns the driver duty from the lsit.</returns>
        public DriverDuty GetDriverDuty(int listIndex)
        {
            return (DriverDuty)GetElement(DriverDutiesFieldIndex, listIndex);
        }
        /// <summary>
        /// Gets the driver duty by its key. If not found return null.
        /// </summary>
        /// <param name="driverDutyKey">Driver duty key.</param>
        /// <returns>Returns the driver duty.</returns>
        public DriverDuty GetDriverDuty(string driverDutyKey)
        {
            foreach (DriverDuty driverDuty in DriverDuties)
            {
                if (driverDuty.GetKey() == driverDutyKey)
                {
                    return driverDuty;
                }
            }
            return null;
        }
        /// <summary>
        /// Clear alla driver duties.
        /// </summary>
        public void ClearDriverDuties()
        {
            ClearElements(DriverDutiesFieldIndex);
        }
        /// <summary>
        /// Add a trip to work block
        /// </summary>
        /// <param name="newTrip">The trip to be added</param>
        public void AddTrip(Trip newTrip)
        {
            // Trips are matched by Id, so a second trip object with the same Id is silently
            // ignored.
            foreach (Trip t in Trips)
            {
                if (newTrip.Id == t.Id)
                    return;
            }
            AddElement(TripsFieldIndex, newTrip);
            OnPropertyChanged("Trips");
        }
        /// <summary>
        /// Removes a trip
        /// </summary>
        /// <param name="trip">Trip to be removed</param>
        /// <returns>A boolean, true when trips was removed</returns>
        public bool RemoveTrip(Trip trip)
        {
            bool removed = RemoveElement(TripsFieldIndex, trip);
            if (removed)
                OnPropertyChanged("Trips");

            return removed;
        }
        /// <summary>
        /// Remove a element from a "many" link according to index
        /// </summary>
        /// <param name="fieldIndex">field index to remove element.Use WorkBlock fields indexes</param>
        /// <param name="element">element to be removed</param>
        public override bool RemoveElement(int fieldIndex, IElement element) 
        {
            // Removing a trip also detaches this block from the trip so the two-way link stays
            // consistent; the result is true only if both sides were removed.
            if (fieldIndex == Model.WorkBlockType.GetIndex("Trips"))
            {
                bool answer = base.RemoveElement(Model.WorkBlockType.GetIndex("Trips"), element);
                bool answer2 = false;
                if (answer)
                    answer2 = ((Trip)element).RemoveWorkBlock(this);
                if (answer)
                    return answer2;
                return false;
            }
            else
                return base.RemoveElement(fieldIndex, element);
           
        }
        /// <summary>
        /// Gets the trip from the specified list index.
        /// </summary>
        /// <param name="listIndex">List index.</param>
        /// <returns>Returns the trip.</returns>
        public Trip GetTrip(int listIndex)
        {
            return (Trip)GetElement(TripsFieldIndex, listIndex);
        }
        /// <summary>
        /// Gets the trip by its key. If not found it returns null.
        /// </summary>
        /// <param name="tripKey">Trip key.</param>
        /// <returns>Returns the trip.</returns>
        public Trip GetTrip(string tripKey)
        {
            foreach (Trip trip in Trips)
            {
                if (trip.GetKey() == tripKey)
                {
                    return trip;
                }
            }
            return null;
        }
        /// <summary>
        /// Clear all trips.
        /// </summary>
        public void ClearTrips()
        {
            ClearElements(TripsFieldIndex);
        }
        public override void AddElement(int fieldIndex, IElement element) 
        {
            if (fieldIndex == Model.WorkBlockType.GetIndex("Trips"))
            {
                // Adding a trip registers this block on the trip as well, keeping the link
                // two-way; the element must be a Trip or the cast throws.
                base.AddElement(Model.WorkBlockType.GetIndex("Trips"), element);
                ((Trip)element).AddWorkBlock(this);
            }
            else
                base.AddElement(fieldIndex, element);
         } 
        /// <summary>
        /// Adjusts the work block start/end value if the trip has a lower start or higher end time than the work block
        /// </summary>
        /// <param name="trip">Trip to compare with the work block</param>
        public void AdjustWorkBlock(Trip trip)
        {
            AdjustWorkBlockStart(trip);
            AdjustWorkBlockEnd(trip);
        }
        /// <summary>
        /// Adjusts the work block start value if the trip has lower start value than the work block
        /// </summary>
        /// <param name="trip">Trip to compare with the work block</param>
        public void AdjustWorkBlockStart(Trip trip)
        {
            // A null StartTime makes the comparison false, so a block without times is never
            // widened.
            if (StartTime > trip.StartTimeInt)
            {
                StartTime = trip.StartTimeInt;
            }
        }
        /// <summary>
        /// Adjusts the work block end value if the trip has higher end value than the work block
        /// </summary>
        /// <param name="trip">Trip to compare with the work block</param>
        public void AdjustWorkBlockEnd(Trip trip)
        {
            if (EndTime < trip.EndTimeInt)
            {
                EndTime = trip.EndTimeInt;
            }
        }
        /// <summary>
        /// Checks whether the work block covers the trip given.
        /// </summary>
        /// <param name="trip">Checks if the trip is within the work block limits.</param>
        /// <returns>A Covers type which determines if the trip is within the work block.</returns>
        public Covers CoversTrip(Trip trip)
        {
            return CoversTrip(trip, true);
        }
        /// <summary>
        /// Checks whether the work block covers the trip given.
        /// </summary>
        /// <param name="trip">Checks if the trip is within the work block limits.</param>
        /// <param name="isInclusive">Determines if trips, that start or end exactly at the workblock start or end time, 
        /// are within the work block or not.</param>
        /// <returns>A Covers type which determines if the trip is within the work block.</returns>
        public Covers CoversTrip(Trip trip, bool isInclusive)
        {
            bool tripPartiallyCovered = false;
            // The inclusive and exclusive branches here are the same test, so isInclusive only
            // affects the partial checks below; e.g. block 100-200, trip 100-200 is fully covered
            // in both modes.
            if (trip.StartTimeInt >= StartTime && ((isInclusive && trip.EndTimeInt <= EndTime) || (!isInclusive && trip.EndTimeInt <= EndTime)))
            {
                return Covers.TripFullyCovered;
            }
            else if (trip.StartTimeInt < StartTime && ((isInclusive && trip.EndTimeInt >= StartTime) || (!isInclusive && trip.EndTimeInt > StartTime)))
            {
                tripPartiallyCovered = true;
            }
            else if ((isInclusive && trip.StartTimeInt <= EndTime) || (!isInclusive && trip.StartTimeInt < EndTime))
            {
                if (trip.EndTimeInt > EndTime)
                {
                    tripPartiallyCovered = true;
                }
            }

            if (tripPartiallyCovered)
            {
                return Covers.TripPartiallyCovered;
            }
            else
            {
                return Covers.NotCovered;
            }
        }
        /// <summary>
        /// Removes all the trips tha aren't visible
        /// </summary>
        public void RemoveTripsNotVisible()
        {
            List<Trip> tripsToRemove = new List<Trip>();
            foreach (Trip t in Trips)
            {
                // A trip that only touches a boundary, e.g. ending exactly at StartTime, counts as
                // outside and is removed.
                if (t.StartTimeInt >= EndTime || t.EndTimeInt <= StartTime)
                {
                    tripsToRemove.Add(t);
                }
            }
            // Removal happens after the scan because RemoveTrip mutates the links that Trips is
            // rebuilt from.
            foreach (Trip t in tripsToRemove)
            {
                RemoveTrip(t);
            }
        }
        /// <summary>
        /// Check the existing work blocks that are linked with this work block.
        /// </summary>
        /// <param name="workBlocksToAdd">List containing the work blocks already related with this one</param>
        /// <param name="analysedTrips">List containing all the trips already analysed</param>
        public void GetRelatedWorkBlocks(ref List<WorkBlock> workBlocksToAdd, ref List<Trip> analysedTrips)
        {
            // A block with no trips is related only to itself.
            if (Trips.Count == 0)
            {
                if (!workBlocksToAdd.Contains(this))
                {
                    workBlocksToAdd.Add(this);
                }
            }
            else
            {
                foreach (Trip t in Trips)
                {
                    // The analysed-trips and collected-blocks lists stop the recursion from
                    // cycling through blocks that share trips; both lists are grown in place and
                    // returned to the caller.
                    if (!analysedTrips.Contains(t))
                    {
                        analysedTrips.Add(t);
                        foreach (WorkBlock w in t.WorkBlocks)
                        {
                            if (!workBlocksToAdd.Contains(w))
                            {
                                workBlocksToAdd.Add(w);
                                w.GetRelatedWorkBlocks(ref workBlocksToAdd, ref analysedTrips);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds drivers, given a collection of drivers
        /// </summary>
        public void AddDriverDuties(ICollection<DriverDuty> driverDuties)
        {
            foreach (DriverDuty d in driverDuties)
            {
                // Contains runs on a freshly built list, so duplicates are skipped by reference
                // equality.
                if (!DriverDuties.Contains(d))
                {
                    AddDriverDuty(d);
                }
            }
        }
        /// <summary>
        /// Gets the time which the trip is intersected by this work block.
        /// </summary>
        /// <param name="trip">Trip to check</param>
        /// <returns>The amount of seconds that this work block intersects the trip.</returns>
        public int GetTimeIntersected(Trip trip)
        {
            Covers covers;
            return GetTimeIntersected(trip, out covers);
        }
        /// <summary>
        /// Gets the time which the trip is intersected by this work block.
        /// </summary>
        /// <param name="trip">Trip to check</param>
        /// <param name="cover">Outputs the parameter Covers with the relation type between this work block and the trip</param>
        /// <returns>The amount of seconds that this work block intersects the trip.</returns>
        public int GetTimeIntersected(Trip trip, out Covers cover)
        {
            int tripStartTime = trip.StartTimeInt;
            int tripEndTime = trip.EndTimeInt;
            // The cases are tested in order, so a trip exactly equal to the block is reported as
            // TripFullyCovered. For example, block 100-200 with trip 150-300 gives
            // TripStartsInside and 50 seconds.
            if (StartTime <= tripStartTime && EndTime >= tripEndTime)
            {
                cover = Covers.TripFullyCovered;
                return tripEndTime - tripStartTime;
            }
            // This holds when the trip spans the whole block; the overlap is the block's own
            // length.
            if (StartTime >= tripStartTime && EndTime <= tripEndTime)
            {
                cover = Covers.WorkBlockFullyCovered;
                return EndTime.Value - StartTime.Value;
            }
            // A trip ending exactly at StartTime, e.g. trip 50-100 against block 100-200, fails
            // this strict test and yields NotCovered with 0.
            if (StartTime < tripEndTime && EndTime >= tripEndTime)
            {
                cover = Covers.TripEndsInside;
                return tripEndTime - StartTime.Value;
            }
            if (StartTime <= tripStartTime && EndTime > tripStartTime)
            {
                cover = Covers.TripStartsInside;
                return EndTime.Value - tripStartTime;
            }
            cover = Covers.NotCovered;
            return 0;
        }
        /// <summary>
        /// Gets the Relief points fro the work block.
        /// </summary>
        public List<PassingTime> GetReliefPoints()
        {
            List<PassingTime> passingTimes = new List<PassingTime>();

            foreach (Trip trip in Trips)
            {
                foreach (PassingTime passingTime in trip.PassingTimes)
                {
                    if (passingTime.IsUsed && passingTime.IsReliefPoint)
                    {
                        // Both bounds are strict, so relief points exactly at the block's start or
                        // end are excluded.
                        if (passingTime.Time < EndTime && passingTime.Time > StartTime)
                        {
                            passingTimes.Add(passingTime);
                        }
                    }
                }
            }

            return passingTimes;
        }
        /// <summary>
        /// Loads the relief points sorted by the time, using
        /// the method GetReliefPoints.
        /// </summary>
        public List<PassingTime> GetReliefPointsByPassingTime()
        {
            List<PassingTime> sortedList = new List<PassingTime>();
            foreach(PassingTime pt in GetReliefPoints())
            {
                sortedList.Add(pt);
            }

            sortedList.Sort(delegate(PassingTime pt1, PassingTime pt2)
            {
                // The subtraction yields the sign for Sort; a null Time throws.
                return (pt1.Time.Value - pt2.Time.Value);
            });

            return sortedList;
        }
        
    }
}
