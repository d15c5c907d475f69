namespace Dradetro.TorveLin.Drawing.Styles {
    using System;
    using System.Drawing.Drawing2D;
    using System.Drawing;

    /// <summary>
    /// Represents a style that paints its geometry with a specific color.
    /// </summary>
    public class FilledStyle : Style, ICloneable<FilledStyle> {

        #region Private fields

        /// <summary>
        /// One brush serves every paint call, and FillColor changes its color in place rather than
        /// replacing it.
        /// </summary>
        private SolidBrush _Brush;
        /// <summary>
        /// True only when this instance created the brush itself. A brush passed in by the caller
        /// is left for the caller to dispose.
        /// </summary>
        private Boolean _IsBrushPwned;

        #endregion


        #region Constructors & finalizers

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="fillColor">The color with which the geometries are filled.</param>
        public FilledStyle(Color fillColor) {
            _Brush = new SolidBrush(fillColor);
            // This marks the brush as created here, so Dispose will release it.
            _IsBrushPwned = true;
        }


        /// <summary>
        /// Creates a new instance of this type with the given brush.
        /// </summary>
        /// <param name="brush">The brush with which to paint the geometry.</param>
        /// <exception cref="ArgumentNullException">Occurs when the given brush is null.</exception>
        public FilledStyle(SolidBrush brush) {
            if (brush == null) {
                throw new ArgumentNullException("brush", "The brush of a filled style cannot be null.");
            }
            // Ownership stays with the caller and _IsBrushPwned stays false, so Dispose never
            // disposes this brush. Changing FillColor still changes the caller's brush.
            _Brush = brush;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Returns a copy of this style.
        /// </summary>
        /// <returns>A copy of this style.</returns>
        public FilledStyle Clone() {
            // The copy gets a new brush built from the current color. Disposing the copy or
            // changing its color leaves this style's brush untouched.
            return new FilledStyle(FillColor);
        }


        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing) {
            // Base disposal runs first, then the brush is released only if this instance created
            // it.
            base.Dispose(disposing);

            // If this style created the original brush, then it needs to dispose of it.
            if (_IsBrushPwned && _Brush != null) {
                _Brush.Dispose();
                // Clearing the field makes a second Dispose call skip the brush.
                _Brush = null;
            }
        }


        /// <summary>
        /// Paints this style for the given path.
        /// </summary>
        /// <param name="context">The context in which to paint this style; its graphics should be used
        /// to paint the style.</param>
        /// <param name="path">The path to paint.</param>
        protected override void OnPaint(GraphicsContext context, GraphicsPath path) {
            // Painting reads the brush without taking SyncRoot, while FillColor reads and writes
            // it under that lock.
            context.Graphics.FillPath(_Brush, path);
        }


        /// <summary>
        /// Paints this style for the given rectangle.
        /// </summary>
        /// <param name="context">The context in which to paint this style; its graphics should be used
        /// to paint the style.</param>
        /// <param name="rectangle">The rectangle to paint.</param>
        protected override void OnPaint(GraphicsContext context, RectangleF rectangle) {
            context.Graphics.FillRectangle(_Brush, rectangle);
        }


        /// <summary>
        /// Runs routines needed to start painting.
        /// </summary>
        /// <param name="context">The context in which to paint this style; its graphics should be used
        /// to paint the style.</param>
        protected override void OnPaintStarted(GraphicsContext context) { }


        /// <summary>
        /// Returns a formatted string representing this object.
        /// </summary>
        /// <param name="format">A format string; can be null.</param>
        /// <param name="formatProvider">A format provider; can be null.</param>
        /// <returns>A formatted string representing this object.</returns>
        public override String ToString(String format, IFormatProvider formatProvider) {
            return "Filled (" + FillColor.ToString() + ")";
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the brush with which to paint the fill color of this style.
        /// </summary>
        protected SolidBrush Brush { get { return _Brush; } }


        /// <summary>
        /// Gets or sets the color with which to fill the inside of the geometry.
        /// </summary>
        public Color FillColor {
            get {
                lock (SyncRoot) {
                    // The lock keeps a read from interleaving with a color change on the shared
                    // brush.
                    return _Brush.Color;
                }
            }
            set {
                lock (SyncRoot) {
                    // The new color takes effect on the next paint and does not require a new
                    // brush.
                    _Brush.Color = value;
                }
            }
        }

        #endregion
    }
}
