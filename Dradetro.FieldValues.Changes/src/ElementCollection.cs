using System;
using System.Collections;
using System.Collections.Generic;
using Dradetro.Collections;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
	/// <summary>
	/// Summary description for ElementCollection.
	/// </summary>
	[Serializable()]
	public class ElementCollection<T> : IElementCollection<T>, IChangeableCollection<IElement>, ICollection
		where T : IElement
	{
		/// <summary>
		/// Null until the first change and after confirm or cancel; Added and Removed then return
		/// null.
		/// </summary>
		private Dictionary<string, IElement> _added;
		private IElementType _elementType;
		/// <summary>
		/// Keys are unique, so adding a second element with the same key throws from
		/// Dictionary.Add.
		/// </summary>
		private Dictionary<string, T> _elemsDict;
		private bool _isChanged;
		private Dictionary<string, IElement> _removed;

		/// <summary>
		/// Create a new instance with no entity type and no element.
		/// </summary>
		public ElementCollection()
			: this(null)
		{}

		/// <summary>
		/// Create a new instance with the informed entity type and no element.
		/// </summary>
		/// <param name="elementType">The entity type.</param>
		public ElementCollection(IEntityType elementType) {
            RemovedFieldIndexs = new List<int>();
			AddedFieldIndexs = new List<int>();
			this._elementType = (IElementType) elementType;
			_elemsDict = new Dictionary<string, T>();
			this._isChanged = false;
			_added = null;
			_removed = null;
		}

		/// <summary>
		/// Create a new instance with the informed entity type and elements.
		/// </summary>
		/// <param name="elementType">The entity type.</param>
		/// <param name="elements">The elements.</param>
		public ElementCollection(IEntityType elementType, IEnumerable<T> elements)
			: this(elementType)
		{
			// These initial elements are the baseline and are not recorded as added.
			foreach (T elem in elements)
				_elemsDict.Add(elem.GetKey(), elem);
		}

		/// <summary>
		/// Added elements.
		/// </summary>
		public ICollection<IElement> Added {
			get {
				if (_added != null)
					return _added.Values;
				return null;
			}
		}

		/// <summary>
		/// Elements.
		/// </summary>
		public ICollection<T> DomainElements {
			get { return _elemsDict.Values; }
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
			get {
				if (_removed != null)
					return _removed.Values;
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the removed fields index list.
		/// </summary>
        public List<int> RemovedFieldIndexs { get; set; }

		/// <summary>
		/// Gets or sets the added fields index list.
		/// </summary>
		public List<int> AddedFieldIndexs { get; set; }

		/// <summary>
		/// Get this list as a read only list.
		/// </summary>
		/// <returns>A read only list.</returns>
		public ICollection<IElement> AsReadOnly() {
			return new ConvertCollection<IElement, T>(_elemsDict.Values);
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
		/// <param name="key">The key.</param>
		/// <returns>The element if exists and null otherwise.</returns>
		public IElement GetElement(string key)
		{
			T elem;
			_elemsDict.TryGetValue(key, out elem);
			return elem;
		}

		/// <summary>
		/// Replaces only keys already present and does nothing for a new key, so it is never
		/// recorded as a change.
		/// </summary>
		internal void SetElement(string key, T element)
		{
			if (_elemsDict.ContainsKey(key))
				_elemsDict[key] = element;
		}

		private void StartChanges() {
			if (_isChanged)
				return;
			_added = new Dictionary<string, IElement>();
			_removed = new Dictionary<string, IElement>();
			_isChanged = true;
		}

		/// <summary>
		/// Add the element to this collection.
		/// </summary>
		/// <param name="item">The element.</param>
		public void Add(IElement item)
		{
			T elem = (T) item;
			StartChanges();
			_elemsDict.Add(elem.GetKey(), elem);
			// Adding back a key removed earlier in the same pending change cancels the removal
			// instead of recording an add.
			if (!_removed.Remove(elem.GetKey()))
				_added.Add(elem.GetKey(), elem);
		}

		/// <summary>
		/// Clear all elements from this list.
		/// </summary>
		public void Clear()
		{
			StartChanges();
			// Iterates over a copy, because Remove changes the dictionary being enumerated.
			foreach (T elem in new List<T>(_elemsDict.Values))
				Remove(elem);
		}

		/// <summary>
		/// Verify if the list contains the informed element or not.
		/// </summary>
		/// <param name="item">The element.</param>
		/// <returns>True if it contains and false otherwise.</returns>
		public bool Contains(IElement item)
		{
			return _elemsDict.ContainsKey(item.GetKey());
		}

		/// <summary>
		/// Copy the elements of this list to the informed array, starting at the arrayIndex position.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The initial destination index.</param>
		public void CopyTo(IElement[] array, int arrayIndex)
		{
			foreach (T elem in _elemsDict.Values)
				array[arrayIndex++] = elem;
		}

		/// <summary>
		/// The number of elements in this list.
		/// </summary>
		public int Count
		{
			get { return _elemsDict.Count; }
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
			string key = ((T)item).GetKey();
			// StartChanges runs only after a successful remove, so removing a missing key does not
			// mark the collection as changed.
			if (_elemsDict.Remove(key))	{
				StartChanges();
				// Removing a key added in the same pending change just drops the add.
				if (! _added.Remove(key))
					_removed.Add(key, item);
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
			foreach (T element in _elemsDict.Values)
				yield return element;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _elemsDict.Values.GetEnumerator();
		}

		/// <summary>
		/// Verify if this list is changed.
		/// </summary>
		/// <returns>True if it is changed.</returns>
		public bool IsChanged()
		{
			return this._isChanged;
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
		public void ConfirmChanges()
		{
			if (!_isChanged)
				return;
			StopChanges();
		}

		/// <summary>
		/// Cancel all the changes.
		/// </summary>
		public void CancelChanges() {
			if ( ! _isChanged)
				return;
			T elem;
			// Cancel undoes the net changes: added keys are taken out and removed elements are put
			// back.
			foreach (IElement iter in _added.Values) {
				elem = (T) iter;
				_elemsDict.Remove(elem.GetKey());
			}
			foreach (IElement iter in _removed.Values) {
				elem = (T) iter;
				_elemsDict.Add(elem.GetKey(), elem);
			}
			StopChanges();
		}

		private void StopChanges()
		{
			_added = null;
			_removed = null;
			// Resets the index lists as well, so confirm and cancel both discard them.
			RemovedFieldIndexs = new List<int>();
			AddedFieldIndexs = new List<int>();
			_isChanged = false;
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
	}
}
