/*
 * Extends the collection wrapper to lists, adding index-based access over an IList<V> source. The
 * base class keeps its own reference to the same source for the collection members, and this class
 * keeps a typed IList<V> reference for the indexed ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dradetro.Collections
{
	public class ConvertList<T, V> :
				ConvertCollection<T, V>,
				IList<T>
				where V : T
	{
		private IList<V> _source;

		public ConvertList(IList<V> source) : this(source, false)
		{
		}

		public ConvertList(IList<V> source, bool isReadOnly) : base(source, isReadOnly)
		{
			this._source = source;
		}

		public IList<T> AsReadOnly()
		{
			// The framework ReadOnlyCollection<T> wraps this view rather than copying it, so it
			// shows later changes to the source but rejects writes.
			return new ReadOnlyCollection<T>(this);
		}

		#region IList<T> Members

		public int IndexOf(T item)
		{
			return _source.IndexOf((V)item);
		}

		public void Insert(int index, T item)
		{
			if (_isReadOnly) throw new Exception();
			_source.Insert(index, (V)item);
		}

		public void RemoveAt(int index)
		{
			if (_isReadOnly) throw new Exception();
			_source.RemoveAt(index);
		}

		public T this[int index]
		{
			get
			{
				return _source[index];
			}
			set
			{
				if (_isReadOnly) throw new Exception();
				_source[index] = (V)value;
			}
		}

		#endregion

	}
}
