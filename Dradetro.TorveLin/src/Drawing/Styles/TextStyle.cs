using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Shapes;

namespace Dradetro.TorveLin.Drawing.Styles {
  /// <summary>
  /// Defines a text style for use in a renderer with a specified font, brush color, alignment, and alignment precision.
  /// </summary>
  public class TextStyle : Style, ICloneable<TextStyle> {
    #region Member Variables
    private Angle _Angle;
    private Color _BackColor;
    private SolidBrush _Brush;
    private LabelAlignment _Alignment = LabelAlignment.Centroid;
    private LabelAlignmentPrecision _AlignmentPrecision = LabelAlignmentPrecision.Low;
    private bool _IsAngleAutomatic = true;
    private Font _Font;
    private Color _TextColor;
    private Distance _TextHeight;

    internal float HalfFontHeight;
    internal float HalfFontSize;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of <see cref="TextStyle"/>.
    /// </summary>
    /// <param name="font">A <see cref="Font"/> to render text labels in.</param>
    /// <param name="brush"> A <see cref="SolidBrush"/> to render text labels in.</param>
    /// <param name="alignment">A <see cref="LabelAlignment"/> that defines where the text will be rendered in respect to the object being rendered.
    /// If rendering <see cref="Dradetro.TorveLin.Shapes.Point"/> this value is discarded.</param>
    /// <param name="alignmentPrecision">A <see cref="LabelAlignmentPrecision"/> that defines how the text will be rendered; CharacterBased renders text exactly above
    /// an object, ShapeBase measures the size of the string to center above or below (depending on which side of the object the text is being rendered) the object. If alignment is 
    /// <see cref="LabelAlignment.Centroid"/> this value is discarded.</param>
    public TextStyle(Font font, SolidBrush brush, LabelAlignment alignment, LabelAlignmentPrecision alignmentPrecision) {
      if (brush == null)
        throw new ArgumentNullException("brush", "Text styles cannot have a null brush.");

      if (font == null)
        throw new ArgumentNullException("font", "Text styles cannot have a null text font.");

      _Brush = brush;
      _TextColor = _Brush.Color;
      _Font = font;

      _Alignment = alignment;
      _AlignmentPrecision = alignmentPrecision;

      // Half of the font's em size and pixel height are cached here because the string-based
      // extent estimate below uses them for every label. A 10pt font with Height 15 gives 5 and
      // 7.5.
      HalfFontSize = _Font.Size * (float)(.5);
      HalfFontHeight = _Font.Height * (float)(.5);
    }
    #endregion

    #region ICloneable<TextStyle> Members
    public new TextStyle Clone() {
      // The clone gets its own font and a new brush built only from the colour.
      return CopySettingsTo(new TextStyle((Font)Font.Clone(), new SolidBrush(Brush.Color), Alignment, AlignmentPrecision));
    }

    /// <summary>
    /// Copies Angle, BackColor, TextHeight and IsAngleAutomatic to a clone and returns it.
    /// </summary>
    protected T CopySettingsTo<T>(T clone) where T : TextStyle {
      clone.Angle = Angle;
      clone.BackColor = BackColor;
      clone.TextHeight = TextHeight;
      clone.IsAngleAutomatic = IsAngleAutomatic;
      return clone;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Method to match the aspect ratio of the extent of a given object and the label.
    /// </summary>
    /// <param name="objectExtent">The extent of a given object.</param>
    /// <param name="text">The extent of a given object's label</param>
    internal virtual RectangleF MatchCurrentExtent(RectangleF objectExtent, GraphicsPath text) {
      RectangleF drawLabel = text.GetBounds();
      float ratio = 0;
      Matrix m = new Matrix();
      // TextHeight is read in kilometres, so the label path and objectExtent are assumed to share
      // that unit. A zero or negative height leaves the label at its measured size.
      float h = (float)_TextHeight.ToKilometers().Value;

      // Scale the text to match textHeight
      if (h > 0.0f && h != drawLabel.Height) {
        // Example: a target height of 2 and measured bounds 0.5 high give a ratio of 4. The bounds
        // are scaled here so the alignment offsets below use the scaled size.
        ratio = h / drawLabel.Height;
        drawLabel.X *= ratio;
        drawLabel.Y *= ratio;
        drawLabel.Height *= ratio;
        drawLabel.Width *= ratio;

        m.Scale(ratio, ratio);
      }

      //Reset to LabelAlignment
      m.Translate(-drawLabel.Left, -drawLabel.Top, MatrixOrder.Append);

      // An alignment value not listed here adds no offset, so the label stays at the origin.
      switch (_Alignment) {
        case LabelAlignment.TopLeft:
          m.Translate(objectExtent.Left - drawLabel.Width, objectExtent.Top - drawLabel.Height, MatrixOrder.Append);
          break;
        case LabelAlignment.TopCenter:
          m.Translate(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Top - drawLabel.Height, MatrixOrder.Append);
          break;
        case LabelAlignment.TopRight:
          m.Translate(objectExtent.Right, objectExtent.Top - drawLabel.Height, MatrixOrder.Append);
          break;
        case LabelAlignment.MiddleLeft:
          m.Translate(objectExtent.Left - drawLabel.Width, objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f), MatrixOrder.Append);
          break;
        case LabelAlignment.MiddleCenter:
        case LabelAlignment.Centroid:
          m.Translate(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f), MatrixOrder.Append);
          break;
        case LabelAlignment.MiddleRight:
          m.Translate(objectExtent.Left + objectExtent.Width, objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f), MatrixOrder.Append);
          break;
        case LabelAlignment.BottomLeft:
          m.Translate(objectExtent.Left - drawLabel.Width, objectExtent.Bottom, MatrixOrder.Append);
          break;
        case LabelAlignment.BottomCenter:
          m.Translate(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Bottom, MatrixOrder.Append);
          break;
        case LabelAlignment.BottomRight:
          m.Translate(objectExtent.Right, objectExtent.Bottom, MatrixOrder.Append);
          break;
      }

