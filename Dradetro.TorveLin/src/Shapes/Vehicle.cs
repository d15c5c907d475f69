/*
 * Abstract base for labeled markers that report themselves as movable. Default radii differ by
 * constructor: 5 meters with no name, 50 meters with a name but no radius; the third constructor
 * takes the radius as given.
 */
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes
{
	public abstract class Vehicle : LabeledMarker
	{
		#region Constructors

		protected Vehicle(Style style, Position location)
			: base(null, Style.DefaultText, style, location, Distance.FromMeters(5)) {}

		protected Vehicle(string name, TextStyle textStyle, Style style, Position location)
			: base(name, textStyle, style, location, Distance.FromMeters(50)) {}

		protected Vehicle(string name, TextStyle textStyle, Style style, Position location, Distance radius)
			: base(name, textStyle, style, location, radius) {}

		#endregion Constructors

		#region Instance Properties

		public override bool IsMovable => true;

		#endregion Instance Properties
	}
}
