namespace Dradetro.FieldValues
{
	/// <summary>
	/// One item of an enumeration.
	/// </summary>
	public interface IEnumItem
	{
		int Value { get; }
		string Name { get; }
		string Label { get; }
		string LabelKey { get; }
	}
}
