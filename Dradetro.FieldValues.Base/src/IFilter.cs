namespace Dradetro.FieldValues.Base
{
	/// <summary>
	/// Filter over records: Verify tells whether a record passes.
	/// </summary>
	public interface IFilter
	{
		bool Verify(IFieldValues element);
	}
}
