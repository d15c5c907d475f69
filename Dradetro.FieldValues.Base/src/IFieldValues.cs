namespace Dradetro.FieldValues
{
	/// <summary>
	/// A record whose field values are read and written by field name (or dotted path) or by the
	/// field's index in its entity type.
	/// </summary>
	public interface IFieldValues
	{
		T Get<T>(string fieldName);
		T Get<T>(int fieldIndex);
		void Set<T>(string fieldName, T value);
		void Set<T>(int fieldIndex, T value);
	}
}
