namespace Dradetro.FieldValues
{
	/// <summary>
	/// Field definition: name, type, label and access flags.
	/// </summary>
	public interface IField
	{
		string Name { get; }
		string Label { get; }
		string LabelKey { get; }
		IFieldType FieldType { get; }
		object Default { get; }
		bool AllowRead { get; }
		bool AllowWrite { get; }
		bool IsPersistent { get; }
		bool IsStatefull { get; }
		bool AllowNull { get; }
		bool IsKeyField { get; }
		string Binding { get; }
	}
}
