/*
 * Draws a progress bar decoration filled to the share of Value between Minimum and Maximum, with
 * an optional caption and percentage. The bar is placed by a ContentAlignment within the view and
 * then shifted by Location. Setters call Refresh only when the stored value changes. OnPaint and
 * Dispose both hold the per-instance SyncRoot lock, so painting and disposal do not interleave.
 * The static defaults feed the short constructor only at construction time, and the brushes and
 * pen built there are owned by the instance and released in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Shapes.Decorations
{
    public class ProgressIndicator : Decoration
    {
        #region Public Constructors

        /// <summary>
        /// Starts at a minimum of 0 and takes every other setting from the static defaults as they
        /// stand at this call.
        /// </summary>
        public ProgressIndicator(long maximum) :
            this(0, maximum, _DefaultSize, _DefaultAlignment, _DefaultBackgroundColor, _DefaultFillColor, _DefaultOutlineColor, _DefaultTextColor, _DefaultFont)
        { }

        /// <summary>
        /// The colors become new brushes and a pen of width 0.1 here, so later changes to the
        /// static defaults do not reach this instance; the font is kept by reference.
        /// </summary>
        public ProgressIndicator(long minimum, long maximum, SizeF size, ContentAlignment alignment, Color backgroundColor, Color fillColor, Color outlineColor, Color textColor, Font font)
        {
            _Minimum = minimum;
            _Maximum = maximum;
            _Size = size;
            _Alignment = alignment;
            _Background = new SolidBrush(backgroundColor);
            _FillBrush = new SolidBrush(fillColor);
            _OutlinePen = new Pen(outlineColor, 0.1F);
            _TextBrush = new SolidBrush(textColor);
            _TextFont = font;
        }

        #endregion

        #region Public Properties

        public ContentAlignment Alignment
        {
            get { return _Alignment; }
            set { if(!_Alignment.Equals(value)) { _Alignment = value; Refresh(); } }
        }

        public static ContentAlignment DefaultAlignment
        {
            get { return _DefaultAlignment; }
            set { _DefaultAlignment = value; }
        }

        public static Color DefaultBackgroundColor
        {
            get { return _DefaultBackgroundColor; }
            set { _DefaultBackgroundColor = value; }
        }

        public static Color DefaultFillColor
        {
            get { return _DefaultFillColor; }
            set { _DefaultFillColor = value; }
        }

        public static Font DefaultFont
        {
            get { return _DefaultFont; }
            set { _DefaultFont = value; }
        }

        public static Color DefaultOutlineColor
        {
            get { return _DefaultOutlineColor; }
            set { _DefaultOutlineColor = value; }
        }

        public static SizeF DefaultSize
        {
            get { return _DefaultSize; }
            set { _DefaultSize = value; }
        }

        public static Color DefaultTextColor
        {
            get { return _DefaultTextColor; }
            set { _DefaultTextColor = value; }
        }

        public bool IsPercentageDisplayed
        {
            get { return _IsPercentageDisplayed; }
            set { if(!_IsPercentageDisplayed.Equals(value)) { _IsPercentageDisplayed = value; Refresh(); } }
        }

        public PointF Location
        {
            get { return _Location; }
            set { if (!_Location.Equals(value)) { _Location = value; Refresh(); } }
        }

        public long Maximum
        {
            get { return _Maximum; }
        }

        public long Minimum
        {
            get { return _Minimum; }
        }

        public SizeF Size
        {
            get { return _Size; }
            set
            {
                // Zero or negative sizes are refused before the change test, so such a size never
                // reaches OnPaint.
                if (value.Width <= 0 || value.Height <= 0)
                    throw new ArgumentOutOfRangeException("Size", "The width and height of a ProgressBar decoration must be greater than zero.");

                if (!_Size.Equals(value))
                {
                    _Size = value; Refresh();
                }
            }
        }

        public string Text
        {
            get { return _Text; }
            set
            {
                // A null text always counts as a change, so setting null again calls Refresh
                // again.
                if (_Text == null || _Text != value)
                {
                    _Text = value;
                    Refresh();
                }
            }
        }

        public long Value
        {
            get { return _Value; }
            set
            {
                // The range check runs before the equality test. With a range of 0 to 200, for
                // example, setting 250 throws and leaves the old value.
                if (value < _Minimum)
                    throw new ArgumentOutOfRangeException("value", "The value of a ProgressBar decoration cannot be below the minimum.");
                else if (value > _Maximum)
                    throw new ArgumentOutOfRangeException("value", "The value of a ProgressBar decoration cannot be above the maximum.");

                if (!_Value.Equals(value))
                {
                    _Value = value; Refresh();
                }
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            lock (SyncRoot)
            {
                base.Dispose(disposing);

                // The font is dropped rather than disposed, since it may be the shared static
                // DefaultFont passed in by the short constructor.
                _TextFont = null;

                // Each GDI+ object is disposed with any error swallowed and its field cleared in
                // finally, so a second Dispose call skips it.
                if (_Background != null)
                {
                    try { _Background.Dispose(); }
                    catch { }
                    finally { _Background = null; }
                }

                if (_FillBrush != null)
                {
                    try { _FillBrush.Dispose(); }
                    catch { }
                    finally { _FillBrush = null; }
                }

                if (_OutlinePen != null)
                {
                    try { _OutlinePen.Dispose(); }
                    catch { }
                    finally { _OutlinePen = null; }
                }

                if (_TextBrush != null)
                {
                    try { _TextBrush.Dispose(); }
                    catch { }
                    finally { _TextBrush = null; }
                }
            }
        }

        protected override void OnPaint(Dradetro.TorveLin.Drawing.GraphicsContext context)
        {
            lock (SyncRoot)
            {
                string txt; double percentage;
                // This is the fraction of the range covered. With Minimum 0, Maximum 200 and Value
                // 50 it is 0.25, which fills a quarter of the bar and shows 25. When Maximum
                // equals Minimum the ratio is not finite, and with the percentage shown
                // Convert.ToInt32 throws OverflowException.
                percentage = Convert.ToDouble(_Value - _Minimum) / Convert.ToDouble(_Maximum - _Minimum);

                if (_IsPercentageDisplayed)
                {
                    // Convert.ToInt32 rounds halves to the even integer, so 0.125 shows as 12.
                    int p = Convert.ToInt32(percentage * 100.0);
                    // Without a caption only the bare number is shown, with no percent sign; with
                    // one, the percentage follows in parentheses, as in "data.bin (25%)".
                    if (_Text == null)
                        txt = p.ToString();
                    else
                        txt = _Text + " (" + p.ToString() + "%)";
                }
                else
                {
                    txt = _Text;
                }

                Matrix matrix = new Matrix();
                // This places the bar inside the pixel extent. For TopCenter with an 800 pixel
                // wide view and a 150 wide bar, x = 400 - 75 = 325. TopLeft and any unlisted value
                // leave the bar at the origin.
                switch (_Alignment)
                {
                    case ContentAlignment.TopCenter:
                        matrix.Translate(context.PixelExtent.Width * 0.5F - _Size.Width * 0.5F, 0, MatrixOrder.Append);
                        break;
                    case ContentAlignment.TopRight:
                        matrix.Translate(context.PixelExtent.Width - _Size.Width, 0, MatrixOrder.Append);
                        break;
                    case ContentAlignment.MiddleLeft:
                        matrix.Translate(0, context.PixelExtent.Height * 0.5F - _Size.Height * 0.5F, MatrixOrder.Append);
                        break;
                    case ContentAlignment.MiddleCenter:
                        matrix.Translate(context.PixelExtent.Width * 0.5F - _Size.Width * 0.5F, context.PixelExtent.Height * 0.5F - _Size.Height * 0.5F, MatrixOrder.Append);
                        break;
                    case ContentAlignment.BottomCenter:
                        matrix.Translate(context.PixelExtent.Width * 0.5F - _Size.Width * 0.5F, context.PixelExtent.Height - _Size.Height, MatrixOrder.Append);
                        break;
                    case ContentAlignment.BottomRight:
                        matrix.Translate(context.PixelExtent.Width - _Size.Width, context.PixelExtent.Height - _Size.Height, MatrixOrder.Append);
                        break;
                    case ContentAlignment.MiddleRight:
                        matrix.Translate(context.PixelExtent.Width - _Size.Width, context.PixelExtent.Height * 0.5F - _Size.Height * 0.5F, MatrixOrder.Append);
                        break;
                    case ContentAlignment.BottomLeft:
                        matrix.Translate(0, context.PixelExtent.Height - _Size.Height, MatrixOrder.Append);
                        break;
                    default:
                        break;
                }

                // Location adds an extra offset on top of the aligned position.
                if (!_Location.IsEmpty)
                {
                    matrix.Translate(_Location.X, _Location.Y);
                }

                // Assigning the matrix replaces any transform the graphics had, and ResetTransform
                // afterwards leaves the identity rather than that earlier transform.
                context.Graphics.Transform = matrix;
                context.Graphics.FillRectangle(_Background, new RectangleF(PointF.Empty, _Size));
                // The fill covers the background from the left edge to the covered fraction of the
                // width.
                context.Graphics.FillRectangle(_FillBrush, new RectangleF(0, 0, Convert.ToSingle(_Size.Width * percentage), _Size.Height));
                if (txt != null)
                {
                    // The text is measured on DesktopGraphics, not the paint context, then placed
                    // 4 units from the left with its top 0.4 of its height above the bar's middle.
                    SizeF textSize = Dradetro.TorveLin.Drawing.GraphicsContext.DesktopGraphics.MeasureString(txt, _TextFont);
                    GraphicsPath path = new GraphicsPath();
                    path.AddString(txt, _TextFont.FontFamily, (int)_TextFont.Style, _TextFont.Size, new PointF(4, _Size.Height * 0.5F - textSize.Height * 0.4F), GeographicObject.DefaultStringFormat);
                    context.Graphics.FillPath(_TextBrush, path);
                    path.Dispose();
                }
                // The outline is drawn last so it stays on top of the fill and the text.
                context.Graphics.DrawRectangle(_OutlinePen, 0, 0, _Size.Width, _Size.Height);
                context.Graphics.ResetTransform();
                matrix.Dispose();
            }
        }

        #endregion Protected Methods

        #region Private Fields

        private ContentAlignment _Alignment;
        private SolidBrush _Background;
        private SolidBrush _FillBrush;
        private bool _IsPercentageDisplayed = true;
        private PointF _Location;
        private long _Maximum;
        private long _Minimum;
        private Pen _OutlinePen;
        private SizeF _Size;
        private string _Text;
        private SolidBrush _TextBrush;
        private Font _TextFont;
        private long _Value;

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Per-instance lock shared by OnPaint and Dispose.
        /// </summary>
        private readonly object SyncRoot = new object();
        static ContentAlignment _DefaultAlignment = ContentAlignment.TopCenter;
        static Color _DefaultBackgroundColor = Color.FromArgb(128, Color.DarkGreen);
        static Color _DefaultFillColor = Color.FromArgb(200, Color.LightGreen);
        static Font _DefaultFont = new Font("Segoe UI", 12, FontStyle.Regular);
        static Color _DefaultOutlineColor = Color.FromArgb(240, Color.Black);
        static SizeF _DefaultSize = new SizeF(150, 20);
        static Color _DefaultTextColor = Color.FromArgb(200, Color.Black);

        #endregion Private Static Fields
    }
}
