/*
 * Airport marker: a labeled marker with an empty label, the airport text style, the airplane
 * symbol style and a 2 statute mile radius, whichever constructor builds it. Its ZOrder is fixed
 * at 1500.
 */
using System.Xml;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes.Common
{
	public class Airport : LabeledMarker
	{
		#region Constructors

		public Airport(Position position)
			: base(string.Empty, Styles.AirportText, Styles.Airplane, position, Distance.FromStatuteMiles(2)) {}

		public Airport(Projection projection, Position position)
			: base(projection, string.Empty, Styles.AirportText, Styles.Airplane, position, Distance.FromStatuteMiles(2)) {}

		public Airport(Projection projection, XmlReader reader)
			: base(projection, string.Empty, Styles.AirportText, Styles.Airplane, reader, Distance.FromStatuteMiles(2)) {}

		#endregion Constructors

		public override int ZOrder => 1500;
	}
}
