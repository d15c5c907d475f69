/*
 * Places a city marker: a LabeledMarker with an empty label, the CityText and House styles and a
 * radius of 2 statute miles, built from a position, from a projection and a position, or from XML.
 */
using System;
using System.Resources;
using System.Xml;

using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    public class City : LabeledMarker
    {
        public City(Position position)
            : base(String.Empty, Styles.CityText, Styles.House, position, Distance.FromStatuteMiles(2))
        {

        }

        public City(Projection projection, Position position)
            : base(projection, String.Empty, Styles.CityText, Styles.House, position, Distance.FromStatuteMiles(2))
        {

        }

        public City(Projection projection, XmlReader reader)
            : base(projection, string.Empty, Styles.CityText, Styles.House, reader, Distance.FromStatuteMiles(2))
        {

        }

        public override int ZOrder
        {
            // A fixed 1400, above County (300) and NationalPark (500) and below StreetAddress
            // (2000).
            get { return 1400; }
        }
    }
}
