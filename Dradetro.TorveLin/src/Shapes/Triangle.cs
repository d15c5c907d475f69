/*
 * A RegularPolygon built with a count of 3 from a center and radius.
 */
namespace Dradetro.TorveLin.Shapes
{
    public class Triangle : RegularPolygon
    {
        public Triangle(Position center, Distance radius) : base(center, 3, radius)
        { }
    }
}
