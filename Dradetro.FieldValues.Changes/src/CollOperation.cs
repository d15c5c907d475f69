namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// An enumeration for collection operations.
	/// </summary>
	public enum CollOperation
	{
		/// <summary>
		/// Add operation.
		/// </summary>
		Add,
		/// <summary>
		/// Remove operation.
		/// </summary>
		Remove
	}
}
