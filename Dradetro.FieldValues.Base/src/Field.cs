/*
 * Describes one field of an entity: its name, the binding it maps to, its IFieldType, a default
 * value, a display label and translation key, and a set of access and storage flags. The full
 * constructor sets the flag defaults and then applies a compact flag string. Every other
 * constructor chains into it, filling the binding with the name, the default with the field type's
 * Default, or the flags with the empty string. After construction the flags stay writable through
 * properties, while name, label, type and default are read-only.
 */
using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Field definition.
    /// </summary>
    [Serializable]
    public class Field : IField
    {
        private string          _name;
        private string          _label;
        private string          _labelKey;
        private IFieldType      _fieldType;
        private object          _default;
        private bool            _allowRead;
        private bool            _allowWrite;
        private bool            _isPersistent;
        private bool            _allowNull;
        private bool            _isStatefull;
        private bool            _isKeyField;
        /// <summary>
        /// Constructors that take no binding pass the field name here.
        /// </summary>
        private string          _binding;


        public Field ( string name, string binding, IFieldType fieldType, 
                       string flags, object defaultValue, string label, string labelKey )
        {
            _name        = name;
            _labelKey    = labelKey;
            _binding     = binding;
            _fieldType   = fieldType;
            _label       = label;
            _default     = defaultValue;
            // Before parsing, the field is readable, writable, persistent and stateful, is not a
            // key, and does not allow null. An empty flags string keeps all of these.
            _allowRead   = true;
            _allowWrite  = true;
            _isPersistent= true;
            _isStatefull = true;
            _isKeyField  = false;
            _allowNull   = false;

            // r+ r- w+ w- p+ p- s+ s- k+ k- n+ n-
            if ( flags.IndexOf( "r+" ) >= 0 )
                _allowRead = true;
            // Each minus form is tested after its plus form, so a string holding both, such as
            // "r+r-", ends with the flag off. Matching is a plain substring search, so order and
            // separators don't matter: "w- n+" clears AllowWrite and sets AllowNull. A null flags
            // string throws NullReferenceException.
            if ( flags.IndexOf( "r-" ) >= 0 )
                _allowRead = false;
            
            if ( flags.IndexOf( "w+" ) >= 0 )
                _allowWrite = true;
            if ( flags.IndexOf( "w-" ) >= 0 )
                _allowWrite = false;
            
            if ( flags.IndexOf( "p+" ) >= 0 )
                _isPersistent = true;
            if ( flags.IndexOf( "p-" ) >= 0 )
                _isPersistent = false;

            if ( flags.IndexOf( "s+" ) >= 0 )
                _isStatefull = true;
            if ( flags.IndexOf( "s-" ) >= 0 )
                _isStatefull = false;

            if ( flags.IndexOf( "k+" ) >= 0 )
                _isKeyField = true;
            if ( flags.IndexOf( "k-" ) >= 0 )
                _isKeyField = false;

            if ( flags.IndexOf( "n+" ) >= 0 )
                _allowNull = true;
            if ( flags.IndexOf( "n-" ) >= 0 )
                _allowNull = false;
        }


        /// <summary>
        /// Uses the name as the binding.
        /// </summary>
        public Field ( string name, IFieldType fieldType, 
                       string flags, object defaultValue, string label, string labelKey )
            : this ( name, name, fieldType, flags, defaultValue, label, labelKey )
        {
        }


        /// <summary>
        /// fieldType.Default is read once here, so a null fieldType throws NullReferenceException,
        /// and the field keeps whatever default the type reported at that moment.
        /// </summary>
        public Field ( string name, string binding, IFieldType fieldType, 
                       string flags, string label, string labelKey )
            :this ( name, binding, fieldType, flags, fieldType.Default, label, labelKey )
        {
        }


        public Field ( string name, IFieldType fieldType, 
                       string flags, string label, string labelKey )
            : this ( name, fieldType, flags, fieldType.Default, label, labelKey )
        {
        }


        /// <summary>
        /// Passes an empty flags string, so every flag keeps its default.
        /// </summary>
        public Field ( string name, string binding, IFieldType fieldType, 
                       string label, string labelKey )
            : this ( name, binding, fieldType, "", label, labelKey )
        {
        }


        public Field ( string name, IFieldType fieldType, 
                       string label, string labelKey )
            : this ( name, fieldType, "", label, labelKey )
        {
        }
        

        #region "IField"
        public string Name   => _name;

        public string Label  => _label;

        public string LabelKey  => _labelKey;

        public IFieldType FieldType  => _fieldType;

        /// <summary>
        /// Holds either the value given to the constructor or the field type's Default captured
        /// during construction.
        /// </summary>
        public object Default  => _default;

        /// <summary>
        /// These setters let callers change a parsed flag after construction, and nothing in this
        /// class checks them against the original flags string.
        /// </summary>
        public bool AllowRead
        {
            get 
            { 
                return _allowRead;
            }
            set
            {
                _allowRead = value;
            }
        }

        public bool AllowWrite
        {
            get 
            { 
                return _allowWrite;
            }
            set
            {
                _allowWrite = value;
            }
        }

        public bool IsPersistent
        {
            get 
            { 
                return _isPersistent;
            }
            set
            {
                _isPersistent = value;
            }
        }

        public bool IsStatefull
        {
            get 
            { 
                return _isStatefull;
            }
            set
            {
                _isStatefull = value;
            }
        }

        public bool AllowNull
        {
            get 
            { 
                return _allowNull;
            }
            set
            {
                _allowNull = value;
            }
        }

        public bool IsKeyField
        {
            get 
            { 
                return _isKeyField;
            }
            set
            {
                _isKeyField = value;
            }
        }

        public string Binding
        {
            get 
            { 
                return _binding;
            }
            set
            {
                _binding = value;
            }
        }

        #endregion
    }
}
