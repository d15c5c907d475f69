/*
 * A domain element that adds a readable text dump and property-change notification to
 * DomainElement. ToString walks the fields of the element type and prints each persistent value,
 * referenced collection or referenced element key, using CollectionToString for collections.
 * Subclasses call OnPropertyChanged from their setters so that bound views hear about edits.
 */
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text;

namespace LanvoLor.Domain
{
    /// <summary>
    /// IsReference = true keeps object identity in data-contract serialization, so an element
    /// reached twice is written once.
    /// </summary>
    [DataContract(Name = "GLElement", Namespace = "LanvoLor.Domain", IsReference = true)]
    [Serializable]
    public class GLElement : DomainElement, INotifyPropertyChanged
    {
        #region CTRs

        public GLElement(IElementType elementType, int id)
            : base(elementType, id) { }

        public GLElement(IDomainWorld world, IElementType elementType)
            : base(world, elementType) { }

        #endregion

        #region Overrides
        /// <summary>
        /// Output starts with the element key on its own line, then one line per field. For
        /// example, key "K" and a field Name holding "Bus" give "K", then "Name: Bus; ".
        /// </summary>
        public override string ToString()
        {       
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(this.GetKey());            

            foreach (Field field in this.ElementType.Fields)
            {   

                if (field.FieldType.IsReference == false)
                {
                    if (field.IsPersistent && this.Get<Object>(field.Name) != null)
                        stringBuilder.AppendFormat("{0}: {1}; ", field.Name, this.Get<Object>(field.Name));
                }
                else
                {
                    if (field.IsPersistent && this.GetElements(field.Name) != null)
                    {
                        // Reference fields that are not single elements print as a collection with
                        // one item per line. Single references print only the key of the
                        // referenced element, and nothing when it is null.
                        if (((IReference)field.FieldType).IsElement == false)
                            stringBuilder.AppendFormat("{0}: {1}; ", field.Name, CollectionToString(this.GetElements(field.Name)));
                        else
                        {
                            if (this.GetElement(field.Name) != null)
                                stringBuilder.AppendFormat("{0}: {1}; ", field.Name, ((GLElement)this.GetElement(field.Name)).GetKey());
                        }
                    }
                }
                // A line break is added for every field, even one that printed nothing, so a
                // skipped field shows as an empty line.
                stringBuilder.AppendLine(string.Empty);
            }

            return stringBuilder.ToString();
        }

        private static string CollectionToString(IEnumerable collection)
        {
            var stringBuilder = new StringBuilder();
            foreach (var item in collection)
                stringBuilder.AppendLine(string.Format("{0}", item));
            return stringBuilder.ToString();
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Raise PropertyChange

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means that a subscriber removed between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            Type myType = this.GetType();
            if (myType.GetProperty(propertyName) == null)
                throw new ArgumentException("Property not found.", propertyName);
        }
        #endregion
    }
}
