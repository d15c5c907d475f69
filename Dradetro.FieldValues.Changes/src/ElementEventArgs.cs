/*
 * Event arguments carrying one domain element, fixed at construction and exposed read-only.
 */
using System;

namespace Dradetro.FieldValues.Changes 
{
	public class ElementEventArgs : EventArgs
	{
		private readonly IDomainElement _element;

		public ElementEventArgs( IDomainElement element)
		{ 
			_element = element; 
		}

		public IDomainElement Element{ get{ return _element; } }
	}
}
