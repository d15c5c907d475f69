/*
 * Describes the settings of a driver-duty planning algorithm as one integer field,
 * WorkBlockBreakTime, that can be read and written by name as well as through a property. The
 * static constructor registers the field in a static EntityType, adds a "default" view naming it
 * and caches its index, in that order, before any instance is used. Each property assignment is
 * reported through PropertyChanged. Get and Set resolve dotted paths by walking nested
 * IFieldValues elements, then look the last segment up by index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Dradetro.FieldValues.Base;


using Dradetro.PlanningAlgorithmIntegration.Interfaces;

namespace Dradetro.PlanningAlgorithmIntegration.Base
{
    [DataContract(Name = "AlgorithmParameters", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public class AlgorithmParameters : IAlgorithmParameters
    {
        public static EntityType EntityType;
    }

    [DataContract(Name = "DriverDutiesBasicAlgorithmParameters", Namespace = "Dradetro.PlanningAlgorithmIntegration.Base")]
    public partial class DriverDutiesBasicAlgorithmParameters : AlgorithmParameters, System.ComponentModel.INotifyPropertyChanged, Dradetro.FieldValues.IFieldValues
    {
        #region Fields

        public static int WorkBlockBreakTimeFieldIndex;
        /// <summary>
        /// Declares its own static EntityType, which hides the one on AlgorithmParameters; the
        /// static constructor fills this one.
        /// </summary>
        public static EntityType EntityType = new EntityType();

        #endregion Fields

        #region Constructors

        static DriverDutiesBasicAlgorithmParameters()
        {
            // Runs once, before the type is first used; the field must be added before AddView and
            // GetIndex refer to it by name.
            EntityType.AddField(
                new Field(
                    "WorkBlockBreakTime",
                    "WorkBlockBreakTime",
                    FT.IntTime(),
                    "s-",
                    "WorkBlockBreakTime*",
                    "Parameters_WorkBlockBreakTime"
                )
            );

            List<string> fields = new List<string>();
            fields.Add("WorkBlockBreakTime");

            EntityType.AddView("default", fields);

            // Taken after AddField, so the name is already registered when it is looked up.
            WorkBlockBreakTimeFieldIndex = EntityType.GetIndex("WorkBlockBreakTime");
        }
        
        #endregion Constructors

        #region Properties

        #region WorkBlockBreakTime

        private int _workBlockBreakTime;
        /// <summary>
        /// The range runs from 0 to Int32.MaxValue, both ends inclusive. These validators only act
        /// when a validator is run on the object, so the setter itself still accepts negative
        /// values.
        /// </summary>
        [Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeValidator(0,
            Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Inclusive,
            Int32.MaxValue,
            Microsoft.Practices.EnterpriseLibrary.Validation.Validators.RangeBoundaryType.Inclusive,
            MessageTemplate = "1$Parameters_WorkBlockBreakTimeRangeError"
            )]
        [DataMember]
        [Microsoft.Practices.EnterpriseLibrary.Validation.Validators.NotNullValidator(
            MessageTemplate = "0$Parameters_WorkBlockBreakTimeEmptyError"
            )]
        public int WorkBlockBreakTime
        {
            get { return _workBlockBreakTime; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged:
            // setting 5 twice raises two events.
            set { _workBlockBreakTime = value; OnPropertyChanged("WorkBlockBreakTime"); }
        }
      #endregion WorkBlockBreakTime

        #endregion Properties

        #region Implement INotifyPropertyChanged

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callback for property changed notifications.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The delegate is null while no handler is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion Implement INotifyPropertyChanged

        #region Implement IFieldValues

        /// <summary>
        /// Splits at the first '.', reads that segment from element as a nested IFieldValues and
        /// recurses on the rest. For "A.B.C" it reads A, then reads B from A, and returns B with
        /// fieldName "C". A separator at position 0 does not count, so ".X" stays one name. A null
        /// child is only returned when no separator follows it.
        /// </summary>
        private Dradetro.FieldValues.IFieldValues GetPath(Dradetro.FieldValues.IFieldValues element, string fieldPath, out string fieldName)
        {
            int seperatorPosition = fieldPath.IndexOf('.');
            if (seperatorPosition > 0)
            {
                Dradetro.FieldValues.IFieldValues child = element.Get<Dradetro.FieldValues.IFieldValues>(fieldPath.Substring(0, seperatorPosition));
                return GetPath(child, fieldPath.Substring(seperatorPosition + 1), out fieldName);
            }

            fieldName = fieldPath;
            return element;
        }

        public virtual T Get<T>(string fieldPath)
        {
            string fieldName;
            Dradetro.FieldValues.IFieldValues selectedElement = GetPath(this, fieldPath, out fieldName);

            // A null element from the last path step is read as default(T): 0 for int, null for
            // reference types.
            if (selectedElement == null)
                return default(T);

            // Looks up the field index on the entity type of the element the path resolved to;
            // this cast throws InvalidCastException unless that element is a
            // DriverDutiesBasicAlgorithmParameters.
            return selectedElement.Get<T>(((DriverDutiesBasicAlgorithmParameters)(object)selectedElement).GetEntityType().GetIndex(fieldName));
        }

        public virtual void Set<T>(string fieldPath, T value)
        {
            string fieldName;

            Dradetro.FieldValues.IFieldValues selectedElement = GetPath(this, fieldPath, out fieldName);
            // As in Get, the index comes from the entity type of the element the path resolved to,
            // and a null element is skipped.
            if (selectedElement == null)
                return;
            selectedElement.Set<T>(((DriverDutiesBasicAlgorithmParameters)(object)selectedElement).GetEntityType().GetIndex(fieldName), value);
        }

        #endregion Implement IFieldValues
    }
}
