namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Provides an object that represents a circle.
    /// </summary>
    public class Circle : RegularPolygon
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes an instance of the Circle class.
        /// </summary>
        /// <param name="center">The <see cref="Position">position</see> of the <see cref="Circle">circle's</see> 
        /// center.</param>
        /// <param name="radius">The <see cref="Distance">distance</see> from the center of the circle to the 
        /// rim.</param>
        public Circle(Position center, Distance radius)
            : base(center, 360, radius)
        {
        }

        #endregion Constructors
    }
}
