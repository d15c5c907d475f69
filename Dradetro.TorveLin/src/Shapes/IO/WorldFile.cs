using System;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;

using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Imaging;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Represents a world file used for describing a raster image on a spherical planet.
    /// </summary>
    public class WorldFile
    {
        #region Private Constants

        /// <summary>
        /// Describes the bitmap image format
        /// </summary>
        private const string BMP = "bpw";

        /// <summary>
        /// Describes the GIF image format
        /// </summary>
        private const string GIF = "gfw";

        /// <summary>
        /// Describes the JPEG image format
        /// </summary>
        private const string JPG = "jpw";

        /// <summary>
        /// Describes the PNG image format
        /// </summary>
        private const string PNG = "pgw";

        /// <summary>
        /// Describes the TIFF image format
        /// </summary>
        private const string TIF = "tfw";

        #endregion

        #region Private Member Fields

        /// <summary>
        /// The six fields hold the standard world file values: scale, shear and offset for X and Y.
        /// </summary>
        private double _offsetX;
        private double _offsetY;
        private double _scaleX;
        private double _scaleY;
        private double _shearX;
        private double _shearY;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Creates an instance of <see cref="WorldFile"/> with all of its parameters set to zero.
        /// </summary>
        public WorldFile()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="WorldFile"/> from a <see cref="Matrix"/>
        /// </summary>
        /// <param name="transform">A <see cref="Matrix"/> to convert to a <see cref="WorldFile"/></param>
        public WorldFile(Matrix transform)
        {
            // Matrix.Elements is ordered m11, m12, m21, m22, dx, dy. This gives the same row order
            // as a world file: scaleX, shearY, shearX, scaleY, offsetX, offsetY.
            this._scaleX = transform.Elements[0];
            this._shearY = transform.Elements[1];
            this._shearX = transform.Elements[2];
            this._scaleY = transform.Elements[3];
            this._offsetX = transform.Elements[4];
            this._offsetY = transform.Elements[5];
        }

        /// <summary>
        /// Creates an instance of <see cref="WorldFile"/> from a <see cref="Stream"/>
        /// </summary>
        /// <param name="worldFileStream">
        /// A <see cref="Stream"/> to read from.
        /// This <see cref="Stream"/> will not be closed upon completetion.
        /// </param>
        public WorldFile(Stream worldFileStream)
        {
            // The reader is not disposed, because disposing it would close the caller's stream. The
            // file-path constructor closes the FileStream it creates itself.
            StreamReader reader = new StreamReader(worldFileStream);
            // The file must have six lines in this fixed order. A short file makes ReadLine return
            // null and throws; a non-numeric line throws FormatException.
            this._scaleX = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            this._shearY = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            this._shearX = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            this._scaleY = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            this._offsetX = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            this._offsetY = (double)decimal.Parse(reader.ReadLine().Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates an instance of <see cref="WorldFile"/> from a file path.
        /// </summary>
        /// <param name="worldFileName">A file path to open a world file at.</param>
        public WorldFile(string worldFileName)
        {
            using (FileStream stream = new FileStream(worldFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                WorldFile worldFile = new WorldFile(stream);
                this._scaleX = worldFile._scaleX;
                this._shearY = worldFile._shearY;
                this._shearX = worldFile._shearX;
                this._scaleY = worldFile._scaleY;
                this._offsetX = worldFile._offsetX;
                this._offsetY = worldFile._offsetY;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// <para>Saves a <see cref="WorldFile"/> as a world file.</para>
        /// </summary>
        /// <param name="worldFileName">The path to write this <see cref="WorldFile"/> as.</param>
        /// <exception cref="ArgumentException">
        /// The <see cref="WorldFile"/> was not intialized with the <see cref="IsEmpty"/> property set to false.
        /// </exception>
        public void Save(string worldFileName)
        {
            if (this.IsEmpty)
            {
                throw new ArgumentException(
                    "The World Transformation is invalid. Scale cannot be 0.",
                    "Scale");
            }

            // The file is written in the same six-line order that the Stream constructor reads.
            // The "G15" format with invariant culture keeps up to 15 significant digits and a '.'
            // decimal separator, so 0.5 is written as "0.5".
            StreamWriter writer = new StreamWriter(worldFileName);
            writer.WriteLine(this._scaleX.ToString("G15", CultureInfo.InvariantCulture));
            writer.WriteLine(this._shearY.ToString("G15", CultureInfo.InvariantCulture));
            writer.WriteLine(this._shearX.ToString("G15", CultureInfo.InvariantCulture));
            writer.WriteLine(this._scaleY.ToString("G15", CultureInfo.InvariantCulture));
            writer.WriteLine(this._offsetX.ToString("G15", CultureInfo.InvariantCulture));
            writer.WriteLine(this._offsetY.ToString("G15", CultureInfo.InvariantCulture));
            writer.Close();
        }

        /// <summary>
        /// <para>Saves a <see cref="WorldFile"/> as a world file.</para>
        /// <para>
        /// The world file will take the same name as the traget image name, except that its extension
        /// will be changed to a world file extension corresponding to the different image formats.
        /// </para>
        /// </summary>
        /// <param name="imageFileName">The file name of the target image.</param>
        /// <returns>The path which the <see cref="WorldFile"/> was saved at.</returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// The <see cref="WorldFile"/> was not intialized with the <see cref="IsEmpty"/> property set to false.
        /// </para>
        /// <para>- OR -</para>
        /// <para>
        /// The <paramref name="imageFileName"/> file extension is not supported by the <see cref="WorldFile"/>.
        /// </para>
        /// </exception>
        public string SaveAs(string imageFileName)
        {
            // The world file goes next to the image. For example, "C:\maps\a.JPEG" gives
            // "C:\maps\a.jpw".
            string imageFileNameWithoutExtension = Path.GetFileNameWithoutExtension(imageFileName);
            string worldFileExtension =
                WorldFile.GetWorldFileExtension(Path.GetExtension(imageFileName));

            if (worldFileExtension == null)
            {
                throw new ArgumentException(
                    "The image type could not be identified by it's extension or is not supported image type.",
                    "inmageFileName");
            }

            string worldFileName = Path.Combine(
                Path.GetDirectoryName(imageFileName),
                imageFileNameWithoutExtension + "." + worldFileExtension);

            this.Save(worldFileName);

            return worldFileName;
        }

        #endregion

        #region Internal/Private Methods

        /// <summary>
        /// Determines the world file extension from a file format description.
        /// </summary>
        /// <param name="imageFormat">Must be from standard <see cref="FREE_IMAGE_FORMAT"/>.</param>
        /// <returns>
        /// null if an error occurred or the format is not one of the standard image
        /// formats, which are: bitmap, GIF, JPEG, PNG, or TIFF.
        /// </returns>
        internal static string GetWorldFileExtension(FREE_IMAGE_FORMAT imageFormat)
        {
            switch (imageFormat)
            {
                case FREE_IMAGE_FORMAT.FIF_BMP:
                    return BMP;
                case FREE_IMAGE_FORMAT.FIF_JPEG:
                    return JPG;
                case FREE_IMAGE_FORMAT.FIF_PNG:
                    return PNG;
                case FREE_IMAGE_FORMAT.FIF_TIFF:
                    return TIF;
                case FREE_IMAGE_FORMAT.FIF_GIF:
                    return GIF;
            }

            return null;
        }

        /// <summary>
        /// Determines the world file extension from a file format description.
        /// </summary>
        /// <param name="imageFormat">Must be from the <see cref="ImageFormat"/> class.</param>
        /// <returns>
        /// null if an error occurred or the format is not one of the standard image
        /// formats, which are: bitmap, GIF, JPEG, PNG, or TIFF.
        /// </returns>
        internal static string GetWorldFileExtension(ImageFormat imageFormat)
        {
            if (imageFormat.Guid == ImageFormat.Bmp.Guid)
            {
                return BMP;
            }

            // An in-memory bitmap is treated as BMP, so it also gets a "bpw" extension.
            if (imageFormat.Guid == ImageFormat.MemoryBmp.Guid)
            {
                return BMP;
            }

            if (imageFormat.Guid == ImageFormat.Gif.Guid)
            {
                return GIF;
            }

            if (imageFormat.Guid == ImageFormat.Jpeg.Guid)
            {
                return JPG;
            }

            if (imageFormat.Guid == ImageFormat.Png.Guid)
            {
                return PNG;
            }

            if (imageFormat.Guid == ImageFormat.Tiff.Guid)
            {
                return TIF;
            }

            return null;
        }

        /// <summary>
        /// Determines the world file extension from an image file extension.
        /// </summary>
        /// <param name="imageFileExtentsion">An image file extension.</param>
        /// <returns>
        /// <para>null if the extension is unknown.</para>
        /// <para>The extension determined from the file extension if known.</para>
        /// </returns>
        internal static string GetWorldFileExtension(string imageFileExtentsion)
        {
            // The match ignores case and leading dots, so ".TIFF", "tiff" and "tif" all give
            // "tfw".
            switch (imageFileExtentsion.ToLower().TrimStart('.'))
            {
                case "bmp":
                    return BMP;
                case "gif":
                    return GIF;
                case "jpg":
                case "jpeg":
                    return JPG;
                case "png":
                    return PNG;
                case "tif":
                case "tiff":
                    return TIF;
            }

            return null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the <see cref="WorldFile"/>
        /// has been properly initialized.  The <see cref="WorldFile.Scale"/>
        /// must not be 0.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // The file counts as empty when either scale is zero, even if the other values are
                // set. A default WorldFile is always empty, so Save throws until Scale is
                // assigned.
                return this._scaleX == 0.0 || this._scaleY == 0.0;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Offset"/> of this <see cref="WorldFile"/>
        /// </summary>
        /// <remarks>
        /// This is the fifth and sixth row in the 6 value standard world file.
        /// </remarks>
        public PointD Offset
        {
            get
            {
                return new PointD(this._offsetX, this._offsetY);
            }
            set
            {
                this._offsetX = value.X;
                this._offsetY = value.Y;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Scale"/> of this <see cref="WorldFile"/>
        /// </summary>
        /// <remarks>
        /// This is the first and fourth row in the 6 value standard world file.
        /// </remarks>
        public PointD Scale
        {
            get
            {
                return new PointD(this._scaleX, this._scaleY);
            }
            set
            {
                this._scaleX = value.X;
                this._scaleY = value.Y;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Shear"/> of this <see cref="WorldFile"/>
        /// </summary>
        /// <remarks>
        /// This is the second and third row in the 6 value standard world file.
        /// </remarks>
        public PointD Shear
        {
            get
            {
                return new PointD(this._shearX, this._shearY);
            }
            set
            {
                this._shearX = value.X;
                this._shearY = value.Y;
            }
        }

        #endregion
    }
}
