namespace Dradetro.FieldValues.Changes
{
    /// <summary>
    /// Representation for a reference count change.
    /// </summary>
    public class UndoRedoRefCount
    {
        /// <summary>
        /// The count before the change, restored on undo; NewValue is reapplied on redo.
        /// </summary>
        public int OldValue { get; set; }
        public int NewValue { get; set; }
    }
}
