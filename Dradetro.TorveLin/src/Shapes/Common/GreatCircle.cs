using System;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Provides an object that maintains a great circle.
    /// </summary>
    public class GreatCircle : Line
    {
        // Private Fields (4) 
        private Position _End;
        /// <summary>
        /// This is the number of positions generated between the start and the end each time the
        /// projected extent is recalculated. It is fixed at construction and is always greater than
        /// zero.
        /// </summary>
        private int _PointCount;
        private Position _Start;
        /// <summary>
        /// This shared default is read by the two-position constructor. Changing it affects only
        /// great circles created afterwards, because each instance copies the count when it is
        /// built.
        /// </summary>
        private static int _DefaultPointCount = 100;
        #region Constructors (2)

        /// <summary>
        /// Initializes an instance of the GreatCircle class.
        /// </summary>
        /// <param name="start">The starting <see cref="Position">position</see> of the great circle.</param>
        /// <param name="end">The ending <see cref="Position">position</see> of the great circle.</param>
        public GreatCircle(Position start, Position end)
            : this(start, end, _DefaultPointCount)
        {
        }

        /// <summary>
        /// Initializes an instance of the GreatCircle class.
        /// </summary>
        /// <param name="start">The starting <see cref="Position">position</see> of the great circle.</param>
        /// <param name="end">The ending <see cref="Position">position</see> of the great circle.</param>
        /// <param name="pointCount">The number of points of the great circle.</param>
        public GreatCircle(Position start, Position end, int pointCount)
        {
            // Zero and negative counts are rejected here and in DefaultPointCount, so no instance
            // ever holds one.
            if (pointCount <= 0)
            {
                throw new ArgumentOutOfRangeException("pointCount", "The number of points of a great circle must be greater than zero.");
            }

            _PointCount = pointCount;
            _Start = start;
            _End = end;
        }

        #endregion Constructors

        #region Protected Methods (1) 

        /// <summary>
        /// Calculates the size of the smallest rectangle that will bound the <see cref="RegisteredDrawable">map
        /// element</see> when it is projected onto the map surface.
        /// </summary>
        /// <returns>The size of the smallest rectangle that will bound the map element when it is projected onto
        /// the map surface of the system calling this method.</returns>
        protected override RectangleF CalculateProjectedExtent()
        {
            // this method creates the points necessary to draw a great circle on the map surface

            // clear all previously calculated points
            Clear();

            // add the starting position to the line
            Add(_Start);

            // get the distance between points
            Distance distance = _Start.DistanceTo(_End).Divide(_PointCount + 1);

            // capture the start position in temp variable
            Position temp = _Start;

            // iterate through all points to be added, beginning at the starting position
            for (int index = 0; index < _PointCount; index++)
            {
                // get the next point
                Position next = temp.TranslateTo(temp.BearingTo(_End), distance);

                // add the point to the line
                Add(next);

                // use next position for next iteration
                temp = next;
            }

            // add the ending position to the line
            Add(_End);

            // pass the request to the parent
            return base.CalculateProjectedExtent();
        }

        #endregion Protected Methods

        #region Public Properties (1) 

        /// <summary>
        /// Gets or sets the default number of points that compose the <see cref="GreatCircle">GreatCircle</see> 
        /// on each instance of the GreatCircle class created.
        /// </summary>
        /// <value>The number of points.</value>
        public static int DefaultPointCount
        {
            get { return _DefaultPointCount; }
            set
            {
                // This is the same rule as in the constructor, so the default handed to the
                // two-position constructor can never fail its check.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("DefaultPointCount", "The default number of points of a great circle must be greater than zero.");
                }

                _DefaultPointCount = value;
            }
        }

        #endregion Public Properties
    }
}
