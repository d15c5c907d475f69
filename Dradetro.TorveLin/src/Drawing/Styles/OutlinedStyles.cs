// The outlined and outlined-filled styles of the library, which were not shipped with it. They
// are written from their subclasses (UnscaledOutlinedStyle, UnscaledOutlinedFilledStyle,
// OutlinedLineStyle, OutlinedTextureStyle) and from Styles.cs. Widths are in projected units
// (kilometers at the default drawing scale).
namespace Dradetro.TorveLin.Drawing.Styles
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// Draws the outline of a shape with a pen scaled with the map.
    /// </summary>
    public class OutlinedStyle : Style, ICloneable<OutlinedStyle>
    {
        /// <summary>
        /// The pen used for every outline draw and for Widen. Dispose clears it only when this
        /// class created it.
        /// </summary>
        private Pen _Pen;
        /// <summary>
        /// Set only by the color-and-width constructor, so Dispose releases only a pen this class
        /// made. A pen passed to the other constructor stays the caller's to dispose.
        /// </summary>
        private bool _IsPenPwned;
        /// <summary>
        /// A copy of the pen's width that CanPaint reads without taking the lock. The PenWidth
        /// setter keeps it equal to _Pen.Width.
        /// </summary>
        private float _PenWidth;

        public OutlinedStyle(Pen pen)
        {
            // Rejects a null pen at once, since every paint, Widen and color call dereferences
            // _Pen.
            if (pen == null)
            {
                throw new ArgumentNullException("pen", "The pen of an outlined style cannot be null.");
            }
            _Pen = pen;
            _PenWidth = pen.Width;
        }

        /// <summary>
        /// Converts the distance to kilometers, the unit the pen width is stored in; for example,
        /// 500 meters gives a width of 0.5.
        /// </summary>
        public OutlinedStyle(Color outlineColor, Distance width)
            : this(outlineColor, (float)width.ToKilometers().Value)
        {
        }

        public OutlinedStyle(Color outlineColor, float widthInKilometers)
        {
            _Pen = new Pen(outlineColor, widthInKilometers);
            _PenWidth = widthInKilometers;
            _IsPenPwned = true;
        }

        /// <summary>
        /// The style paints while its pen is at least as wide as the smallest visible size.
        /// </summary>
        public override bool CanPaint(GraphicsContext context)
        {
            // For example, a 0.2 km pen with a minimum visible width of 0.5 km returns false, and
            // the outline is skipped at that scale.
            return _PenWidth >= context.MinimumProjectedSize.Width;
        }

        public OutlinedStyle Clone()
        {
            // The copy gets a new pen it owns, built from the current color and width, so
            // disposing either style leaves the other's pen intact. Other pen settings, such as
            // dash style, are not carried over.
            return new OutlinedStyle(OutlineColor, PenWidth);
        }

        protected override void Dispose(bool disposing)
        {
            // The base style is disposed first, then the pen if this class owns it. Nulling the
            // field makes a second Dispose skip it.
            base.Dispose(disposing);
            if (_IsPenPwned && _Pen != null)
            {
                _Pen.Dispose();
                _Pen = null;
            }
        }

        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            // The lock keeps a concurrent OutlineColor or PenWidth change from altering the pen in
            // the middle of a draw.
            lock (SyncRoot)
            {
                context.Graphics.DrawPath(_Pen, path);
            }
        }

        protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
        {
            lock (SyncRoot)
            {
                context.Graphics.DrawRectangle(_Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }

        protected override void OnPaintStarted(GraphicsContext context)
        {
        }

        public override void Widen(GraphicsPath path)
        {
            lock (SyncRoot)
            {
                // GraphicsPath.Widen replaces the path with the outline the pen would stroke,
                // using the pen's current width in projected units.
                path.Widen(_Pen);
            }
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Outlined (" + OutlineColor.ToString() + ")";
        }

        protected Pen Pen
        {
            get { return _Pen; }
        }

        public Color OutlineColor
        {
            get
            {
                lock (SyncRoot)
                {
                    return _Pen.Color;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    _Pen.Color = value;
                }
            }
        }

        public float PenWidth
        {
            get { return _PenWidth; }
            set
            {
                lock (SyncRoot)
                {
                    // Both widths change under one lock, so the width CanPaint reads and the width
                    // that is drawn stay the same.
                    _PenWidth = value;
                    _Pen.Width = value;
                }
            }
        }
    }

    /// <summary>
    /// Fills a shape and draws its outline with a pen scaled with the map.
    /// </summary>
    public class OutlinedFilledStyle : OutlinedStyle, ICloneable<OutlinedFilledStyle>
    {
        private SolidBrush _Brush;
        /// <summary>
        /// Set only by the color constructor; a brush passed to the other constructor is left for
        /// its owner to dispose.
        /// </summary>
        private bool _IsBrushPwned;

        public OutlinedFilledStyle(Pen pen, SolidBrush brush)
            : base(pen)
        {
            // Checked after the base constructor has already rejected a null pen.
            if (brush == null)
            {
                throw new ArgumentNullException("brush", "The brush of a filled style cannot be null.");
            }
            _Brush = brush;
        }

        public OutlinedFilledStyle(Color outlineColor, Distance outlineWidth, Color fillColor)
            : base(outlineColor, outlineWidth)
        {
            _Brush = new SolidBrush(fillColor);
            _IsBrushPwned = true;
        }

        /// <summary>
        /// The fill is painted whatever the pen width.
        /// </summary>
        public override bool CanPaint(GraphicsContext context)
        {
            // Unlike the base class, this returns true at every scale, so the fill is drawn even
            // when the pen is thinner than the smallest visible size.
            return true;
        }

        public new OutlinedFilledStyle Clone()
        {
            // PenWidth is in kilometers, so it is wrapped back into a Distance that the base
            // constructor converts again. The copy owns a new pen and a new brush.
            return new OutlinedFilledStyle(OutlineColor, Distance.FromKilometers(PenWidth), FillColor);
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first and releases an owned pen; this then releases an owned
            // brush.
            base.Dispose(disposing);
            if (_IsBrushPwned && _Brush != null)
            {
                _Brush.Dispose();
                _Brush = null;
            }
        }

        protected override void OnPaint(GraphicsContext context, GraphicsPath path)
        {
            lock (SyncRoot)
            {
                // The fill comes before the outline so the outline is drawn on top of the filled
                // interior.
                context.Graphics.FillPath(_Brush, path);
                context.Graphics.DrawPath(Pen, path);
            }
        }

        protected override void OnPaint(GraphicsContext context, RectangleF rectangle)
        {
            lock (SyncRoot)
            {
                context.Graphics.FillRectangle(_Brush, rectangle);
                context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            return "Outlined and Filled (" + OutlineColor.ToString() + ", " + FillColor.ToString() + ")";
        }

        protected SolidBrush Brush
        {
            get { return _Brush; }
        }

        public Color FillColor
        {
            get
            {
                lock (SyncRoot)
                {
                    return _Brush.Color;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    _Brush.Color = value;
                }
            }
        }
    }
}
