using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using System.Xml.Serialization;
using Dradetro.TorveLin.Shapes;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Represents a polygon theme containing foreign territory features.
    /// </summary>
    public class ForeignTerritory : LabeledPolygon
    {
        /// <summary>
        /// Initializes a new instance of the ForeignTerritory class.
        /// </summary>
        public ForeignTerritory (Projection projection, IEnumerable<Position> positions)
            : base(projection,String.Empty, Styles.CountyText, Styles.ForeignTerritory, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the ForeignTerritory class.
        /// </summary>
        public ForeignTerritory(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Styles.CountyText, Styles.ForeignTerritory, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the ForeignTerritory class.
        /// </summary>
        public ForeignTerritory(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Styles.CountyText, Styles.ForeignTerritory, Percent.Zero, positions)
        { }

        /// <summary>
        /// Initializes a new instance of the ForeignTerritory class from deserialized geographic data
        /// in XML format.
        /// </summary>
        public ForeignTerritory(Projection projection, XmlReader reader)
            : base(projection, String.Empty, Styles.CountyText, Styles.ForeignTerritory, Percent.Zero, reader)
        { }
        #region geography
        /// <summary>
        /// A low value of 150 keeps these polygons beneath line features such as rivers at 800.
        /// </summary>
        public override int ZOrder
        {
            get
            {
                return 150;
            }
        }
        #endregion
    }
}
