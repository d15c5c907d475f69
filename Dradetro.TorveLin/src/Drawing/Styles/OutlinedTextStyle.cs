using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Shapes;

namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// Defines a text style for use in a renderer with a specified font, brush color, outline pen, alignment, and alignment precision.
    /// </summary>
    public class OutlinedTextStyle : TextStyle, ICloneable<OutlinedTextStyle> {
        #region Member Variables
        /// <summary>
        /// This is static, so it turns outlines on or off for every outlined text style at once.
        /// </summary>
        private static bool _IsTextOutlinesEnabled = true;
        private Pen _ExteriorPen;
        private SolidBrush _OutlineBrush;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="OutlinedTextStyle"/>.
        /// </summary>
        /// <param name="font">A <see cref="Font"/> to render text labels in.</param>
        /// <param name="interiorBrush"> A <see cref="SolidBrush"/> to render text labels in.</param>
        /// <param name="exteriorPen"> A <see cref="Pen"/> to render text labels outline in.</param>
        /// <param name="alignment">A <see cref="LabelAlignment"/> that defines where the text will be rendered in respect to the object being rendered.
        /// If rendering <see cref="Dradetro.TorveLin.Shapes.Point"/> this value is discarded.</param>
        /// <param name="alignmentPrecision">A <see cref="LabelAlignmentPrecision"/> that defines how the text will be rendered; CharacterBased renders text exactly above
        /// an object, ShapeBase measures the size of the string to center above or below (depending on which side of the object the text is being rendered) the object. If alignment is 
        /// <see cref="LabelAlignment.Centroid"/> this value is discarded.</param>
        public OutlinedTextStyle(Font font, SolidBrush interiorBrush, Pen exteriorPen, LabelAlignment alignment, LabelAlignmentPrecision alignmentPrecision)
            : base(font, interiorBrush, alignment, alignmentPrecision) {
            _ExteriorPen = exteriorPen;
            // The outline is filled with a brush in the pen's colour, because the widened path is
            // filled rather than stroked.
            _OutlineBrush = new SolidBrush(_ExteriorPen.Color);
        }
        #endregion

        #region ICloneable<OutlinedTextStyle> Members
        public new OutlinedTextStyle Clone() {
            // Unlike the base Clone, this copies the brush and pen objects themselves.
            return CopySettingsTo(new OutlinedTextStyle((Font)Font.Clone(), (SolidBrush)Brush.Clone(), (Pen)_ExteriorPen.Clone(), Alignment, AlignmentPrecision));
        }
        #endregion

        #region Protected Methods
        protected override void OnPaint(GraphicsContext context, GraphicsPath path) {
            RectangleF bounds = path.GetBounds();
            GraphicsPath drawPath;

            // Paths projected smaller than the context minimum are skipped completely, so neither
            // the outline nor the text is drawn.
            if (bounds.Height >= context.MinimumProjectedTextSize.Height) {
                if (_IsTextOutlinesEnabled && bounds.Width > .05f) {
                    drawPath = path.Clone() as GraphicsPath;
                    // The copy is moved into device space before widening, so the pen width acts
                    // in pixels and not in map units. This is why the fill is done with a reset
                    // transform.
                    drawPath.Transform(context.Transform);
                    drawPath.Widen(_ExteriorPen);
                    context.Graphics.ResetTransform();
                    context.Graphics.FillPath(_OutlineBrush, drawPath);
                    drawPath.Dispose();
                    context.Graphics.Transform = context.Transform;
                }
                // The text fill comes after the outline, so the letters sit on top of the widened
                // border.
                context.Graphics.FillPath(Brush, path);
            }
        }
        #endregion

        #region Properties
        public static bool IsTextOutlinesEnabled {
            get { return _IsTextOutlinesEnabled; }
            set { _IsTextOutlinesEnabled = value; }
        }
        protected SolidBrush OutlineBrush {
            get { return _OutlineBrush; }
        }
        public Color OutlineBrushColor {
            get {
                lock (SyncRoot) {
                    return _OutlineBrush.Color;
                }
            }
            set {
                lock (SyncRoot) {
                    _OutlineBrush.Color = value;
                }
            }
        }
        #endregion
    }
}
