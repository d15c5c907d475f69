using System;

namespace Dradetro.TorveLin
{
    /// <summary>
    /// Wraps a position so that it can be broadcast by delegates.
    /// </summary>

    public sealed class PositionEventArgs : EventArgs
    {
        #region Private Vars

        private Position _Position;

        #endregion

        #region Constuctors

        /// <summary>
        /// The position is fixed at construction; Position has no setter, so handlers cannot
        /// replace it.
        /// </summary>
        public PositionEventArgs(Position position)
        {
            _Position = position;
        }

        #endregion
        #region Public Properties

        public Position Position
        {
            get { return _Position; }
        }

        #endregion
    }
}
