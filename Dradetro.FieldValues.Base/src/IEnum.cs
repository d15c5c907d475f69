using System.Collections.Generic;

namespace Dradetro.FieldValues
{
	/// <summary>
	/// Enumeration field type: items looked up by name, by value or by localized label.
	/// </summary>
	public interface IEnum
	{
		IEnumItem GetItem(string name);
		IEnumItem GetItem(System.Windows.ResourceDictionary dictionary, string name);
		IEnumItem GetItem(int value);
		IEnumerable<IEnumItem> EnumItems { get; }
	}
}
