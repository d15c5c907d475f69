// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System.Collections.Generic;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes
{
    using Dradetro.TorveLin.Drawing;
    using Dradetro.TorveLin.Drawing.Styles;

    /// <summary>
    /// Fills the whole visible area with a style, under everything else.
    /// </summary>
    public class Background : GeographicObject
    {
        private Style _Style;
        private int _ZOrder = int.MinValue;

        public Background()
            : this(Styles.Ocean)
        {
        }

        public Background(Style style)
        {
            _Style = style;
            IsProjectedExtentNeeded = true;
        }

        public Style Style
        {
            get { return _Style; }
            set { _Style = value; }
        }

        protected override RectangleF CalculateProjectedExtent()
        {
            return Projection.MaximumProjectedExtent;
        }

        protected override void OnPaint(GraphicsContext context)
        {
            _Style.InvokePaint(context, context.ProjectedExtent);
        }

        public override void Search(PointF projectedLocation, List<GeographicObject> results)
        {
        }

        public override bool IsEmpty
        {
            get { return false; }
        }

        public override int ZOrder
        {
            get { return _ZOrder; }
            set { _ZOrder = value; }
        }
    }
}
