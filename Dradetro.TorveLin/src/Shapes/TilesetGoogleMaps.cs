using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a collection of Tile instances that are indexed by coordinate within one zoom level.
    /// </summary>
    public class TilesetGoogleMaps : Tileset
    {

        #region fields

        string _isDownloadSuccess = "";

        List<string> NoDataTiles = new List<string>(32);
        #endregion


        #region properties

        WebClient WebClient { get; set; }

        bool IsOfflineMode { get; set; }


        public string IsDownloadSuccess
        {
            get
            {
                return _isDownloadSuccess;
            }
            set { _isDownloadSuccess = value; }
        }
        #endregion
        /// <summary>
        /// Initializes a new instance of the Tileset class without caching tiles to disk.
        /// </summary>
        public TilesetGoogleMaps(bool isGrayScale) : this(null, isGrayScale, null, false) { }

        /// <summary>
        /// Initializes a new instance of the Tileset class with tile disk caching enabled.
        /// </summary>
        /// <param name="path">Path to the root tileset directory containing tiles.</param>
        public TilesetGoogleMaps(string path, bool isGrayScale) : this(path, isGrayScale, null, false) { }

        /// <summary>
        /// Initializes a new instance of the Tileset class with the specified offline mode.
        /// </summary>
        public TilesetGoogleMaps(bool isGrayScale, bool isOfflineMode) : this(null, isGrayScale, isOfflineMode) { }

        /// <summary>
        /// Initializes a new instance of the Tileset class with the specified offline mode
        /// and tile disk caching enabled.
        /// </summary>
        /// <param name="path">Path to the root tileset directory containing tiles.</param>
        public TilesetGoogleMaps(string path, bool isGrayScale, bool isOfflineMode) : this(path, isGrayScale, null, isOfflineMode)
        {
            IsGrayScale = isGrayScale;
            IsOfflineMode = isOfflineMode;
        }

        /// <summary>
        /// Initializes a new instance of the Tileset class with specified proxy information used
        /// to download tiles and tile disk caching enabled.
        /// </summary>
        /// <param name="path">Path to the root tileset directory containing tiles.</param>
        /// <param name="webProxy">
        /// Contains proxy information used to access a remote WMTS service.
        /// </param>
        public TilesetGoogleMaps(string path, bool isGrayScale, WebProxy webProxy, bool isOfflineMode)
            : base(TypesOfMap.OpenStreetMap, path)
        {
            IsGrayScale = isGrayScale;
            WebClient = new WebClient { Proxy = webProxy ?? WebProxy.GetDefaultProxy() };
            IsOfflineMode = isOfflineMode;
        }



        #region Methods

        bool GetTileGoogleMaps(int zoom, float x, float y)
        {
            float calX, calY;
            // Tile centre in level-zero pixel space: each tile spans 511 / 2^zoom pixels, so
            // (2x+1) halves land on the centre. For zoom 0, x 0: 511/4 * 1 = 127.75.
            calX = (float)(511 / Math.Pow(2, zoom + 2)) * (2 * x + 1);
            calY = (float)(511 / Math.Pow(2, zoom + 2)) * (2 * y + 1);
            PointF p = new PointF(calX, calY);
            PointF[] points = new PointF[] { new PointF(p.X, p.Y) };
            WorldReverseTransform.TransformPoints(points);
            // Model units are scaled by 1000 and Y is negated before the inverse projection, so
            // the reverse transform's output is treated as kilometres with Y pointing down.
            Position location = LevelZeroMap.Projection.InversePointD(new PointD(1000 * points[0].X, -1000 * points[0].Y));
            // The request zoom is one more than the tileset zoom, matching the 2^(zoom+1) tiles
            // per axis used as the valid range in OnPaint.
            string requestStr = "http://maps.google.com/maps/api/staticmap?center="
                + Convert.ToString(location.Latitude.DecimalDegrees, CultureInfo.InvariantCulture)
                + "," + Convert.ToString(location.Longitude.DecimalDegrees, CultureInfo.InvariantCulture) + "&zoom="
                + (zoom + 1)
                + "&size=256x256&maptype=satellite&sensor=false";

            DownloadImage downImg = new DownloadImage(WebClient, requestStr);
            // An empty string means success; any other value is kept and becomes the paint
            // context's error when the download fails.
            IsDownloadSuccess = downImg.Download();
            if (IsDownloadSuccess == "")
            {

                // Grayscale applies only at or beyond the deep zoom level, and those tiles get the
                // "ba" suffix so they are cached apart from the colour file of the same tile.
                if (zoom >= Tileset.DeepZoomLevel && IsGrayScale)
                {
                    downImg.Bitmap = DownloadImage.MakeGrayscale(downImg.Bitmap);
                    // The file name is built from the float x and y, so it must keep matching the
                    // name TileExists and GetTileNameString expect for that tile.
                    downImg.SaveImage(Path + "\\" + zoom + "-" + x + "-" + y + "ba.png", ImageFormat.Png);
                }
                else
                    downImg.SaveImage(Path + "\\" + zoom + "-" + x + "-" + y + ".png", ImageFormat.Png);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Paints all tiles contained in the current tile matrix set and zoom level
        /// that intersects with the provided projected extent.
        /// </summary>
        /// <param name="context">
        /// The GraphicsContext instance used to define the graphical output context.
        /// </param>
        protected override void OnPaint(GraphicsContext context)
        {
            // The tile box is recomputed on every paint from the current extent and zoom, then
            // widened below.
            CurrentTileBox = GetTileCoordinates(CurrentZoomLevel, context.ProjectedExtent);
            int s = (int)Configuration.TileSize;

            //Case: with rotation
            if (!context.Rotation.IsEmpty)
            {
                RectangleF rect = CurrentTileBox;
                // Under rotation the axis-aligned tile box would leave corners uncovered, so the
                // rotated rectangle's bounds are used instead.
                rect = RectangleFHelper.Rotate(RectangleF.FromLTRB(rect.Left, CurrentTileBox.Top, CurrentTileBox.Right, CurrentTileBox.Bottom), context.Rotation);
                CurrentTileBox = Rectangle.Round(rect);
            }

            // Grows the box by Margin tiles on every side, so edge tiles are loaded before they
            // scroll into view.
            CurrentTileBox = new Rectangle(CurrentTileBox.X - Margin, CurrentTileBox.Y - Margin, CurrentTileBox.Width + (Margin * 2), CurrentTileBox.Height + (Margin * 2));

            // Each tile, when rendered without distortion, is 256x256. When rendered with error correction,
            // the image might be slightly distorted, but when overlayed the image will exactly match its
            // geographic location alongside other elements being rendered in greater detail. This is allowed
            // by using an "overzoomed" char with the same dimensions as the tiles but that is
            // (Math.Pow(2, 8) / Tileset.TileSize) times larger.
            GraphicsContext tileContext = new GraphicsContext(context.Projection, GraphicsSettings.HighPerformance, new RectangleF(CurrentTileBox.Left * s, CurrentTileBox.Top * s, CurrentTileBox.Width * s, CurrentTileBox.Height * s), new Rectangle(0, 0, CurrentTileBox.Width * s, CurrentTileBox.Height * s), context.BackColor);

            // Determine projected extent of the full density tile-set
            RectangleF tileProjectedExtent = GetTileProjectedExtent(TileCoordinateReverseTransforms[CurrentZoomLevel], CurrentTileBox);

            // Capture the graphics context's current settings
            GraphicsSettings settings = context.Settings;

            // Apply performance to this drawing context
            GraphicsSettings.HighPerformance.Apply(context.Graphics);
            // Cleared before the loop; a failed download's error stops the outer loop after the
            // current column.
            context.Error = "";

            for (int x = CurrentTileBox.Left; x < CurrentTileBox.Right; x++)
            {
                for (int y = CurrentTileBox.Top; y < CurrentTileBox.Bottom; y++)
                {
                    Tile tile = GetMemoryTile(CurrentZoomLevel, x, y);

                    if (tile != null)
                    {
                        tile.InvokePaint(tileContext);
                    }
                    else
                    {
                        #region Download and Make Noised Tiles

                        // x * s is already 0 when x is 0, so the conditional gives the same value
                        // as x * s.
                        int xTile16_16 = x * s == 0 ? 0 : x * s;
                        int yTile16_16 = y * s == 0 ? 0 : y * s;
                        Rectangle boundTile = new Rectangle(xTile16_16, yTile16_16, s, s);
                        string tileName = Tile.GetTileNameString(CurrentZoomLevel, x, y, IsGrayScale);

                        if (EmptyTiles.Contains(tileName))
                        {
                            // An out-of-range empty tile is drawn once as a no-data tile, then
                            // moved to NoDataTiles so later paints neither draw it again nor try
                            // to download it.
                            if (ShowingMissingTiles &&
                                (x < 0 || y < 0 || x >= Math.Pow(2, CurrentZoomLevel + 1) || y >= Math.Pow(2, CurrentZoomLevel + 1)))
                            {
                                tileContext.Graphics.DrawImage(Tile.NoDataTileImage, boundTile, 0, 0, Tile.NoDataTileImage.Height, Tile.NoDataTileImage.Width, System.Drawing.GraphicsUnit.Pixel);
                                tileContext.Graphics.DrawString(String.Format("x={0}, y={1}", x, y) + xTile16_16 + yTile16_16 + s + s, SystemFonts.DefaultFont, SystemBrushes.WindowText, boundTile.Location);
                                // From here on the tile counts as known-missing and is never
                                // downloaded.
                                NoDataTiles.Add(tileName);
                                EmptyTiles.Remove(tileName);
                            }
                        }
                        // try getting the raw tile data from disk
                        else if (TileExists(CurrentZoomLevel, x, y, IsGrayScale))
                        {
                            // The tile is shown with the loading image until the loader thread
                            // replaces it from disk.
                            tile = new Tile(Projection, Tile.LoadingTileImage, CurrentZoomLevel, x, y);
                            // shoving it in the tilesToLoad list to be loaded into memory
                            if (!TilesToLoad.Contains(tile)) TilesToLoad.Add(tile);
                        }
                        else
                        {
                            // it's not in the memory store and it doesn't exist on disk
                            //unless it is on the border of valid tiles, flag it as missing and move on
                            if (!NoDataTiles.Contains(tileName) &&
                                (x < 0 || y < 0 || x >= Math.Pow(2, CurrentZoomLevel + 1) || y >= Math.Pow(2, CurrentZoomLevel + 1)))
                            {
                                EmptyTiles.Add(tileName);
                            }
                            //check if we have already tried processing it, if we have just skip now, we know there are errors
                            // don't download missed tiles, don't go off the deep end if the remote server isn't around
                            else if (!NoDataTiles.Contains(tileName) && !IsOfflineMode)
                            {
                                // This download runs on the paint thread, so each missing tile
                                // blocks drawing until the request returns.
                                bool isDownload = GetTileGoogleMaps(CurrentZoomLevel, x, y);
                                if (isDownload)
                                {
                                    tile = new Tile(Projection, Tile.LoadingTileImage, CurrentZoomLevel, x, y);
                                    if (!TilesToLoad.Contains(tile)) TilesToLoad.Add(tile);
                                    // "None" tells Map that the repaint succeeded; the check
                                    // after the inner loop lets the outer loop go on.
                                    context.Error = "None";
                                }
                                else
                                {
                                    context.Error = IsDownloadSuccess;
                                    // Leaves only the inner loop; the check after it leaves the
                                    // outer loop too.
                                    break;
                                }
                            }
                        }
                        #endregion
                    }
                    #region Draw Tile Grid
                    if (ShowingTileGrid)
                    {
                        //Draw tile
                        int X = x * s == 0 ? 0 : x * s;
                        int Y = y * s == 0 ? 0 : y * s;
                        Rectangle tile2 = new Rectangle(X, Y, s - 1, s - 1);
                        tileContext.Graphics.DrawRectangle(Pens.Blue, tile2);
                        // Debug colours mark the four tiles at the origin; the blue one at (1,1)
                        // is the same colour as the default outline.
                        if (x == 0 && y ==0)
                        tileContext.Graphics.DrawRectangle(Pens.DarkGreen, tile2);
                        if (x == 0 && y == 1)
                            tileContext.Graphics.DrawRectangle(Pens.Black, tile2);
                        if (x == 1 && y == 1)
                            tileContext.Graphics.DrawRectangle(Pens.Blue, tile2);
                        if (x == 1 && y == 0)
                            tileContext.Graphics.DrawRectangle(Pens.Red, tile2);

                        PointF coordinates = new PointF(tile2.Location.X, tile2.Location.Y + 10);   
                        tileContext.Graphics.DrawString(String.Format("x={0}, y={1}", x, y) + "-" + X + "-" + Y + "-" + s + "-" + s, SystemFonts.DefaultFont, SystemBrushes.WindowText, coordinates);
                    }

                    #endregion

                }
                //Key to escape loop
                if (context.Error != "" && context.Error != "None")
                    break;
            }


            // Draw tile-set.
            context.Graphics.DrawImage(tileContext.ProjectedImage, tileProjectedExtent, tileContext.PixelExtent, GraphicsUnit.Pixel);
            //Dispose
            tileContext.Dispose();

            // Wakes the loader thread only when there is work, including default tiles queued
            // elsewhere.
            if (TilesToLoad.Count > 0 || DefaultTiles.Count > 0)
                // notify our tile loading thread of new tiles that need to be loaded into memory
                LoadingWaitHandle.Set();


            // Restore the graphics context's settings
            settings.Apply(context.Graphics);
        }


        #endregion

    }
}
