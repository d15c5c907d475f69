/*
 * Builds a sealed labeled polygon that starts with empty text, the county text and shape styles,
 * and zero smoothing, and reports a constant ZOrder of 300.
 */
using System;
using System.Collections.Generic;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    public sealed class Parish : LabeledPolygon
    {
        public Parish(List<Position> positions)
            : base(String.Empty, Styles.CountyText, Styles.County, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Takes positions inline and passes the same fixed styles as the list overload.
        /// </summary>
        public Parish(params Position[] positions)
            : base(String.Empty, Styles.CountyText, Styles.County, Percent.Zero, positions)
        {
        }

        /// Gets the ZOrder of the shape.
        public override int ZOrder
        {
            // The value is constant, so it never changes with the positions.
            get { return 300; }
        }
    }
}
