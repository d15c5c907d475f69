/*
 * A labeled polygon for urban areas; every constructor passes LabeledPolygon an empty label, the
 * urban-area text and fill styles and TwentyPercent, and they differ only in how the positions
 * arrive.
 */
using System.Xml;
using System.Collections.Generic;

using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace Dradetro.TorveLin.Shapes.Common
{
    public class UrbanArea : LabeledPolygon
    {

        public UrbanArea(Projection projection, IEnumerable<Position> positions):
            base(projection, string.Empty, Styles.UrbanAreaText, Styles.UrbanArea, Percent.TwentyPercent, positions)
        { }
        
        public UrbanArea(Projection projection, List<Position> positions):
            base(projection, string.Empty, Styles.UrbanAreaText, Styles.UrbanArea, Percent.TwentyPercent, positions)
        { }
        
        /// <summary>
        /// With params, callers can list positions inline, and a call with none passes an empty
        /// array.
        /// </summary>
        public UrbanArea(Projection projection, params Position[] positions):
            base(projection, string.Empty, Styles.UrbanAreaText, Styles.UrbanArea, Percent.TwentyPercent, positions)
        { }
        
        /// <summary>
        /// Positions come from the XML reader through the base constructor rather than from a
        /// collection.
        /// </summary>
        public UrbanArea(Projection projection, XmlReader reader):
            base(projection, string.Empty, Styles.UrbanAreaText, Styles.UrbanArea, Percent.TwentyPercent, reader)
        { }

        /// <summary>
        /// Fixed drawing order value of 350; where that places it depends on the ZOrder values of
        /// other shapes.
        /// </summary>
        public override int ZOrder
        {
            get
            {
                return 350;
            }
        }


    }
}
