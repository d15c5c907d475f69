using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
	/// <summary>
	/// Describes one add or remove on a collection field, identified by its field index.
	/// </summary>
	public interface ICollectionChange {
		/// <summary>
		/// The field index.
		/// </summary>
		int FieldIndex { get; }
		/// <summary>
		/// The collection operation.
		/// </summary>
		CollOperation Operation { get; }
		/// <summary>
		/// The element added or removed.
		/// </summary>
		IElement Element { get; }
	}
}
