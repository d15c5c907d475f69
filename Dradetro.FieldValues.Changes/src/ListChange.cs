namespace Dradetro.FieldValues.Changes
{
    /// <summary>
    /// Record for a change in list's structure.
    /// </summary>
    public class ListChange : IListChange
    {
        /// <summary>
        /// Initialize an instance.
        /// </summary>
        /// <param name="fieldIndex">Field index.</param>
        /// <param name="operation">Operation.</param>
        /// <param name="element">Element.</param>
        /// <param name="position">Position inside the list after the change.</param>
        public ListChange(int fieldIndex, ListOperation operation, IElement element, int position)
        {
            // The field index picks which list field of the owning element was changed.
            this.FieldIndex = fieldIndex;
            // The operation decides whether undo removes the element or puts it back at Position.
            this.Operation = operation;
            this.Element = element;
            // Holds the index after the change; for an insert that is where the element now sits.
            this.Position = position;
        }

        /// <summary>
        /// Field index.
        /// </summary>
        public int FieldIndex { get; private set; }

        /// <summary>
        /// Operation performed on the list.
        /// </summary>
        public ListOperation Operation { get; private set; }

        /// <summary>
        /// Element being inserted, removed, or retrieved.
        /// </summary>
        public IElement Element { get; private set; }

        /// <summary>
        /// Position inside the list after the change.
        /// </summary>
        public int Position { get; private set; }
    }
}
