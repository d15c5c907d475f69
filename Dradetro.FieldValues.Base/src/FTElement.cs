using System;

namespace Dradetro.FieldValues.Base
{
    /// <summary>
    /// Binds a reference field to an element.
    /// </summary>
    [Serializable]
    public class FTElement : FTReference
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fields">structure of the element</param>
        public FTElement ( IEntityType fields, string flags )
            : base ( fields, flags )
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fields">structure of the element</param>
        public FTElement ( IEntityType fields )
            : base ( fields )
        {
        }


        #region "IFieldType"
        /// <summary>
        /// Returns the .NET type used as a placeholder for the field type.
        /// </summary>
        public override Type Type
        {
            get 
            { 
                // The element's value is one record as IFieldValues, not the .NET type of one of
                // its fields.
                return typeof( IFieldValues );
            }
        }


        /// <summary>
        /// Default value of the field type.
        /// </summary>
        public override object Default
        {
            get 
            { 
                // No record is created as a default, so a new field of this type holds null until
                // one is assigned.
                return null;
            }
        }


        /// <summary>
        /// If the field is an element.
        /// </summary>
        public override bool IsElement
        {
            get 
            { 
                // An element points to exactly one record; these flags keep it apart from the
                // collection and list kinds of reference.
                return true;
            }
        }


        /// <summary>
        /// If the field is a collection.
        /// </summary>
        public override bool IsCollection
        {
            get 
            { 
                return false;
            }
        }


        /// <summary>
        /// If the field is a list.
        /// </summary>
        public override bool IsList
        {
            get 
            { 
                return false;
            }
        }
        #endregion //IFieldType
    }
}
