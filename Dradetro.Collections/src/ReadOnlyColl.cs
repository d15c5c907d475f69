/*
 * Wraps an ICollection<T> so callers can read it but cannot change it through this wrapper.
 * Lookups, copying and enumeration go straight to the wrapped collection, so changes made to it
 * elsewhere show through at once.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.Collections
{
	/// <summary>
	/// Read-only view of a collection: reads go to the source, every change throws
	/// NotSupportedException.
	/// </summary>
	public class ReadOnlyColl<T> : ICollection<T>
	{
		private ICollection<T> _source;

		public ReadOnlyColl(ICollection<T> source)
		{
			// The source is kept by reference and not copied. A null source is accepted here and
			// fails only at the first read.
			_source = source;
		}

		//**********************************************************************************************************************************
		//ICollection<T> Members

		public void Add(T item)
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(T item)
		{
			return _source.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_source.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _source.Count; }
		}

		public bool IsReadOnly
		{
			// Always true, even when the wrapped collection is itself writable.
			get { return true; }
		}

		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _source.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
