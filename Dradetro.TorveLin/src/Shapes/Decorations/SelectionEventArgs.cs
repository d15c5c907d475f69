/*
 * Event data for a polygon selection. It keeps the given list itself, so handlers see and can
 * change the caller's list, and AllowSearch is a flag handlers can set, false until then.
 */
using System.Collections.Generic;
using System;

namespace Dradetro.TorveLin.Shapes.Decorations
{
    public class SelectionEventArgs : EventArgs
    {
        #region Public Constructors

        public SelectionEventArgs(List<Polygon> items)
        {
            _Items = items;
        }

        #endregion

        #region Public Properties

        public bool AllowSearch
        {
            get { return _AllowSearch; }
            set { _AllowSearch = value; }
        }

        public List<Polygon> SelectedPolygons
        {
            get { return _Items; }
        }

        #endregion

        #region Private Fields

        private bool _AllowSearch;
        private List<Polygon> _Items;

        #endregion
    }
}
