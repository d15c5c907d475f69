/*
 * Reference field type whose value is an unordered collection of elements of the referenced entity
 * type, with a default of null.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTCollection : FTReference
	{
		/// <summary>
		/// The flags go to FTReference, where "c+" marks the referenced elements as children.
		/// </summary>
		public FTCollection(IEntityType fields, string flags)
            : base(fields, flags)
		{
		}

		public FTCollection(IEntityType fields)
            : base(fields)
		{
		}

		#region IFieldType Members

		public override string Name
		{
			get { return "collection"; }
		}

		public override Type Type
		{
			get { return typeof(System.Collections.ICollection); }
		}

		public override object Default
		{
			get { return null; }
		}

		public override bool IsElement
		{
			get { return false; }
		}

		public override bool IsCollection
		{
			get { return true; }
		}

		public override bool IsList
		{
			get { return false; }
		}
		#endregion
	}
}
