/*
 * Defines a configurable parameter entity whose values live in the GLElement field store,
 * addressed by integer indexes that the static constructor resolves once by field name from
 * GL.Model.ParameterType. Each property getter reads its slot with Get<T>, and each setter writes
 * with Set<T> and then raises OnPropertyChanged with the property name. Enumerator children are
 * kept in the Enumerators field and reached through the create, add and remove helpers. Validation
 * combines the Enterprise Library attribute validators on the properties with the cross-field
 * checks in Validate, which the HasSelfValidation and SelfValidation attributes hook in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Config;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace LanvoLor.Domain.Config
{
    [Serializable]
    [HasSelfValidation]
    public sealed class Parameter : GLElement
    {
        /// <summary>
        /// Slot positions of the stored fields within the entity's field store, assigned once in
        /// the static constructor; IsCopy has none because it is not held in the store.
        /// </summary>
        public static readonly int NameFieldIndex;
        public static readonly int TitleFieldIndex;
        public static readonly int DescriptionFieldIndex;
        public static readonly int UseTypeFieldIndex;
        public static readonly int DimensionFieldIndex;
        public static readonly int DimensionParameterFieldIndex;
        public static readonly int DimensionParameterDeltaFieldIndex;
        public static readonly int MinFieldIndex;
        public static readonly int MaxFieldIndex;
        public static readonly int DefaultValueFieldIndex;
        public static readonly int ProcedureFieldIndex;
        public static readonly int ScopeFieldIndex;
        public static readonly int IsTimeFieldIndex;
        public static readonly int IsBaseParameterFieldIndex;
        public static readonly int MessageFieldIndex;
        public static readonly int GroupFieldIndex;
        public static readonly int EnumeratorsFieldIndex;
        public static readonly int NotesFieldIndex;
        public static readonly int IsHiddenFieldIndex;

        /// <summary>
        /// Static field initializers run before the static constructor body, so this schema is
        /// already set when the indexes are looked up from it.
        /// </summary>
        public static EntityType EntityType = GL.Model.ParameterType;
        
        /// <summary>
        /// Resolves each index by the field's name in the schema; a renamed model field must be
        /// matched here, since the lookups use these string literals.
        /// </summary>
        static Parameter()
        {
            NameFieldIndex = EntityType.GetIndex("Name");
            TitleFieldIndex = EntityType.GetIndex("Title");
            DescriptionFieldIndex = EntityType.GetIndex("Description");
            UseTypeFieldIndex = EntityType.GetIndex("UseType");
            DimensionFieldIndex = EntityType.GetIndex("Dimension");
            DimensionParameterFieldIndex = EntityType.GetIndex("DimensionParameter");
            DimensionParameterDeltaFieldIndex = EntityType.GetIndex("DimensionParameterDelta");
            MinFieldIndex = EntityType.GetIndex("Min");
            MaxFieldIndex = EntityType.GetIndex("Max");
            DefaultValueFieldIndex = EntityType.GetIndex("DefaultValue");
            ProcedureFieldIndex = EntityType.GetIndex("Procedure");
            ScopeFieldIndex = EntityType.GetIndex("Scope");
            IsTimeFieldIndex = EntityType.GetIndex("IsTime");
            MessageFieldIndex = EntityType.GetIndex("Message");
            IsBaseParameterFieldIndex = EntityType.GetIndex("IsBaseParameter");
            GroupFieldIndex = EntityType.GetIndex("Group");
            EnumeratorsFieldIndex = EntityType.GetIndex("Enumerators");
            NotesFieldIndex = EntityType.GetIndex("Notes");
            IsHiddenFieldIndex = EntityType.GetIndex("IsHidden");
        }
        
        #region Properties

        /// <summary>
        /// Name must be non-null, at least one character long and free of spaces; the negated
        /// length validator over 0..0 rejects exactly the empty string. Validate adds the
        /// all-digits rule, so a name such as "42" also fails.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_Parameter_Name_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Parameter_Name_Empty")]
        [ContainsCharactersValidator(" ", MessageTemplate = "0$Domain_Parameter_Name_Space", Negated = true)]
        public string Name
        {
            get
            {
                // Validate iterates this value and treats null as an empty name.
                return Get<string>(NameFieldIndex);
            }
            set
            {
                Set<string>(NameFieldIndex, value);
                // The value is stored before the notification, so a listener that reads Name in
                // its handler sees the new value; every setter here follows this order.
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// These attributes reject a null or empty Title for every parameter; Validate separately
        /// reports an empty title under a similar key, but only for non-base parameters.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_Parameter_Title_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Parameter_Title_Empty")]
        public string Title
        {
            get
            {
                return Get<string>(TitleFieldIndex); ;
            }
            set
            {
                Set<string>(TitleFieldIndex, value);
                OnPropertyChanged("Title");
            }
        }

        [NotNullValidator(MessageTemplate = "0$Domain_Parameter_Description_Empty")]
        [StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_Parameter_Description_Empty")]
        public string Description
        {
            get
            {
                return Get<string>(DescriptionFieldIndex); ;
            }
            set
            {
                Set<string>(DescriptionFieldIndex, value);
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// UseType must be set; Validate compares its number with ParameterUseType members, e.g. 3
        /// (Validation) requires a Message and 1 (Value) requires a dimension.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_Parameter_UseType_Empty")]
        public int? UseType
        {
            get
            {
                return Get<int?>(UseTypeFieldIndex); ;
            }
            set
            {
                Set<int?>(UseTypeFieldIndex, value);
                OnPropertyChanged("UseType");
            }
        }

        /// <summary>
        /// Checked only when UseType is Value and no DimensionParameter is given: it must then be
        /// set and at least 1.
        /// </summary>
        public int? Dimension
        {
            get
            {
                return Get<int?>(DimensionFieldIndex); ;
            }
            set
            {
                Set<int?>(DimensionFieldIndex, value);
                OnPropertyChanged("Dimension");
            }
        }

        /// <summary>
        /// A parameter that can supply the dimension in place of a fixed Dimension; when it is set,
        /// Validate skips both dimension checks.
        /// </summary>
        public Parameter DimensionParameter
        {
            get
            {
                return Get<Parameter>(DimensionParameterFieldIndex); ;
            }
            set
            {
                Set<Parameter>(DimensionParameterFieldIndex, value);
                OnPropertyChanged("DimensionParameter");
            }
        }

        public int? DimensionParameterDelta
        {
            get
            {
                return Get<int?>(DimensionParameterDeltaFieldIndex); ;
            }
            set
            {
                Set<int?>(DimensionParameterDeltaFieldIndex, value);
                OnPropertyChanged("DimensionParameterDelta");
            }
        }

        /// <summary>
        /// Min, Max and DefaultValue are each optional; Validate compares only the pairs where both
        /// sides are set.
        /// </summary>
        public double? Min
        {
            get
            {
                return Get<double?>(MinFieldIndex); ;
            }
            set
            {
                Set<double?>(MinFieldIndex, value);
                OnPropertyChanged("Min");
            }
        }

        public double? Max
        {
            get
            {
                return Get<double?>(MaxFieldIndex); ;
            }
            set
            {
                Set<double?>(MaxFieldIndex, value);
                OnPropertyChanged("Max");
            }
        }

        public double? DefaultValue
        {
            get
            {
                return Get<double?>(DefaultValueFieldIndex); ;
            }
            set
            {
                Set<double?>(DefaultValueFieldIndex, value);
                OnPropertyChanged("DefaultValue");
            }
        }

        public string Procedure
        {
            get
            {
                return Get<string>(ProcedureFieldIndex); ;
            }
            set
            {
                Set<string>(ProcedureFieldIndex, value);
                OnPropertyChanged("Procedure");
            }
        }

        /// <summary>
        /// Scope must be set; Global (3) additionally requires a Group other than Undefined.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_Parameter_Scope_Empty")]
        public int? Scope
        {
            get
            {
                return Get<int?>(ScopeFieldIndex); ;
            }
            set
            {
                Set<int?>(ScopeFieldIndex, value);
                OnPropertyChanged("Scope");
            }
        }

        public bool IsTime
        {
            get
            {
                return Get<bool>(IsTimeFieldIndex);
            }
            set
            {
                Set<bool>(IsTimeFieldIndex, value);
                OnPropertyChanged("IsTime");
            }
        }

        public bool IsBaseParameter
        {
            get
            {
                return Get<bool>(IsBaseParameterFieldIndex);
            }
            set
            {
                Set<bool>(IsBaseParameterFieldIndex, value);
                OnPropertyChanged("IsBaseParameter");
            }
        }

        public string Message
        {
            get
            {
                return Get<string>(MessageFieldIndex); ;
            }
            set
            {
                Set<string>(MessageFieldIndex, value);
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Compared as an int with ParameterGroup members; 0 is Undefined and fails validation for
        /// global-scope parameters.
        /// </summary>
        public int Group
        {
            get
            {
                return Get<int>(GroupFieldIndex);
            }
            set
            {
                Set<int>(GroupFieldIndex, value);
                OnPropertyChanged("Group");
            }
        }

        public string Notes
        {
            get
            {
                return Get<string>(NotesFieldIndex); ;
            }
            set
            {
                Set<string>(NotesFieldIndex, value);
                OnPropertyChanged("Notes");
            }
        }

        public bool IsHidden
        {
            get
            {
                return Get<bool>(IsHiddenFieldIndex);
            }
            set
            {
                Set<bool>(IsHiddenFieldIndex, value);
                OnPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Builds a new ObservableCollection on every read by casting each element of the
        /// Enumerators field, so adding to or removing from the returned collection leaves the
        /// parameter unchanged; use the add and remove methods instead. An element of another type
        /// throws InvalidCastException here.
        /// </summary>
        public ICollection<ParameterEnumerator> Enumerators
        {
            get
            {
                var items = new ObservableCollection<ParameterEnumerator>();
                foreach (var item in GetElements("Enumerators"))
                {
                    items.Add((ParameterEnumerator)item);
                }
                return items;
            }
        }

        /// <summary>
        /// Plain auto-property outside the field store: it raises no change notification and is not
        /// reached by Get or Set.
        /// </summary>
        public bool IsCopy { get; set; }
        
        #endregion

        /// <summary>
        /// A parameter outside any document (the system parameter lists of DutyParameters).
        /// </summary>
        public Parameter()
            : base(GL.Model.ParameterType, 0)
        {
        }

        /// <summary>
        /// Passes the schema and the given id to the base; the parameterless constructor does the
        /// same with id 0.
        /// </summary>
        public Parameter(int id)
            : base(GL.Model.ParameterType, id)
        {
        }
        
        /// <summary>
        /// Creates the entity within the given domain world instead of by id.
        /// </summary>
        public Parameter(IDomainWorld world)
            : base(world, GL.Model.ParameterType)
        {
        }
        
        /// <summary>
        /// Creation addresses the field by name, while add and remove use EnumeratorsFieldIndex;
        /// both reach the same field because the static constructor resolved the index from that
        /// name.
        /// </summary>
        public ParameterEnumerator CreateParameterEnumerator()
        {
            return (ParameterEnumerator)CreateElement("Enumerators");
        }

        public void AddParameterEnumerator(ParameterEnumerator parameterEnumerator)
        {
            AddElement(EnumeratorsFieldIndex, parameterEnumerator);
        }

        /// <summary>
        /// Returns what RemoveElement reports, so false means the enumerator was not removed.
        /// </summary>
        public bool RemoveParameterEnumerator(ParameterEnumerator parameterEnumerator)
        {
            return RemoveElement(EnumeratorsFieldIndex, parameterEnumerator);
        }

        #region Validation

        /// <summary>
        /// Runs alongside the attribute validators and only appends results, each naming the
        /// property it concerns; it never clears earlier results or stops at the first failure.
        /// </summary>
        [SelfValidation]
        public void Validate(ValidationResults results)
        {
            // Starts true so the loop can only clear it; with a null or empty name the loop body
            // never runs, and the all-digits result is added as well. Example: "12" stays true and
            // fails, while "a12" turns false at the first character.
            bool allDigits = true;

            foreach(char c in this.Name ?? string.Empty) 
                allDigits &= char.IsDigit(c);

            if (allDigits)
                results.AddResult(new ValidationResult("Domain_Parameter_Name_AllDigits", this, "Name", null, null));

            if (!this.IsBaseParameter && string.IsNullOrEmpty(this.Title))
                results.AddResult(new ValidationResult("Domain_Parameter_Title_Empty", this, "Title", null, null));

            // Comparisons on nullable doubles are false when either side is null, so the explicit
            // null tests only restate that. Example: Min 5 with Max 3 reports MinMaxError on Min,
            // and Min 5 with Max unset reports nothing.
            if (this.Min > this.Max && this.Min != null && this.Max != null)
                results.AddResult(new ValidationResult("Domain_Parameter_MinMaxError", this, "Min", null, null));

            // Example: DefaultValue 10 with Min 0 and Max 8 passes this check but fails the next
            // one, reporting DefaultMaxError on DefaultValue.
            if (this.DefaultValue < this.Min && this.DefaultValue != null && this.Min != null)
                results.AddResult(new ValidationResult("Domain_Parameter_DefaultMinError", this, "DefaultValue", null, null));

            if (this.DefaultValue > this.Max && this.DefaultValue != null && this.Max != null)
                results.AddResult(new ValidationResult("Domain_Parameter_DefaultMaxError", this, "DefaultValue", null, null));

            // UseType is an int?, so an unset UseType never equals 3 and skips this check.
            if (this.UseType == (int)ParameterUseType.Validation && String.IsNullOrEmpty(this.Message))
                results.AddResult(new ValidationResult("Domain_Parameter_Message_Empty", this, "Message", null, null));

            // Both conditions must hold: Scope 3 (Global) with Group 0 (Undefined) fails, and any
            // other scope accepts Undefined.
            if (this.Scope == (int)ParameterScope.Global && this.Group == (int)ParameterGroup.Undefined)
                results.AddResult(new ValidationResult("Domain_Parameter_Group_Empty", this, "Group", null, null));

            // The value 1 is also ParameterUseType.List, so list parameters get the same dimension
            // checks.
            if (this.UseType == (int)ParameterUseType.Value)
            {
                // A DimensionParameter makes a fixed Dimension unnecessary.
                if (this.DimensionParameter == null && this.Dimension == null)
                    results.AddResult(new ValidationResult("Domain_Parameter_Dimension_Empty", this, "Dimension", null, null));

                // A null Dimension makes the lifted comparison false, so an unset dimension yields
                // only the Empty result above, while a Dimension of 0 or -2 yields RangeError.
                if (this.DimensionParameter == null && this.Dimension < 1)
                    results.AddResult(new ValidationResult("Domain_Parameter_Dimension_RangeError", this, "Dimension", null, null));
           }
        }

        #endregion
    }
}
