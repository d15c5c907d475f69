/*
 * Event arguments carrying any object, fixed at construction and exposed read-only.
 */
using System;

namespace Dradetro.FieldValues.Changes
{
	public class ObjectEventArgs : EventArgs
	{
		private readonly object _element;

		public ObjectEventArgs( object element)
		{ 
			_element = element; 
		}

		public object Element{ get{ return _element; } }
	}
}
