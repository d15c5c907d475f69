/*
 * Holds a driver's work blocks and parameter values as child elements of the base element, using
 * field indexes resolved once from GL.Model.DriverDutyType. The collection getters rebuild a new
 * list on every read, so changes go through the Add, Remove and Clear methods. Trips are placed
 * into blocks by comparing a trip's StartTimeInt and EndTimeInt with block StartTime and EndTime.
 * CreateWorkBlock and the AddTripToPrevious/NextWorkBlock pair reshape blocks, while TripCovered
 * and GetTripWorkBlocks classify overlap. Adding a block links this duty back onto it and listens
 * to its changes, and IsValidated is cleared by property changes and by mutating methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Config;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Schedule
{
	[Serializable()]
	public sealed class DriverDuty : GLElement
	{
        /// <summary>
        /// Cleared whenever this duty or an added work block raises PropertyChanged, and by the
        /// mutating methods below. Nothing in this class sets it back to true.
        /// </summary>
        public bool IsValidated { get; set; }
		
		#region Field Indices
		/// <summary>
		/// Filled by the static constructor. DriverDutyRunsFieldIndex is looked up under the entity
		/// field name "Runs".
		/// </summary>
		public static int NameFieldIndex;
		public static int ColorFieldIndex;
		public static int DriverDutyTypeFieldIndex;
		public static int NotesFieldIndex;
		public static int WorkBlocksFieldIndex;
		public static int DriverDutyRunsFieldIndex;
        public static int ParametersValuesFieldIndex;
        
        #endregion
		#region Entity Type
		public static EntityType EntityType;
		#endregion

		#region Field Properties
		[StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_DriverDuty_Name_Empty"),
		 StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_DriverDuty_Name_Less40Chars"),
		 NotNullValidator(MessageTemplate = "0$Domain_DriverDuty_Name_Empty")]
		public string Name
		{
			get { return Get<string>(NameFieldIndex); }
			set { Set(NameFieldIndex, value); OnPropertyChanged("Name"); }
		}
		public SolidColorBrush Color
		{
			get { return Get<SolidColorBrush>(ColorFieldIndex); }
			set { Set(ColorFieldIndex, value); OnPropertyChanged("Color"); }
		}
		public string Notes
		{
			get { return Get<string>(NotesFieldIndex); }
			set { Set(NotesFieldIndex, value); OnPropertyChanged("Notes"); }
		}
		/// <summary>
		/// Each read builds a fresh ObservableCollection from the base elements. Adding to or
		/// removing from the returned collection leaves the duty unchanged, and iterating it while
		/// removing blocks is not disturbed.
		/// </summary>
		public ICollection<WorkBlock> WorkBlocks 
		{ 
			get
			{
				var collection = new ObservableCollection<WorkBlock>();
				foreach (var workBlock in base.GetElements("WorkBlocks"))
				{
					collection.Add((WorkBlock)workBlock);
				}
				return collection;
			}
		}
		public ICollection<DriverDutyRun> DriverDutyRuns
		{
			get
			{
				var collection = new ObservableCollection<DriverDutyRun>();
				foreach (var driverDutyRun in base.GetElements("Runs"))
				{
					collection.Add((DriverDutyRun)driverDutyRun);
				}
				return collection;
			}
		}
        public ICollection<ParameterValue> ParametersValues
		{
			get
			{
				var collection = new ObservableCollection<ParameterValue>();
                foreach (var parameterValues in base.GetElements("ParametersValues"))
                {
                    collection.Add((ParameterValue)parameterValues);
				}
				return collection;
			}
		}
        public int ParametersValuesCount
        {
            get { return GetCount("ParametersValues"); }
        }
		#endregion

		/// <summary>
		/// Sorts ascending by StartTime. A block whose StartTime has no value makes .Value throw
		/// during the sort.
		/// </summary>
		public List<WorkBlock> OrderedWorkBlocks
		{
			get
			{
				var sortedList = new List<WorkBlock>();

				foreach (var wb in base.GetElements("WorkBlocks"))
				{
                    sortedList.Add((WorkBlock)wb);
				}
				sortedList.Sort((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);

				return sortedList;
			}
		}

		/// <summary>
		/// Collects distinct trips across the blocks in first-seen order, so a trip shared by two
		/// blocks appears once.
		/// </summary>
		public List<Trip> Trips
		{
			get
			{
				var trips = new List<Trip>();

                foreach (var workBlock in WorkBlocks)
                {
                    foreach (var trip in workBlock.Trips)
                    {
                        if (!trips.Contains(trip))
                        {
                            trips.Add(trip);
                        }
                    }
                }
				return trips;
			}
		}

		public List<Trip> OrderedTrips
		{
			get
			{
				// Trips returns a new list on each read, so sorting it in place touches no stored
				// state.
				var sortedList = Trips;
				sortedList.Sort((t1, t2) => t1.StartTimeInt - t2.StartTimeInt);
				return sortedList;
			}
		}

		[NotNullValidator(MessageTemplate = "0$Domain_DriverDuty_DriverDutyType_Empty")]
		public DriverDutyType DriverDutyType
		{
			get
			{
				return Get<DriverDutyType>(DriverDutyTypeFieldIndex);
			}
			set
			{
				Set(DriverDutyTypeFieldIndex, value);
				OnPropertyChanged("DriverDutyType");
			}
		}

		/// <summary>
		/// These auto-properties sit outside the field slots, so setting them raises no
		/// PropertyChanged and leaves IsValidated unchanged.
		/// </summary>
		public States DutyState {get; set;}
        public List<string> DutyStateContent { get; set; }        
		public DutyParameters Parameters {get; set;}
        public string DutyValidationWindowStateText { get; set; }
        public string DutyValidationWindowStateContent { get; set; }

        public bool IsCopy { get; set; }

		static DriverDuty()
		{
			EntityType = GL.Model.DriverDutyType;
			NameFieldIndex = EntityType.GetIndex("Name");
			ColorFieldIndex = EntityType.GetIndex("Color");
			DriverDutyTypeFieldIndex = EntityType.GetIndex("DriverDutyType");
			NotesFieldIndex = EntityType.GetIndex("Notes");
			WorkBlocksFieldIndex = EntityType.GetIndex("WorkBlocks");
			DriverDutyRunsFieldIndex = EntityType.GetIndex("Runs");
            ParametersValuesFieldIndex = EntityType.GetIndex("ParametersValues");
		}

		public DriverDuty(int id)
			: base(GL.Model.DriverDutyType, id)
		{
            // Any property change on the duty marks it as not validated. Both constructors
            // subscribe the same way.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DriverDuty_PropertyChanged);
		}

		public DriverDuty(IDomainWorld world)
			: base(world, GL.Model.DriverDutyType)
		{
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DriverDuty_PropertyChanged);
		}

        private void DriverDuty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsValidated = false;
        }

		/// <summary>
		/// A block is affected when the trip's start or end falls inside it, bounds included. For
		/// block 100–200, trip 50–150 adjusts the block's start, trip 150–250 adjusts its end, and
		/// trip 120–180 adjusts neither. In every case a new block for the trip is then built from
		/// worldWorkBlock.
		/// </summary>
		public void CreateWorkBlock(Trip trip, WorkBlock worldWorkBlock)
		{
			var workBlocksAffected = new List<WorkBlock>();
            foreach (var workBlock in WorkBlocks)
            {
                if (trip.StartTimeInt >= workBlock.StartTime && trip.StartTimeInt <= workBlock.EndTime ||
                    trip.EndTimeInt >= workBlock.StartTime && trip.EndTimeInt <= workBlock.EndTime)
                {
                    workBlocksAffected.Add(workBlock);
                }
            }

            // if trip overlaps some work block
            if (workBlocksAffected.Count > 0)
            {
                foreach (var workBlock in workBlocksAffected)
                {
                    if (trip.EndTimeInt > workBlock.StartTime && trip.StartTimeInt <= workBlock.StartTime)
                    {
                        workBlock.AdjustWorkBlockStart(trip);
                    }
                    else if (trip.StartTimeInt < workBlock.EndTime && trip.EndTimeInt >= workBlock.EndTime)
                    {
                        workBlock.AdjustWorkBlockEnd(trip);
                    }
                }

                CreateNewWorkBlockForTrip(trip, worldWorkBlock);
            }
            else
            {
                CreateNewWorkBlockForTrip(trip, worldWorkBlock);
            }
		}

		public void AddWorkBlock(WorkBlock workBlock)
		{
            // Subscribing here and unsubscribing in RemoveWorkBlock lets block edits clear
            // IsValidated. The removal works with a fresh delegate because delegates with the same
            // target and method compare equal.
            workBlock.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DriverDuty_PropertyChanged);
			AddElement(WorkBlocksFieldIndex, workBlock);
		}

        /// <summary>
        /// For work blocks, the block's own DriverDuties list is brought to hold one entry for this
        /// duty's Id. The first entry with a matching Id is removed, the loop stops there, and this
        /// instance is added.
        /// </summary>
        public override void AddElement(int fieldIndex, IElement element)
        {
            IsValidated = false;
            if (fieldIndex == WorkBlocksFieldIndex)
            {
                base.AddElement(WorkBlocksFieldIndex, element);
                WorkBlock wb = (WorkBlock)element;
                foreach (DriverDuty dd in wb.DriverDuties)
                {
                    if (dd.Id == this.Id)
                    {
                        wb.RemoveDriverDuty(dd);
                        break;
                    }
                }
                wb.AddDriverDuty(this);
            }
            else
            {
                base.AddElement(fieldIndex, element);
            }
        }

        public bool RemoveWorkBlock(WorkBlock workBlock)
        {
            workBlock.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(DriverDuty_PropertyChanged);
            return RemoveElement(WorkBlocksFieldIndex, workBlock);
        }

		public override bool RemoveElement(int fieldIndex, IElement element)
		{
            IsValidated = false;
			// The work-block and trip indexes are looked up by name on each call rather than read
			// from the static fields.
			if (fieldIndex == GL.Model.DriverDutyType.GetIndex("WorkBlocks"))
			{
                bool result = base.RemoveElement(GL.Model.DriverDutyType.GetIndex("WorkBlocks"), element);
				if (((WorkBlock)element).World != null)
				{
					// The && short-circuits, so when the base removal fails, the block's
					// back-reference is not removed. A block with no World keeps it as well.
					return result && ((WorkBlock)element).RemoveDriverDuty(this);
				}
				return result;
			}
			if (fieldIndex == GL.Model.ScheduleType.GetIndex("Trips"))
			{
				// A trip is first detached from this duty's blocks, and then the base removal
				// still runs with the same index.
				RemoveTrip((Trip)element);
			}
			return base.RemoveElement(fieldIndex, element);
		}

		public WorkBlock GetWorkBlock(int id)
		{
			// Elements are keyed as "WorkBlock:{id}". Id 7 looks up "WorkBlock:7".
			return (WorkBlock)base.GetElement("WorkBlocks", String.Format("{0}:{1}", "WorkBlock", id));
		}
		
		/// <summary>
		/// Returns the first block in stored order whose range contains the time, bounds included.
		/// A time on a shared boundary, such as 200 with blocks 100–200 and 200–300, matches
		/// whichever comes first. Returns null when none matches.
		/// </summary>
		public WorkBlock GetWorkBlockByTime(int time)
		{
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                if (workBlock.StartTime <= time && workBlock.EndTime >= time)
                {
                    return workBlock;
                }
            }
            return null;
		}

		public void ClearWorkBlocks()
		{
            IsValidated = false;
			ClearElements(WorkBlocksFieldIndex);
		}

		/// <summary>
		/// "Last" means highest Id, not latest time. Returns null when there are no blocks, and a
		/// block with Id -1 or lower is never chosen.
		/// </summary>
		public WorkBlock GetLastWorkBlock()
		{
			int lastId = -1;
			WorkBlock result = null;
			foreach (WorkBlock workBlock in WorkBlocks)
			{
				if (workBlock.Id > lastId)
				{
					result = workBlock;
					lastId = workBlock.Id;
				}
			}
			return result;
		}

		public bool ContainsWorkBlock(int workBlockId)
		{
			foreach (WorkBlock workBlock in WorkBlocks)
			{
				if (workBlock.Id == workBlockId)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// workBlock1 takes workBlock2's end time, end node and any trips it lacks. workBlock2
        /// stays in the duty; removing it is left to the caller.
        /// </summary>
        public WorkBlock MergeWorkBlocks(WorkBlock workBlock1, WorkBlock workBlock2)
        {
            IsValidated = false;
			workBlock1.EndTime = workBlock2.EndTime;
			workBlock1.EndNode = workBlock2.EndNode;
			var workBlock2Trips = workBlock1.Trips;
			foreach (Trip trip in workBlock2.Trips)
			{
				if (!workBlock2Trips.Contains(trip))
				{
					workBlock1.AddTrip(trip);
				}
			}
            return workBlock1;
        }

		public void RemoveUnusedCrewTravelTimes(WorkBlock workBlock)
		{
            IsValidated = false;
			foreach (WorkBlock wb in WorkBlocks)
			{
				// Removes the crew-travel blocks that touch the given block: one ending at its
				// start or starting at its end.
				if (wb.IsCrewTravelTime && (wb.EndTime == workBlock.StartTime || wb.StartTime == workBlock.EndTime))
				{
					RemoveWorkBlock(wb);
				}
			}
		}

        public void RemoveAllCrewTravelTimes()
        {
            IsValidated = false;

            // Blocks are gathered first and removed afterwards, so removal happens outside the
            // scan.
            var ctts = new List<WorkBlock>();
            foreach (WorkBlock wb in WorkBlocks)
            {
                if (wb.IsCrewTravelTime)
                {
                    ctts.Add(wb);
                }
            }
            foreach (WorkBlock wb in ctts)
            {
                RemoveWorkBlock(wb);
            }
        }

        #region Parameters values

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

        /// <summary>
        /// Removes the last match in ParametersValues order. With no value for the parameter, the
        /// index is -1 and the list indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveLastParameterValue(Parameter parameter)
        {
            List<ParameterValue> pvs = (from parametersValue
                                         in ParametersValues
                                        where parametersValue.Parameter == parameter
                                         select parametersValue).ToList();
            RemoveParameterValue(pvs[pvs.Count - 1]);
        }

		public ParameterValue GetParameterValue(int listIndex)
		{
			return (ParameterValue)GetElement(ParametersValuesFieldIndex, listIndex);
		}

		public ParameterValue GetParameterValue(string parameterValueKey)
		{
            // Returns the first value whose key equals the argument, or null.
            return ParametersValues.FirstOrDefault(parameterValue => parameterValue.GetKey() == parameterValueKey);
		}

		public int GetParameterValueCount(Parameter parameter)
		{
			int count = 0;
            foreach (ParameterValue parametersValue in ParametersValues)
            {
                if (parametersValue.Parameter == parameter)
                {
                    count++;
                }
			}
			return count;
		}

        public List<ParameterValue> GetParametersValues(Parameter parameter)
		{
			var parameters = new List<ParameterValue>();
            foreach (ParameterValue parametersValue in ParametersValues)
            {
                if (parametersValue.Parameter == parameter)
                {
                    parameters.Add(parametersValue);
                }
			}
			return parameters;
		}

		public void ClearParameterValues()
		{
            IsValidated = false;
            ClearElements(ParametersValuesFieldIndex);
		}

		/// <summary>
		/// As with work blocks, "last" means highest Id, and null is returned when the list is
		/// empty.
		/// </summary>
		public ParameterValue GetLastParameterValue()
		{
			int lastId = -1;
			ParameterValue result = null;
			foreach (ParameterValue parameterValue in ParametersValues)
			{
				if (parameterValue.Id > lastId)
				{
					result = parameterValue;
					lastId = parameterValue.Id;
				}
			}
			return result;
		}

		public bool ContainsParameterValue(int parameterValueId)
		{
            return ParametersValues.Any(block => block.Id == parameterValueId);
		}

        #endregion

        /// <summary>
        /// Copies the trip's nodes and integer times onto the supplied block, adds the trip to it,
        /// and attaches the block through AddWorkBlock.
        /// </summary>
        private void CreateNewWorkBlockForTrip(Trip trip, WorkBlock workBlock)
        {
            workBlock.StartNode = trip.StartNode;
            workBlock.StartTime = trip.StartTimeInt;
            workBlock.EndNode = trip.EndNode;
            workBlock.EndTime = trip.EndTimeInt;
            workBlock.AddTrip(trip);
            AddWorkBlock(workBlock);
        }

        /// <summary>
        /// Matches by GetKey rather than by reference, so a different instance of the same block
        /// still counts. The break keeps each duty block from being added more than once, and the
        /// result follows the duty's block order.
        /// </summary>
        public IEnumerable<WorkBlock> GetWorkBlocks(Trip trip)
        {
            var result = new List<WorkBlock>();
            foreach (var dutyWorkBlock in WorkBlocks)
            {
                foreach (var tripWorkBlock in trip.WorkBlocks)
                {
                    if (tripWorkBlock.GetKey() == dutyWorkBlock.GetKey())
                    {
                        result.Add(dutyWorkBlock);
                        break;
                    }
                }
            }
            return result;
        }
        
		#region Trips methods

		/// <summary>
		/// Returns true only when every block's removal succeeds. A trip in no block of this duty
		/// gives true.
		/// </summary>
		public bool RemoveTrip(Trip trip)
		{
			IsValidated = false;
			var result = true;
            var workBlocks = GetWorkBlocks(trip);
			foreach (WorkBlock workBlock in workBlocks)
			{
				result &= workBlock.RemoveTrip(trip);
			}
			return result;
		}	

		/// <summary>
		/// For block 100–200: trip 120–180 returns TripFullyCovered at once. Trip 50–150, and also
		/// trip 50–100 which only touches the start, set covered. Covered trips then become
		/// TripFullyCoveredMultiWorkBlocks when GetFullyContainedAdjacent accepts the ordered
		/// blocks, and TripPartiallyCovered otherwise.
		/// </summary>
		public Covers TripCovered(Trip trip)
		{
			var covered = false;
			foreach (WorkBlock workBlock in WorkBlocks)
			{
				if (trip.StartTimeInt >= workBlock.StartTime && 
					trip.EndTimeInt <= workBlock.EndTime)
				{
					return Covers.TripFullyCovered;
				}
				if (trip.StartTimeInt < workBlock.StartTime && 
					trip.EndTimeInt >= workBlock.StartTime || 
					trip.StartTimeInt <= workBlock.EndTime && 
					trip.EndTimeInt > workBlock.EndTime)
				{
					covered = true;
				}
			}
			if (covered)
			{
				if (trip.GetFullyContainedAdjacent(OrderedWorkBlocks))
				{
					return Covers.TripFullyCoveredMultiWorkBlocks;
				}
				return Covers.TripPartiallyCovered;
			}
			return Covers.NotCovered;
		}

		/// <summary>
		/// Walks the duty's blocks by ascending start and keeps the latest-starting one the trip
		/// also lists. On equal starts, the first found is kept. Returns null when they share none.
		/// </summary>
		public WorkBlock GetTripLastWorkBlock(Trip trip)
		{
			WorkBlock lastWorkBlock = null;
			var tripWorkBlocks = trip.OrderedWorkBlocks;
			foreach (WorkBlock workBlock in OrderedWorkBlocks)
			{
				if (tripWorkBlocks.Contains(workBlock))
				{
					if (lastWorkBlock == null || workBlock.StartTime.Value > lastWorkBlock.StartTime.Value)
					{
						lastWorkBlock = workBlock;
					}
				}
			}
			return lastWorkBlock;
		}

		public WorkBlock GetTripFirstWorkBlock(Trip trip)
		{
			foreach (WorkBlock workBlock in OrderedWorkBlocks)
			{
				if (trip.OrderedWorkBlocks.Contains(workBlock))
				{
					return workBlock;
				}
			}
			return null;
		}

		public WorkBlock AddTripToPreviousWorkBlock(Trip tripToAdd, 
													Trip latestTrip, 
													bool adjustEnd)
		{
            return AddTripToPreviousWorkBlock(tripToAdd, latestTrip, adjustEnd, null);
		}

        /// <summary>
        /// The trip is added to the latest block whenever one is found. If adjustEnd is false and
        /// the latest block ends before the trip, newWorldWorkBlock fills the gap: latest end 500
        /// and trip end 560 give a new block 500–560. Only its times are set. The latest block is
        /// returned; it is null when the trip has no block here, in which case nothing changes
        /// beyond IsValidated.
        /// </summary>
        public WorkBlock AddTripToPreviousWorkBlock(Trip tripToAdd,
                                                    Trip latestTrip,
                                                    bool adjustEnd,
                                                    WorkBlock newWorldWorkBlock)
        {
            IsValidated = false;
            var latestWorkBlock = GetTripLastWorkBlock(latestTrip);
            if (latestWorkBlock != null)
            {
                latestWorkBlock.AddTrip(tripToAdd);
                if (adjustEnd)
                {
                    latestWorkBlock.AdjustWorkBlockEnd(tripToAdd);
                    latestWorkBlock.EndNode = tripToAdd.EndNode;
                }
                else if (newWorldWorkBlock != null)
                {
                    if (latestWorkBlock.EndTime < tripToAdd.EndTimeInt)
                    {
                        newWorldWorkBlock.StartTime = latestWorkBlock.EndTime;
                        newWorldWorkBlock.EndTime = tripToAdd.EndTimeInt;
                        newWorldWorkBlock.AddTrip(tripToAdd);
                        AddWorkBlock(newWorldWorkBlock);
                    }
                }
            }
            return latestWorkBlock;
        }

        public WorkBlock AddTripToNextWorkBlock(Trip tripToAdd,
                                                Trip earliestTrip,
                                                bool adjustEnd)
        {
            // The third argument is passed on as adjustStart, with no new block.
            return AddTripToNextWorkBlock(tripToAdd, earliestTrip, adjustEnd, null);
        }

		public WorkBlock AddTripToNextWorkBlock(Trip tripToAdd,
												Trip earliestTrip,
												bool adjustStart,
                                                WorkBlock newWorldWorkBlock)
		{
			IsValidated = false;
			var earliestWorkBlock = GetTripFirstWorkBlock(earliestTrip);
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
                    // This mirrors the previous-block case. If the earliest block starts at 300
                    // and the trip at 240, a new block 240–300 is added holding the trip.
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

        public List<WorkBlock> GetTripWorkBlocks(Trip trip)
        {
            var tripWorkBlocks = new List<WorkBlock>();
            foreach (WorkBlock workBlock in WorkBlocks)
            {
                // Bounds are included, as in TripCovered. A trip lying inside one block returns
                // that block alone.
                if (trip.StartTimeInt >= workBlock.StartTime &&
                    trip.EndTimeInt <= workBlock.EndTime)
                {
                    return new List<WorkBlock> { workBlock };
                }
                // Unlike TripCovered, these tests are strict, so a block only touching the trip is
                // left out. For block 100–200, trip 50–100 is excluded and trip 50–150 is
                // included.
                if (trip.StartTimeInt < workBlock.StartTime &&
                    trip.EndTimeInt > workBlock.StartTime ||
                    trip.StartTimeInt < workBlock.EndTime &&
                    trip.EndTimeInt > workBlock.EndTime)
                {
                    tripWorkBlocks.Add(workBlock);
                }
            }

            // Overlapping blocks are returned in ascending StartTime order.
            tripWorkBlocks.Sort((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);
            return tripWorkBlocks;
        }
		#endregion
	}
}
