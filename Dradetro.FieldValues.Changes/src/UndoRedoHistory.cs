using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    /// <summary>
    /// Data needed for an undo/redo operation.
    /// </summary>
    public class UndoRedoHistory
    {
        /// <summary>
        /// Changed elements and their changes.
        /// </summary>
        public List<ChangeElement> ChangedElements{ get; set; }

        /// <summary>
        /// Creation records about added children inside 'ChangedElements'.
        /// Key = child ID, Value = child.
        /// </summary>
        public Dictionary<string, DomainElement> ChangedChildren{ get; set; }

        /// <summary>
        /// Pointers' reference count changes.
        /// </summary>
        public Dictionary<DomainElement, UndoRedoRefCount> PointersRefCount{ get; set; }
    }
}
