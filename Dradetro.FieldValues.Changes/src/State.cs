using System;
using System.Collections;
using System.Collections.Generic;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// Summary description for State.
	/// </summary>
	[Serializable()]
	public class State : IState, IChangeable
	{
		/// <summary>
		/// Set by any successful Set and cleared only by ConfirmChanges or CancelChanges, so it
		/// says whether a field was written, not whether a value now differs.
		/// </summary>
		internal bool _isChanged;

		/// <summary>
		/// Create a new instance of this class.
		/// </summary>
		/// <param name="fields">The data's fields.</param>
		public State(IEntityType fields)
		{
			Fields = fields;
			// One slot per field, in field index order, so the field index doubles as the array
			// index. Fields that are not statefull keep a null slot.
			StateValues = new StateValue[fields.FieldCount];
			for (int i = 0; i < StateValues.Length; i++) {
				IField field = Fields.GetField(i);
				StateValues[i] = field.IsStatefull ? new StateValue(field.Default) : null;
			}
		}

		#region IState Members

		/// <summary>
		/// The data's fields.
		/// </summary>
		public IEntityType Fields { get; private set; }

		/// <summary>
		/// The state's values.
		/// </summary>
		public StateValue[] StateValues { get; private set; }

		/// <summary>
		/// Get the value for the informed field of this object data.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns>An object instance with the value for this field.</returns>
		public T Get<T>(string fieldName)
		{
			return Get<T>(Fields.GetIndex(fieldName));
		}

		/// <summary>
		/// Get the value for the informed field of this object data.
		/// </summary>
		/// <param name="fieldIndex">The field index.</param>
		/// <returns>An object instance with the value for this field.</returns>
		public T Get<T>(int fieldIndex)
		{
			// A field that is not statefull has a null slot here, so reading it throws a
			// NullReferenceException rather than returning a default.
			return StateValues[fieldIndex].Get<T>();
		}

		/// <summary>
		/// Set the value for the informed field on this object data.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		public void Set<T>(string fieldName, T value)
		{
			Set<T>(Fields.GetIndex(fieldName), value);
		}

		/// <summary>
		/// Set the value for the informed field on this object data.
		/// </summary>
		/// <param name="fieldIndex">The field index.</param>
		public void Set<T>(int fieldIndex, T value)
		{
			IField field = Fields.GetField(fieldIndex);
			// The null check runs before the type validation, so a null on a field that does not
			// allow null gets the NullNotAllowed message.
			if (value == null && !field.AllowNull)
				throw new FVException(string.Format(Resource.NullNotAllowed, field.Name));
			field.FieldType.Validate(value);
			// The value is stored only after both checks pass, so a rejected value leaves the
			// field and the dirty flag as they were.
			StateValues[fieldIndex].Set(value);
			_isChanged = true;
		}

		/// <summary>
		/// Verify if this state is dirty, that is, some value has changed.
		/// </summary>
		/// <returns>true if this state is dirty.</returns>
		public bool IsChanged() {
			return _isChanged;
		}

		/// <summary>
		/// Verify if the informed field is dirty, that is, if it has changed.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns>true if the field has changed.</returns>
		public bool IsChanged(string fieldName) {
			return IsChanged(Fields.GetIndex(fieldName));
		}

		/// <summary>
		/// Verify if the informed field is dirty, that is, if it has changed.
		/// </summary>
		/// <param name="fieldIndex">The field index.</param>
		/// <returns>true if the field has changed.</returns>
		public bool IsChanged(int fieldIndex) {
			return StateValues[fieldIndex].IsChanged();
		}

		/// <summary>
		/// Get the old value for the informed field if this data.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns>An object instance with the old value for this field.</returns>
		public T GetOld<T>(string fieldName)
		{
			return GetOld<T>(Fields.GetIndex(fieldName));
		}

		/// <summary>
		/// Get the old value for the informed field if this data.
		/// </summary>
		/// <param name="fieldIndex">The field index.</param>
		/// <returns>An object instance with the old value for this field.</returns>
		public T GetOld<T>(int fieldIndex)
		{
			return StateValues[fieldIndex].GetOld<T>();
		}

		/// <summary>
		/// Confirm the changes of this state.
		/// </summary>
		public void ConfirmChanges() {
			// With no Set since the last confirm or cancel, the per-field values are left alone.
			if ( ! _isChanged)
				return;
			foreach (StateValue state in StateValues)
				if (state != null)
					state.ConfirmChanges();
			_isChanged = false;
		}

		/// <summary>
		/// Cancel the changes of this state.
		/// </summary>
		public void CancelChanges() {
			if ( ! _isChanged)
				return;
			foreach (StateValue state in StateValues)
				if (state != null)
					state.CancelChanges();
			_isChanged = false;
		}

		/// <summary>
		/// No conflict checks are made at this level; this always reports the changes as legal.
		/// </summary>
		public bool VerifyChanges() {
			return true;
		}

		/// <summary>
		/// Get a list of all values.
		/// </summary>
		/// <returns>A new list of all elements of this object data.</returns>
		public IList GetValues()
		{
			// Keeps one entry per field, null for fields without state, so list positions line up
			// with field indexes.
			List<object> values = new List<object>();
			foreach (StateValue state in StateValues) {
				if (state != null)
					values.Add(state.Get<object>());
				else
					values.Add(null);
			}
			return values;
		}

		/// <summary>
		/// Get a list of fields changes.
		/// </summary>
		/// <returns>A list of fields changes.</returns>
		public IEnumerable<IStateChange> GetChanges() {
			List<IStateChange> changes = new List<IStateChange>();
			// Each entry records the field index with its old and new value. For example, a single
			// change to field 2 from 5 to 7 gives one entry (2, 5, 7).
			for (int i = 0; i < Fields.FieldCount; i++) {
				StateValue stateValue = StateValues[i];
				if (stateValue != null && stateValue.IsChanged()) {
					changes.Add(new StateChange(i, stateValue.GetOld<object>(), stateValue.Get<object>()));
				}
			}
			return changes;
		}

		/// <summary>
		/// Get how many fields has changed.
		/// </summary>
		/// <returns>How many fields has changed.</returns>
		public int CountChanges() {
			int count = 0;
			foreach (StateValue stateValue in StateValues) {
				if (stateValue != null && stateValue.IsChanged()) {
					count++;
				}
			}
			return count;
		}

		#endregion
	}
}
