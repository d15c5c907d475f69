/*
 * Trip is a schedule entity whose stored fields live in the GLElement base and are reached by
 * integer indices that the static constructor looks up by name on GL.Model.TripType. Scalar
 * properties read and write through Get/Set and raise a property-changed notification. The
 * collection properties copy the stored elements into a new list on every read. Most schedule
 * facts are derived rather than stored: start and end come from the first and last used passing
 * time, duties are gathered through the trip's work blocks, and feasible vehicle types come from
 * the allowed and denied lists. Self-validation checks that used passing times carry
 * non-decreasing times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI.Converters;
using System.Collections.ObjectModel;

namespace LanvoLor.Domain.Schedule
{
	[Serializable]
	[HasSelfValidation]
	public sealed class Trip : GLElement
	{
		/// <summary>
		/// Positions of each stored field in the base element's storage, filled once by the static
		/// constructor through EntityType.GetIndex with the field's name; every indexed Get, Set,
		/// AddElement and RemoveElement call depends on them.
		/// </summary>
		public static int IsEmptyFieldIndex;
		public static int IsGeneratedFieldIndex;
		public static int OrientationFieldIndex;
		public static int LineFieldIndex;
		public static int PathFieldIndex;
		public static int NotesFieldIndex;
		public static int PassingTimesFieldIndex;
		public static int AllowedVehicleTypesFieldIndex;
		public static int DeniedVehicleTypesFieldIndex;
		public static int WorkBlocksFieldIndex;
		public static int StartTimeFieldIndex;
		public static int EndTimeFieldIndex;
		public static int VehicleDutiesFieldIndex;
		public static int DriverDutiesFieldIndex;

		/// <summary>
		/// Holds the last result computed by IsTripOverlappingInDriverDuty.
		/// </summary>
		private bool? _isAddedToAnyVehicleDuty;

		public static EntityType EntityType;

		static Trip()
		{
			// EntityType must be assigned before any GetIndex call below, since every index is
			// resolved against it.
			EntityType = GL.Model.TripType;
			IsEmptyFieldIndex = EntityType.GetIndex("IsEmpty");
			OrientationFieldIndex = EntityType.GetIndex("Orientation");
			LineFieldIndex = EntityType.GetIndex("Line");
			PathFieldIndex = EntityType.GetIndex("Path");
			NotesFieldIndex = EntityType.GetIndex("Notes");
			PassingTimesFieldIndex = EntityType.GetIndex("PassingTimes");
			AllowedVehicleTypesFieldIndex = EntityType.GetIndex("AllowedVehicleTypes");
			DeniedVehicleTypesFieldIndex = EntityType.GetIndex("DeniedVehicleTypes");
			StartTimeFieldIndex = EntityType.GetIndex("StartTime");
			EndTimeFieldIndex = EntityType.GetIndex("EndTime");
			DriverDutiesFieldIndex = EntityType.GetIndex("DriverDuties");
			VehicleDutiesFieldIndex = EntityType.GetIndex("VehicleDuties");
			IsGeneratedFieldIndex = EntityType.GetIndex("IsGenerated");
			WorkBlocksFieldIndex = EntityType.GetIndex("WorkBlocks");
		}

		#region Properties

		public bool IsEmpty
		{
			get { return Get<bool>(IsEmptyFieldIndex); }
			set { Set(IsEmptyFieldIndex, value); OnPropertyChanged("IsEmpty"); }
		}

		public bool IsGenerated
		{
			get { return Get<bool>(IsGeneratedFieldIndex); }
			set { Set(IsGeneratedFieldIndex, value); OnPropertyChanged("IsGenerated"); }
		}

		public int Orientation
		{
			get { return Get<int>(OrientationFieldIndex); }
			set { Set(OrientationFieldIndex, value); OnPropertyChanged("Orientation"); }
		}

		public Line Line
		{
			get { return Get<Line>(LineFieldIndex); }
			set { Set(LineFieldIndex, value); OnPropertyChanged("Line"); }
		}

		[NotNullValidator(MessageTemplate = "0$Domain_Trips_Path_Null")]
		public Path Path
		{
			get { return Get<Path>(PathFieldIndex); }
			set { Set(PathFieldIndex, value); OnPropertyChanged("Path"); }
		}

		/// <summary>
		/// Builds a new collection from the stored elements on each read, so adding to or removing
		/// from it leaves the trip unchanged; use AddPassingTime and RemovePassingTime for that.
		/// Order is the stored list order, which the start/end logic treats as route order.
		/// </summary>
		public IList<PassingTime> PassingTimes
		{
			get 
			{
				ObservableCollection<PassingTime> passingTimes = new ObservableCollection<PassingTime>();
				foreach (IElement time in base.GetElements("PassingTimes"))
					passingTimes.Add((PassingTime)time);
				return passingTimes; 
			}
		}

        /// <summary>
        /// Returns a list of all PassingTimes ordered by time.
        /// </summary>
        public List<PassingTime> AllOrderedPassingTimes
        {
            get
            {
                List<PassingTime> pts = new List<PassingTime>();
                foreach (PassingTime pt in PassingTimes)
                    pts.Add(pt);
                // A null Time sorts as 0, so untimed entries land among or before zero times:
                // times 30, null, 10 sort to null, 10, 30. List.Sort is unstable, so entries with
                // equal times may swap.
                pts.Sort((pt1, pt2) => (pt1.Time ?? 0) - (pt2.Time ?? 0));
                return pts;
            }
        }

        public List<Node> AllNodes
        {
            get
            {
                List<Node> nodes = new List<Node>();
                foreach (PassingTime pt in PassingTimes)
                    nodes.Add(pt.Node);
                return nodes;
            }
        }


		/// <summary>
		/// Unlike AllOrderedPassingTimes, this keeps only used passing times that have a time, so
		/// the cast in the comparer never sees a null.
		/// </summary>
		public List<PassingTime> OrderedPassingTimes
		{
			get 
            {
                List<PassingTime> pts = new List<PassingTime>();
                foreach (PassingTime pt in base.GetElements("PassingTimes"))
                {
                    if (pt.IsUsed)
                        if (pt.Time != null)
                            pts.Add(pt);
                }

                pts.Sort((pt1, pt2) => (int)(pt1.Time) - (int)(pt2.Time));

                return pts;
            }
		}

		public ICollection<VehicleType> AllowedVehicleTypes
		{
			get 
			{
				ObservableCollection<VehicleType> allowedVehicleTypes = new ObservableCollection<VehicleType>();
				foreach (IElement vehicleType in base.GetElements("AllowedVehicleTypes"))
					allowedVehicleTypes.Add((VehicleType)vehicleType);
				return allowedVehicleTypes; 
			}
		}

		public ICollection<VehicleType> DeniedVehicleTypes
		{
			get
			{
				ObservableCollection<VehicleType> deniedVehicleTypes = new ObservableCollection<VehicleType>();
				foreach (IElement vehicleType in base.GetElements("DeniedVehicleTypes"))
					deniedVehicleTypes.Add((VehicleType)vehicleType);
				return deniedVehicleTypes;
			}
		}

		public IEnumerable<VehicleType> FeasibleVehicleTypes
		{
			get
			{
				// Three cases: only denials means every world vehicle type except the denied ones;
				// only allowances means exactly the allowed ones; both empty or both non-empty
				// falls through to every world vehicle type, so the lists are then ignored.
				if ((GetCount("AllowedVehicleTypes") == 0) && (GetCount("DeniedVehicleTypes") > 0))
				{
					foreach (IDomainElement vehicleType in World.GetElements("VehicleType"))
						if (!DeniedVehicleTypes.Contains((VehicleType)vehicleType))
							yield return (VehicleType)vehicleType;
				}
				else if ((GetCount("AllowedVehicleTypes") > 0) && (GetCount("DeniedVehicleTypes") == 0))
				{
					foreach (VehicleType vehicleType in AllowedVehicleTypes)
							yield return vehicleType;
				}
				else
				{
					foreach (IDomainElement vehicleType in World.GetElements("VehicleType"))
						yield return (VehicleType)vehicleType;
				}				
			}
		}

		public ICollection<WorkBlock> WorkBlocks
		{
			get 
			{
				ObservableCollection<WorkBlock> workBlocks = new ObservableCollection<WorkBlock>();
				foreach (IElement workBlock in base.GetElements("WorkBlocks"))
					workBlocks.Add((WorkBlock)workBlock);
				return workBlocks; 
			}
		}

		public List<WorkBlock> OrderedWorkBlocks
		{
			get 
			{
				List<WorkBlock> orderedWorkblocks = new List<WorkBlock>();
				foreach (IElement workBlock in base.GetElements("WorkBlocks"))
					orderedWorkblocks.Add((WorkBlock)workBlock);

                // Sorted ascending by work block start time cast to int.
                orderedWorkblocks.Sort((wb1, wb2) => (int)(wb1.StartTime) - (int)(wb2.StartTime));

                return orderedWorkblocks;
			}
		}
		
        public IList<VehicleDuty> VehicleDutyList
        {
            get
            {
                Collection<VehicleDuty> vehicleDutyList = new Collection<VehicleDuty>();

                // Duties shared by several work blocks appear once, in the order they are first
                // met; duplicates are detected with Contains on the duty objects.
                foreach (WorkBlock wb in WorkBlocks)
                {
                    foreach (VehicleDuty vd in wb.VehicleDuties)
                    {
                        if (!vehicleDutyList.Contains(vd))
                        {
                            vehicleDutyList.Add(vd);
                        }
                    }
                }
                return vehicleDutyList;
            }
        }

        public IList<DriverDuty> DriverDutyList
        {
            get
            {
                Collection<DriverDuty> driverDutyList = new Collection<DriverDuty>();
                foreach (WorkBlock wb in WorkBlocks)
                {
                    foreach (DriverDuty dd in wb.DriverDuties)
                    {
                        if (!driverDutyList.Contains(dd))
                        {
                            driverDutyList.Add(dd);
                        }
                    }
                }
                return driverDutyList;
            }
        }

		/// <summary>
		/// Same gathering as VehicleDutyList, but joins the names with ", "; for duties named A and
		/// B the result is "A, B", and with no duties it is empty.
		/// </summary>
		public string VehicleDuties
		{
			get
			{
				Collection<VehicleDuty> arrVehicles = new Collection<VehicleDuty>();
				string vehicles = string.Empty;

				foreach (WorkBlock wb in WorkBlocks)
				{
					foreach (VehicleDuty vd in wb.VehicleDuties)
					{
						if (!arrVehicles.Contains(vd))
						{
							arrVehicles.Add(vd);
							if (vehicles != string.Empty)
								vehicles += ", ";

							vehicles += vd.Name;
						}
					}
				}
				return vehicles;
			}
		}

		public string DriverDuties
		{
			get
			{
				Collection<DriverDuty> arrDriver = new Collection<DriverDuty>();
				string drivers = string.Empty;

				foreach (WorkBlock wb in WorkBlocks)
				{
					foreach (DriverDuty dd in wb.DriverDuties)
					{
						if (!arrDriver.Contains(dd))
						{
							
							arrDriver.Add(dd);
							if (drivers != string.Empty)
								drivers += ", ";

							drivers += dd.Name;
						}
					}
				}
				return drivers;
			}
		}
					
		public string Notes
		{
			get { return Get<string>(NotesFieldIndex); }
			set { Set(NotesFieldIndex, value); OnPropertyChanged("Notes"); }
		}

        public bool IsCopy
        {
            get;
            set;
        }

		public string Name
		{
			get
			{
				string lineName = Line != null ? Line.Name : string.Empty;
				string pathDesc = Path != null ? Path.Description : string.Empty;
				// An empty line name shows as "-", while the path description is inserted as it
				// is; start and end use the formatted StartTime and EndTime strings.
				return string.Format("Line: {0}, Path: {1}, StartTime: {2}, EndTime: {3}", string.IsNullOrEmpty(lineName)? "-" : lineName, (pathDesc), StartTime, EndTime);

			}
		}

		public string StartTime
		{
			get
			{
				int startTime = this.StartTimeInt;
				// -1 is the sentinel from StartTimeInt for no used passing time and yields an
				// empty string.
				return startTime != -1 ? new IntTimeConverter().ConvertIntToTime(startTime, "hh:mm") : string.Empty;
			}
		}

		public int Duration
		{
			get
			{
                // firstTimeInt takes the time of the first used passing time and lastTimeInt that
                // of the last one after it, in list order. For used times 100, 130, 160 the result
                // is 60; with a single used passing time lastTimeInt stays null and the result is
                // 0.
                int? firstTimeInt = null;
                int? lastTimeInt = null;
				foreach (PassingTime time in PassingTimes)
				{
					if (time.IsUsed)
					{
						if(firstTimeInt == null)
							firstTimeInt = time.Time;
						else
							lastTimeInt = time.Time;
					}
				}
				if (firstTimeInt != null && lastTimeInt != null)
					return (int)(lastTimeInt - firstTimeInt);
				else
					return 0;
			}
		}

		/// <summary>
		/// Returns the time of the first used passing time in list order, or -1 when none is used.
		/// That passing time must have a time, because casting a null int? throws.
		/// </summary>
		public int StartTimeInt
		{
			get 
			{
				foreach (PassingTime passingTime in PassingTimes)
				{
					if (passingTime.IsUsed)
						return (int)passingTime.Time;
				}
				return -1;

			}
			// Writes only the first used passing time; with none used the setter changes nothing.
			set
			{
				foreach (PassingTime passingTime in PassingTimes)
				{
					if (passingTime.IsUsed)
					{
						passingTime.Time = value;
						break;
					}
				}
			}
		}

		public string EndTime
		{
			get
			{
				int endTime = this.EndTimeInt;
                return endTime != -1 ? new IntTimeConverter().ConvertIntToTime(endTime, "hh:mm") : string.Empty;
			}
			
		}

		/// <summary>
		/// Scans the stored list backwards so the last used passing time is found first; returns -1
		/// when none is used, and like StartTimeInt needs that entry's time to be set.
		/// </summary>
		public int EndTimeInt
		{
			get
			{
				IList<IElement> passingTimes = base.GetList("PassingTimes");

				int numPassingTimes = passingTimes.Count;
				for(int i = numPassingTimes - 1; i >= 0; i--) 
				{
					PassingTime passingTime = (PassingTime)passingTimes[i];
					if(passingTime.IsUsed)
						return (int)passingTime.Time;
				}
				return -1;
			}
			// Mirrors the getter: only the last used passing time gets the new value, and nothing
			// happens when none is used.
			set
			{
				IList<IElement> passingTimes = base.GetList("PassingTimes");

				int numPassingTimes = passingTimes.Count;
				for (int i = numPassingTimes - 1; i >= 0; i--)
				{
					PassingTime passingTime = (PassingTime)passingTimes[i];
					if (passingTime.IsUsed)
					{
						passingTime.Time = value;
						return;
					}
				}
			}
		}

		public Node StartNode
		{
			get
			{
				foreach (PassingTime passingTime in PassingTimes)
				{
					if (passingTime.IsUsed)
						return passingTime.Node;
				}
				return null;
			}
		}

		public Node EndNode
		{
			get
			{
				int count = GetCount("PassingTimes");
				// With a single passing time, count is 1 and the loop never runs, so the result is
				// null even when that entry is used.
				for (int i = count - 1; i > 0; i--) // stop at 1 since the startNode can never be the endNode
				{
					if (((PassingTime)base.GetList("PassingTimes")[i]).IsUsed)
						return ((PassingTime)base.GetList("PassingTimes")[i]).Node;
				}
				return null;
			}
		}

		/// <summary>
		/// True as soon as any work block of this trip lists at least one driver duty.
		/// </summary>
		public bool IsAddedToAnyDriverDuty
		{
			get
			{
				foreach (WorkBlock wb in WorkBlocks)
				{
					if (wb.DriverDuties.Count > 0)
						return true;
				}
				return false;
			}
		}

		public bool IsAddedToAnyVehicleDuty
		{
			get
			{
				foreach (WorkBlock wb in WorkBlocks)
				{
					if (wb.VehicleDuties.Count > 0)
						return true;
				}
				return false;
			}
		}

		public bool IsTripOverlappingInDriverDuty
		{
			get
			{
				// Only work blocks with driver duties and no vehicle duties are checked.
				foreach (WorkBlock wb in WorkBlocks)
				{
					if (wb.DriverDuties.Count == 0 || wb.VehicleDuties.Count > 0)
						continue;
					
					foreach (Trip t in wb.Trips)
					{
						if (t.Id != this.Id)
						{
							// An overlap means another trip straddles this trip's start or its
							// end. With this trip at 100 to 200, a trip at 50 to 150 counts, but
							// one at 120 to 180 lies fully inside and does not, nor does one with
							// identical times.
							if (t.EndTimeInt > StartTimeInt && t.StartTimeInt < StartTimeInt)
							{
								_isAddedToAnyVehicleDuty = true;
								return _isAddedToAnyVehicleDuty.Value;
							}
							else if (t.StartTimeInt < EndTimeInt && t.EndTimeInt > EndTimeInt)
							{
								_isAddedToAnyVehicleDuty = true;
								return _isAddedToAnyVehicleDuty.Value;
							}
						}
					}
				}
				_isAddedToAnyVehicleDuty = false;
				return _isAddedToAnyVehicleDuty.Value;
			}
		}

		/// <summary>
		/// Uses the same straddling test as IsTripOverlappingInDriverDuty but searches every work
		/// block regardless of duties, returning the first such trip met.
		/// </summary>
		public Trip OverlappingTrip
		{
			get
			{
				foreach (WorkBlock wb in WorkBlocks)
				{
					foreach (Trip t in wb.Trips)
					{
						if (t.Id != this.Id)
						{
							if (t.EndTimeInt > StartTimeInt && t.StartTimeInt < StartTimeInt)
								return t;
							else if (t.StartTimeInt < EndTimeInt && t.EndTimeInt > EndTimeInt)
								return t;
						}
					}
				}
				return null;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The id constructors pass an explicit id to the base, while the world constructors let
		/// the base attach the trip to the given world.
		/// </summary>
		public Trip(int id)
			: base(GL.Model.TripType, id)
		{ 
		}

        public Trip(IDomainWorld world)
            : base(world, GL.Model.TripType)
        {
        }

		public Trip(int id, Path path)
			: base(GL.Model.TripType, id)
		{
			// Assigned through the property so the Path field is stored and change notification is
			// raised.
			Path = path;
		}

        public Trip(IDomainWorld world, Path path)
            : base(world, GL.Model.TripType)
        {
            Path = path;
        }

		#endregion

		#region Validator Callbacks

		[SelfValidation]
		public void ValidatePassingTimes(ValidationResults results)
		{
			// Starting at -1 lets the first used time pass whenever it is at least -1; equal
			// consecutive times are accepted because only a strictly smaller time fails.
			int lastTime = -1;

			foreach (PassingTime passingTime in PassingTimes)
			{
				if (passingTime.IsUsed)
				{
					if (passingTime.Time == null)
					{
						results.AddResult(new ValidationResult("Domain_Trips_PassingTimes_UsedNotDefined", this, "PassingTimes", null, null));
						// Validation stops at the first problem, so at most one result is added
						// per call; for used times 10, 10, 5 the third entry triggers the
						// unordered result.
						return;
					}
				
					if (passingTime.Time < lastTime)
					{
						results.AddResult(new ValidationResult("Domain_Trips_PassingTimes_TimesUnordered", this, "PassingTimes", null, null));
						return;
					}

					lastTime = (int)passingTime.Time;
				}
			}
		}

		#endregion

		#region PassingTime

		public PassingTime AddPassingTime(Node node, int index)
		{
			// New passing times start unused and are relief points when their node is a relief
			// point or a depot; the element is inserted at the given position, which shifts later
			// entries.
			PassingTime passingTime = new PassingTime(World) { Node = node, IsUsed = false, IsReliefPoint=(node.IsReliefPoint || node.IsDepot) };
			base.AddElement("PassingTimes", passingTime, index);
			return passingTime;
		}

		public void RemovePassingTime(int index)
		{
			base.RemoveElement("PassingTimes", index);
		}

		public PassingTime CreatePassingTime(Node node, int? time, bool isUsed, bool isReliefPoint)
		{
			// Fills in an element obtained from CreateElement for the PassingTimes field with the
			// given values and returns it.
			PassingTime passingTime = (PassingTime) CreateElement("PassingTimes");
			passingTime.Node = node;
			passingTime.Time = time;
			passingTime.IsUsed = isUsed;
            passingTime.IsReliefPoint = isReliefPoint;
            return passingTime;
		}
		#endregion

		#region PassingTimes
		public void AddPassingTime(PassingTime passingTime)
		{
			AddElement(PassingTimesFieldIndex, passingTime);
		}

		public bool RemovePassingTime(PassingTime passingTime)
		{
			return RemoveElement(PassingTimesFieldIndex, passingTime);
		}

		public PassingTime GetPassingTime(int listIndex)
		{
			return (PassingTime)GetElement(PassingTimesFieldIndex, listIndex);
		}

		public PassingTime GetPassingTime(string key)
		{
			return (PassingTime)GetElement(PassingTimesFieldIndex, key);
		}

		public void ClearPassingTimes()
		{
			ClearElements(PassingTimesFieldIndex);
		}

		#endregion

		#region AllowedVehicleTypes

		public void AddAllowedVehicleType(VehicleType vehicleType)
		{
			AddElement(AllowedVehicleTypesFieldIndex, vehicleType);
		}

		public bool RemoveAllowedVehicleType(VehicleType vehicleType)
		{
			return RemoveElement(AllowedVehicleTypesFieldIndex, vehicleType);
		}

		public VehicleType GetAllowedVehicleType(int listIndex)
		{
			return (VehicleType)GetElement(AllowedVehicleTypesFieldIndex, listIndex);
		}

		/// <summary>
		/// Linear search over a fresh copy of the allowed list, comparing GetKey strings by value;
		/// null when no key matches.
		/// </summary>
		public VehicleType GetAllowedVehicleType(string vehicleTypeKey)
		{
			foreach (VehicleType vehicleType in AllowedVehicleTypes)
			{
				if (vehicleType.GetKey() == vehicleTypeKey)
					return vehicleType;
			}
			return null;
		}

		public void ClearAllowedVehicleTypes()
		{
			ClearElements(AllowedVehicleTypesFieldIndex);
		}

		#endregion

		#region VehicleTypes

		public void AddDeniedVehicleType(VehicleType vehicleType)
		{
			AddElement(DeniedVehicleTypesFieldIndex, vehicleType);
		}

		public bool RemoveDeniedVehicleType(VehicleType vehicleType)
		{
			return RemoveElement(DeniedVehicleTypesFieldIndex, vehicleType);
		}

		public VehicleType GetDeniedVehicleType(int listIndex)
		{
			return (VehicleType)GetElement(DeniedVehicleTypesFieldIndex, listIndex);
		}

		public VehicleType GetDeniedVehicleType(string vehicleTypeKey)
		{
			foreach (VehicleType vehicle in DeniedVehicleTypes)
			{
				if (vehicle.GetKey() == vehicleTypeKey)
					return vehicle;
			}
			return null;
		}

		public void ClearDeniedVehicleTypes()
		{
			ClearElements(DeniedVehicleTypesFieldIndex);
		}

		#endregion

		#region WorkBlocks

		public void AddWorkBlock(WorkBlock workBlock)
		{
			AddElement(WorkBlocksFieldIndex, workBlock);
		}

		public bool RemoveWorkBlock(WorkBlock workBlock)
		{
			return RemoveElement(WorkBlocksFieldIndex, workBlock);
		}

		public WorkBlock GetWorkBlock(int listIndex)
		{
			return (WorkBlock)GetElement(WorkBlocksFieldIndex, listIndex);
		}

		public WorkBlock GetWorkBlock(string workBlockKey)
		{
			foreach (WorkBlock wb in this.WorkBlocks)
			{
				if (wb.GetKey() == workBlockKey)
					return wb;
			}

			return null;
		}

		public void ClearWorkBlocks()
		{
			ClearElements(WorkBlocksFieldIndex);
		}

		public void AdjustWorkBlock(bool autoAdjust)
		{
			// Nothing happens unless autoAdjust is true; otherwise each work block adjusts itself
			// against this trip.
			if (autoAdjust)
			{
				foreach (WorkBlock wb in WorkBlocks)
				{
					wb.AdjustWorkBlock(this);
				}
			}
		}

		#endregion

		#region DriverDuties

		public List<DriverDuty> GetDriverDuties()
		{
			List<DriverDuty> driverDuties = new List<DriverDuty>();

			foreach (WorkBlock wb in WorkBlocks)
			{
				foreach (DriverDuty driverDuty in wb.DriverDuties)
				{
					if (!driverDuties.Contains(driverDuty))
						driverDuties.Add(driverDuty);
				}
			}
			return driverDuties;
		}

		public DriverDutyWorkBlock GetDriverDuty()
		{
			DriverDutyWorkBlock driverDutyWorkBlock = null;

			// Picks the first work block that has driver duties but no vehicle duties and takes
			// the first driver duty its enumeration yields; null when no block qualifies.
			foreach (WorkBlock wb in WorkBlocks)
			{
				if (wb.DriverDuties.Count > 0 && wb.VehicleDuties.Count == 0)
				{
					IEnumerator<DriverDuty> driverDutyEnum = wb.DriverDuties.GetEnumerator();
					driverDutyEnum.MoveNext();
					DriverDuty driverDuty = driverDutyEnum.Current;
					driverDutyWorkBlock = new DriverDutyWorkBlock() { DriverDuty = driverDuty, WorkBlock = wb };
					break;
				}
			}
			return driverDutyWorkBlock;
		}

		public bool SameDriverDuties(Trip trip)
		{
			List<DriverDuty> ddList1 = this.GetDriverDuties();
			List<DriverDuty> ddList2 = trip.GetDriverDuties();

			int countList1 = ddList1.Count;
			int countList2 = ddList2.Count;

			// Two trips without driver duties count as equal; otherwise equal counts plus
			// containment in both directions, matched by Id, are required. For duties with Ids 1
			// and 2 on both trips the result is true; 1 and 2 against 1 and 3 fails the
			// containment check.
			if (countList1 == 0 && countList2 == 0)
				return true;
			
			if (countList1 != countList2)
				return false;

			return GetAllDriverDutiesInEachother(ddList1, ddList2) && GetAllDriverDutiesInEachother(ddList2, ddList1);
		}

		private bool GetAllDriverDutiesInEachother(List<DriverDuty> thisDriverDuties, List<DriverDuty> tripDriverDuties)
		{
			foreach (DriverDuty driverDuty1 in thisDriverDuties)
			{
				bool driverDutyExists = false;

				foreach (DriverDuty driverDuty2 in tripDriverDuties)
				{
					if (driverDuty2.Id == driverDuty1.Id)
					{
						driverDutyExists = true;
						break;
					}
				}
				if (!driverDutyExists)
					return false;
			}
			return true;
		}

		public List<WorkBlock> GetDriverDutiesWorkBlocks()
		{
			List<WorkBlock> workBlocks = new List<WorkBlock>();
			foreach (WorkBlock wb in WorkBlocks)
			{
				if (wb.DriverDuties.Count > 0)
					workBlocks.Add(wb);
			}
			return workBlocks;
		}

		#endregion

		#region VehicleDuties

		public List<VehicleDuty> GetVehicleDuties()
		{
			List<VehicleDuty> vehicleDuties = new List<VehicleDuty>();

			foreach (WorkBlock wb in WorkBlocks)
			{
				foreach (VehicleDuty vehicleDuty in wb.VehicleDuties)
				{
					if (!vehicleDuties.Contains(vehicleDuty))
						vehicleDuties.Add(vehicleDuty);
				}
			}
			return vehicleDuties;
		}

		public VehicleDutyWorkBlock GetVehicleDuty()
		{
			VehicleDutyWorkBlock vehicleDutyWorkBlock = null;

			foreach (WorkBlock wb in WorkBlocks)
			{
				// Only a work block with exactly one vehicle duty qualifies; blocks with two or
				// more are skipped, and the result is null when none qualifies.
				if (wb.VehicleDuties.Count == 1)
				{
					IEnumerator<VehicleDuty> vehicleDutyEnum = wb.VehicleDuties.GetEnumerator();
					vehicleDutyEnum.MoveNext();
					VehicleDuty vehicleDuty = vehicleDutyEnum.Current;
					vehicleDutyWorkBlock = new VehicleDutyWorkBlock() { VehicleDuty = vehicleDuty, WorkBlock = wb };
					break;
				}
			}
			return vehicleDutyWorkBlock;
		}

		public bool SameVehicleDuties(Trip trip)
		{
			List<VehicleDuty> vdList1 = this.GetVehicleDuties();
			List<VehicleDuty> vdList2 = trip.GetVehicleDuties();

			int countList1 = vdList1.Count;
			int countList2 = vdList2.Count;

			if (countList1 == 0 && countList2 == 0)
				return true;
			
			if(countList1 != countList2)
				return false;

			return GetAllVehicleDutiesInEachother(vdList1, vdList2) && GetAllVehicleDutiesInEachother(vdList2, vdList1);
		}

		private bool GetAllVehicleDutiesInEachother(List<VehicleDuty> thisVehicleDuties, List<VehicleDuty> tripVehicleDuties)
		{
			foreach (VehicleDuty vehicleDuty1 in thisVehicleDuties)
			{
				bool vehicleDutyExists = false;

				foreach (VehicleDuty vehicleDuty2 in tripVehicleDuties)
				{
					if (vehicleDuty2.Id == vehicleDuty1.Id)
					{
						vehicleDutyExists = true;
						break;
					}
				}
				if (!vehicleDutyExists)
					return false;
			}
			return true;
		}

		public List<WorkBlock> GetVehicleDutiesWorkBlocks()
		{
			List<WorkBlock> workBlocks = new List<WorkBlock>();
			foreach (WorkBlock wb in WorkBlocks)
			{
				if (wb.VehicleDuties.Count > 0)
					workBlocks.Add(wb);
			}
			return workBlocks;
		}

		#endregion

		/// <summary>
		/// Requires EndNode here and StartNode of the other trip to be non-null, which needs used
		/// passing times; both ends must be depots.
		/// </summary>
		public bool IsEndDepot(Trip otherTrip)
		{
			return this.EndNode.IsDepot && otherTrip.StartNode.IsDepot;
		}
		public bool IsStartDepot(Trip otherTrip)
		{
			return this.StartNode.IsDepot && otherTrip.EndNode.IsDepot;
		}
		public bool IsEndMatchTime(Trip otherTrip)
		{
			return this.EndTimeInt == otherTrip.EndTimeInt;
		}
		public bool IsStartMatchTime(Trip otherTrip)
		{
			return this.StartTimeInt == otherTrip.StartTimeInt;
		}

		/// <summary>
		/// Walks the given blocks in their given order, considering only those that contain this
		/// trip, and checks whether the trip fits inside a chain of back-to-back blocks where each
		/// starts where the previous ended. lastEnd2 keeps the start of the chain's first block
		/// once the chain is longer than two.
		/// </summary>
		public bool GetFullyContainedAdjacent(IEnumerable<WorkBlock> workBlocks)
		{
			bool fullyContained = false;
			int lastStart = -1;
			int lastEnd = -1;
			int lastEnd2 = -1;
			bool adjacentEligible = true;
			foreach (WorkBlock wb in workBlocks)
			{
				if (wb.Trips.Contains(this))
				{
					if (lastEnd == wb.StartTime)
					{
						// Blocks 100 to 200 and 200 to 300 with a trip at 150 to 250: the second
						// block is adjacent, 150 is at least 100 and 250 is at most 300, so the
						// trip is contained.
						if ((adjacentEligible && this.StartTimeInt >= lastStart) || (!adjacentEligible && this.StartTimeInt >= lastEnd2))
						{
							if (this.EndTimeInt <= wb.EndTime)
							{
								fullyContained = true;
								break;
							}
						}
						if (adjacentEligible)
						{
							// On the first adjacency the previous block's start becomes the chain
							// start. With blocks 100 to 200, 200 to 300 and 300 to 400 and a trip
							// at 150 to 350, the second block fails on the end, lastEnd2 becomes
							// 100, and the third block succeeds since 150 is at least 100 and 350
							// is at most 400.
							lastEnd2 = lastStart;
							adjacentEligible = false;
						}
					}
					else
					{
						// A gap breaks the chain, so the chain state resets before this block
						// becomes the new predecessor.
						lastEnd2 = -1;
						adjacentEligible = true;
					}
					lastEnd = (int)wb.EndTime;
					lastStart = (int)wb.StartTime;
				}
			}
			return fullyContained;
		}


        public List<int> GetLineIds()
        {
            List<int> lineIds = new List<int>();
            // A trip with its own line yields just that line's Id; a non-empty trip without a line
            // yields an empty list.
            if (this.Line != null)
            {
                lineIds.Add(this.Line.Id);
            }
            else if (this.IsEmpty)
            {
                // For an empty trip, the lines of the non-empty trips just before and after it in
                // every vehicle duty's ordered trips are collected; the same Id can appear more
                // than once.
                foreach (WorkBlock wb in WorkBlocks)
                {
                    foreach (VehicleDuty vd in wb.VehicleDuties)
                    {
                        List<Trip> trips = vd.OrderedTrips;
                        int count = trips.Count;
                        for (int i = 0; i < count; i++)
                        {
                            Trip tr = trips[i];
                            if (tr == this)
                            {
                                if (i > 0)
                                {
                                    Trip prevTrip = trips[i-1];
                                    if (!prevTrip.IsEmpty && prevTrip.Line != null)
                                        lineIds.Add(prevTrip.Line.Id);
                                }
                                if (i < (count-1))
                                {
                                    Trip nextTrip = trips[i+1];
                                    if (!nextTrip.IsEmpty && nextTrip.Line != null)
                                        lineIds.Add(nextTrip.Line.Id);
                                }
                            }
                        }
                    }
                }
            }
            return lineIds;
        }
	}
}
