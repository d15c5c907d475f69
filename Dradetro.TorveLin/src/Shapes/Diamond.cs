/*
 * A regular polygon with four vertices around a centre at the given radius.
 */
namespace Dradetro.TorveLin.Shapes {
    public class Diamond : RegularPolygon {
        public Diamond(Position center, Distance radius) : base(center, 4, radius) {
        }
    }
}
