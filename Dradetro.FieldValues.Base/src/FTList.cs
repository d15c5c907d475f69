/*
 * Collection field type whose values are ordered lists: Type is IList and IsList is true, while
 * the default of null and the flag handling come from FTCollection and FTReference.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	[Serializable]
	public class FTList : FTCollection
	{
		public FTList(IEntityType fields, string flags)
            : base(fields, flags)
		{
		}

		public FTList(IEntityType fields)
            : base(fields)
		{
		}

		#region IFieldType Members

		public override string Name
		{
			get { return "list"; }
		}

		public override Type Type
		{
			get { return typeof(System.Collections.IList); }
		}

		public override bool IsList
		{
			get { return true; }
		}
		#endregion
	}
}
