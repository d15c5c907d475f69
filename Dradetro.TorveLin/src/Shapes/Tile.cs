/*
 * Holds one map tile, addressed by zoom level and integer X and Y indices, and paints its image at
 * pixel offsets derived from those indices. Names for the disk cache are built and parsed as
 * zoom-x-y strings, with a suffix for black-and-white tiles at deep zoom levels. The public
 * SyncRoot lock is held both while painting and while saving to PNG. Two static placeholder images
 * are shared by all tiles.
 */
using System;
using System.IO;
using Dradetro.TorveLin.Drawing;
using System.Drawing;
using Dradetro.TorveLin.Properties;
using Dradetro.TorveLin.Projections;
using System.Drawing.Imaging;
using System.Collections.Generic;


namespace Dradetro.TorveLin.Shapes
{
    public class Tile : Picture
    {
        #region Fields

        public static readonly Image LoadingTileImage = global::Dradetro.TorveLin.Properties.Resources.EmptyTile;
        public static readonly Image NoDataTileImage = global::Dradetro.TorveLin.Properties.Resources.NoData;
        
        private bool _isDisposed;
        public object SyncRoot;

        #endregion

        #region Constructor

        /// <summary>
        /// Uses the Picture constructor that stores the image without marking it owned, so
        /// Picture's own Dispose leaves the image alone and Tile disposes of it itself.
        /// </summary>
        public Tile(Projection projection, Image image, int zoomLevel, int x, int y)
            :base( projection,  image)
        {
            SyncRoot = new object();
            this.X = x;
            this.Y = y;
            this.ZoomLevel = zoomLevel;
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// The extent is a unit square in tile-index space rather than a geographic rectangle; for
        /// example, X = 3 and Y = 2 give (3, 2, 1, 1).
        /// </summary>
        protected override RectangleF CalculateProjectedExtent()
        {
            return new RectangleF(X, Y, 1, 1);
        }

        /// <summary>
        /// Only visibility is checked, whereas Picture also requires a non-null image.
        /// </summary>
        public override bool CanPaint(GraphicsContext context)
        {
            return Visible;
        }

        protected override void Dispose(bool disposing)
        {
            // The flag turns every Dispose call after the first into a no-op.
            if (!_isDisposed)
            {
                _isDisposed = true;
                
                // The placeholder images are skipped because every tile that shows them holds the
                // same static instance, so disposing one would break them all.
                if (!Image.Equals(LoadingTileImage) && !Image.Equals(NoDataTileImage))
                {
                    Image.Dispose();
                }
                            
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// This method is used to return the file name for the tile if it were to be cached to disk.
        /// </summary>
        /// <returns>The string that represents the file name to use for this tile if it were to be cached on disk.</returns>
        internal string GetFileName(bool blackAndWhite)
        {
           
            return GetTileNameString(this.ZoomLevel, this.X, this.Y, blackAndWhite);
        }

        internal static string GetTileNameString(int zoomLevel, int x, int y)
        {
            return String.Format("{0}-{1}-{2}", zoomLevel, x, y);
        }

        /// <summary>
        /// Example: zoom 5, X 3 and Y 2 give "5-3-2". With blackAndWhite set and a zoom at or above
        /// Tileset.DeepZoomLevel, they give "5-3-2ba".
        /// </summary>
        internal static string GetTileNameString(int zoomLevel, int x, int y, bool blackAndWhite)
        {
            if (blackAndWhite == true && zoomLevel >= Tileset.DeepZoomLevel)
            {
                return String.Format("{0}-{1}-{2}ba", zoomLevel, x, y);
            }
            else
            {
                return String.Format("{0}-{1}-{2}", zoomLevel, x, y);
            }
        }


        protected override void OnPaint(GraphicsContext context)
        {
            lock (SyncRoot)
            {
                Rectangle tile = new Rectangle(X * Image.Width, Y * Image.Height, Image.Width, Image.Height + 1);
                // Each tile is drawn at its index times the image size, so a 256-pixel tile at X =
                // 3, Y = 2 lands at pixel (768, 512).
                PointF screenTile = new PointF(X * Image.Width, Y * Image.Height);

                context.Graphics.DrawImage(Image, screenTile);
            }
            
        }

        internal static void ParseTileNameString(string tileName, out int zoomLevel, out int x, out int y)
        {
            // Exactly three dash-separated parts are required, so a negative index such as
            // "5--1-2" is rejected here. A "ba" suffix fails int.Parse and is rethrown as a
            // FormatException, while an overflowing number throws an OverflowException unwrapped.
            string[] segments = tileName.Split('-');
            if (segments.Length != 3)
            {
                throw new FormatException("The tilename string provided is not a valid tile name string");
            }

            try
            {
                zoomLevel = int.Parse(segments[0]);
                x = int.Parse(segments[1]);
                y = int.Parse(segments[2]);
            }
            catch (FormatException ex)
            {
                throw new FormatException("The tilename string provided is not a valid tile name string", ex);
            }
        }


        internal void SavePng(string filePath)
        {
            lock (SyncRoot)
            {
                // FileMode.Create overwrites an existing cache file. An ArgumentException raised
                // while opening or saving is swallowed, and the file is simply not written.
                try
                {
                    // write the file back out for later then
                    FileStream fs = new FileStream(filePath,
                                                   FileMode.Create,
                                                   FileAccess.Write,
                                                   FileShare.None);
                    base.Save(fs, ImageFormat.Png);
                    fs.Close();
                }
                catch (ArgumentException)
                {
                    // something went wrong with the access - permissions?
                    // shrug - let it go and hit next time around
                }
            }
        }

        /// <summary>
        /// Left empty, so tiles never add themselves to search results.
        /// </summary>
        public override void Search(PointF projectedPoint, List<GeographicObject> results)
        {
           
        }
        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether or not a tile has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The tile's horizontal index.
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        /// The tile's vertical index.
        /// </summary>
        public int Y { get; private set; }

        /// <summary>
        /// The tiles zoom level
        /// </summary>
        public int ZoomLevel { get; private set; }


        public override string ToString()
        {
            return String.Format("({0}, {1}) Zoom Level = {2}", this.X, this.Y, this.ZoomLevel);
        }

        public override int ZOrder
        {
            // Tiles sort at 0, above Picture's -10; the setter is inherited from Picture, which
            // ignores assigned values.
            get
            {
                return 0;
            }
        }
        #endregion
}
}
