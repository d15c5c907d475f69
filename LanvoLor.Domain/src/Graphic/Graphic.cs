/*
 * Stores a user's chart layout as a model entity. This covers expanded states, heights and
 * line-style flags for the trips, vehicle-duty and driver-duty panels, plus per-row height lists
 * and filter lists of lines and vehicle duties. Scalar properties read and write through Get/Set
 * using field indexes that the static constructor resolves once by name from GL.Model.GraphicType.
 * Each setter then raises OnPropertyChanged with the property's own name. List properties
 * enumerate the named element collections and cast each item. The Add, Create, Remove and Clear
 * methods change those same collections, either by collection name or by field index.
 */
using System;
using Microsoft.Win32;
using LanvoLor.Domain.Network;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Base;
using System.Collections.Generic;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Graphic
{
    [Serializable]
    public class Graphic : GLElement
    {
        #region Fields
        //FieldIndexes
        public static Int32 IsTripsLineStyleNormalFieldIndex;
        public static Int32 IsTripsControlExpandedFieldIndex;
        public static Int32 TripsControlHeightFieldIndex;
        public static Int32 TripsNodeHeightsFieldIndex;
        public static Int32 TripsLineStyleFieldIndex;

        public static Int32 IsVehicleDutyControlExpandedFieldIndex;
        public static Int32 VehicleDutyControlHeightFieldIndex;
        public static Int32 VehicleDutyLevelsHeightsFieldIndex;
        public static Int32 IsVehicleDutyWorkBlockEdgesVisibleFieldIndex;

        public static Int32 IsDriverDutyControlExpandedFieldIndex;
        public static Int32 DriverDutyControlHeightFieldIndex;
        public static Int32 DriverDutyLevelsHeightsFieldIndex;
        public static Int32 IsDriverDutyWorkBlockEdgesVisibleFieldIndex;
        public static Int32 FilteredLinesFieldIndex;
        public static Int32 FilteredVehicleDutiesFieldIndex;
        public static Int32 NumberHoursFieldIndex;
        #endregion

        #region Constructors
        /// <summary>
        /// EntityType is assigned before any index lookup in the static constructor, because every
        /// GetIndex call reads from it.
        /// </summary>
        public static EntityType EntityType;
        /// <summary>
        /// Runs once per AppDomain, before first use of the type. Each index comes from looking up
        /// a field name on the model type. The vehicle and driver level-height indexes are looked
        /// up under the plural collection names "VehicleDutiesLevelsHeights" and
        /// "DriverDutiesLevelsHeights".
        /// </summary>
        static Graphic()
        {
            EntityType = GL.Model.GraphicType;
            IsTripsLineStyleNormalFieldIndex = EntityType.GetIndex("IsTripsLineStyleNormal");
            IsTripsControlExpandedFieldIndex = EntityType.GetIndex("IsTripsControlExpanded");
            TripsControlHeightFieldIndex = EntityType.GetIndex("TripsControlHeight");
            TripsNodeHeightsFieldIndex = EntityType.GetIndex("TripsNodeHeights");
            IsVehicleDutyControlExpandedFieldIndex = EntityType.GetIndex("IsVehicleDutyControlExpanded");
            VehicleDutyControlHeightFieldIndex = EntityType.GetIndex("VehicleDutyControlHeight");
            VehicleDutyLevelsHeightsFieldIndex = EntityType.GetIndex("VehicleDutiesLevelsHeights");
            IsVehicleDutyWorkBlockEdgesVisibleFieldIndex = EntityType.GetIndex("IsVehicleDutyWorkBlockEdgesVisible");
            IsDriverDutyControlExpandedFieldIndex = EntityType.GetIndex("IsDriverDutyControlExpanded");
            DriverDutyControlHeightFieldIndex = EntityType.GetIndex("DriverDutyControlHeight");
            DriverDutyLevelsHeightsFieldIndex = EntityType.GetIndex("DriverDutiesLevelsHeights");
            IsDriverDutyWorkBlockEdgesVisibleFieldIndex = EntityType.GetIndex("IsDriverDutyWorkBlockEdgesVisible");
            FilteredLinesFieldIndex = EntityType.GetIndex("FilteredLines");
            FilteredVehicleDutiesFieldIndex = EntityType.GetIndex("FilteredVehicleDuties");
            NumberHoursFieldIndex = EntityType.GetIndex("NumberHours");
        }

        /// <summary>
        /// Both constructors set NumberHours to 32 through the property setter, so a new graphic
        /// starts with that value and raises a NumberHours change notification during construction.
        /// </summary>
        public Graphic(Int32 id)
            : base(GL.Model.GraphicType, id)
        { 
            NumberHours = 32;
        }

        public Graphic(IDomainWorld world)
            : base(world, GL.Model.GraphicType)
        { 
            NumberHours = 32;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The iterator is lazy: GetElements runs only when enumeration starts, and each item is
        /// cast to LevelHeight, so an element of another type throws InvalidCastException when it
        /// is reached.
        /// </summary>
        public IEnumerable<LevelHeight> TripsNodeHeights
        {
            get
            {
                IEnumerable<IElement> driverDuties = GetElements("TripsNodeHeights");
                foreach (IElement driverDuty in driverDuties)
                {
                    yield return (LevelHeight)driverDuty;
                }
            }
        }

        /// <summary>
        /// Every scalar property follows the same pattern: read through the resolved field index,
        /// write through Set, then raise OnPropertyChanged. The string passed must match the
        /// property name exactly for bindings to refresh.
        /// </summary>
        public Boolean IsTripsLineStyleNormal
        {
            get { return Get<Boolean>(IsTripsLineStyleNormalFieldIndex); }
            set
            {
                Set(IsTripsLineStyleNormalFieldIndex, value);
                OnPropertyChanged("IsTripsLineStyleNormal");
            }
        }

        public Boolean IsTripsControlExpanded
        {
            get { return Get<Boolean>(IsTripsControlExpandedFieldIndex); }
            set
            {
                Set(IsTripsControlExpandedFieldIndex, value);
                OnPropertyChanged("IsTripsControlExpanded");
            }
        }

        public Double TripsControlHeight
        {
            get { return Get<Double>(TripsControlHeightFieldIndex); }
            set
            {
                Set(TripsControlHeightFieldIndex, value);
                OnPropertyChanged("TripsControlHeight");
            }
        }

        /// <summary>
        /// Casts each element of the "FilteredLines" collection to Line as it is enumerated.
        /// Entries are added by AddFilteredLine and removed all at once by ClearFilteredLines.
        /// </summary>
        public IEnumerable<Line> FilteredLines
        {
            get
            {
                IEnumerable<IElement> lines = GetElements("FilteredLines");
                foreach (var line in lines)
                {
                    yield return (Line)line;
                }
            }
        }

        public IEnumerable<LevelHeight> VehicleDutiesLevelsHeights
        {
            get
            {
                IEnumerable<IElement> driverDuties = GetElements("VehicleDutiesLevelsHeights");
                foreach (IElement driverDuty in driverDuties)
                {
                    yield return (LevelHeight)driverDuty;
                }
            }
        }

        public Boolean IsVehicleDutyControlExpanded
        {
            get { return Get<Boolean>(IsVehicleDutyControlExpandedFieldIndex); }
            set
            {
                Set(IsVehicleDutyControlExpandedFieldIndex, value);
                OnPropertyChanged("IsVehicleDutyControlExpanded");
            }
        }

        public Double VehicleDutyControlHeight
        {
            get { return Get<Double>(VehicleDutyControlHeightFieldIndex); }
            set
            {
                Set(VehicleDutyControlHeightFieldIndex, value);
                OnPropertyChanged("VehicleDutyControlHeight");
            }
        }

        /// <summary>
        /// Yields the vehicle duties chosen as a filter, cast to VehicleDuty. The collection is
        /// filled with AddFilteredVehicleDuty and emptied with ClearFilteredVehicleDuties.
        /// </summary>
        public IEnumerable<VehicleDuty> FilteredVehicleDuties
        {
            get
            {
                IEnumerable<IElement> vehicleDuties = GetElements("FilteredVehicleDuties");
                foreach (var vehicleDuty in vehicleDuties)
                {
                    yield return (VehicleDuty)vehicleDuty;
                }
            }
        }

        public Boolean IsVehicleDutyWorkBlockEdgesVisible
        {
            get { return Get<Boolean>(IsVehicleDutyWorkBlockEdgesVisibleFieldIndex); }
            set
            {
                Set(IsVehicleDutyWorkBlockEdgesVisibleFieldIndex, value);
                OnPropertyChanged("IsVehicleDutyWorkBlockEdgesVisible");
            }
        }

        public IEnumerable<LevelHeight> DriverDutiesLevelsHeights
        {
            get
            {
                IEnumerable<IElement> driverDuties = GetElements("DriverDutiesLevelsHeights");
                foreach (IElement driverDuty in driverDuties)
                {
                    yield return (LevelHeight)driverDuty;
                }
            }
        }

        public Boolean IsDriverDutyControlExpanded
        {
            get { return Get<Boolean>(IsDriverDutyControlExpandedFieldIndex); }
            set
            {
                Set(IsDriverDutyControlExpandedFieldIndex, value);
                OnPropertyChanged("IsDriverDutyControlExpanded");
            }
        }

        public Double DriverDutyControlHeight
        {
            get { return Get<Double>(DriverDutyControlHeightFieldIndex); }
            set
            {
                Set(DriverDutyControlHeightFieldIndex, value);
                OnPropertyChanged("DriverDutyControlHeight");
            }
        }

        public Boolean IsDriverDutyWorkBlockEdgesVisible
        {
            get { return Get<Boolean>(IsDriverDutyWorkBlockEdgesVisibleFieldIndex); }
            set
            {
                Set(IsDriverDutyWorkBlockEdgesVisibleFieldIndex, value);
                OnPropertyChanged("IsDriverDutyWorkBlockEdgesVisible");
            }
        }

        /// <summary>
        /// Nullable, so a stored null is returned as null even though both constructors start it at
        /// 32.
        /// </summary>
        public Int32? NumberHours
        {
            get { return Get<Int32?>(NumberHoursFieldIndex); }
            set
            {
                Set(NumberHoursFieldIndex, value);
                OnPropertyChanged("NumberHours");
            }
        }
        #endregion

        #region Methods
        public void AddTripsNodeHeight(LevelHeight driverDuty)
        {
            AddElement("TripsNodeHeights", driverDuty);
        }

        /// <summary>
        /// Creates an element through the "TripsNodeHeights" collection and casts the result to
        /// LevelHeight.
        /// </summary>
        public LevelHeight CreateTripsNodeHeight()
        {
            return (LevelHeight)CreateElement("TripsNodeHeights");
        }

        /// <summary>
        /// Looks up by position in the "TripsNodeHeights" collection, not by LevelId.
        /// </summary>
        public LevelHeight GetTripsNodeHeight(Int32 listIndex)
        {
            return (LevelHeight)GetElement("TripsNodeHeights", listIndex);
        }

        public Boolean RemoveTripsNodeHeight(LevelHeight levelHeight)
        {
            return RemoveElement("TripsNodeHeights", levelHeight);
        }

        /// <summary>
        /// Matches on LevelId equal to the node's Id and removes only the first match. It returns
        /// as soon as it removes, so the collection is not changed while the foreach over it
        /// continues. It returns false when no level height matches, and throws on a null node.
        /// </summary>
        public Boolean RemoveTripsNodeHeight(Node node)
        {
            Int32 levelId = node.Id;
            foreach (LevelHeight levelHeight in TripsNodeHeights)
            {
                if (levelHeight.LevelId == levelId) return RemoveTripsNodeHeight(levelHeight);
            }
            return false;
        }

        public void AddVehicleDutyLevelHeight(LevelHeight driverDuty)
        {
            AddElement("VehicleDutiesLevelsHeights", driverDuty);
        }

        public LevelHeight CreateVehicleDutyLevelHeight()
        {
            return (LevelHeight)CreateElement("VehicleDutiesLevelsHeights");
        }

        public void AddDriverDutyLevelHeight(LevelHeight driverDuty)
        {
            AddElement("DriverDutiesLevelsHeights", driverDuty);
        }

        public LevelHeight CreateDriverDutyLevelHeight()
        {
            return (LevelHeight)CreateElement("DriverDutiesLevelsHeights");
        }

        /// <summary>
        /// Same first-match search as the node overload, keyed on the vehicle duty's Id. It returns
        /// inside the loop, so removal never happens mid-enumeration, and it returns false when
        /// nothing matches.
        /// </summary>
        public Boolean RemoveVehicleDutyLevelHeight(VehicleDuty duty)
        {
            Int32 dutyId = duty.Id;
            foreach (LevelHeight levelHeight in VehicleDutiesLevelsHeights)
            {
                if (levelHeight.LevelId == dutyId) return RemoveElement("VehicleDutiesLevelsHeights", levelHeight);
            }
            return false;
        }

        /// <summary>
        /// Clears by field index rather than by collection name, unlike the Add and Remove methods
        /// for the same list.
        /// </summary>
        public void ClearVehicleDutiesLevelsHeights()
        {
            ClearElements(VehicleDutyLevelsHeightsFieldIndex);
        }

        /// <summary>
        /// Finds the first driver-duty level height whose LevelId equals the duty's Id and removes
        /// it, returning false if none exists.
        /// </summary>
        public Boolean RemoveDriverDutyLevelHeight(DriverDuty duty)
        {
            Int32 dutyId = duty.Id;
            foreach (LevelHeight levelHeight in DriverDutiesLevelsHeights)
            {
                if (levelHeight.LevelId == dutyId) return RemoveElement("DriverDutiesLevelsHeights", levelHeight);
            }
            return false;
        }

        public void ClearDriverDutiesLevelsHeights()
        {
            ClearElements(DriverDutyLevelsHeightsFieldIndex);
        }

        /// <summary>
        /// The filter list methods address the collection by field index. A line added twice is
        /// passed to AddElement twice; nothing here checks for duplicates.
        /// </summary>
        public void AddFilteredLine(Line line)
        {
            AddElement(FilteredLinesFieldIndex, line);
        }

        public void ClearFilteredLines()
        {
            ClearElements(FilteredLinesFieldIndex);
        }

        public void AddFilteredVehicleDuty(VehicleDuty vehicleDuty)
        {
            AddElement(FilteredVehicleDutiesFieldIndex, vehicleDuty);
        }

        public void ClearFilteredVehicleDuties()
        {
            ClearElements(FilteredVehicleDutiesFieldIndex);
        }
        #endregion
    }
}
