using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.IO;
using Dradetro.TorveLin.Imaging;
using System.Security.Permissions;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a standard georeferenced picture.
    /// </summary>
    public class Picture : GeographicObject
    {
        /// <summary>
        /// Either two opposite corners or, as SaveWorldImage expects, four points; null until a
        /// constructor or SetTiePoints assigns them.
        /// </summary>
        private Position[] _cornerPoints;
        private string _FileName;
        private Image _Image;
        private FREE_IMAGE_FORMAT _imageFileFormat;
        /// <summary>
        /// True only when this picture decoded the image itself from a stream or file; only then
        /// does Dispose release the image.
        /// </summary>
        private bool _IsImageOwned;
        private bool _IsProjectionLocked;
        /// <summary>
        /// Built on first paint and used only to convert projected coordinates to pixels of the
        /// source image; released on Dispose.
        /// </summary>
        private GraphicsContext _scalarContext;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class with no image or parameters.
        /// </summary>
        internal Picture()
        {
            _imageFileFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class with no parameters.
        /// </summary>
        internal Picture(Image image)
            : this(Projections.Projection.Default, image)
        {
        }

        /// <summary>
        /// The file name is recorded only when the stream is a FileStream, so ToString can show it;
        /// other streams leave it null.
        /// </summary>
        internal Picture(Stream stream)
        {
            _imageFileFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            FileStream fs = stream as FileStream;
            if (fs != null)
            {
                _FileName = fs.Name;
            }

            // The image stays null if GDI+ cannot decode the stream; CanPaint then always returns
            // false.
            LoadImage(stream, this);
            _IsImageOwned = true;
        }
        
        /// <summary>
        /// The file is opened and passed to the stream constructor; the path as given then replaces
        /// the absolute name the FileStream reported.
        /// </summary>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        internal Picture(string fileName):this(new FileStream(fileName , FileMode.Open, FileAccess.Read))
        {
            _FileName = fileName;
            _IsImageOwned = true;
        }


        /// <summary>
        /// Images passed in are not marked as owned, so disposing the picture leaves them to the
        /// caller.
        /// </summary>
        internal Picture(Projection projection, Image image)
            
            : base(projection)
        {
            _imageFileFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            _Image = image;
            IsProjectedExtentNeeded = true;
        }

        

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="image"/> and <paramref name="extent"/> parameters.
        /// </summary>
        public Picture(Image image, GeographicRectangle extent):this(image)
        {
            // The rectangle's points become the tie points; SaveWorldImage treats a four-point
            // array differently from a two-point one.
            _cornerPoints = extent.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="stream"/> and <paramref name="extent"/> parameters.
        /// </summary>
        public Picture(Stream stream, GeographicRectangle extent)
            : this(stream)
        {
            _cornerPoints = extent.ToArray();
        }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public Picture(string fileName, GeographicRectangle extent)
            : this(fileName)
        {
            _cornerPoints = extent.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="image"/> and <paramref name="cornerPointOne"/> and <paramref name="cornerPointTwo"/> parameters.
        /// </summary>
        public Picture(Image image, Position cornerPointOne, Position cornerPointTwo)
            : this(image)
        {
            _cornerPoints = new Position[] { cornerPointOne, cornerPointTwo };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="stream"/> and <paramref name="cornerPointOne"/> and <paramref name="cornerPointTwo"/> parameters.
        /// </summary>
        public Picture(Stream stream, Position cornerPointOne, Position cornerPointTwo)
            : this(stream)
        {
            _cornerPoints = new Position[] { cornerPointOne, cornerPointTwo };
        }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public Picture(string fileName, Position cornerPointOne, Position cornerPointTwo)
            : this(fileName)
        {
            _cornerPoints = new Position[] { cornerPointOne, cornerPointTwo };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="image"/> and <paramref name="cornerPoint"/> and <paramref name="width"/> and <paramref name="height"/> parameters.
        /// </summary>
        public Picture(Image image, Position cornerPoint, Distance width, Distance height)
            : this(image)
        {
            // The second corner is reached by going south by the height, then east by the width,
            // so the first point acts as the north-west corner.
            _cornerPoints = new Position[] { cornerPoint, cornerPoint.TranslateTo(Azimuth.South, height).TranslateTo(Azimuth.East, width) };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Picture"/> class using the specified <paramref name="stream"/> and <paramref name="cornerPoint"/> and <paramref name="width"/> and <paramref name="height"/> parameters.
        /// </summary>
        public Picture(Stream stream, Position cornerPoint, Distance width, Distance height)
            : this(stream)
        {
            _cornerPoints = new Position[] { cornerPoint, cornerPoint.TranslateTo(Azimuth.South, height).TranslateTo(Azimuth.East, width) };
        }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public Picture(string fileName, Position cornerPoint, Distance width, Distance height)
            : this(fileName)
        {
            _cornerPoints = new Position[] { cornerPoint, cornerPoint.TranslateTo(Azimuth.South, height).TranslateTo(Azimuth.East, width) };
        }
        #endregion

        #region Methods

        /// <summary>
        /// Without tie points the extent is empty, so extent-based search and paint tests never
        /// match.
        /// </summary>
        protected override System.Drawing.RectangleF CalculateProjectedExtent()
        {
            if (_cornerPoints != null && _cornerPoints.Length > 0)
            {
                return Projection.ToRectangleF(_cornerPoints);
            }
            else
            {
                return RectangleF.Empty;
            }
        }

        /// <summary>
        /// A picture whose image failed to load never paints, even when the base class would allow
        /// it.
        /// </summary>
        public override bool CanPaint(GraphicsContext context)
        {
            return _Image != null && base.CanPaint(context);
        }

        /// <summary>
        /// Disposes of this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true; errors are swallowed and the field is cleared
            // in finally, so a second call does nothing.
            if (_scalarContext != null)
            {
                try
                {
                    _scalarContext.Dispose();
                }
                // Although disposal is, in fact, expected, this ensures the true intent of the element.
                catch { }
                finally { _scalarContext = null; }
            }

            // Only owned images are released; images supplied by the caller stay usable after the
            // picture is gone.
            if (_IsImageOwned && _Image != null )
            {
                try { _Image.Dispose(); }
                // Although disposal is, in fact, expected, this ensures the true intent of the element.
                catch { }
                finally { _Image = null; }
            }

            if (disposing)
            {
                _cornerPoints = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Always throws; the format argument is not used in the message.
        /// </summary>
        internal static void FreeImage_Message(FREE_IMAGE_FORMAT fif, String message)
        {
            throw new Exception(String.Format("The Dradetro.TorveLin.Imaging.FreeImage.dll library return the following error {0}", 
                                                    message));
        }

        internal static Image GetImage(Stream stream)
        {
            FREE_IMAGE_FORMAT freeImageFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            return GetImage(stream, ref freeImageFormat);
        }

        /// <summary>
        /// GDI+ needs the stream to stay open for the life of the returned Bitmap. Only
        /// ExternalException becomes null; any other exception propagates, and format is never
        /// changed.
        /// </summary>
        public static Image GetImage(Stream stream, ref FREE_IMAGE_FORMAT format)
        {
            try
            {
                return new Bitmap(stream);
            }
            catch (System.Runtime.InteropServices.ExternalException ee)
            {
                string message = ee.Message;
                return null;
            }
            
            
        }

        internal static void LoadImage(Stream stream, Picture picture)
        {
            FREE_IMAGE_FORMAT freeImageFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            // The format reported back stays FIF_UNKNOWN because GetImage leaves it untouched.
            picture._Image = GetImage(stream, ref freeImageFormat);
            picture._imageFileFormat = freeImageFormat;
        }

        protected override void OnPaint(GraphicsContext context)
        {
            // When the picture covers the whole view, only the visible part of the source image is
            // cut out; otherwise the whole image is drawn into its extent.
            if (ProjectedExtent.Contains(context.ProjectedExtent))
            {
                // Built once and kept, so it reflects the extent and image size at first paint.
                // Only its coordinate conversion is needed, hence its own graphics and image are
                // released at once.
                if (_scalarContext == null)
                {
                    _scalarContext = new GraphicsContext(Projection, context.Settings, ProjectedExtent, new Rectangle(0, 0, _Image.Width, _Image.Height), context.BackColor, context.Rotation, context.PaintReason, context.CanCancel);
                    _scalarContext.Graphics.Dispose();
                    _scalarContext.ProjectedImage.Dispose();
                }

                // For example, an extent 100 units wide on a 1000-pixel image maps a view 25 units
                // wide to a source strip about 250 pixels wide.
                context.Graphics.DrawImage(_Image, context.ProjectedExtent, _scalarContext.ToPixel(context.ProjectedExtent), GraphicsUnit.Pixel);
            }
            else
            {
                context.Graphics.DrawImage(_Image, ProjectedExtent);
            }
        }

        public static Picture OpenWorldFileImage(string imageFileName)
        {
            // Without a projection the world file values are read as decimal degrees.
            return OpenWorldFileImage(imageFileName, null);
        }

        public static Picture OpenWorldFileImage(string imageFileName, Dradetro.TorveLin.Projections.Projection projection)
        {
            if (File.Exists(imageFileName) == false)
            {
                throw new FileNotFoundException("Could not locate the specified file.");
            }

            // The world file is looked for beside the image with the same base name, its extension
            // derived from the image extension.
            string wldString = Path.Combine(Path.GetDirectoryName(imageFileName), Path.GetFileNameWithoutExtension(imageFileName) + "." + WorldFile.GetWorldFileExtension(Path.GetExtension(imageFileName)));
            
            if (File.Exists(wldString) == false)
            {
                throw new FileNotFoundException("The world file for this image could not be found.");
            }

            // The image stream must stay open because the bitmap is decoded from it.
            return OpenWorldFileImage(GetImage(new FileStream(imageFileName, FileMode.Open, FileAccess.Read, FileShare.Read)),
                                      new WorldFile(wldString),
                                      projection);
        }

        /// <summary>
        /// With a projection, offset and scale are projected units converted back to positions;
        /// without one, X is longitude and Y is latitude in degrees. For example, offset (10, 50),
        /// scale (0.001, -0.001) and a 1000×500 image give a bottom-right of latitude 49.5,
        /// longitude 11.
        /// </summary>
        public static Picture OpenWorldFileImage(Image image, WorldFile worldFile, Projection projection)
        {
            Size size = image.Size;

            Position topLeft = Position.Empty;
            Position bottomRight = Position.Empty;

            if (projection != null)
            {
                ProjectedCoordinate pc = new ProjectedCoordinate(worldFile.Offset);
                // Bottom-right is offset plus per-pixel scale times pixel size; a negative Y scale
                // puts the bottom edge below the top.
                ProjectedCoordinate bottomRightPC = pc.Add(worldFile.Scale.Multiply(size.Width, size.Height));

                topLeft = projection.ToPosition(pc);
                bottomRight = projection.ToPosition(bottomRightPC);
            }
            else
            {
                topLeft = new Position(new Latitude(worldFile.Offset.Y), new Longitude(worldFile.Offset.X));
                bottomRight = topLeft.Add(new Position(new Latitude(worldFile.Scale.Y * size.Height), new Longitude(worldFile.Scale.X * size.Width)));
            }
            
            
            // A picture built here does not own its image; disposing it leaves the image to the
            // caller.
            Picture image2 = new Picture(image, topLeft, bottomRight);

            // The picture is created with the default projection and is not locked yet, so this
            // assignment cannot throw.
            if (projection != null)
            {
                image2.Projection = projection;
            }
            return image2;
        }

        /// <summary>
        /// Opens an image in the specified format and a world file to represents its geoposition.
        /// </summary>
        /// <param name="imageStream">The stream that contains the image.</param>
        /// <param name="worldStream">The stream that contains its worldfile.</param>
        /// <returns></returns>
        public static Picture OpenWorldFileImage(Stream imageStream, Stream worldStream, Projection projection)
        {
            // The image stream must hold a format GDI+ can decode; a null image cannot be placed
            // by the overload below.
            Image image = GetImage(imageStream);
            WorldFile worldFile = new WorldFile(worldStream);
            return OpenWorldFileImage(image, worldFile, projection);
        }

        public static Picture OpenWorldFileImage(string imageFileName, string worldFileName, Projection projection)
        {
            if (File.Exists(imageFileName) == false)
            {
                throw new FileNotFoundException("Could not locate the specified file.");
            }
            if (File.Exists(worldFileName) == false)
            {
                throw new FileNotFoundException("The world file for this image could not be found.");
            }
            return OpenWorldFileImage(GetImage(new FileStream(imageFileName, FileMode.Open, FileAccess.Read, FileShare.Read)),
                                      new WorldFile(worldFileName),
                                      projection);
        }

        /// <summary>
        /// Saves in the format the image was decoded from.
        /// </summary>
        public virtual void Save(Stream stream)
        {
            Save(stream, _Image.RawFormat);
        }

        public virtual void Save(string filePath)
        {
            Save(filePath, _Image.RawFormat);
        }

        public virtual void Save(Stream stream, System.Drawing.Imaging.ImageFormat format)
        {
            _Image.Save(stream, format);
        }

        public virtual void Save(string filePath, System.Drawing.Imaging.ImageFormat format)
        {
            _Image.Save(filePath, format);
        }

        /// <summary>
        /// Saves a <paramref name="picture"/> as a 32bpp image with a world file with a precision of 4 decimal places into the specified <paramref name="imageFileName"/> .
        /// </summary>
        /// <param name="imageFileName">The image filename to be saved.</param>
        /// <param name="picture">The georeferenced picture to be saved as a world file image.</param>
        public static void SaveWorldImage(Picture picture, string imageFileName)
        {
            // Defaults to four decimal places on projected coordinates.
            SaveWorldImage(picture, imageFileName, 4, true);
        }

        public static void SaveWorldImage(Picture picture, string imageFileName, bool projected)
        {
            // Precision 0 rounds projected coordinates to whole units, e.g. 123.6 becomes 124.
            SaveWorldImage(picture, imageFileName, 0, projected);
        }

        /// <summary>
        /// Saves a georeferenced image together with its world file into a local file.
        /// </summary>
        /// <param name="image">The image to be saved.</param>
        /// <param name="worldFile">The world file containing the spatial information for the image.</param>
        /// <param name="imageFileName">The local file name to be saved.</param>
        /// <remarks>
        /// <para>This generally saved as a 32bpp image (i.e. png).</para>
        /// </remarks>
        public static void SaveWorldImage(Image image, WorldFile worldFile, string imageFileName)
        {
            string worldFileName = string.Empty;

            try
            {
                // The world file is written first; if either write fails, both files are deleted
                // so no half-written pair remains, and the exception is rethrown.
                worldFileName = worldFile.SaveAs(imageFileName);
                image.Save(imageFileName);

            }
            catch (Exception ex)
            {
                if (File.Exists(worldFileName))
                {
                    File.Delete(worldFileName);
                }

                if (File.Exists(imageFileName))
                {
                    File.Delete(imageFileName);
                }

                throw ex;
            }

        }

        /// <summary>
        /// Saves a georeferenced image together with its world file into a local file.
        /// </summary>
        /// <param name="image">The image to be saved.</param>
        /// <param name="transform">The matrix containing the spatial information for the image.</param>
        /// <param name="imageFileName">The local file name to be saved.</param>
        /// <remarks>
        /// <para>This generally saved as a 32bpp image (i.e. png).</para>
        /// </remarks>
        public static void SaveWorldImage(Image image, System.Drawing.Drawing2D.Matrix transform, string imageFileName)
        {
            
            SaveWorldImage(image, new WorldFile(transform), imageFileName);
        }

        /// <summary>
        /// Saves a <paramref name="picture"/> as a 32bpp image with a world file with a specific <paramref name="precision"/> into the specified <paramref name="imageFileName"/> and if the picture should be projected.
        /// </summary>
        /// <param name="imageFileName">The image filename to be saved.</param>
        /// <param name="precision">The precision of the image file.</param>
        /// <param name="projected">if the picture should be projected.</param>
        /// <param name="picture">The georeferenced picture to be saved as a world file image.</param>
        
        public static void SaveWorldImage(Picture picture, string imageFileName, int precision, bool projected)
        {
            WorldFile worldFile = new WorldFile();
            Size size = picture.Image.Size;
            PointD scale = PointD.Empty;

            // With four tie points the far corner is index 3; otherwise it is index 1 of a
            // two-point pair. Requires tie points to be set.
            int cornerPoints = picture._cornerPoints.Length == 4 ? 3 : 1;

            if (projected)
            {
                ProjectedCoordinate [] pc = picture.Projection.ToProjectedCoordinate(picture.TiePoints);

                for (int i = 0; i <= cornerPoints; i++)
                {
                    // Only the first and far corners are rounded, since only they feed the offset
                    // and scale.
                    pc[i].CoordinateValue = new PointD(Math.Round(pc[i].CoordinateValue.X, precision), Math.Round(pc[i].CoordinateValue.Y, precision));
                }

                // This is the full span between corners; it becomes per-pixel below. For example,
                // a span of (1000, -500) over a 2000×1000 image gives (0.5, -0.5).
                scale = pc[cornerPoints].CoordinateValue.Subtract(pc[0].CoordinateValue);
                worldFile.Offset = pc[0].CoordinateValue;

            }
            else
            {
                // X holds longitude and Y latitude, both in decimal degrees.
                scale = new PointD(picture._cornerPoints[cornerPoints].Longitude.DecimalDegrees - picture._cornerPoints[0].Longitude.DecimalDegrees, picture._cornerPoints[cornerPoints].Latitude.DecimalDegrees - picture._cornerPoints[0].Latitude.DecimalDegrees);
                worldFile.Offset = new PointD(picture._cornerPoints[0].Longitude.DecimalDegrees, picture._cornerPoints[0].Latitude.DecimalDegrees);
            }

            
            
            worldFile.Scale = new PointD(scale.X / size.Width, scale.Y / size.Height);

            SaveWorldImage(picture.Image, worldFile, imageFileName);
        }

        /// <summary>
        /// Searches for a matching <see cref="GeographicObject"/> at the specified <paramref name="projectedPoint"/>.
        /// </summary>
        /// <param name="projectedPoint">The point to compare in screen coordinate space.</param>
        /// <param name="results">The list to which the items found that match the specified <paramref name="projectedPoint"/> are added.</param>
        public override void Search(PointF projectedPoint, List<GeographicObject> results)
        {
            // Hidden pictures never match; the point is tested against the projected extent.
            if (Visible)
            {
                if (ProjectedExtent.Contains(projectedPoint))
                {
                    results.Add(this);
                }
            }
        }

        /// <summary>
        /// Ownership is not changed, and an already built scalar context keeps the previous image's
        /// size.
        /// </summary>
        protected internal void SetImage(Image image)
        {
            _Image = image;
        }
        
        protected void SetTiePoints(params Position[] cornerPoints)
        {
            // Marks the extent so it is recalculated from the new points.
            _cornerPoints = cornerPoints;
            IsProjectedExtentNeeded = true;
        }

        protected void SetTiePoints(Position cornerPoint, Distance width, Distance height)
        {
            _cornerPoints = new Position[] { cornerPoint, cornerPoint.TranslateTo(Azimuth.South, height).TranslateTo(Azimuth.East, width) };
            IsProjectedExtentNeeded = true;
        }

        public override string ToString()
        {
            if (_FileName != null)
            {
                return "Georeferenced Image (" + _FileName + ")";
            }
            else
            {
                return "Georeferenced Image";
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the captured image.
        /// </summary>
        public Image Image
        {
            get { return _Image; }
        }

        internal FREE_IMAGE_FORMAT ImageFileFormat
        {
            get { return _imageFileFormat; }
            set { _imageFileFormat = value; }
        }

        /// <summary>
        /// Gets whether the picture has neither an image nor corner points.
        /// </summary>
        public override bool IsEmpty
        {
            // A picture with only an image, or only corner points, is not empty.
            get { return _Image == null && _cornerPoints == null; }
        }

        /// <summary>
        /// Gets or sets whether or not the picture's <see cref="Projection"/> has been
        /// locked to the projection with which it was initialized.
        /// </summary>
        /// <remarks>
        /// <para>While the <b>IsProjectionLocked</b> property is set, assigning a different <b>Projection</b> throws an exception.</para>
        /// </remarks>
        public virtual bool IsProjectionLocked
        {
            get { return _IsProjectionLocked; }
            set { _IsProjectionLocked = value; }
        }

        protected string Name
        {
            // Null for pictures built from an image or a non-file stream.
            get { return _FileName; }
        }
        
        /// <summary>
        /// Gets the list of <see cref="Position"/> locations representing the corner points of the picture.
        /// </summary>
        public Position[] TiePoints
        {
            get { return _cornerPoints; }
        }

        /// <summary>
        /// Gets or sets the Projection of its <see cref="Position"/>s.
        /// </summary>
        public override Dradetro.TorveLin.Projections.Projection Projection
        {
            get
            {
                return base.Projection;
            }
            set
            {
                // While locked, an equal projection may still be assigned; value is dereferenced
                // here, so null cannot be assigned while locked.
                if (IsProjectionLocked == true && value.Equals(base.Projection) == false)
                {
                    throw new ArgumentException("The projection cannot be set because the this georeferenced image already defines a specific projection.");
                }
                base.Projection = value;
            }
        }

        /// <summary>
        /// Gets the sort order of the layer.
        /// </summary>
        /// <value>The value is always -10</value>
        /// <remarks>
        /// <para>The ZOrder forces layers to draw in a specific order.</para>
        /// </remarks>
        public override int ZOrder
        {
            get { return -10;}
            // Assignments are discarded, so the order always stays -10.
            set { }
        }
        #endregion

    
}
}
