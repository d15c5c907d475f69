/*
 * Carries the element affected by a selector move and, for a reorder, its new index.
 */
using System;
using System.Windows;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Event data for the selector events: the element and its new index.
	/// </summary>
	public class FVSelectorRoutedEventArgs : RoutedEventArgs
	{
		#region Class Members

		private object _element;
		private int _index;

		#endregion


		#region Constructors

		public FVSelectorRoutedEventArgs(object element, int index)
		{
			_element = element;
			_index = index;
		}

		public FVSelectorRoutedEventArgs(object element) 
		{
			_element = element;
			// -1 marks that no index applies, as for the added and removed events.
			_index = -1;
		}

		#endregion


		#region Properties

		public object Element
		{
			get { return _element; }
			set { _element = value; }
		}

		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

		#endregion
	}
}
