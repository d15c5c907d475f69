/*
 * Presents an ICollection<V> as an ICollection<T>, where V derives from T, by forwarding each call
 * to the wrapped source. Reads hand items out as T unchanged, while writes and lookups cast the
 * incoming T back to V, which fails when the item is not a V. A flag set at construction makes the
 * write methods throw.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.Collections
{
	public class ConvertCollection<T, V> : 
		ICollection<T>
		where V : T
	{
		private ICollection<V> _source;
		/// <summary>
		/// Protected so the list subclass checks the same flag before its own index-based writes.
		/// </summary>
		protected bool _isReadOnly;

		public ConvertCollection(ICollection<V> source) : this(source, false)
		{
		}

		public ConvertCollection(ICollection<V> source, bool isReadOnly)
		{
			_source = source;
			_isReadOnly = isReadOnly;
		}

		public ICollection<T> AsReadOnly()
		{
			return new ReadOnlyColl<T>(this);
		}

		//**********************************************************************************************************************************
		//ICollection<T> Members

		public void Add(T item)
		{
			if (_isReadOnly) throw new Exception();
			_source.Add((V)item);
		}

		public void Clear()
		{
			if (_isReadOnly) throw new Exception();
			_source.Clear();
		}

		public bool Contains(T item)
		{
			return _source.Contains((V)item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (V item in _source)
			{
				array[arrayIndex++] = item;
			}
		}

		public int Count
		{
			get { return _source.Count; }
		}

		public bool IsReadOnly
		{
			// True when either the source itself or this wrapper's flag forbids changes.
			get { return _source.IsReadOnly || _isReadOnly; }
		}

		public bool Remove(T item)
		{
			if (_isReadOnly) throw new Exception();
			return _source.Remove((V)item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (V item in _source)
			{
				yield return item;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

	}
}
