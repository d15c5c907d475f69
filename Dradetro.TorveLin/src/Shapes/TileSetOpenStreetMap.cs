/*
 * Draws OpenStreetMap tiles for the current zoom and view into a graphics context, and, when not
 * offline, downloads missing tiles into the local cache folder at Path. OnPaint works out the tile
 * rectangle, then for each tile either paints a tile already in memory, queues a cached file for
 * loading, records or draws out-of-range tiles, or downloads through GetTileOpenStreetMap. A
 * downloaded file is saved to Path and then queued in TilesToLoad. A failed download stops the
 * pass and is reported through context.Error.
 */
namespace Dradetro.TorveLin.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;
    using Dradetro.TorveLin.Drawing;

    /// <summary>
    /// Represents a tileset originating from OpenStreetMap
    /// </summary>
    public class TilesetOpenStreetMap : Tileset
    {
        /// <summary>
        /// Set only in the four-argument constructor, but every other constructor chains to it, so
        /// it is never left unset.
        /// </summary>
        private WebClient WebClient { get; set; }
        private bool IsOfflineMode { get; set; }
        /// <summary>
        /// Holds an empty string after a successful download, otherwise the text returned by
        /// Download; OnPaint copies that text into context.Error.
        /// </summary>
        private string _isDownloadSuccess = "";

        public string IsDownloadSuccess
        {
            get { return _isDownloadSuccess; }
            set { _isDownloadSuccess = value; }
        }

        /// <summary>
        /// Initializes a tileset with a default path
        /// </summary>
        /// <param name="isGrayScale">Whether to use the grayscale images</param>
        
        public TilesetOpenStreetMap(bool isGrayScale) : this(null, isGrayScale, null, false) { }
        /// <summary>
        /// Initializes a tileset with a specific path
        /// </summary>
        /// <param name="path">The path to keep the local cache</param>
        /// <param name="isGrayScale">Whether to use the grayscale images</param>
        /// 
        public TilesetOpenStreetMap(string path, bool isGrayScale) : this(path, isGrayScale, null, false){}
        /// <summary>
        /// Initializes a tileset with a default path
        /// </summary>
        /// <param name="isGrayScale">Whether to use the grayscale images</param>
        /// <param name="isOfflineMode">Whether or not the tileset is in offline mode</param>
        public TilesetOpenStreetMap(bool isGrayScale, bool isOfflineMode) : this(null, isGrayScale,isOfflineMode) { }
        /// <summary>
        /// Chains with a null proxy, so the four-argument constructor falls back to the default
        /// system proxy.
        /// </summary>
        public TilesetOpenStreetMap(string path, bool isGrayScale, bool isOfflineMode) : this(path, isGrayScale, null,isOfflineMode) 
        {
            IsGrayScale = isGrayScale;
            IsOfflineMode = isOfflineMode;
        }

        /// <summary>
        /// Names of out-of-range tiles already drawn with the no-data image; later passes skip
        /// them, neither drawing nor downloading them again.
        /// </summary>
        List<String> NoDataTiles = new List<string>(32);


        /// <summary>
        /// Initializes a tileset with a specific path and Proxy
        /// </summary>
        /// <param name="path">The path to keep the local cache</param>
        /// <param name="isGrayScale">Whether to use the grayscale images</param>
        /// <param name="webProxy">The proxy to use for downloading new files</param>
        /// <param name="isOfflineMode">Whether or not the tileset is in offline mode</param>
        public TilesetOpenStreetMap(string path, bool isGrayScale, WebProxy webProxy, bool isOfflineMode) : base(TypesOfMap.OpenStreetMap, path) 
        {
            IsGrayScale = isGrayScale;
            WebClient = new WebClient { Proxy = webProxy ?? WebProxy.GetDefaultProxy() };
            IsOfflineMode = isOfflineMode;
        }

        private bool GetTileOpenStreetMap(int zoom, int x, int y)
        {
            // The URL zoom is one above the internal level, so zoom 3, x 5, y 2 requests
            // ".../4/5/2.png"; the range checks in OnPaint use the same 2^(zoom+1) tiles per side.
            String URL = "http://tile.openstreetmap.org/" + (zoom+1) + "/" + x + "/" + y + ".png";
            DownloadImage download = new DownloadImage(WebClient, URL);
            IsDownloadSuccess = download.Download();
            if (IsDownloadSuccess == "")
            {
                // Grayscale is applied only at or above DeepZoomLevel and is saved with a "ba"
                // suffix, e.g. "3-5-2ba.png"; below that level the colour image is saved even when
                // IsGrayScale is set.
                if (zoom >= DeepZoomLevel && IsGrayScale)
                {
                    download.Bitmap = DownloadImage.MakeGrayscale(download.Bitmap);
                    download.SaveImage(Path + @"\" + zoom + "-" + x + "-" + y + @"ba.png", ImageFormat.Png);
                }
                else
                {
                    download.SaveImage(Path + @"\" + zoom + "-" + x + "-" + y + @".png", ImageFormat.Png);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Draws the tiles to the specified context
        /// </summary>
        /// <param name="context">The context to draw the tileset to</param>
        protected override void OnPaint(GraphicsContext context)
        {
            this.CurrentTileBox = this.GetTileCoordinates(this.CurrentZoomLevel, context.ProjectedExtent);
            int tileSize = (int)Configuration.TileSize;

            // With a rotated view, the tile box is rotated by the view angle and rounded back to
            // whole tiles before use.
            if (!context.Rotation.IsEmpty)
            {
                var temp = CurrentTileBox;
                var rotEnv = RectangleFHelper.Rotate(RectangleF.FromLTRB(temp.Left, this.CurrentTileBox.Top, this.CurrentTileBox.Right, this.CurrentTileBox.Bottom), context.Rotation);
                this.CurrentTileBox = Rectangle.Round(rotEnv);
            }

            // Widens the box by Margin tiles on each side, e.g. box (4,2,3,2) with Margin 1
            // becomes (3,1,5,4).
            this.CurrentTileBox = new Rectangle(this.CurrentTileBox.X - this.Margin, this.CurrentTileBox.Y - this.Margin, this.CurrentTileBox.Width + (this.Margin * 2), this.CurrentTileBox.Height + (this.Margin * 2));

            // Offscreen context sized to the whole tile box at tileSize pixels per tile; tiles are
            // drawn here and composed into the real context at the end.
            GraphicsContext gfx_context = new GraphicsContext(context.Projection, GraphicsSettings.HighPerformance, new RectangleF(this.CurrentTileBox.Left * tileSize, this.CurrentTileBox.Top * tileSize, this.CurrentTileBox.Width * tileSize, this.CurrentTileBox.Height * tileSize), new Rectangle(0, 0, this.CurrentTileBox.Width * tileSize, this.CurrentTileBox.Height * tileSize), context.BackColor, Angle.Empty, PaintReason.None, false);

            // Projected area that the offscreen image is stretched onto when it is drawn into the
            // real context.
            RectangleF projEnv = Tileset.GetTileProjectedExtent(TileCoordinateReverseTransforms[this.CurrentZoomLevel], this.CurrentTileBox);

            // Saved so the caller's settings can be restored after the high-performance settings
            // are applied.
            var oldContextSettings = context.Settings;
            GraphicsSettings.HighPerformance.Apply(context.Graphics);

            // Cleared so the check after each column sees only errors from this pass.
            context.Error = "";

            for (int x = this.CurrentTileBox.Left; x < this.CurrentTileBox.Right; x++)
            {
                for (int y = this.CurrentTileBox.Top; y < this.CurrentTileBox.Bottom; y++)
                {
                    Tile _mTile = null;
                    _mTile = GetMemoryTile(this.CurrentZoomLevel, x, y);
                    if (_mTile != null)
                        _mTile.InvokePaint(gfx_context);
                    else
                    {
                        // Tile position in offscreen pixels; x 3 with tileSize 256 starts at 768.
                        int xpix = x * tileSize == 0 ? 0 : x * tileSize;
                        int ypix = y * tileSize == 0 ? 0 : y * tileSize;
                        Rectangle tileRect = new Rectangle(xpix, ypix, tileSize, tileSize);
                        String TileName = Tile.GetTileNameString(CurrentZoomLevel, x, y,IsGrayScale);

                        // An out-of-range tile is added to EmptyTiles on one pass and drawn on a
                        // later one when ShowingMissingTiles is on; it then moves to NoDataTiles
                        // so it is drawn only once.
                        if (this.EmptyTiles.Contains(TileName))
                        {
                            if (this.ShowingMissingTiles && (x < 0 || y < 0 || x >= Math.Pow(2d, this.CurrentZoomLevel + 1d) || y >= Math.Pow(2, this.CurrentZoomLevel + 1)))
                            {
                                gfx_context.Graphics.DrawImage(Tile.NoDataTileImage, tileRect, 0, 0, Tile.NoDataTileImage.Height, Tile.NoDataTileImage.Width, GraphicsUnit.Pixel);
                                gfx_context.Graphics.DrawString(string.Format("x={0}, y={1}", x, y) + xpix + ypix + tileSize + tileSize, SystemFonts.DefaultFont, SystemBrushes.WindowText, tileRect.Location);

                                NoDataTiles.Add(TileName);
                                EmptyTiles.Remove(TileName);
                            }
                        }
                        else if (this.TileExists(this.CurrentZoomLevel,x, y, IsGrayScale))
                        {
                            // The cached file exists, so a placeholder tile is queued for loading;
                            // the Contains check keeps the same tile from being queued twice.
                            _mTile = new Tile(Projection, Tile.LoadingTileImage, this.CurrentZoomLevel, x, y);
                            if (!TilesToLoad.Contains(_mTile))
                                TilesToLoad.Add(_mTile);
                        }
                        else if (NoDataTiles.Contains(TileName))
                        {

                        }
                        else if ((x < 0 || y < 0 || x >= Math.Pow(2d, this.CurrentZoomLevel + 1d) || y >= Math.Pow(2, this.CurrentZoomLevel + 1)))
                        {
                            // Valid indices run from 0 to 2^(zoom+1)-1; at zoom 2 that is 0..7, so
                            // x = 8 lands here.
                            EmptyTiles.Add(TileName);
                        }
                        else if (!NoDataTiles.Contains(TileName) && !IsOfflineMode)
                        {
                            // Downloading tiles from remote path
                            if (GetTileOpenStreetMap(CurrentZoomLevel, x, y))
                            {
                                // The file was just saved to the cache, so it is queued for
                                // loading the same way as a tile already on disk.
                                _mTile = new Tile(Projection, Tile.LoadingTileImage, CurrentZoomLevel, x, y);
                                if (!TilesToLoad.Contains(_mTile))
                                    TilesToLoad.Add(_mTile); 
                                // "None" tells Map that the repaint succeeded; the check after
                                // the inner loop lets the outer loop go on.
                                context.Error = "None";
                            }
                            else
                            {
                                // The failure text replaces any earlier "None"; break ends this
                                // column and the check after the inner loop ends the whole pass,
                                // so no more downloads are tried.
                                context.Error = IsDownloadSuccess;
                                break;
                            }
                        }
                    }

                    // Debug grid drawn over every tile in the box, whichever branch ran, with
                    // distinct outline colours for the four tiles at the origin and a label 10
                    // pixels below the top-left corner.
                    if (this.ShowingTileGrid)
                    {
                        int xTile = x * tileSize == 0 ? 0 : x * tileSize;
                        int yTile = y * tileSize == 0 ? 0 : y * tileSize;
                        Rectangle currentTile = new Rectangle(xTile, yTile, tileSize - 1, tileSize - 1);
                        gfx_context.Graphics.DrawRectangle(Pens.Blue, currentTile);
                        if (x == 0 && y == 0) gfx_context.Graphics.DrawRectangle(Pens.DarkGreen, currentTile);
                        if (x == 0 && y == 1) gfx_context.Graphics.DrawRectangle(Pens.Black, currentTile);
                        if (x == 1 && y == 1) gfx_context.Graphics.DrawRectangle(Pens.Blue, currentTile);
                        if (x == 1 && y == 0) gfx_context.Graphics.DrawRectangle(Pens.Red, currentTile);
                        PointF topLeft = new PointF(currentTile.Location.X, currentTile.Location.Y + 10);
                        gfx_context.Graphics.DrawString(string.Format("x={0}, y={1}",x, y) + "-" + xTile + "-" + yTile + "-" + tileSize + "-" + tileSize, SystemFonts.DefaultFont, SystemBrushes.WindowText, topLeft);
                    }
                }

                // Stops after the first failed download but continues after successes, which set
                // the value to "None".
                if (context.Error != "" && context.Error != "None")
                    break;
            }

            // Composes the offscreen tiles onto their projected area before the offscreen context
            // is disposed.
            context.Graphics.DrawImage(gfx_context.ProjectedImage, projEnv, (RectangleF)gfx_context.PixelExtent, GraphicsUnit.Pixel);
            gfx_context.Dispose();
            // Signals LoadingWaitHandle when there are queued or default tiles, so the queued
            // tiles get handled.
            if (TilesToLoad.Count > 0 || DefaultTiles.Count > 0)
                LoadingWaitHandle.Set();
            // Restores the settings saved before the high-performance settings were applied.
            oldContextSettings.Apply(context.Graphics);
        }
    }
}
