using System;
using System.Collections.Generic;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using Point = System.Drawing.Point;
using Stream = System.IO.Stream;
using Dradetro.TorveLin.Shapes;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Represents a line theme containing river features.
    /// </summary>
    public class River : LabeledLine
    {
        /// <summary>
        /// Initializes a new instance of the River class.
        /// </summary>
        public River(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Styles.RiverText, Styles.River, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the River class.
        /// </summary>
        public River(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Styles.RiverText, Styles.River, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the River class.
        /// </summary>
        public River(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Styles.RiverText, Styles.River, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the River class from deserialized geographic data
        /// in XML format.
        /// </summary>
        public River(Projection projection, XmlReader reader)
            : base(projection, String.Empty, Styles.RiverText, Styles.River, Percent.Zero, reader)
        { }
        #region geography
        /// <summary>
        /// Drawn at 800, above features with lower values such as foreign territory at 150, so
        /// rivers stay visible over polygons.
        /// </summary>
        public override int ZOrder
        {
            get
            {
                return 800;
            }
        }
        #endregion
    }
}
