namespace Dradetro.FieldValues
{
	/// <summary>
	/// Numeric field type with an inclusive range.
	/// </summary>
	public interface IFTNum<T>
	{
		T Min { get; }
		T Max { get; }
		bool Verify(T value);
	}
}
