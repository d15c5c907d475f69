using System;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using System.Collections.Generic;
using System.Xml;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Represents a railroad.
    /// </summary>
    public class Railroad : LabeledLine
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Railroad" /> class.
        /// </summary>
        public Railroad(Projection projection, IEnumerable<Position> positions)
            : base(projection, String.Empty, Styles.RailroadText, Styles.Railroad, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Railroad" /> class.
        /// </summary>
        public Railroad(Projection projection, List<Position> positions)
            : base(projection, String.Empty, Styles.RailroadText, Styles.Railroad, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Railroad" /> class.
        /// </summary>
        public Railroad(Projection projection, params Position[] positions)
            : base(projection, String.Empty, Styles.RailroadText, Styles.Railroad, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Railroad" /> class.
        /// </summary>
        public Railroad(Projection projection, XmlReader reader)
            : base(projection, String.Empty, Styles.RailroadText, Styles.Railroad, Percent.Zero, reader)
        {
        }

        /// <version version="1.0.0">New property.</version>
        public override int ZOrder { get { return 900; } }
    }
}
