/*
 * Models a driver duty type entity holding a name and a list of ParameterValue children in the
 * GLElement field store, with slot indexes resolved once by name from GL.Model.DriverDutyTypeType.
 * The typed settings (crew travel time assignment, depots, meals, run counts) are not stored
 * fields of their own. Instead, each getter copies the children into a fresh collection, scans it
 * for the first entry whose Parameter has a given system name, and then parses or casts that
 * entry's value. Setters write to every matching entry and create none. The management methods
 * add, remove, look up and count children by parameter, key, list position or Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Config;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Schedule
{
    [Serializable]
    public class DriverDutyType : GLElement
    {
        public static int NameFieldIndex;
        public static int ParametersValuesFieldIndex;

        public static EntityType EntityType = GL.Model.DriverDutyTypeType;

        static DriverDutyType()
        {
            NameFieldIndex = EntityType.GetIndex("Name");
            ParametersValuesFieldIndex = EntityType.GetIndex("ParametersValues");
        }

        /// <summary>
        /// Valid names are 1 to 40 characters: the negated 0..0 validator rejects the empty string
        /// and the negated 41..int.MaxValue validator rejects anything longer. Example: a
        /// 41-character name fails with the Less40Chars message.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_DriverDutyType_Name_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_DriverDutyType_Name_Empty")]
        [StringLengthValidator(41, int.MaxValue, Negated = true, MessageTemplate = "2$Domain_DriverDutyType_Name_Less40Chars")]
        public string Name
        {
            get
            {
                return Get<string>(NameFieldIndex);
            }
            set
            {
                Set<string>(NameFieldIndex, value);
                OnPropertyChanged("Name");
            }
        }
        
        /// <summary>
        /// Each read builds a new collection from the field's elements, so edits to it are not
        /// written back, and every scan below pays for a full copy; use the add and remove methods
        /// to change the list.
        /// </summary>
        public ICollection<ParameterValue> ParametersValues
        {
            get
            {
                var items = new ObservableCollection<ParameterValue>();
                foreach (var item in GetElements("ParametersValues"))
                {
                    items.Add((ParameterValue)item);
                }
                return items;
            }
        }

        /// <summary>
        /// Counts through GetCount without building the collection.
        /// </summary>
        public int ParametersValuesCount
        {
            get
            {
                return GetCount("ParametersValues");
            }
        }

        public int AssignmentOfCrewTravelTimes 
        {
            get
            {
                // Each ParameterValue must have its Parameter set; a null one throws
                // NullReferenceException when its Name is read, in this and every other name scan
                // here.
                foreach (var parameter in this.ParametersValues)
                {
                    // Only the first entry with this name counts; any later duplicates are
                    // ignored.
                    if (parameter.Parameter.Name == "T_AssignmentOfCrewTravelTimes")
                    {
                        // Gives -1 for an entry that is present but unset; an absent entry falls
                        // through to StartEndValid (3) below.
                        if (!parameter.Value.HasValue)
                            return -1;
                        // int.Parse of the value's text throws FormatException if that text is not
                        // a whole number.
                        return int.Parse(parameter.Value.ToString());
                    }
                }
                return (int)Domain.AssignmentOfCrewTravelTimes.StartEndValid;
            }
            set
            {
                // Writes every entry with this name; if none exists, the assignment is dropped and
                // no entry is created.
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_AssignmentOfCrewTravelTimes")
                    {
                        parameter.Value = value;
                    }
                }
            }

        }

        /// <summary>
        /// Maps the depot setting to a start requirement: StartAndEnd and Start give true,
        /// NotNecessary and End give false, and StartOrEnd or an unset value gives null. An absent
        /// setting gives false.
        /// </summary>
        public bool? StartInDepot
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_Depots")
                    {
                        if (!parameter.Value.HasValue)
                            return null;
                        int value = int.Parse(parameter.Value.ToString());
                        // A number outside the Depots members, e.g. 7, matches no case; the scan
                        // then continues to any later T_Depots entry and otherwise ends at false.
                        switch (value)
                        {
                            case (int)Domain.Depots.StartAndEnd:
                                return true;
                            case (int)Domain.Depots.NotNecessary:
                                return false;
                            case (int)Domain.Depots.Start:
                                return true;
                            case (int)Domain.Depots.End:
                                return false;
                            case (int)Domain.Depots.StartOrEnd:
                                return null;
                        }
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// Mirrors StartInDepot for the end: End and StartAndEnd give true, Start and NotNecessary
        /// give false, and StartOrEnd or an unset value gives null.
        /// </summary>
        public bool? EndInDepot
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_Depots")
                    {
                        if (!parameter.Value.HasValue)
                            return null;
                        int value = int.Parse(parameter.Value.ToString());
                        switch (value)
                        {
                            case (int)Domain.Depots.StartAndEnd:
                                return true;
                            case (int)Domain.Depots.NotNecessary:
                                return false;
                            case (int)Domain.Depots.Start:
                                return false;
                            case (int)Domain.Depots.End:
                                return true;
                            case (int)Domain.Depots.StartOrEnd:
                                return null;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as AssignmentOfCrewTravelTimes: -1 when the entry is unset and
        /// MealsToValidate.None (0) when it is absent.
        /// </summary>
        public int MealsToValidate
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_MealsToValidate")
                    {
                        if (!parameter.Value.HasValue)
                            return -1;
                        return int.Parse(parameter.Value.ToString());
                    }
                }
                return (int)Domain.MealsToValidate.None;
            }
            set
            {
                foreach (ParameterValue parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_MealsToValidate")
                    {
                        parameter.Value = value;
                    }
                }
            }

        }

        /// <summary>
        /// Returns -1 for an unset value and NotNecessary when the parameter is absent.
        /// </summary>
        public int Depots
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_Depots")
                    {
                        if (!parameter.Value.HasValue)
                            return -1;
                        // The parsed number is returned unchecked, so values outside the Depots
                        // members pass through, unlike StartInDepot and EndInDepot, which fall
                        // back to false.
                        return int.Parse(parameter.Value.ToString());
                    }
                }
                return (int)Domain.Depots.NotNecessary;
            }
            set
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_Depots")
                    {
                        parameter.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Converts with a cast instead of parsing text and returns null both when the entry is
        /// absent and when it is unset; MaxNumberRuns works the same way.
        /// </summary>
        public int? MinNumberRuns
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_MinNumberRuns")
                    {
                        return (int?)parameter.Value;
                    }
                }
                return null;
            }
        }

        public int? MaxNumberRuns
        {
            get
            {
                foreach (var parameter in this.ParametersValues)
                {
                    if (parameter.Parameter.Name == "T_MaxNumberRuns")
                    {
                        return (int?)parameter.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Plain flag outside the field store; it raises no change notification.
        /// </summary>
        public bool IsCopy { get; set; }
        
        /// <summary>
        /// Binds the instance to DriverDutyTypeType with the given id; the other constructor
        /// creates it within a domain world.
        /// </summary>
        public DriverDutyType(int id)
            : base(GL.Model.DriverDutyTypeType, id)
        {
        }
        
        public DriverDutyType(IDomainWorld world)
            : base(world, GL.Model.DriverDutyTypeType)
        {
        }
        
        #region ParameterValue Management

        /// <summary>
        /// Creates the value by field name, whereas add, remove, clear and positional get go
        /// through ParametersValuesFieldIndex.
        /// </summary>
        public ParameterValue CreateParameterValue()
        {
            return (ParameterValue)CreateElement("ParametersValues");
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
        /// Removes only the last match in list order, not the one with the highest Id, and does
        /// nothing when the parameter has no value. Example: with matches at positions 1 and 4, the
        /// one at 4 is removed.
        /// </summary>
        public void RemoveLastParameterValue(Parameter parameter)
        {
            List<ParameterValue> parameterValues = ParametersValues.Where(parametersValue => parametersValue.Parameter == parameter).ToList();
            if (parameterValues.Count > 0)
                RemoveParameterValue(parameterValues[parameterValues.Count - 1]);
        }

        /// <summary>
        /// Looks up by position within the field's list, as opposed to the key lookup and the
        /// Id-based methods below.
        /// </summary>
        public ParameterValue GetParameterValue(int listIndex)
        {
            return (ParameterValue)GetElement(ParametersValuesFieldIndex, listIndex);
        }

        public ParameterValue GetParameterValue(string parameterValueKey)
        {
            // Returns the first value whose key equals parameterValueKey, or null when none does;
            // every call copies and scans the whole list.
            return ParametersValues.FirstOrDefault(parameterValue => (parameterValue).GetKey() == parameterValueKey);
        }

        /// <summary>
        /// Counts the values whose Parameter equals the given one with ==, giving the same number
        /// as GetParametersValues(parameter).Count without building a list.
        /// </summary>
        public int GetParameterValueCount(Parameter parameter)
        {
            int count = 0;
            foreach (ParameterValue parameterValue in ParametersValues)
            {
                if (parameterValue.Parameter == parameter)
                    count += 1;
            }
            return count;
        }

        /// <summary>
        /// Returns a new list in collection order; it is empty, not null, when nothing matches.
        /// </summary>
        public List<ParameterValue> GetParametersValues(Parameter parameter)
        {
            var parameterValues = new List<ParameterValue>();
            foreach (ParameterValue parameterValue in ParametersValues)
            {
                if (parameterValue.Parameter == parameter)
                    parameterValues.Add(parameterValue);
            }
            return parameterValues;
        }

        public void ClearParameterValues()
        {
            ClearElements(ParametersValuesFieldIndex);
        }

        public ParameterValue GetLastParameterValue()
        {
            // Starts at -1 so the first value with an Id of 0 or more is taken, and values with a
            // negative Id are never chosen. Example: Ids 3, 7 and 5 return the value with Id 7,
            // and an empty list returns null.
            int maxIndex = -1;
            ParameterValue parameterValue = null;
          
            foreach (ParameterValue value in ParametersValues)
            {
                // Strict greater-than keeps the earlier of two values that share the same Id.
                if (value.Id > maxIndex)
                {
                    parameterValue = value;
                    maxIndex = value.Id;
                }
            }
            return parameterValue;
        }

        /// <summary>
        /// Matches on Id only, not on key or parameter.
        /// </summary>
        public bool ContainsParameterValue(int parameterValueId)
        {
            return ParametersValues.Any(block => block.Id == parameterValueId);
        }
        #endregion
    }
}
