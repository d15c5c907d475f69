using System;
using System.Collections;
using System.Collections.Generic;
using Dradetro.Collections;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// Summary description for ElementList.
	/// </summary>
	[Serializable()]
	public class ElementList<T> : IElementList<T>, IChangeableList<IElement>, IList
		where T : IElement
	{
		/// <summary>
		/// Exists only while changes are pending: created in StartChanges and set to null in
		/// StopChanges.
		/// </summary>
		private Dictionary<string, IElement> _added;
		private List<T> _elements;
		private IElementType _elementType;
		/// <summary>
		/// Counts occurrences per key, because the list may hold the same key more than once. One
		/// ItemCount holds the first element seen for that key.
		/// </summary>
		private Dictionary<string, ItemCount<T>> _elemsCount;
		/// <summary>
		/// A non-null value marks pending changes. It holds the list exactly as it was before the
		/// first change.
		/// </summary>
		internal List<T> _oldElems;
		private Dictionary<string, ItemCount<T>> _oldElemsCount;
		private Dictionary<string, IElement> _removed;

		/// <summary>
		/// Create a new instance with no entity type and no element.
		/// </summary>
		public ElementList()
			: this(null)
		{}

		/// <summary>
		/// Create a new instance with the informed entity type and no element.
		/// </summary>
		/// <param name="elementType">The entity type.</param>
		public ElementList(IEntityType elementType) {
			this._elementType = (IElementType) elementType;
			_elements = new List<T>();
			_elemsCount = new Dictionary<string,ItemCount<T>>();
			_oldElems = null;
			_oldElemsCount = null;

			RemovedFieldIndexPosition = new List<FieldIndexPosition>();
			AddedFieldIndexPosition = new List<FieldIndexPosition>();
		}

		/// <summary>
		/// Create a new instance with the informed entity type and elements.
		/// </summary>
		/// <param name="elementType">The entity type.</param>
		/// <param name="elements">The elements.</param>
		public ElementList(IEntityType elementType, IEnumerable<T> elements)
			: this(elementType)
		{
			// These initial elements fill the baseline directly, so they are not reported as
			// added.
			foreach (T elem in elements) {
				_elements.Add(elem);
				IncrementCount(elem);
			}
		}

		/// <summary>
		/// Added elements.
		/// </summary>
		public ICollection<IElement> Added {
			// Outside pending changes, _added is null, so reading this property throws.
			get { return _added.Values; }
		}

		/// <summary>
		/// Gets all diferent items.
		/// </summary>
		public IEnumerable<IElement> DiferentElements {
			get {
				foreach (ItemCount<T> itemCount in _elemsCount.Values) {
					yield return itemCount.Item;
				}
			}
		}

		/// <summary>
		/// Elements.
		/// </summary>
		public ICollection<T> DomainElements {
			get { return DomainElementsList; }
		}

		/// <summary>
		/// Elements.
		/// </summary>
		public IList<T> DomainElementsList {
			get { return _elements.AsReadOnly(); }
		}

		/// <summary>
		/// Gets the number of different elements (key count).
		/// </summary>
		public int ElementCount
		{
			// Counts distinct keys, not list entries; Count gives the number of entries,
			// duplicates included.
			get { return _elemsCount.Count; }
		}

		/// <summary>
		/// Element type.
		/// </summary>
		public IElementType ElementType
		{
			get { return _elementType; }
		}

		/// <summary>
		/// Removed elements.
		/// </summary>
		public ICollection<IElement> Removed {
			// Outside pending changes, _removed is null, so reading this property throws.
			get { return _removed.Values; }
		}

		/// <summary>
		/// Gets or sets the removed fields index and position list.
		/// </summary>
		public List<FieldIndexPosition> RemovedFieldIndexPosition { get; set; }

		/// <summary>
		/// Gets or sets the added fields index and position list.
		/// </summary>
		public List<FieldIndexPosition> AddedFieldIndexPosition { get; set; }

		/// <summary>
		/// Get this list as a read only list.
		/// </summary>
		/// <returns>A read only list.</returns>
		public ICollection<IElement> AsReadOnly() {
			return AsReadOnlyList();
		}

		/// <summary>
		/// Get this list as a read only list.
		/// </summary>
		/// <returns>A read only list.</returns>
		public IList<IElement> AsReadOnlyList() {
			// Wraps the live list; once a change starts, _elements is replaced by a copy, so an
			// earlier view no longer follows later changes.
			return new ConvertList<IElement, T>(_elements, true);
		}

		/// <summary>
		/// Get how many times this element exists in this list.
		/// </summary>
		/// <param name="key">The key.</param>
		public int GetCount(string key)
		{
			ItemCount<T> count;
			if (this._elemsCount.TryGetValue(key, out count))
				return count.Count;
			else
				return 0;
		}

		/// <summary>
		/// Get the element from its key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The element if exists and null otherwise.</returns>
		public T GetDomainElement(string key)
		{
			return (T) GetElement(key);
		}

		/// <summary>
		/// Get the element from its key.
		/// </summary>
		/// <param name="listIndex">The index in the list.</param>
		/// <returns>The element if exists and null otherwise.</returns>
		public T GetDomainElement(int listIndex)
		{
			return (T) GetElement(listIndex);
		}

		/// <summary>
		/// Get the element from its key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The element if exists and null otherwise.</returns>
		public IElement GetElement(string key)
		{
			ItemCount<T> elemCount;
			if (_elemsCount.TryGetValue(key, out elemCount))
				return elemCount.Item;
			return null;
		}

		/// <summary>
		/// Get the element from its key.
		/// </summary>
		/// <param name="listIndex">The index in the list.</param>
		/// <returns>The element if exists and null otherwise.</returns>
		public IElement GetElement(int listIndex)
		{
			return _elements[listIndex];
		}

		private void DecrementCount(T element)
		{
			ItemCount<T> itemCount;
			if (_elemsCount.TryGetValue(element.GetKey(), out itemCount))
			{
				// The key's entry is dropped when its count reaches zero, so Contains and
				// ElementCount only see keys still present.
				itemCount.Count--;
				if (itemCount.Count == 0)
					_elemsCount.Remove(element.GetKey());
			}
		}

		private int GetOldCount(string key)
		{
			ItemCount<T> count;
			// Called only while changes are pending, when _oldElemsCount has been set.
			if (this._oldElemsCount.TryGetValue(key, out count))
				return count.Count;
			else
				return 0;
		}

		private void IncrementCount(T element)
		{
			ItemCount<T> itemCount;
			if (_elemsCount.TryGetValue(element.GetKey(), out itemCount))
				itemCount.Count++;
			else
				_elemsCount.Add(element.GetKey(), new ItemCount<T>(element));
		}

		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>The element index if it founded and -1 otherwise.</returns>
		public int IndexOf(IElement item)
		{
			return _elements.IndexOf((T) item);
		}

		/// <summary>
		/// Inserts an element to the list at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The element.</param>
		public void Insert(int index, IElement item)
		{
			T elem = (T) item;
			// StartChanges must run before the list is touched, so the snapshot it takes still
			// holds the old contents.
			StartChanges();
			_elements.Insert(index, elem);
			AddedElement(elem);
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public void RemoveAt(int index)
		{
			T elem = _elements[index];
			StartChanges();
			_elements.RemoveAt(index);
			RemovedElement(elem);
		}

		public IElement this[int index]
		{
			get	{ return _elements[index]; }
            set
            {
                // Replacing an element records the old one as removed and the new one as added.
                T oldElem = _elements[index];
                T newElem = (T)value;
                StartChanges();
                RemovedElement(oldElem);
                _elements[index] = newElem;
                AddedElement(newElem);
            }
		}

		/// <summary>
		/// Add the element to this collection.
		/// </summary>
		/// <param name="item">The element.</param>
		public void Add(IElement item)
		{
			T elem = (T) item;
			StartChanges();
			_elements.Add(elem);
			AddedElement(elem);
		}

		private void AddedElement(T element) {
			IncrementCount(element);
			// A key counts as added only when it now occurs more often than in the snapshot. For
			// example, with an old count of 1, a second copy makes the count 2 and the key is
			// marked added.
			if (GetCount(element.GetKey()) > GetOldCount(element.GetKey())) {
				_added[element.GetKey()] = element;
				// A key cannot be both added and removed, so its removed entry is cleared.
				_removed.Remove(element.GetKey());
			}
			else if (GetCount(element.GetKey()) == GetOldCount(element.GetKey()))
				_removed.Remove(element.GetKey());
		}

		private void RemovedElement(T element)
		{
			DecrementCount(element);
			// A key counts as removed only when it now occurs less often than in the snapshot. A
			// copy added and then removed in the same pending change leaves the key in neither
			// set.
			if (GetCount(element.GetKey()) < GetOldCount(element.GetKey()))
			{
				_removed[element.GetKey()] = element;
				_added.Remove(element.GetKey());
			}
			else if (GetCount(element.GetKey()) == GetOldCount(element.GetKey()))
				_added.Remove(element.GetKey());
		}

		/// <summary>
		/// Clear all elements from this list.
		/// </summary>
		public void Clear()
		{
			StartChanges();
			// Removed is rebuilt from the snapshot, and Added is
			// emptied.
			this._removed.Clear();
			IElement element;
			foreach (T elem in _oldElems) {
				element = elem;
				this._removed[element.GetKey()] = element;
			}
			this._added.Clear();

			this._elements.Clear();
			this._elemsCount.Clear();
		}

		/// <summary>
		/// Verify if the list contains the informed element or not.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>True if it contains and false otherwise.</returns>
		public bool Contains(IElement item)
		{
			// Matches by key, not by reference, so any element with the same key counts as
			// contained.
			return _elemsCount.ContainsKey(item.GetKey());
		}

		/// <summary>
		/// Copy the elements of this list to the informed array, starting at the arrayIndex position.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The initial destination index.</param>
		public void CopyTo(IElement[] array, int arrayIndex)
		{
			foreach (T elem in _elements)
				array[arrayIndex++] = elem;
		}

		/// <summary>
		/// The number of elements in this list.
		/// </summary>
		public int Count
		{
			get { return _elements.Count; }
		}

		/// <summary>
		/// Get if the collection is read only or not.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Remove the informed element.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>True if the element was successfully removed and false otherwise.</returns>
		public bool Remove(IElement item)
		{
			T elem = (T) item;
			// The snapshot is taken even when the element is not in the list, so a failed Remove
			// still leaves the list marked as changed.
			StartChanges();
			if (_elements.Remove(elem))
			{
				RemovedElement(elem);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Get the enumerator for this list.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<IElement> GetEnumerator()
		{
			foreach (T element in _elements)
				yield return element;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Verify if this list is changed.
		/// </summary>
		/// <returns>True if it is changed.</returns>
		public bool IsChanged()
		{
			// Pending changes are marked by the snapshot reference alone; no separate flag is
			// kept.
			return this._oldElems != null;
		}

		private void StartChanges() {
			if (IsChanged())
				return;
			// The old list and counts become the snapshot; new copies become the working state.
			// The ItemCount objects are copied one by one so later count changes do not alter the
			// snapshot.
			_oldElems = _elements;
			_oldElemsCount = _elemsCount;
			_elements = new List<T>(_oldElems);
			_elemsCount = new Dictionary<string, ItemCount<T>>();
			ItemCount<T> itemCount;
			foreach (KeyValuePair<string, ItemCount<T>> iter in _oldElemsCount) {
				itemCount = new ItemCount<T>(iter.Value.Item);
				itemCount.Count = iter.Value.Count;
				_elemsCount.Add(iter.Key, itemCount);
			}
			_added = new Dictionary<string, IElement>();
			_removed = new Dictionary<string, IElement>();
		}

		private void StopChanges()
		{
			// Also resets the position lists, so confirm and cancel both discard them.
			_oldElems = null;
			_oldElemsCount = null;
			_added = null;
			_removed = null;
			RemovedFieldIndexPosition = new List<FieldIndexPosition>();
			AddedFieldIndexPosition = new List<FieldIndexPosition>();
		}

		/// <summary>
		/// Confirm the current changes.
		/// </summary>
		public void ConfirmChanges()
		{
			// Unlike CancelChanges, this does not check IsChanged first; that makes no difference,
			// because StopChanges only resets state.
			StopChanges();
		}

		/// <summary>
		/// Cancel all the changes.
		/// </summary>
		public void CancelChanges() {
			if ( ! IsChanged())
				return;
			// Restores the snapshot objects themselves, because the working copies were made when
			// changes started.
			_elements = _oldElems;
			_elemsCount = _oldElemsCount;
			StopChanges();
		}

		/// <summary>
		/// Verify if the changes are legal or have conflicts.
		/// </summary>
		public bool VerifyChanges()
		{
			return true;
		}

        /// <summary>
        /// Adds an Object to the <see cref="T:System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object"></see> to add to the <see cref="T:System.Collections.IList"></see>.</param>
        /// <returns>
        /// The position into which the new element was inserted, or -1 to indicate that the item was not inserted into the collection.
        /// </returns>
        public int Add(object value)
		{
            throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
        /// Determines whether the <see cref="T:System.Collections.IList"></see> contains a specific value.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object"></see> to locate in the <see cref="T:System.Collections.IList"></see>.</param>
        /// <returns>
        /// true if the <see cref="T:System.Object"></see> is found in the <see cref="T:System.Collections.IList"></see>; otherwise, false.
        /// </returns>
        public bool Contains(object value)
		{
            throw new Exception("The method or operation is not implemented.");
		}

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object"></see> to locate in the <see cref="T:System.Collections.IList"></see>.</param>
        /// <returns>
        /// The index of value if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(object value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

		/// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.IList"></see> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The <see cref="T:System.Object"></see> to insert into the <see cref="T:System.Collections.IList"></see>.</param>
        public void Insert(int index, object value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

		/// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList"></see> has a fixed size.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.IList"></see> has a fixed size; otherwise, false.
        /// </returns>
        public bool IsFixedSize
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The <see cref="T:System.Object"></see> to remove from the <see cref="T:System.Collections.IList"></see>.</param>
        public void Remove(object value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

		/// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        object IList.this[int index]
        {
            get	{ return _elements[index]; }
            set { throw new Exception("The method or operation is not implemented."); }
        }

		/// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.ICollection"></see> to an <see cref="T:System.Array"></see>, starting at a particular <see cref="T:System.Array"></see> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"></see> that is the destination of the elements copied from <see cref="T:System.Collections.ICollection"></see>. The <see cref="T:System.Array"></see> must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        /// <exception cref="T:System.ArgumentNullException">array is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">index is less than zero.</exception>
        /// <exception cref="T:System.ArgumentException">array is multidimensional.-or- index is equal to or greater than the length of array.
        /// -or-The number of elements in the source <see cref="T:System.Collections.ICollection"></see> is greater than the available space from index to the end of the destination array.
        /// -or-The type of the source <see cref="T:System.Collections.ICollection"></see> cannot be cast automatically to the type of the destination array.</exception>
        public void CopyTo(Array array, int index)
        {
            throw new Exception("The method or operation is not implemented.");
        }

		/// <summary>
        /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"></see> is synchronized (thread safe).
        /// </summary>
        /// <returns>
        /// true if access to the <see cref="T:System.Collections.ICollection"></see> is synchronized (thread safe); otherwise, false.
        /// </returns>
        public bool IsSynchronized
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

		/// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"></see>.
        /// </summary>
        /// <returns>
        /// An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"></see>.
        /// </returns>
        public object SyncRoot
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

		/// <summary>
		/// Holds one occurrence count and the first element seen for a key. A new instance starts
		/// at 1, because it is created when the first element is added.
		/// </summary>
		private class ItemCount<TE> {
			public int Count;
			public TE Item;

			public ItemCount(TE item) {
				Item = item;
				Count = 1;
			}
		}
	}
}
