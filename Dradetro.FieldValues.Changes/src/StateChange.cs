namespace Dradetro.FieldValues.Changes
{
    /// <summary>
    /// Record of a state change.
    /// </summary>
    public class StateChange : IStateChange
    {
        /// <summary>
        /// All fields are read-only, so a record cannot change after it is built.
        /// </summary>
        private readonly int _fieldIndex;
        private readonly object _newValue;
        private readonly object _oldValue;

        /// <summary>
        /// Initialize an instance. 
        /// </summary>
        /// <param name="fieldIndex">Field index.</param>
        /// <param name="oldValue">Value prior the change.</param>
        /// <param name="newValue">Value after the change.</param>
        public
        StateChange(int fieldIndex, object oldValue, object newValue)
        {
            _fieldIndex = fieldIndex;
            // Stores the old value before the new one, the reverse of the field order, so undo
            // reads OldValue and redo reads NewValue.
            _oldValue = oldValue;
            _newValue = newValue;
        }

        /// <summary>
        /// Field index.
        /// </summary>
        public int
        FieldIndex{ get { return _fieldIndex; } }

        /// <summary>
        /// Value after the change.
        /// </summary>
        public object
        NewValue{get{return _newValue;}}

        /// <summary>
        /// Value prior the change.
        /// </summary>
        public object
        OldValue{get{return _oldValue;}}
    }
}
