/*
 * Builds a regular polygon with five vertices, spaced 360/5 = 72 apart around the center at the
 * radius.
 */
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
	public class Pentagon : RegularPolygon
	{
		/// <summary>
		/// A radius of zero or less throws ArgumentOutOfRangeException from the inherited Radius
		/// setter.
		/// </summary>
		public Pentagon(Position center, Distance radius) : base(center, 5, radius) { }
	}
}
