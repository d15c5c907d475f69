/*
 * Base for field types whose values point to elements of another entity type, exposed as RefType.
 * Subclasses decide the CLR type, the default and whether the shape is element, collection or
 * list, and an optional Picker supplies candidate elements.
 */
using System;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public abstract class FTReference : IFieldType, IReference
	{
		IEntityType _fields;
		bool _isChild;
		IReferencePicker _picker;

		public FTReference(IEntityType fields, string flags)
		{
			_fields = fields;
			_isChild = false;
			_picker = null;

			// Flags are searched as substrings: "c+" sets IsChild and "c-" clears it, and "c-"
			// wins when both appear because it is checked second; a null flags string throws.
			if (flags.IndexOf("c+") >= 0)
				_isChild = true;
			if (flags.IndexOf("c-") >= 0)
				_isChild = false;
		}

		public FTReference(IEntityType fields)
            : this(fields, "c-")
		{
		}

		public IEntityType RefType
		{
			get { return _fields; }
		}

		public bool IsChild
		{
			get { return _isChild; }
		}

		public IReferencePicker Picker
		{
			get { return _picker; }
			set { _picker = value; }
		}

		public abstract Type Type { get; }

		public abstract object Default { get; }

		public virtual string Name
		{
			get { return "reference"; }
		}

		public bool IsReference
		{
			get { return true; }
		}

		public bool IsEnum
		{
			get { return false; }
		}

		public abstract bool IsElement { get; }

		public abstract bool IsCollection { get; }

		public abstract bool IsList { get; }

		#region IFieldType Members

		/// <summary>
		/// Accepts any value unless a subclass overrides it.
		/// </summary>
		public virtual void Validate(object value)
		{
		}

		#endregion
	}
}
