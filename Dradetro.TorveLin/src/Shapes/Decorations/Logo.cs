/*
 * Draws an image as a map decoration at one of nine positions in the pixel extent, 10 pixels in
 * from the edges it is anchored to. Constructors take an image directly or load a Bitmap from a
 * stream or file, and default to BottomRight. Only loaded bitmaps are marked as owned and disposed
 * with the logo. OnPaint rebuilds one shared Matrix on every paint, sets it as the graphics
 * transform, draws at the origin and resets the transform, so the matrix must still exist whenever
 * painting happens.
 */
using System;
using System.Drawing;
using Dradetro.TorveLin.Drawing;
using System.Drawing.Drawing2D;

using System.IO;
using System.Security.Permissions;

namespace Dradetro.TorveLin.Shapes.Decorations
{
    /// <summary>
    /// Represents a decoration that displays an image on the screen.
    /// </summary>
    public class Logo : Decoration
    {

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Logo"/> class using the specified <paramref name="image"/> property.
        /// </summary>
        public Logo(Image image)
            : this(image, ContentAlignment.BottomRight)
        {
        }

        public Logo(Stream stream)
            : this(stream, ContentAlignment.BottomRight)
        {
        }

        /// <summary>
        /// Loads the named file into a bitmap at BottomRight, and callers need file read
        /// permission, which is demanded at link time.
        /// </summary>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public Logo(string fileName)
            :this(fileName, ContentAlignment.BottomRight)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Logo"/> class using the specified <paramref name="image"/> and <paramref name="alignment"/> properties.
        /// </summary>
        public Logo(Image image, ContentAlignment alignment)
        {
            _Adjustment = new Matrix();

            if (image == null)
            {
                throw new ArgumentNullException("image", "The Image parameter cannot be null when creating a new Logo object.");
            }

            // A caller-supplied image is not marked as owned, so Dispose leaves it for the caller
            // to release.
            this._Image = image;
            this._Alignment = alignment;
        }

        

        public Logo(Stream stream, ContentAlignment alignment)
        {
            _Adjustment = new Matrix();

            if (stream == null)
            {
                throw new ArgumentNullException("stream", "The Stream parameter cannot be null when creating a new Logo object.");
            }

            // The stream is read into a Bitmap that the logo owns, and Dispose releases it.
            _Image = new Bitmap(stream);
            this._IsImagePwned = true;
            this._Alignment = alignment;
        }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public Logo(string fileName, ContentAlignment alignment)
        {
            _Adjustment = new Matrix();

            if (fileName == null)
            {
                throw new ArgumentNullException("fileName", "The FileName parameter cannot be null when creating a new Logo object.");
            }

            _Image = new Bitmap(fileName);   
            this._IsImagePwned = true;
            this._Alignment = alignment;

        }


        #endregion

        #region Methods

        /// <summary>
        /// Disposes of this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only images the logo created itself are disposed. The matrix is released on either
            // path, while the image reference is cleared only when disposing is true.
            if (_Image != null && _IsImagePwned)
            {
                _Image.Dispose();
            }

            if (_Adjustment != null)
            {
                _Adjustment.Dispose();
                _Adjustment = null;
            }

            if (disposing)
            {
                _Image = null;
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises AlignmentChanged with empty event data and skips the call when nobody has
        /// subscribed.
        /// </summary>
        protected void OnAlignmentChanged()
        {
            if (AlignmentChanged != null)
                AlignmentChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Each paint starts from an identity matrix and appends a translation chosen by alignment.
        /// Example: with an 800 by 600 pixel extent and a 100 by 50 image, BottomRight moves the
        /// image to (690, 540) and TopCenter moves it to (350, 10).
        /// </summary>
        protected override void OnPaint(GraphicsContext context)
        {
            _Adjustment.Reset();
            _Adjustment.Scale(1, 1, MatrixOrder.Append);

            switch (_Alignment)
            {
                case ContentAlignment.TopLeft:
                    _Adjustment.Translate(10, 10, MatrixOrder.Append);
                    break;
                case ContentAlignment.TopCenter:
                    _Adjustment.Translate(context.PixelExtent.Width * 0.5f - _Image.Width * 0.5f, 10, MatrixOrder.Append);
                    break;
                case ContentAlignment.TopRight:
                    _Adjustment.Translate(context.PixelExtent.Width - _Image.Width - 10, 10, MatrixOrder.Append);
                    break;
                case ContentAlignment.MiddleLeft:
                    _Adjustment.Translate(10, context.PixelExtent.Height * 0.5f - _Image.Height * 0.5f, MatrixOrder.Append);
                    break;
                case ContentAlignment.MiddleCenter:
                    _Adjustment.Translate(context.PixelExtent.Width * 0.5f - _Image.Width * 0.5f, context.PixelExtent.Height * 0.5f - _Image.Height * 0.5f, MatrixOrder.Append);
                    break;
                case ContentAlignment.BottomCenter:
                    _Adjustment.Translate(context.PixelExtent.Width * 0.5f - _Image.Width * 0.5f, context.PixelExtent.Height - _Image.Height - 10, MatrixOrder.Append);
                    break;
                case ContentAlignment.BottomRight:
                    _Adjustment.Translate(context.PixelExtent.Width - _Image.Width - 10, context.PixelExtent.Height - _Image.Height - 10, MatrixOrder.Append);
                    break;
                case ContentAlignment.MiddleRight:
                    _Adjustment.Translate(context.PixelExtent.Width - _Image.Width - 10, context.PixelExtent.Height * 0.5f - _Image.Height * 0.5f, MatrixOrder.Append);
                    break;
                case ContentAlignment.BottomLeft:
                    _Adjustment.Translate(10, context.PixelExtent.Height - _Image.Height - 10, MatrixOrder.Append);
                    break;
            }

            // The image is drawn at the origin and placed by the transform. Resetting afterwards
            // stops later painting on the same Graphics from picking up the offset.
            context.Graphics.Transform = _Adjustment;
            context.Graphics.DrawImage(_Image, Point.Empty);
            context.Graphics.ResetTransform();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Raised by the Alignment setter only when the value actually changes.
        /// </summary>
        public event EventHandler AlignmentChanged;
        private Matrix _Adjustment;
        private ContentAlignment _Alignment;
        private Image _Image;
        /// <summary>
        /// True when this logo loaded the image from a stream or file and must dispose of it.
        /// </summary>
        private bool _IsImagePwned;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the <see cref="System.Drawing.ContentAlignment"/> relative to the map extent.
        /// </summary>
        /// <value>The <see cref="System.Drawing.ContentAlignment.BottomRight"/> by default.</value>
        public ContentAlignment Alignment
        {
            get { return _Alignment; }
            set
            {
                // An unchanged alignment raises no event and triggers no refresh. A changed one
                // notifies subscribers first and then repaints.
                if (!_Alignment.Equals(value))
                {
                    _Alignment = value;
                    OnAlignmentChanged();
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Image"/> to render as a decoration.
        /// </summary>
        public Image Image
        {
            // Returns the image itself; an image loaded from a stream or file is disposed when the
            // logo is.
            get { return _Image; }
        }
        #endregion

        
    }
}