      text.Transform(m);
      m.Dispose();

      // The path is transformed in place, so the caller's GraphicsPath now holds the positioned
      // label.
      return text.GetBounds();
    }

    /// <summary>
    /// Method to match the aspect ratio of the extent of a given object and the label.
    /// </summary>
    /// <param name="objectExtent">The extent of a given object.</param>
    /// <param name="text">The extent of a given object's label</param>
    internal virtual RectangleF MatchCurrentExtent(RectangleF objectExtent, string text) {
      // For null or empty text the object's own extent is returned unchanged.
      if (String.IsNullOrEmpty(text))
        return objectExtent;

      // This is a rough size with no text measurement. Example: 6 characters with HalfFontSize 5
      // and HalfFontHeight 7.5 give a 30 by 7.5 box.
      SizeF drawLabel = new SizeF(HalfFontSize * text.Length, HalfFontHeight);
      PointF newLocation = PointF.Empty;
      float h = (float)_TextHeight.ToKilometers().Value;
      float ratio;

      // Scale the text to match textHeight
      if (h > 0.0f && h != drawLabel.Height) {
        ratio = h / drawLabel.Height;
        drawLabel.Height *= ratio;
        drawLabel.Width *= ratio;
      }

      switch (_Alignment) {
        case LabelAlignment.TopLeft:
          newLocation = new PointF(objectExtent.Left - drawLabel.Width, objectExtent.Top - drawLabel.Height);
          break;
        case LabelAlignment.TopCenter:
          newLocation = new PointF(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Top - drawLabel.Height);
          break;
        case LabelAlignment.TopRight:
          newLocation = new PointF(objectExtent.Right, objectExtent.Top - drawLabel.Height);
          break;
        case LabelAlignment.MiddleLeft:
          newLocation = new PointF(objectExtent.Left - drawLabel.Width, objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f));
          break;
        case LabelAlignment.MiddleCenter:
        case LabelAlignment.Centroid:
          newLocation = new PointF(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f));
          break;
        case LabelAlignment.MiddleRight:
          newLocation = new PointF(objectExtent.Left + objectExtent.Width, objectExtent.Top + (objectExtent.Height * .5f) - (drawLabel.Height * .5f));
          break;
        case LabelAlignment.BottomLeft:
          newLocation = new PointF(objectExtent.Left - drawLabel.Width, objectExtent.Bottom);
          break;
        case LabelAlignment.BottomCenter:
          newLocation = new PointF(objectExtent.Left + (objectExtent.Width * .5f) - (drawLabel.Width * .5f), objectExtent.Bottom);
          break;
        case LabelAlignment.BottomRight:
          newLocation = new PointF(objectExtent.Right, objectExtent.Bottom);
          break;
        default:
          newLocation = PointF.Empty;
          break;
      }

      return new RectangleF(newLocation.X, newLocation.Y, drawLabel.Width, drawLabel.Height);
    }

    protected override void OnPaint(GraphicsContext context, GraphicsPath path) {
      // The background fills the bounds of the glyph path before the text. The shared brush is
      // switched to the back colour and then restored, so the text fill after it uses TextColor.
      if (!_BackColor.IsEmpty) {
        _Brush.Color = _BackColor;
        context.Graphics.FillRectangle(_Brush, path.GetBounds());
        _Brush.Color = _TextColor;
      }
      context.Graphics.FillPath(_Brush, path);
    }
    protected override void OnPaint(GraphicsContext context, RectangleF rectangle) {
      throw new NotImplementedException("This OnPaint overload is not supported for text styles.");
    }
    public virtual void OnPaint(GraphicsContext context, string text, Angle alignment, PointF location) {
      if (!alignment.IsEmpty) {
        Matrix m = new Matrix();
        PointF c = RectangleFHelper.Center(context.PixelExtent);

        // Rotation is about the centre of the pixel extent. The anchor is rotated by the opposite
        // angle so the string lands at its unrotated position once the graphics transform is
        // applied.
        m.RotateAt((float)alignment.DecimalDegrees, c);
        PointF point = RectangleFHelper.RotatePointF(context.ToPixelUnrotated(location), alignment.Multiply(-1d), c);

        context.Graphics.Transform = m;
        context.Graphics.DrawString(text, Font, _Brush, point);
        // The context's own transform is put back so later drawing is not rotated.
        context.Graphics.Transform = context.Transform;
      }
      else
        context.Graphics.DrawString(text, Font, _Brush, location.X, location.Y);
    }
    public virtual void OnPaint(GraphicsContext context, string text, Angle alignment, RectangleF rectangle) {
      GraphicsPath drawString = new GraphicsPath();
      // The label is built at the origin in font units. It is then moved to the origin by its
      // bounds, rotated, scaled and translated, in that order.
      drawString.AddString(text, Font.FontFamily, (int)Font.Style, Font.Size, PointF.Empty, GeographicObject.DefaultStringFormat);
      PointF pt = context.ToPixel(rectangle.Location);
      RectangleF bounds = drawString.GetBounds();
      Matrix m = new Matrix();

      m.Translate(-bounds.X, -bounds.Y, MatrixOrder.Append);

      if (!alignment.IsEmpty)
        m.Rotate((float)alignment.DecimalDegrees, MatrixOrder.Append);
      // Unlike MatchCurrentExtent, this uses the raw TextHeight value with no kilometre
      // conversion.
      float h = (float)TextHeight.Value;

      // get a consistent scale for pixels
      if (h != 0) {
        // The ratio is the target height in pixels over the path's unscaled height. A 20-pixel
        // target over a 10-unit path scales by 2.
        h = context.ToPixelSize(new SizeF(h, h)).Height / drawString.GetBounds().Height;
        m.Scale(h, h, MatrixOrder.Append);
      }
      m.Translate(pt.X, pt.Y, MatrixOrder.Append);
      drawString.Transform(m);

      // The path is already in pixel coordinates, so it is filled with no graphics transform and
      // the context transform is restored afterwards.
      context.Graphics.ResetTransform();
      OnPaint(context, drawString);
      context.Graphics.Transform = context.Transform;
    }
    #endregion

    #region Protected Methods
    protected override void OnPaintStarted(GraphicsContext context) { }
    #endregion

    #region Overridden Methods
    public override string ToString(string format, IFormatProvider formatProvider) {
      return "Text (" + TextColor.ToString() + ")";
    }
    #endregion

    #region Properties
    public LabelAlignment Alignment {
      get { return _Alignment; }
    }
    public LabelAlignmentPrecision AlignmentPrecision { get { return _AlignmentPrecision; } }
    public Angle Angle {
      get { return _Angle; }
      set { if (!_Angle.Equals(value)) _Angle = value; }
    }
    public Color BackColor {
      get { return _BackColor; }
      set { _BackColor = value; }
    }
    public SolidBrush Brush {
      get { return _Brush; }
    }
    public Font Font {
      get { return _Font; }
    }
    public bool IsAngleAutomatic {
      get { return _IsAngleAutomatic; }
      set { if (!_IsAngleAutomatic.Equals(value)) _IsAngleAutomatic = value; }
    }
    public Color TextColor {
      get { return _TextColor; }
      set {
        _TextColor = value;
        // The brush colour change is done under SyncRoot so that a paint using the shared brush
        // does not see it mid-change.
        lock (SyncRoot) {
          _Brush.Color = value;
        }
      }
    }
    public Distance TextHeight {
      get { return _TextHeight; }
      set { _TextHeight = value; }
    }
    #endregion
  }
}
