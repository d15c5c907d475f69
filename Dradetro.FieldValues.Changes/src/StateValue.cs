using System;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
    /// <summary>
    /// A holder for a value that keeps track of whether it has changed or not.
    /// </summary>
    [Serializable]
    public class StateValue : IChangeable
    {
        // Current value.
        private object _value;

        // Flag indicating whether the value has changed or not.
        private bool _isChanged;

        // Old value.
        private object _oldValue;

        /// <summary>
        /// Initialize an instance (previous value is null).
        /// </summary>
        public
        StateValue()
            : this(null)
        {
        }

        /// <summary>
        /// Initialize an instance.
        /// </summary>
        public
        StateValue(object value)
        {
            // A fresh holder has no pending change, so the constructor value counts as confirmed.
            _isChanged = false;
            _value = value;
            _oldValue = null;
        }

        /// <summary>
        /// Determines whether the value has been changed.
        /// </summary>
        /// <returns/>
        public bool
        IsChanged()
        {
            return _isChanged;
        }

        /// <summary>
        /// Generic <c>Get</c> method.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <returns/>
        public T
        Get<T>()
        {
            // The cast throws when T does not match the stored type; a null value with a
            // value-type T also throws.
            return (T)_value;
        }

        /// <summary>
        /// Generic method for retrieving the part of the current state that has been changed.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <returns/>
        /// <exception cref="FVException"/>
        public T
        GetOld<T>()
        {
            if (!_isChanged)
            {
                // The old value exists only while a change is pending; after a confirm or cancel
                // it is stale, so reading it is refused.
                throw new FVException();
            }

            return (T)_oldValue;
        }

        /// <summary>
        /// Generic method for setting the value and updating all internal values needed for
        /// recording changes.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="value">Value to set to.</param>
        public void
        Set<T>(T value)
        {
            if (!_isChanged)
            {
                // Only the first Set after a confirm or cancel captures the old value, so repeated
                // sets keep the value from before the whole edit; set 1 then 2 then 3 from 0, and
                // cancel restores 0.
                _oldValue = _value;
            }

            _value = value;
            _isChanged = true;
        }

        /// <summary>
        /// Confirm changes in the value.
        /// </summary>
        public void
        ConfirmChanges()
        {
            // Keeps the current value and drops the pending state, so the next Set records this
            // value as the old one.
            _isChanged = false;
        }

        /// <summary>
        /// Cancel changes in the value.
        /// </summary>
        public void
        CancelChanges()
        {
            if (_isChanged)
            {
                // Rolls back to the value captured by the first Set; without a pending change the
                // current value is kept as is.
                _value = _oldValue;
                _isChanged = false;
            }
        }

        /// <summary>
        /// Verify changes in the value.
        /// </summary>
        /// <returns/>
        public bool
        VerifyChanges()
        {
            // Always accepts the pending value; no check is made here.
            return true;
        }
    }
}
