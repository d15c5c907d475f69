/*
 * Models a national park outline as a LabeledPolygon with an empty label, the NationalParkText and
 * NationalPark styles, and Percent.SixtyPercent passed to the base. The four constructors differ
 * only in how positions arrive: any enumerable, a List, a params array, or read from XML.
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
    public class NationalPark : LabeledPolygon
    {
        public NationalPark(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Styles.NationalParkText, Styles.NationalPark, Percent.SixtyPercent, positions)
        {

        }

        public NationalPark(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Styles.NationalParkText, Styles.NationalPark, Percent.SixtyPercent, positions)
        {

        }

        public NationalPark(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Styles.NationalParkText, Styles.NationalPark, Percent.SixtyPercent, positions)
        {

        }

        public NationalPark(Projection projection, XmlReader reader)
            : base(projection, string.Empty, Styles.NationalParkText, Styles.NationalPark, Percent.SixtyPercent, reader)
        {

        }

        public override int ZOrder
        {
            // A fixed 500, above County's 300 and below City's 1400.
            get { return 500; }
        }
    }
}
