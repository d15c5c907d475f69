/*
 * Models a county outline as a LabeledPolygon with an empty label, the CountyText and County
 * styles, and Percent.Zero passed to the base. The four constructors differ only in how positions
 * arrive: any enumerable, a List, a params array, or read from XML.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Xml;

using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    public class County : LabeledPolygon
    {
        public County(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Styles.CountyText, Styles.County, Percent.Zero, positions)
        {

        }

        public County(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Styles.CountyText, Styles.County, Percent.Zero, positions)
        {

        }

        public County(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Styles.CountyText, Styles.County, Percent.Zero, positions)
        {

        }

        public County(Projection projection, XmlReader reader)
            : base(projection, string.Empty, Styles.CountyText, Styles.County, Percent.Zero, reader)
        {

        }

        public override int ZOrder
        {
            // A fixed 300, the lowest ZOrder among City, NationalPark and StreetAddress.
            get { return 300; }
        }
    }
}
