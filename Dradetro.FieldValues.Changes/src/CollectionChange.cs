/*
 * Records one change to a collection field: the field index, the operation and the element
 * involved, all fixed at construction.
 */
namespace Dradetro.FieldValues.Changes
{
	public class CollectionChange : ICollectionChange
	{
		public CollectionChange( int fieldIndex, CollOperation operation, IElement element)
		{
			FieldIndex = fieldIndex;
			Operation = operation;
			Element = element;
		}

		public int FieldIndex { get; private set; }

		public CollOperation Operation { get; private set; }

		public IElement Element { get; private set; }
	}
}
