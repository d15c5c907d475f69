using System.Collections.Generic;

namespace Dradetro.FieldValues
{
	/// <summary>
	/// Gives the records that may be chosen for a reference field of an element.
	/// </summary>
	public interface IReferencePicker
	{
		IEnumerable<IFieldValues> GetElements(IFieldValues element, string fieldName);
	}
}
