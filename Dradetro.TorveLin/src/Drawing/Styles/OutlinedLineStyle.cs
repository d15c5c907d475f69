/*
 * Draws paths and rectangles as outlined lines: a wider outline pen is drawn first and the
 * narrower fill pen on top, so the fill shows a border. Painting locks SyncRoot because it changes
 * the width of the shared fill pen. When base.CanPaint rejects the context, only the fill pen is
 * drawn, at the outline width.
 */
namespace Dradetro.TorveLin.Drawing.Styles {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	public class OutlinedLineStyle : OutlinedStyle, ICloneable<OutlinedLineStyle> {
		/// <summary>
		/// Set only by the color constructor, so Dispose releases the outline pen only when this
		/// class created it and leaves a caller's pen alone.
		/// </summary>
		private bool _IsOutlinePenPwned;
		private Pen _OutlinePen;

		protected float OutlinePenWidth;

		public OutlinedLineStyle(Pen outlinePen, Pen fillPen) : base(fillPen) {
			// The outline must be strictly wider than the fill so a border stays visible; outline
			// width 3 with fill width 3 throws.
			if (outlinePen.Width <= fillPen.Width) {
				throw new ArgumentOutOfRangeException("outlinePen", "The width of an outline Pen must be greater than the interior Pen's width in an OutlinedLineStyle.");
			}
			_OutlinePen = outlinePen;
			OutlinePenWidth = _OutlinePen.Width;
		}

		public OutlinedLineStyle(Color outlineColor, Distance outlineWidth, Color fillColor, Distance fillWidth) : base(fillColor, fillWidth) {
			// The pen width is the distance's kilometer value, so 2 km gives width 2.
			_OutlinePen = new Pen(outlineColor, (float)outlineWidth.ToKilometers().Value) ;
			OutlinePenWidth = _OutlinePen.Width;
			_IsOutlinePenPwned = true;
		}

		public override Boolean CanPaint(GraphicsContext context) {
			// Uses the outline width, so the style can paint even when the fill alone is narrower
			// than the minimum.
			return OutlinePenWidth >= context.MinimumProjectedSize.Width;
		}

		public OutlinedLineStyle Clone() {
			// Builds new pens from colors and widths, so the copy owns and disposes its own pens.
			return new OutlinedLineStyle(OutlineColor, Distance.FromKilometers(OutlinePenWidth), Pen.Color, Distance.FromKilometers(PenWidth));
		}

		protected override void Dispose(Boolean disposing) {
			base.Dispose(disposing);
			if (_IsOutlinePenPwned) { _OutlinePen.Dispose(); }
		}

		protected override void OnPaint(GraphicsContext context, GraphicsPath path) {
			lock (SyncRoot) {
				if (base.CanPaint(context)) {
					context.Graphics.DrawPath(_OutlinePen, path);
					// Resets the width because the fallback branch widens this same pen and would
					// otherwise leave it at the outline width.
					Pen.Width = PenWidth;
					context.Graphics.DrawPath(Pen, path);
				}
				else {
					// Fallback keeps the line's full thickness but draws it in the fill color
					// only.
					Pen.Width = OutlinePenWidth;
					context.Graphics.DrawPath(Pen, path);
				}
			}
		}

		protected override void OnPaint(GraphicsContext context, RectangleF rectangle) {
			lock (SyncRoot) {
				if (base.CanPaint(context)) {
					context.Graphics.DrawRectangle(_OutlinePen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
					Pen.Width = PenWidth;
					context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
				else {
					Pen.Width = OutlinePenWidth;
					context.Graphics.DrawRectangle(Pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
				}
			}
		}

		protected override void OnPaintStarted(GraphicsContext context) {
			base.OnPaintStarted(context);
		}

		public override String ToString(String format, IFormatProvider formatProvider) {
			return "Outlined Line (" + Pen.Color.ToString() + ", " + _OutlinePen.Color.ToString() + ")";
		}

		protected Pen OutlinePen {
			get { return _OutlinePen; }
		}

		public Color OutlinePenColor {
			get {
				lock (SyncRoot) {
					return this._OutlinePen.Color;
				}
			}
			set {
				lock (SyncRoot) {
					_OutlinePen.Color = value;
				}
			}
		}

	}
}
