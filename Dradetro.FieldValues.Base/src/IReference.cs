namespace Dradetro.FieldValues
{
	/// <summary>
	/// Field type that points to records of another entity type: one element, a collection or a
	/// list.
	/// </summary>
	public interface IReference
	{
		IEntityType RefType { get; }
		bool IsChild { get; }
		IReferencePicker Picker { get; set; }
		bool IsElement { get; }
		bool IsCollection { get; }
		bool IsList { get; }
	}
}
