/*
 * Groups the state, collection and list changes recorded under one key; UndoRedoHistory keeps a
 * list of these.
 */
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
    public class ChangeElement
    {
        public string Key { get; set; }
        public List<IStateChange> StateChanges { get; set; }
        public List<ICollectionChange> CollectionChanges { get; set; }
        public List<IListChange> ListChanges { get; set; }

        public
        ChangeElement()
        {
            // All three lists start empty rather than null, so changes can be added straight away.
            StateChanges = new List<IStateChange>();
            CollectionChanges = new List<ICollectionChange>();
            ListChanges = new List<IListChange>();
        }
    }
}
