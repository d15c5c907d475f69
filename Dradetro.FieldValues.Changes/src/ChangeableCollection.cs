using System;
using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// Adds the IChangeable interface to a collection.
	/// Summary description for ChangeableCollection.
	/// </summary>
	public class ChangeableCollection<T> : ICollection<T>, IChangeable
	{
		/// <summary>
		/// Create or use an existent list.
		/// </summary>
		/// <param name="coll">The list.</param>
		public ChangeableCollection(ICollection<T> coll) {
			this._coll = coll;
			_isChanged = false;
			_added = null;
			_removed = null;
		}

		/// <summary>
		/// Create a new instance of a list that don't use an existent one.
		/// </summary>
		public ChangeableCollection()
			: this(new List<T>())
		{}

		private readonly ICollection<T> _coll;
		private bool _isChanged;
		/// <summary>
		/// Keyed by the item itself, or by a fresh key for a null or repeated item, so every
		/// addition or removal is tracked.
		/// </summary>
		private Dictionary<object, T> _added;
		private Dictionary<object, T> _removed;

		/// <summary>
		/// Get the added values.
		/// </summary>
		public ICollection<T> Added {
			get { return _added.Values; }
		}

		/// <summary>
		/// Get the removed values.
		/// </summary>
		public ICollection<T> Removed {
			get { return _removed.Values; }
		}

		private void StartChanges() {
			if (_isChanged)
				return;
			_added = new Dictionary<object, T>();
			_removed = new Dictionary<object, T>();
			_isChanged = true;
		}

		private static void Track(Dictionary<object, T> changes, T item) {
			if (item == null || changes.ContainsKey(item))
				changes.Add(new object(), item);
			else
				changes.Add(item, item);
		}

		private static bool Untrack(Dictionary<object, T> changes, T item) {
			if (item != null && changes.Remove(item))
				return true;
			foreach (KeyValuePair<object, T> pair in changes) {
				if (EqualityComparer<T>.Default.Equals(pair.Value, item)) {
					changes.Remove(pair.Key);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Add a new element to this collection.
		/// </summary>
		/// <param name="item">The element.</param>
		public void Add(T item) {
			StartChanges();
			_coll.Add(item);
			// Re-adding an item removed in this pending change cancels one removal of it.
			if (!Untrack(_removed, item))
				Track(_added, item);
		}

		/// <summary>
		/// Clear all elements from this collection.
		/// </summary>
		public void Clear() {
			StartChanges();
			// Removes from a snapshot copy, because Remove changes the inner collection.
			foreach (T element in new List<T>(_coll))
				Remove(element);
		}

		/// <summary>
		/// Verify if the collection contains the informed element or not.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>Ture if it contains and false otherwise.</returns>
		public bool Contains(T item) {
			return _coll.Contains(item);
		}

		/// <summary>
		/// Copy the elements of this collection to the informed array, starting at the arrayIndex position.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The initial destination index.</param>
		public void CopyTo(T[] array, int arrayIndex) {
			_coll.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// The number of elements in this collection.
		/// </summary>
		public int Count {
			get { return _coll.Count; }
		}

		/// <summary>
		/// Get if the collection is read only or not.
		/// </summary>
		public bool IsReadOnly {
			get { return _coll.IsReadOnly; }
		}

		/// <summary>
		/// Remove the informed element.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>True if the element was successfully removed and false otherwise.</returns>
		public bool Remove(T item) {
			// Nothing is recorded unless the inner collection actually removed the item.
			if (_coll.Remove(item)) {
				StartChanges();
				if (!Untrack(_added, item))
					Track(_removed, item);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get the enumerator for this collection.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<T> GetEnumerator() {
			return _coll.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _coll.GetEnumerator();
		}

		/// <summary>
		/// Verify if this collection is changed.
		/// </summary>
		/// <returns>True if it is changed.</returns>
		public bool IsChanged() {
			return _isChanged;
		}

		/// <summary>
		/// Verify if the changes are legal or have conflicts.
		/// </summary>
		public bool VerifyChanges()
		{
			return true;
		}

		/// <summary>
		/// Confirm the current changes.
		/// </summary>
		public void ConfirmChanges() {
			if ( ! _isChanged)
				return;
			StopChanges();
		}

		/// <summary>
		/// Cancel all the changes.
		/// </summary>
		public void CancelChanges() {
			if ( ! _isChanged)
				return;
			object elem;
			// Undoes the net change on the inner collection by taking added items out and putting
			// removed items back.
			foreach (T iter in _added.Values) {
				elem = iter;
				_coll.Remove((T)elem);
			}
			foreach (T iter in _removed.Values) {
				elem = iter;
				_coll.Add((T)elem);
			}
			StopChanges();
		}

		private void StopChanges() {
			_added = null;
			_removed = null;
			_isChanged = false;
		}
	}
}
