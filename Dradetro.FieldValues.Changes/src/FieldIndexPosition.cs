namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// This class keep the informations for field index and position for list fields
	/// </summary>
	public class FieldIndexPosition
	{
		/// <summary>
		/// Gets or sets the field index for the element list field.
		/// </summary>
		public int FieldIndex { get; set; }

		/// <summary>
		/// Gets or sets the added or removed element position.
		/// </summary>
		public int Position { get; set; }

		/// <summary>
		/// Constructor of a new FieldIndexPosition.
		/// </summary>
		public FieldIndexPosition()
		{
		}
	}
}
