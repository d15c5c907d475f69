using System;
using System.Collections.Generic;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// Summary description for ElementType.
	/// </summary>
	[Serializable()]
	public class ElementType : EntityType, IElementType
	{
		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="name">The element type name.</param>
		/// <param name="label">The element type label.</param>
		/// <param name="pluralLabel">The element type plural label.</param>
		/// <param name="baseType">The base element type.</param>
		public ElementType(string name, string label, string pluralLabel, IElementType baseType)
		{
			_name = name;
			_label = label;
			_pluralLabel = pluralLabel;
			_baseType = baseType;
			// Fields from the base type are added first, so inherited fields come before any
			// fields this type adds later.
			if (baseType != null)
				foreach (IField field in baseType.Fields)
					base.AddField(field);
            // New types start out persistent; IsHomeType stays at its default of false.
            IsPersistent = true;
		}

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="name">The element type name.</param>
		/// <param name="label">The element type label.</param>
		/// <param name="pluralLabel">The element type plural label.</param>
		public ElementType(string name, string label, string pluralLabel)
			: this(name, label, pluralLabel, null)
		{}

		private IElementType _baseType;
		private string _label;
		private string _name;
		private string _pluralLabel;

		/// <summary>
		/// The element type name.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// The element type label.
		/// </summary>
		public string Label
		{
			get { return _label; }
		}

		/// <summary>
		/// The element type plural label.
		/// </summary>
		public string PluralLabel
		{
			get { return _pluralLabel; }
		}

		/// <summary>
		/// True if the element type is persistent or false otherwise.
		/// Is true by default.
		/// </summary>
		public bool IsPersistent { get; set; }

		/// <summary>
		/// True if the element type is home type or false otherwise.
		/// Is false by default.
		/// </summary>
		public bool IsHomeType { get; set; }

		/// <summary>
		/// The number of state fields.
		/// </summary>
		public int StateFieldCount {
			get {
				int count = 0;
				foreach(IField @field in Fields)
					if(@field.IsStatefull) {
						count++;
					}
				return count;
			}
		}

		/// <summary>
		/// BaseType.
		/// </summary>
		public IElementType BaseType {
			get { return _baseType; }
		}

		/// <summary>
		/// Verify if this element inherits from a super type.
		/// </summary>
		/// <param name="superType">The super type.</param>
		/// <returns>True if this element inherits from the super type and False otherwise.</returns>
		public bool Inherits(IElementType superType) {
			if (_baseType == null)
				return false;
			// Compares by name and walks up the base chain. A type does not inherit from itself
			// unless a base type has the same name.
			return _baseType.Name == superType.Name ||_baseType.Inherits(superType);
		}

		/// <summary>
		/// Gets the reference indexes.
		/// </summary>
		/// <returns>
		/// The reference indexes.
		/// </returns>
		public IEnumerable<int> GetReferenceIndexes()
		{
			for (int index = 0; index < FieldCount; index++)
			{
				// Yields, in ascending order, the index of each field whose type is a reference.
				if(GetField(index).FieldType.IsReference)
				{
					yield return index;
				}
			}
		}

		/// <summary>
		/// Gets the collection indexes.
		/// </summary>
		/// <returns>
		/// The collection indexes.
		/// </returns>
		public IEnumerable<int> GetCollectionIndexes() {
			foreach (int index in this.GetReferenceIndexes()) {
				// Assumes every reference field type implements IReference, because the cast
				// throws otherwise.
				IReference fieldType = (IReference)GetField(index).FieldType;
				// Lists are left out here, because GetListIndexes returns them separately.
				if (fieldType.IsCollection && !fieldType.IsList) {
					yield return index;
				}
			}
		}

		/// <summary>
		/// Gets the list indexes.
		/// </summary>
		/// <returns>
		/// The list indexes.
		/// </returns>
		public IEnumerable<int> GetListIndexes() {
			foreach (int index in this.GetReferenceIndexes()) {
				if(((IReference)GetField(index).FieldType).IsList) {
					yield return index;
				}
			}
		}
	}
}
