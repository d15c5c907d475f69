using System;
using System.Drawing.Drawing2D;
using System.Drawing;
namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// Represents a style that paints nothing.
    /// </summary>
    public sealed class NullStyle : Style
    {

        /// <summary>
        /// Represents a <see cref="NullStyle"/> with no behavior.
        /// </summary>
        public static readonly NullStyle Empty = new NullStyle();

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NullStyle"/> class.
        /// </summary>
        private NullStyle()
        {
            
        }



        #endregion

        #region Methods



        /// <summary>
        /// Paints the path
        /// </summary>
        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            
        }

        /// <summary>
        /// Paints the rectangle
        /// </summary>
        protected override void OnPaint(GraphicsContext context, System.Drawing.RectangleF rectangle)
        {
            
        }

        /// <summary>
        /// Painting with this style also skips the start-of-paint step, so no hook of the style
        /// draws or prepares anything.
        /// </summary>
        protected override void OnPaintStarted(GraphicsContext context)
        {
            
        }

        /// <summary>
        /// The format and provider are ignored, so every instance, including the shared Empty one,
        /// reports the same text.
        /// </summary>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Empty";
        }
        #endregion
        
}
}
