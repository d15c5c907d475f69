using System.Drawing;
using System;

namespace Dradetro.TorveLin.Gis {
	/// <summary>
	/// Provides event data for the display current extent changed event
	/// </summary>
	public class CurrentProjectedExtentChangedEventArgs : EventArgs {
		/// <summary>
		/// RectangleF is a value type, and both fields are set only in the constructor, so handlers
		/// cannot alter what other handlers see.
		/// </summary>
		private RectangleF _currentProjectedExtent;
		private RectangleF _previousProjectedExtent;

		/// <summary>
		/// Constructor for a <see cref="CurrentProjectedExtentChangedEventArgs"/> object
		/// </summary>
		/// <param name="currentProjectedExtent">The extent</param>
		/// <param name="previousProjectedExtent">The previous extent</param>
		public CurrentProjectedExtentChangedEventArgs(RectangleF currentProjectedExtent, RectangleF previousProjectedExtent) {
			// No check is made that the two extents differ.
			_currentProjectedExtent = currentProjectedExtent;
			_previousProjectedExtent = previousProjectedExtent;
		}

		/// <summary>
		/// Gets the current display extent
		/// </summary>
		public RectangleF CurrentProjectedExtent {
			get { return _currentProjectedExtent; }
		}

		/// <summary>
		/// Gets the previous display current extent
		/// </summary>
		public RectangleF PreviousProjectedExtent {
			get { return _previousProjectedExtent; }
		}
	}
}
