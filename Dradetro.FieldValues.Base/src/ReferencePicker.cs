/*
 * Supplies the elements that may be picked for a reference field by forwarding to a delegate
 * assigned by the caller.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Base
{
	public class ReferencePicker : IReferencePicker
	{
		public delegate IEnumerable<IFieldValues> GetElementsDelegate(IFieldValues element, string fieldName);

		public GetElementsDelegate GetElementsCallback;

		public ReferencePicker()
		{
		}

		#region IReferencePicker Members

		public virtual IEnumerable<IFieldValues> GetElements(IFieldValues element, string fieldName)
		{
			// Throws NullReferenceException if GetElementsCallback is unassigned, unless a
			// subclass overrides this method.
			return GetElementsCallback(element, fieldName);
		}
		#endregion
	}
}
