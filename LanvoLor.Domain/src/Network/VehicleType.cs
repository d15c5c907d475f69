/*
 * A vehicle type element whose properties read and write model fields by index and raise a change
 * notice after each write. The static constructor resolves each field index once from
 * GL.Model.VehicleTypeType, and the getters and setters pass those indexes to Get and Set.
 * Parameter values are child elements of the ParametersValues field and are created, added,
 * removed and cleared through the element API. The ParametersValues property hands back a fresh
 * copy, which the lookup methods read and filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Base;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    public sealed class VehicleType : GLElement
    {

        #region Field Indexes

        /// <summary>
        /// Indexes into the field table of the vehicle type, filled by the static constructor and
        /// shared by all instances.
        /// </summary>
        public static int NameFieldIndex,
                            AutonomyFieldIndex,
                            CostFieldIndex,
                            AverageSpeedFieldIndex,
                            EnergySourceFieldIndex,
                            ConsumptionFieldIndex,
                            EmissionsFieldIndex,
                            ParametersValuesFieldIndex;

        #endregion

        #region EntityType

        public static EntityType EntityType;

        /// <summary>
        /// Runs once, before first use. GL.Model.VehicleTypeType must be ready by then, because
        /// these indexes are never refreshed.
        /// </summary>
        static VehicleType()
        {
            EntityType = GL.Model.VehicleTypeType;
            NameFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeName);
            AutonomyFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeAutonomy);
            CostFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeCost);
            AverageSpeedFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeAverageSpeed);
            EnergySourceFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeEnergySource);
            ConsumptionFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeConsumption);
            EmissionsFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeEmissions);
            ParametersValuesFieldIndex = EntityType.GetIndex(NamesDefinitions.VehicleTypeParametersValues);
        }

        #endregion

        #region CTR
        /// <summary>
        /// Both constructors pass GL.Model.VehicleTypeType, the same type the static constructor
        /// read, so the cached indexes fit the element.
        /// </summary>
        public VehicleType(int id)
            : base(GL.Model.VehicleTypeType, id) { }

        public VehicleType(IDomainWorld world)
            : base(world, GL.Model.VehicleTypeType) { }

        #endregion

        #region Properties

        /// <summary>
        /// Name must be non-null, not empty and at most 40 characters long, because the negated
        /// length validators reject length 0 and lengths of 41 or more.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_VehicleType_Name_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_VehicleType_Name_Empty")]
        [StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_VehicleType_Name_Less40Chars")]
        public string Name
        {
            get { return Get<string>(NameFieldIndex); }
            set
            {
                Set<string>(NameFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeName);
            }
        }

        /// <summary>
        /// With Or composition, Autonomy passes when it is null or within 0..int.MaxValue. For
        /// example, null and 0 pass, and -1 fails.
        /// </summary>
        [NotNullValidator(Negated = true, MessageTemplate = "0$Domain_VehicleType_Autonomy_Empty")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_VehicleType_Autonomy_Negative")]
        [ValidatorComposition(CompositionType.Or)]
        public int? Autonomy
        {
            get { return Get<int?>(AutonomyFieldIndex); }
            set
            {
                Set<int?>(AutonomyFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeAutonomy);
            }
        }

        /// <summary>
        /// Unlike Autonomy, Cost must be present and non-negative, because its two validators are
        /// not combined with Or.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_VehicleType_Cost_Empty")]
        [RangeValidator(0, RangeBoundaryType.Inclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_VehicleType_Cost_Negative")]
        public int? Cost
        {
            get { return Get<int?>(CostFieldIndex); }
            set
            {
                Set<int?>(CostFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeCost);
            }
        }

        public int? AverageSpeed
        {
            get { return Get<int?>(AverageSpeedFieldIndex); }
            set
            {
                Set<int?>(AverageSpeedFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeAverageSpeed);
            }
        }

        public int? EnergySource
        {
            get { return Get<int?>(EnergySourceFieldIndex); }
            set
            {
                Set<int?>(EnergySourceFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeEnergySource);
            }
        }

        public double? Consumption
        {
            get { return Get<double?>(ConsumptionFieldIndex); }
            set
            {
                Set<double?>(ConsumptionFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeConsumption);
            }
        }

        public int? Emissions
        {
            get { return Get<int?>(EmissionsFieldIndex); }
            set
            {
                Set<int?>(EmissionsFieldIndex, value);
                OnPropertyChanged(NamesDefinitions.VehicleTypeEmissions);
            }
        }

        /// <summary>
        /// Builds a new collection on every read by casting each child element. Adding to or
        /// removing from the result leaves the element unchanged, so use the Add and Remove
        /// methods.
        /// </summary>
        public ICollection<ParameterValue> ParametersValues
        {
            get
            {
                var result = new ObservableCollection<ParameterValue>();
                foreach (IElement element in GetElements(NamesDefinitions.VehicleTypeParametersValues))
                {
                    result.Add((ParameterValue)element);
                }
                return result;
            }
        }

        /// <summary>
        /// Counts by field name without building the collection.
        /// </summary>
        public int ParametersValuesCount
        {
            get { return GetCount(NamesDefinitions.VehicleTypeParametersValues); }
        }

        /// <summary>
        /// IsCopy is a plain auto-property, not a model field, so it raises no change notice and
        /// does not go through Set.
        /// </summary>
        public bool IsCopy { get; set; }

        #endregion

        #region ParametersValues

        public ParameterValue CreateParameterValue()
        {
            return (ParameterValue)CreateElement(NamesDefinitions.VehicleTypeParametersValues);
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
        /// Removes the match that comes last in collection order, compared with ==, and does
        /// nothing when nothing matches. For example, values [a(P), b(Q), c(P)] with P remove c.
        /// </summary>
        public void RemoveLastParameterValue(Parameter parameter)
        {
            var parameterValues = ParametersValues.Where(parametersValue => parametersValue.Parameter == parameter).ToList();

            if (parameterValues.Count > 0)
                this.RemoveParameterValue(parameterValues[parameterValues.Count - 1]);
        }

        public ParameterValue GetParameterValue(int listIndex)
        {
            return (ParameterValue)GetElement(ParametersValuesFieldIndex, listIndex);
        }

        /// <summary>
        /// Searches by key in order and returns the first match, or null when no value has that
        /// key.
        /// </summary>
        public ParameterValue GetParameterValue(string parameterValueKey)
        {
            return ParametersValues.FirstOrDefault(parameterValue => parameterValue.GetKey() == parameterValueKey);
        }

        /// <summary>
        /// Counts the values whose Parameter == the given one. GetParametersValues returns those
        /// same values in collection order.
        /// </summary>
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
            List<ParameterValue> parametersValues = new List<ParameterValue>();

            foreach (ParameterValue parameterValue in ParametersValues)
            {
                if (parameterValue.Parameter == parameter)
                    parametersValues.Add(parameterValue);
            }

            return parametersValues;
        }

        public void ClearParameterValues()
        {
            ClearElements(ParametersValuesFieldIndex);
        }

        /// <summary>
        /// Picks the value with the highest Id, not the last one in order, and a tie keeps the
        /// earlier value. Starting at -1 means an empty list gives null. For example, Ids 4, 9, 7
        /// return the value with Id 9.
        /// </summary>
        public ParameterValue GetLastParameterValue()
        {
            var mayorId = -1;
            ParameterValue result = null;

            foreach (ParameterValue pv in ParametersValues)
            {
                if (pv.Id > mayorId)
                {
                    result = pv;
                    mayorId = pv.Id;
                }
            }

            return result;
        }

        /// <summary>
        /// True when any value has this Id. Each call rebuilds the collection.
        /// </summary>
        public bool ContainsParameterValue(int parameterValueId)
        {
            return ParametersValues.Any(block => block.Id == parameterValueId);
        }

        #endregion
    }
}
