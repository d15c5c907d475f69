namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Defines a hexagon.
    /// </summary>
    public class Hexagon : RegularPolygon
    {
        /// <summary>
        /// Initializes a hexagon.
        /// </summary>
        public Hexagon(Position center, Distance radius)
            : base(center, 6 /* number of points */, radius)
        {
        }
    }
}
