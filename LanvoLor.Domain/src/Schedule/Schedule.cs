/*
 * Holds the collections that make up a schedule (driver duties and their types, trips, vehicle
 * duties, work blocks and parameter values) and gives typed create, add, get, find-last and remove
 * methods over them. Each method passes a field name such as "Trips" or "WorkBlocks" to the
 * inherited element-store calls (GetElements, CreateElement, AddElement, GetElement,
 * RemoveElement, GetCount), and the typed properties cast the stored elements back. The
 * RemoveElement override unlinks work blocks from duties and trips before (or, for trips, after)
 * the element leaves its collection. The public remove methods for driver and vehicle duties also
 * update the parent document's graphic first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dradetro.FieldValues;
using Dradetro.FieldValues.Changes;

using LanvoLor.Domain.Config;

namespace LanvoLor.Domain.Schedule
{
    /// <summary>Расписание</summary>
    [Serializable]
    public class Schedule : GLElement
    {
        /// <summary>
        /// Creates a schedule of the schedule model type with a given id; the other constructor
        /// takes a domain world instead.
        /// </summary>
        public Schedule(int id)
            : base(GL.Model.ScheduleType, id)
        {
        }

        public Schedule(IDomainWorld world)
            : base(world, GL.Model.ScheduleType)
        {
        }

        /// <summary>Наряды водителей</summary>
        public IEnumerable<DriverDuty> DriverDuties
        {
            get
            {
                // Lazy iterator: the stored elements are read and cast each time the sequence is
                // enumerated, not once.
                foreach (var element in GetElements("DriverDuties"))
                    yield return (DriverDuty)element;
            }
        }

        /// <summary>Типы нарядов водителей</summary>
        public IEnumerable<DriverDutyType> DriverDutyTypes
        {
            get
            {
                foreach (var element in GetElements("DriverDutyTypes"))
                    yield return (DriverDutyType)element;
            }
        }

        /// <summary>Рейсы (упорядоченные по времени)</summary>
        public ICollection<Trip> OrderedTrips
        {
            get
            {
                // GetTripsList returns a new list on every call, so sorting it here never reorders
                // the schedule's own Trips field.
                var tripsList = GetTripsList();
                // Ascending by StartTimeInt, e.g. trips starting at 480 and 300 come back as 300
                // then 480; List.Sort is not stable, so trips with equal start times have no fixed
                // order.
                tripsList.Sort((t1, t2) => t1.StartTimeInt - t2.StartTimeInt);
                return tripsList;
            }
        }

        /// <summary>Рейсы</summary>
        public ICollection<Trip> Trips
        {
            // A fresh copy on each call: adding to or removing from the returned list does not
            // change the schedule; use AddTrip or RemoveTrip for that.
            get { return GetTripsList(); }
        }

        /// <summary>Наряды на машину</summary>
        public IEnumerable<VehicleDuty> VehicleDuties
        {
            get
            {
                foreach (var element in GetElements("VehicleDuties"))
                    yield return (VehicleDuty)element;
            }
        }

        /// <summary>Интервалы работ</summary>
        public IEnumerable<WorkBlock> WorkBlocks
        {
            get
            {
                foreach (var element in GetElements("WorkBlocks"))
                    yield return (WorkBlock)element;
            }
        }

        /// <summary> Значения параметров</summary>
        public IEnumerable<ParameterValue> ParametersValues
        {
            get
            {
                foreach (var element in GetElements("ParametersValues"))
                    yield return (ParameterValue)element;
            }
        }

        /// <summary> Количество значений параметтров <summary>
        public int ParametersValuesCount
        {
            get
            {
                // Counts the field directly instead of enumerating and casting every value.
                return GetCount( "ParametersValues");
            }
        }

        /// <summary>Добавить тип наряда водителя</summary>
        public void AddDriverDutyType(DriverDutyType driverDutyType)
        {
            AddElement("DriverDutyTypes", driverDutyType);
        }

        /// <summary>Добавить наряд водителя</summary>
        public void AddDriverDuty(DriverDuty driverDuty)
        {
            AddElement("DriverDuties", driverDuty);
        }

        /// <summary>Добавить рейс</summary>
        public void AddTrip(Trip trip)
        {
            AddElement("Trips", trip);
        }

        /// <summary>Добавить наряд на машину</summary>
        public void AddVehicleDuty(VehicleDuty vehicleDuty)
        {
            AddElement("VehicleDuties", vehicleDuty);
        }

        /// <summary>Добавить интервал работ</summary>
        public void AddWorkBlock(WorkBlock workBlock)
        {
            AddElement("WorkBlocks", workBlock);
        }

        public void AddParameterValue(ParameterValue parameterValue)
        {
            AddElement("ParametersValues", parameterValue);
        }

        /// <summary>Создать наряд водителя</summary>
        public DriverDuty CreateDriverDuty()
        {
            return (DriverDuty)CreateElement("DriverDuties");
        }

        /// <summary>Создать тип наряда водителя</summary>
        public DriverDutyType CreateDriverDutyType()
        {
            return (DriverDutyType)CreateElement("DriverDutyTypes");
        }

        /// <summary>Создать рейс</summary>
        public Trip CreateTrip()
        {
            return (Trip)CreateElement("Trips");
        }

        /// <summary>Создать наряд на машину</summary>
        public VehicleDuty CreateVehicleDuty()
        {
            return (VehicleDuty)CreateElement("VehicleDuties");
        }

        /// <summary>Создать интервал работ</summary>
        public WorkBlock CreateWorkBlock()
        {
            var workBlock = (WorkBlock)CreateElement("WorkBlocks");
            // Only work blocks are switched active on creation; the other Create methods return
            // the element as CreateElement made it.
            workBlock.IsActive = true;
            return workBlock;
        }

        /// <summary>Создать параметр</summary>
        public ParameterValue CreateParameterValue()
        {
            return (ParameterValue)CreateElement("ParametersValues");
        }

        /// <summary>Получить наряд водителя по id</summary>
        public DriverDuty GetDriverDuty(int id)
        {
            // Element keys take the form "TypeName:id", so id 5 is looked up as "DriverDuty:5";
            // the string overload takes such a key as is.
            return (DriverDuty)GetElement("DriverDuties", string.Format("{0}:{1}", "DriverDuty", id));
        }

        /// <summary>Получить наряд водителя по ключу</summary>
        public DriverDuty GetDriverDuty(string key)
        {
            return (DriverDuty)GetElement("DriverDuties", key);
        }

        /// <summary>Получить последний наряд водителя</summary>
        public DriverDuty GetLastDriverDuty()
        {
            // Returns the duty with the highest Id, or null when there are none; e.g. Ids 3, 7, 5
            // give the duty with Id 7. Starting at -1 means an element whose Id is -1 or lower is
            // never picked.
            DriverDuty lDriverDuty = null;
            int tMax = -1;
            foreach (var element in DriverDuties)
                if (element.Id > tMax)
                {
                    tMax = element.Id;
                    lDriverDuty = element;
                }
            return lDriverDuty;
        }

        /// <summary>Получить тип наряда водителя по id</summary>
        public DriverDutyType GetDriverDutyType(int id)
        {
            // Same key form as for driver duties, e.g. id 2 becomes "DriverDutyType:2".
            return (DriverDutyType)GetElement("DriverDutyTypes", string.Format("{0}:{1}", "DriverDutyType", id));
        }

        /// <summary>Получить тип наряда водителя по ключу</summary>
        public DriverDutyType GetDriverDutyType(string key)
        {
            return (DriverDutyType)GetElement("DriverDutyTypes", key);
        }

        /// <summary>Получить последний тип наряда водителя</summary>
        public DriverDutyType GetLastDriverDutyType()
        {
            // Highest Id wins, null when the collection is empty, as in GetLastDriverDuty.
            DriverDutyType lDriverDutyType = null;
            int tMax = -1;
            foreach (var element in DriverDutyTypes)
                if (element.Id > tMax)
                {
                    tMax = element.Id;
                    lDriverDutyType = element;
                }
            return lDriverDutyType;
        }

        /// <summary>Получить последний наряд на машину</summary>
        public VehicleDuty GetLastVehicleDuty()
        {
            // Highest Id wins, null when the schedule has no vehicle duties.
            VehicleDuty lVehicleDuty = null;
            int tMax = -1;
            foreach (var element in VehicleDuties)
                if (element.Id > tMax)
                {
                    tMax = element.Id;
                    lVehicleDuty = element;
                }
            return lVehicleDuty;
        }

        /// <summary>Получить последний интервал работ</summary>
        public WorkBlock GetLastWorkBlock()
        {
            // Highest Id wins, null when the schedule has no work blocks.
            WorkBlock lWorkBlock = null;
            int tMax = -1;
            foreach (var element in WorkBlocks)
                if (element.Id > tMax)
                {
                    tMax = element.Id;
                    lWorkBlock = element;
                }
            return lWorkBlock;
        }

        /// <summary>Получить последний парамеметр</summary>
        public ParameterValue GetLastParameterValue()
        {
            // "Last" here means highest Id, not last in stored order; RemoveLastParameterValue
            // uses stored order instead.
            ParameterValue lParameterValue = null;
            int tMax = -1;
            foreach (var element in ParametersValues)
                if (element.Id > tMax)
                {
                    tMax = element.Id;
                    lParameterValue = element;
                }
            return lParameterValue;
        }

        /// <summary>Получить рейс по id</summary>
        public Trip GetTrip(int id)
        {
            // Key form "Trip:id", e.g. id 12 is looked up as "Trip:12".
            return (Trip)GetElement("Trips", string.Format("{0}:{1}", "Trip", id));
        }

        /// <summary>Получить рейс по ключу</summary>
        public Trip GetTrip(string key)
        {
            return (Trip)GetElement("Trips", key);
        }

        /// <summary>Получить наряд на машину по id</summary>
        public VehicleDuty GetVehicleDuty(int id)
        {
            // Key form "VehicleDuty:id", matching the other id-based getters.
            return (VehicleDuty)GetElement("VehicleDuties", string.Format("{0}:{1}", "VehicleDuty", id));
        }

        /// <summary>Получить наряд на машину по ключу</summary>
        public VehicleDuty GetVehicleDuty(string key)
        {
            return (VehicleDuty)GetElement("VehicleDuties", key);
        }

        /// <summary>Получить интервал работ по id</summary>
        public WorkBlock GetWorkBlock(int id)
        {
            // Key form "WorkBlock:id"; the three-argument overload further down searches inside a
            // vehicle duty instead.
            return (WorkBlock)GetElement("WorkBlocks", string.Format("{0}:{1}", "WorkBlock", id));
        }

        /// <summary>Получить интервал работ по ключу</summary>
        public WorkBlock GetWorkBlock(string key)
        {
            return (WorkBlock)GetElement("WorkBlocks", key);
        }

        /// <summary> Получить  значение параметра по ключу <summary>
        public ParameterValue GetParameterValue(string key)
        {
            return (ParameterValue)GetElement("ParametersValues", key);
        }

        /// <summary> Получить  значение параметра по Id Парамерта</summary>
        public ParameterValue GetParameterValueByParameterId(int id)
        {
            // Matches on the parameter's Id rather than on the parameter object, skips values with
            // no parameter, and returns the first match in stored order.
            foreach (var element in ParametersValues)
                if (element.Parameter != null && element.Parameter.Id == id)
                    return element;
            return null;
        }

        // Проверяет наличие интервала работ назначенного необходимому наряду на машину и с заданным интревалом
        public WorkBlock GetWorkBlock(int vehicleDutyId, int startTime, int endTime)
        {
            // Requires a vehicle duty with this id in the schedule, since its WorkBlocks are read
            // straight away. Both bounds must match exactly: a block from 300 to 480 is found only
            // for startTime 300 and endTime 480.
            var lVehicleDuty = GetVehicleDuty(vehicleDutyId);
            foreach (var lWorkBlock in lVehicleDuty.WorkBlocks)
                if (lWorkBlock.StartTime == startTime && lWorkBlock.EndTime == endTime)
                    return lWorkBlock;
            return null;
        }

        /// <summary>
        /// Despite the plural name, returns only the first work block in stored order whose
        /// VehicleDuties field is empty, or null if every block has one.
        /// </summary>
        public WorkBlock GetWorkBlocksWithoutVehicleDuty()
        {
            foreach (var element in WorkBlocks)
                if (element.GetCount("VehicleDuties") == 0)
                    return element;
            return null;
        }

        /// <summary>Получить блоки с по возрастанию со времени начала работ</summary>
        public IEnumerable<WorkBlock> GetWorkBlocksByStartingTime()
        {
            // The blocks are copied into a list first; the orderby query itself runs lazily each
            // time the result is enumerated, and blocks with equal StartTime keep their list
            // order.
            IList<WorkBlock> blocks = WorkBlocks.ToList();
            IEnumerable<WorkBlock> sortedBlocks = from wBlock in blocks orderby wBlock.StartTime select wBlock;
            return sortedBlocks;
        }

        /// <summary>Удалить наряд водителя</summary>
        public bool RemoveDriverDuty(DriverDuty driverDuty)
        {
            (Parent as GlDocument).Graphic.RemoveDriverDutyLevelHeight(driverDuty);
            // The graphic's level height for this duty is dropped before the duty leaves the
            // collection.
            return RemoveElement("DriverDuties", driverDuty);
        }

        /// <summary>
        /// Each duty, work-block and trip removal here also clears the links between work blocks
        /// and their duties or trips, so no link is left pointing at an element that has left the
        /// schedule. Fields not named below go straight to the base removal.
        /// </summary>
        public override bool RemoveElement(int fieldIndex, IElement element)
        {
            if (fieldIndex == GL.Model.ScheduleType.GetIndex("DriverDuties"))
            {
                // Scans every element stored under "WorkBlock" in the duty's world, not only this
                // schedule's blocks, and detaches those whose DriverDuties field holds this duty's
                // key.
                foreach (var tWorkBlock in ((DriverDuty)element).World.GetElements("WorkBlock"))
                {
                    if (tWorkBlock.GetElement("DriverDuties", element.GetKey()) != null)
                    {
                        ((DriverDuty)element).RemoveWorkBlock((WorkBlock)tWorkBlock);
                    }
                }
                // The base removal runs only after all links have been cleared.
                return base.RemoveElement(fieldIndex, element);
            }
            if (fieldIndex == GL.Model.ScheduleType.GetIndex("VehicleDuties"))
            {
                // Same world-wide scan as for driver duties, keyed on the blocks' VehicleDuties
                // field.
                foreach (var tWorkBlock in ((VehicleDuty)element).World.GetElements("WorkBlock"))
                {
                    if (tWorkBlock.GetElement("VehicleDuties", element.GetKey()) != null)
                    {
                        ((VehicleDuty)element).RemoveWorkBlock((WorkBlock)tWorkBlock);
                    }
                }

                return base.RemoveElement(fieldIndex, element);
            }
            if (fieldIndex == GL.Model.ScheduleType.GetIndex("WorkBlocks"))
            {
                // A work block can belong to several driver duties, vehicle duties and trips, so
                // each of this schedule's duties and each of the block's trips is checked by the
                // block's key and unlinked.
                foreach (DriverDuty driverDuty in this.DriverDuties)
                {
                    if (driverDuty.GetElement("WorkBlocks", element.GetKey()) != null)
                    {
                        driverDuty.RemoveWorkBlock((WorkBlock)element);
                    }
                }
                foreach (VehicleDuty vehicleDuty in this.VehicleDuties)
                {
                    if (vehicleDuty.GetElement("WorkBlocks", element.GetKey()) != null)
                    {
                        vehicleDuty.RemoveWorkBlock((WorkBlock)element);
                    }
                }
                foreach (Trip trip in ((WorkBlock)element).Trips)
                {
                    if (trip.GetElement("WorkBlocks", element.GetKey()) != null)
                    {
                        trip.RemoveWorkBlock((WorkBlock)element);
                    }
                }
                return base.RemoveElement(fieldIndex, element);
            }
            if (fieldIndex == GL.Model.ScheduleType.GetIndex("Trips"))
            {
                // Unlike the other branches, the trip leaves the schedule first and its work
                // blocks are detached afterwards.
                var result = base.RemoveElement(fieldIndex, element);

                var workBlocks = ((Trip)element).WorkBlocks;
                foreach (WorkBlock workBlock in workBlocks)
                {
                    // Stops at the first block whose RemoveTrip reports false and returns false,
                    // leaving the remaining blocks untouched even though the trip has already left
                    // the schedule's Trips.
                    var isWorkBlockIsDeleted = workBlock.RemoveTrip((Trip)element);
                    if(!isWorkBlockIsDeleted)
                    {
                        return false;
                    }
                }

                // Reached only when every block detached the trip, so the result is that of the
                // base removal.
                return result ? true : false;
            }
            // Any other field, such as DriverDutyTypes or ParametersValues, has no links to clear.
            return base.RemoveElement(fieldIndex, element);
        }
    

        /// <summary>Удалить тип наряда водителя</summary>
        public bool RemoveDriverDutyType(DriverDutyType driverDutyType)
        {
            return RemoveElement("DriverDutyTypes", driverDutyType);
        }

        /// <summary>Удалить рейс</summary>
        public bool RemoveTrip(Trip trip)
        {
            return RemoveElement("Trips", trip);
        }

        /// <summary>Удалить наряд на машину</summary>
        public bool RemoveVehicleDuty(VehicleDuty vehicleDuty)
        {
            (Parent as GlDocument).Graphic.RemoveVehicleDutyLevelHeight(vehicleDuty);

            // Only generated trips are removed with the vehicle duty; other trips stay in the
            // schedule. They are gathered first so that no trip is removed while vehicleDuty.Trips
            // is still being enumerated.
            List<Trip> tTrips = new List<Trip>();
            foreach (Trip trip in vehicleDuty.Trips)
            {
                if (trip.IsGenerated)
                    tTrips.Add(trip);
            }
            foreach (Trip trip in tTrips)
                RemoveTrip(trip);

            // The vehicle duty itself is removed only after its generated trips are gone.
            return RemoveElement("VehicleDuties", vehicleDuty);

        }

        /// <summary>Удалить интервал работ</summary>
        public bool RemoveWorkBlock(WorkBlock workBlocks)
        {
            return RemoveElement("WorkBlocks", workBlocks);
        }

        /// <summary>Удалить значение параметра</summary>
        public bool RemoveParameterValue(ParameterValue parameterValue)
        {
            return RemoveElement("ParametersValues", parameterValue);
        }

        /// <summary>Удалить value по параметру (для обработки в динамике: начало итерации</summary>
        public void RemoveLastParameterValue(Config.Parameter parameter)
        {
            // "Last" is the last matching value in stored order, not the highest Id. The list must
            // hold at least one match: with none, Count - 1 is -1 and the index throws.
            List<ParameterValue> lParameterValueList = ParametersValues.Where(parametersValue => parametersValue.Parameter == parameter).ToList();
            RemoveParameterValue(lParameterValueList[lParameterValueList.Count - 1]);
        }

        /// <summary> Количество значений по параметру </summary>
        public int GetParameterValueCount(Config.Parameter parameter)
        {
            // Counts values whose Parameter is == the given parameter; values with another or no
            // parameter are not counted.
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

        /// <summary> Получить список значений Параметра </summary>
        public List<ParameterValue> GetParametersValues(Config.Parameter parameter)
        {
            // The returned list is new, so changing it does not change the schedule's
            // ParametersValues.
            var parametersValues = new List<ParameterValue>();

            foreach (ParameterValue parametersValue in ParametersValues)
            {
                if (parametersValue.Parameter == parameter)
                {
                    parametersValues.Add(parametersValue);
                }
            }

            return parametersValues;
        }

        /// <summary> Очищает список значений параметров </summary>
        public void ClearParameterValues()
        {
            // Clears only the parameter values; trips, duties and work blocks are kept.
            ClearElements("ParametersValues");
        }

        /// <summary>
        /// Casts each element stored under "Trips" into a new list that Trips and OrderedTrips then
        /// hand out.
        /// </summary>
        private List<Trip> GetTripsList()
        {
            var tripsList = new List<Trip>();
            foreach (var element in GetElements("Trips"))
                tripsList.Add((Trip)element);
            return tripsList;
        }
    }
}
