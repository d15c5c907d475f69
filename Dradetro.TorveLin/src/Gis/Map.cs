/*
 * Implements a WinForms map control that keeps geographic objects in two layers, permanent and
 * movable, plus a list of decorations and a selection, and paints each group on its own background
 * thread into its own GraphicsContext. A ManualResetEvent per thread wakes it. The thread paints
 * under BufferSwitchingSyncRoot and its layer lock, then marshals CombineBitmaps to the UI thread,
 * which stacks the three images into an off-screen bitmap that OnPaint copies to the screen. Pan,
 * zoom, resize and follow requests all end in Transpose, which lets ProposeNewExtent settle the
 * projected extent, re-transforms the contexts and repaints. Mouse, wheel and key handlers map
 * input to configurable actions, and hit tests run on thread-pool threads through the Search
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Net;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Projections;
using System.Drawing.Printing;
using Dradetro.TorveLin.Properties;
using Dradetro.TorveLin.Shapes;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Shapes.Decorations;
using Dradetro.TorveLin.Shapes.IO;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Size = System.Drawing.Size;

namespace Dradetro.TorveLin.Gis
{
    /// <summary>
    /// A Map object for WinForms applications.
    /// </summary>
    [ToolboxBitmap(typeof(Map))]
    public sealed class Map
        : Control, IList<GeographicObject>
    {
        /// <summary>
        /// When true, mouse moves and left clicks run hit tests and raise the per-object events
        /// even if no ItemClicked or ItemMouse* handler is attached. Turning it off through the
        /// property also forgets the objects currently under the mouse.
        /// </summary>
        private bool _AllowObjectMouseEvents;
        private Color _BackColor;
        /// <summary>
        /// One-shot timer created stopped in OnHandleCreated. Its tick sets _IsBusy so the
        /// decoration thread draws the hourglass, and OnPaintCompleted stops it and clears the flag
        /// again.
        /// </summary>
        private System.Threading.Timer _BusySignalTimer;
        /// <summary>
        /// Fully transparent color (ARGB value 0). It clears the movable and decoration contexts so
        /// the layers beneath show through when CombineBitmaps stacks them.
        /// </summary>
        private readonly Color _ClearColor;
        /// <summary>
        /// Cached delegate for CombineBitmaps that the painting threads pass to Control.Invoke, so
        /// compositing always runs on the UI thread.
        /// </summary>
        private MethodInvoker _CombineBitmapsMethod;
        /// <summary>
        /// Cursor the decoration thread restores after each pass while the map has focus;
        /// SetWaitCursor updates it whenever the map is not busy.
        /// </summary>
        private Cursor _CurrentCursor;
        private PointF[] _CurrentProjectedCorners;
        /// <summary>
        /// Current view in projected coordinates. ProposeNewExtent is its normal writer, and
        /// CreateContexts and ReTransformContexts build every context and world matrix from it.
        /// </summary>
        private RectangleF _CurrentProjectedExtent;
        /// <summary>
        /// Backing value of the Cursor property, kept apart from base.Cursor because the setter may
        /// run on worker threads.
        /// </summary>
        private Cursor _Cursor;
        /// <summary>
        /// Top layer context that decorations, the selection and the hourglass are painted into. It
        /// is created as a clone of the permanent context, so all three contexts share extent, size
        /// and rotation.
        /// </summary>
        private GraphicsContext _DecorationGraphicsContext;
        private List<Decoration> _Decorations;
        /// <summary>
        /// Signalled by SignalDecorationThread. Because it is a manual-reset event, several signals
        /// that arrive before the thread wakes collapse into one repaint pass.
        /// </summary>
        private ManualResetEvent _DecorationsPaintingWaitHandle;
        private Thread _DecorationsThread;
        /// <summary>
        /// Marker the view follows. MovableItems_Invalidated compares its location with
        /// _FocusedItemLastPosition to decide whether to pan.
        /// </summary>
        private Marker _FocusedItem;
        /// <summary>
        /// Bearing from the marker's previous position to its current one, set only in bearing-up
        /// mode; Transpose negates it into _Rotation.
        /// </summary>
        private Angle _FocusedItemBearingAngle;
        private Position _FocusedItemLastPosition;
        /// <summary>
        /// Index into PermanentItems.Items of the layer whose first item is the tileset used for
        /// fixed-level zooming. FixedLevelZoomTo(GeographicRectangle) sets it and GetCurrentTileset
        /// reads it.
        /// </summary>
        private short _GeographicLayerPosition;
        /// <summary>
        /// Passed to Projector.CalculateUserBounds, where it limits how far the view may move
        /// beyond the content.
        /// </summary>
        private Distance _GeographicMargin;
        private static Bitmap _GlobeImage;
        private GraphicsSettings _GraphicsSettings;
        private TimeSpan _HourglassTime;
        private bool _IsBusy;
        private bool _IsDesignMode;
        private bool _IsDisposed;
        private bool _IsFocusedItemBearingUp;
        /// <summary>
        /// While true, each painting thread drops its pass after waking and Repaint draws nothing.
        /// A series of extent changes can therefore be made and then drawn once by ResumePaint.
        /// </summary>
        private bool _IsPaintingSuspended;
        private MouseClickAction _LeftMouseClickAction;
        private MouseDoubleClickAction _LeftMouseDoubleClickAction;
        private MouseDragAction _LeftMouseDragAction;
        private MouseClickAction _MiddleMouseClickAction;
        private MouseDoubleClickAction _MiddleMouseDoubleClickAction;
        private MouseDragAction _MiddleMouseDragAction;
        private Size _MinimumSize;
        /// <summary>
        /// Lowest zoom level in FixedZoomLevel mode; together with _ZoomLevelDepth it gives
        /// MaximumZoomLevel.
        /// </summary>
        private int _MinimumZoomLevel;
        private int _MouseClickRadius;
        /// <summary>
        /// Pixel where the last button press happened. OnMouseClick compares the click location
        /// with it, so a drag that ends elsewhere does not count as a click.
        /// </summary>
        private Point _MouseDownPoint;
        /// <summary>
        /// Projected point under the cursor at the press, computed with _MouseReverseTransform; pan
        /// drags measure their offsets from it.
        /// </summary>
        private PointF _MouseDownProjected;
        /// <summary>
        /// View extent at the press. Each pan step offsets this fixed extent rather than the
        /// current one, so the result depends only on the current mouse position and not on earlier
        /// steps.
        /// </summary>
        private RectangleF _MouseDownProjectedExtent;
        /// <summary>
        /// Objects the mouse is currently over. OnMouseMoveNone uses the list to raise enter only
        /// once per object and to raise leave when an object is no longer hit.
        /// </summary>
        private List<GeographicObject> _MouseFocusedItems;
        private TimeSpan _MouseHoverTime;
        /// <summary>
        /// One-shot hover timer that every mouse move restarts; it fires only after the mouse rests
        /// for _MouseHoverTime.
        /// </summary>
        private System.Threading.Timer _MouseHoverTimer;
        /// <summary>
        /// Geographic position under the mouse. Map_MouseMove updates it through MousePositionAt,
        /// and ZoomAroundMousePosition uses it as its anchor.
        /// </summary>
        private Position _MousePosition;
        /// <summary>
        /// Copy of _WorldReverseTransform taken at each button press. Pan drags use this frozen
        /// copy because the real matrix changes as the view moves during the drag.
        /// </summary>
        private Matrix _MouseReverseTransform;
        private MouseWheelAction _MouseWheelAction;
        /// <summary>
        /// Middle layer context for movable objects, cloned from the permanent context in
        /// CreateContexts.
        /// </summary>
        private GraphicsContext _MovableItemGraphicsContext;
        private Layer _MovableItems;
        private ManualResetEvent _MovableItemsPaintingWaitHandle;
        private Thread _MovableItemsThread;
        /// <summary>
        /// Composited frame that CombineBitmaps draws into and OnPaint copies to the screen. It and
        /// its Graphics are replaced together under BufferSwitchingSyncRoot when the pixel size
        /// changes.
        /// </summary>
        private Bitmap _OffScreenBitmap;
        private Graphics _OffScreenGraphics;
        /// <summary>
        /// Fraction of the view diagonal that the Pan methods move when no explicit amount is
        /// given.
        /// </summary>
        private Percent _PanPercent;
        /// <summary>
        /// Bottom layer context, built first in CreateContexts; the other two contexts and both
        /// world matrices are cloned from it.
        /// </summary>
        private GraphicsContext _PermanentItemGraphicsContext;
        private Layer _PermanentItems;
        private ManualResetEvent _PermanentItemsPaintingWaitHandle;
        private Thread _PermanentItemsThread;
        /// <summary>
        /// Client rectangle in pixels that the contexts and off-screen bitmap are sized to. It
        /// stays empty until the handle exists, and painting and signalling are skipped while it is
        /// empty.
        /// </summary>
        private Rectangle _PixelExtent;
        private Cursor _PreviousCursor;
        /// <summary>
        /// Extent accepted by the last ProposeNewExtent. A proposal that settles to the same
        /// rectangle is reported as no change, so Transpose then does nothing.
        /// </summary>
        private RectangleF _PreviousProjectedExtent;
        private PrintDocument _PrintDocument;
        private MapQuality _Quality;
        private MouseClickAction _RightMouseClickAction;
        private MouseDoubleClickAction _RightMouseDoubleClickAction;
        private MouseDragAction _RightMouseDragAction;
        private Angle _Rotation;
        private Selection _Selection;
        /// <summary>
        /// Result of the last ProposeNewExtent; its ProjectedExtent becomes
        /// _CurrentProjectedExtent.
        /// </summary>
        private UserAction _UserAction;
        private static Bitmap _WaitImage;
        /// <summary>
        /// Maps pixels to projected coordinates for ProjectedAt and PositionAt. _WorldTransform
        /// below does the opposite for PixelAt. Both are clones of the permanent context's matrices
        /// and are swapped only under MatrixSwitchingSyncRoot.
        /// </summary>
        private Matrix _WorldReverseTransform;
        private Matrix _WorldTransform;
        private static Cursor _ZoomCursor;
        /// <summary>
        /// Result of Tileset.CalculateCoverageRatio for the current tile size and target
        /// resolution; it is replaced whenever a tileset takes over zooming.
        /// </summary>
        private float _ZoomLevelCoverageRatio;
        private int _ZoomLevelDepth;
        private ZoomModes _ZoomMode;
        private Percent _ZoomPercent;
        /// <summary>
        /// Guards _OffScreenBitmap and its Graphics. Painting threads take it before their layer
        /// lock, as CreateContexts does, so the outer-to-inner order is the same wherever the two
        /// are nested.
        /// </summary>
        private readonly object BufferSwitchingSyncRoot;
        /// <summary>
        /// Each layer lock is held while its layer is painted, searched or its context replaced, so
        /// a search never walks a layer that is mid-paint.
        /// </summary>
        private readonly object DecorationsPaintingSyncRoot;
        /// <summary>
        /// Held while the world matrices are read or replaced, so a coordinate conversion never
        /// sees a disposed matrix.
        /// </summary>
        private readonly object MatrixSwitchingSyncRoot;
        /// <summary>
        /// Held by OnMouseMoveNone for one hit-test pass. It is taken with TryEnter, so a move that
        /// arrives during a running pass is dropped instead of queued.
        /// </summary>
        private readonly object MouseSearchingSyncRoot;
        private readonly object MovableItemsPaintingSyncRoot;
        private readonly object PermanentItemsPaintingSyncRoot;

        public event EventHandler AfterSelectionComplete;
        public event EventHandler<SelectionEventArgs> BeforeSelectionComplete;
        /// <summary>
        /// Raised by Transpose after an accepted extent change, carrying the new extent and the one
        /// before it.
        /// </summary>
        public event EventHandler<CurrentProjectedExtentChangedEventArgs> CurrentProjectedExtentChanged;
        /// <summary>
        /// Raised from the painting threads and from thread-pool work items as well as the UI
        /// thread, so handlers that touch controls must marshal themselves.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;
        public event EventHandler<EventArgs> RepaintSuccessful;
        /// <summary>
        /// ItemClicked and the three ItemMouse* events are raised from thread-pool work items, not
        /// on the UI thread.
        /// </summary>
        public event EventHandler<GeographicObjectEventArgs> ItemClicked;
        public event EventHandler<GeographicObjectEventArgs> ItemMouseEnter;
        public event EventHandler<GeographicObjectEventArgs> ItemMouseLeave;
        public event EventHandler<GeographicObjectEventArgs> ItemMouseMove;
        /// <summary>
        /// Hides Control.MouseHover. It is raised on the UI thread by MouseHoverTimer_Tick through
        /// BeginInvoke once the mouse has rested for MouseHoverTime.
        /// </summary>
        public new event MouseEventHandler MouseHover;
        public event EventHandler<ProjectionEventArgs> ProjectionChanged;

        public PointF[] CurrentProjectedCorners
        {
            get { return _CurrentProjectedCorners; }
            set { _CurrentProjectedCorners = value; }
        }

        /// <summary>
        /// The setter writes the field directly and bypasses ProposeNewExtent, the contexts and
        /// repainting; the ZoomTo and PanTo methods apply an extent fully.
        /// </summary>
        public RectangleF CurrentProjectedExtent
        {
            get { return _CurrentProjectedExtent; }
            set { _CurrentProjectedExtent = value; }
        }

        /// <summary>
        /// Gets the GraphicsContext that contains the GDI+ settings for the map's permanent layer
        /// </summary>
        public GraphicsContext PermanentItemGraphicsContext
        {
            get { return _PermanentItemGraphicsContext; }
            set { _PermanentItemGraphicsContext = value; }
        }

        /// <summary>
        /// Gets the reverse transformation matrix used for converting a projected coordinate to a pixel location
        /// </summary>
        public Matrix WorldReverseTransform
        {
            get { return _WorldReverseTransform; }
            set { _WorldReverseTransform = value; }
        }

        /// <summary>
        /// Gets the transformation matrix used for converting a pixel location to a projected coordinate
        /// </summary>
        public Matrix WorldTransform
        {
            get { return _WorldTransform; }
            set { _WorldTransform = value; }
        }

        public float ZoomLevelCoverageRatio
        {
            get { return _ZoomLevelCoverageRatio; }
            set { _ZoomLevelCoverageRatio = value; }
        }

        /// <summary>
        /// Loads the shared images and the magnifier cursor once for all maps. The hourglass is
        /// drawn by the decoration thread and the globe by the design-time painter.
        /// </summary>
        static Map()
        {
            _GlobeImage = Resources.Globe;
            _WaitImage = Resources.HourGlass;
            _ZoomCursor = new Cursor(Resources.Magnify.GetHicon());
        }

        public Map()
            : base("Mapping Control")
        {
            // Starts at the full extent of the default Mercator projection; OnHandleCreated later
            // builds the contexts and passes this extent through Transpose once the pixel size
            // exists.
            CurrentProjectedExtent = MercatorGeneric.Default.MaximumProjectedExtent;
            CurrentProjectedCorners = RectangleFHelper.Corners(MercatorGeneric.Default.MaximumProjectedExtent);
            _PermanentItems = new Layer();
            _MovableItems = new Layer();
            _Decorations = new List<Decoration>();
            _GeographicMargin = Distance.Empty;
            _ClearColor = Color.FromArgb(0);
            _WorldTransform = new Matrix();
            _WorldReverseTransform = new Matrix();
            _Rotation = Angle.Empty;
            _PreviousCursor = Cursors.Cross;
            _CurrentCursor = Cursors.Cross;
            // All three wait handles start unsignalled, so the painting threads block until the
            // first change is signalled.
            _PermanentItemsPaintingWaitHandle = new ManualResetEvent(false);
            _MovableItemsPaintingWaitHandle = new ManualResetEvent(false);
            _DecorationsPaintingWaitHandle = new ManualResetEvent(false);
            PermanentItemsPaintingSyncRoot = new object();
            MovableItemsPaintingSyncRoot = new object();
            DecorationsPaintingSyncRoot = new object();
            BufferSwitchingSyncRoot = new object();
            MatrixSwitchingSyncRoot = new object();
            _HourglassTime = TimeSpan.FromMilliseconds(700d);
            _Quality = MapQuality.HighQuality;
            _GraphicsSettings = GraphicsSettings.HighQuality;
            // Coverage ratio for the default tile size and target resolution; adding a tileset in
            // Automatic mode replaces it.
            _ZoomLevelCoverageRatio = Tileset.CalculateCoverageRatio((int)Tileset.DefaultTileSize, (int)Tileset.DefaultTargetResolution);
            _ZoomLevelDepth = Tileset.DefaultMaximumZoomDepth;
            // By default a pan moves half the view diagonal. Each zoom step inflates or deflates
            // every side by 10% of the width and height, so zooming out turns a width of 100 into
            // 120.
            _PanPercent = new Percent(0.5f);
            _ZoomPercent = new Percent(0.1f);
            _AllowObjectMouseEvents = true;
            _MouseFocusedItems = new List<GeographicObject>();
            MouseSearchingSyncRoot = new object();
            _MouseHoverTime = TimeSpan.FromMilliseconds(750d);
            // A radius of 3 pixels gives a hit-test ellipse spanning 6 pixels around the pointer
            // (see GetTargetEllipse).
            _MouseClickRadius = 3;
            _LeftMouseClickAction = MouseClickAction.AddSelectionPoint;
            _LeftMouseDragAction = MouseDragAction.Pan;
            _LeftMouseDoubleClickAction = MouseDoubleClickAction.ZoomIn;
            _RightMouseDragAction = MouseDragAction.Select;
            _MiddleMouseDoubleClickAction = MouseDoubleClickAction.Recenter;
            _RightMouseDoubleClickAction = MouseDoubleClickAction.ZoomOut;
            _MouseWheelAction = MouseWheelAction.Zoom;
            _Selection = new Selection();

            // The Opaque style stops WinForms from erasing the background before OnPaint, which
            // draws the whole off-screen bitmap over the client area.
            SetStyle(ControlStyles.Opaque, true);
            UpdateStyles();

            AccessibleDescription = "A map";
            AccessibleName = "A map";
            AccessibleRole = AccessibleRole.Window;
            base.MinimumSize = new Size(512, 512);

            // Printing through the PrintDocument property renders the current view at the page's
            // aspect ratio in PrintDocument_PrintPage.
            _PrintDocument = new PrintDocument();
            _PrintDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);

            // Chooses the first high-resolution printer mode, if a printer is installed and reports
            // one, as the default for printing.
            PrinterSettings.PrinterResolutionCollection resolutions = _PrintDocument.PrinterSettings.IsValid
                ? _PrintDocument.PrinterSettings.PrinterResolutions
                : new PrinterSettings.PrinterResolutionCollection(new PrinterResolution[0]);
            for (int index = 0; index < resolutions.Count; index++)
            {
                PrinterResolution resolution = resolutions[index];
                if (resolution.Kind == PrinterResolutionKind.High)
                {
                    _PrintDocument.DefaultPageSettings.PrinterResolution = resolution;
                    break;
                }
            }

            // Captures the base cursor before any setter runs, so the Cursor property starts in
            // step with the control.
            _Cursor = base.Cursor;
            _CombineBitmapsMethod = new MethodInvoker(CombineBitmaps);
            // Goes through the BackColor setter, so both _BackColor and base.BackColor hold white.
            BackColor = Color.White;
        }

        /// <summary>
        /// Throws on a null decoration. Otherwise it subscribes to the decoration's Invalidated
        /// event so later changes wake the decoration thread, and then wakes it once for the new
        /// item.
        /// </summary>
        public void Add(Decoration decoration)
        {
            if (decoration == null)
                throw new ArgumentNullException("item", "A map cannot contain a null decoration.");

            decoration.Invalidated += new EventHandler(Decoration_Invalidated);
            _Decorations.Add(decoration);
            SignalDecorationThread();
        }

        /// <summary>
        /// Routes the object by IsMovable: movable objects go to the movable layer and all others
        /// to the permanent layer. OnBeforeAddItem rejects null, and OnAfterAddItem sorts, adjusts
        /// zooming for tilesets and wakes the matching painting thread.
        /// </summary>
        public void Add(GeographicObject item)
        {
            OnBeforeAddItem(item);
            if (item.IsMovable)
                _MovableItems.Add(item);
            else
                _PermanentItems.Add(item);
            OnAfterAddItem(item);
        }

        /// <summary>
        /// Adds the objects one at a time, so each one triggers its own sort, extent proposal and
        /// thread signal in OnAfterAddItem.
        /// </summary>
        public void AddRange(IEnumerable<GeographicObject> collection)
        {
            foreach (GeographicObject item in collection)
                Add(item);
        }

        /// <summary>
        /// Overload chosen for lists; indexed access, with the same per-item effects as the
        /// enumerable version.
        /// </summary>
        public void AddRange(IList<GeographicObject> list)
        {
            for (int index = 0; index < list.Count; index++)
                Add(list[index]);
        }

        /// <summary>
        /// Runs on a timer thread. It marks the map busy and wakes the decoration thread so the
        /// hourglass is drawn over the view.
        /// </summary>
        private void BusySignalTimer_Tick(object empty)
        {
            _IsBusy = true;
            SignalDecorationThread();
        }

        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Empties both layers and the decorations under their painting locks, so no thread is
        /// mid-paint while a list changes, and then clears the selection. With disposeContents the
        /// layers dispose their items and a forced full collection follows. The final repaint shows
        /// the empty map.
        /// </summary>
        public void Clear(bool disposeContents)
        {
            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItems.Clear(disposeContents);
            }
            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItems.Clear(disposeContents);
            }
            lock (DecorationsPaintingSyncRoot)
            {
                _Decorations.Clear();
            }
            _Selection.Clear();

            if (disposeContents)
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            Repaint();
        }

        /// <summary>
        /// Runs on the UI thread; the painting threads reach it through Invoke. It clears the
        /// buffer to the back color and draws the permanent image, then the movable image, then the
        /// decoration image on top. Empty layers are skipped but the decoration image is always
        /// drawn. Refresh then lets OnPaint copy the buffer.
        /// </summary>
        private void CombineBitmaps()
        {
            // Without a window handle there is nothing to refresh, and the buffer may not exist
            // yet.
            if (!IsHandleCreated)
                return;

            lock (BufferSwitchingSyncRoot)
            {
                _OffScreenGraphics.Clear(_BackColor);
                if (_PermanentItems.Count != 0)
                    _OffScreenGraphics.DrawImage(_PermanentItemGraphicsContext.ProjectedImage, Point.Empty);
                if (_MovableItems.Count != 0)
                    _OffScreenGraphics.DrawImage(_MovableItemGraphicsContext.ProjectedImage, Point.Empty);
                _OffScreenGraphics.DrawImage(_DecorationGraphicsContext.ProjectedImage, Point.Empty);
            }
            Refresh();
        }

        public bool Contains(Decoration item)
        {
            return _Decorations.Contains(item);
        }

        /// <summary>
        /// An object lives in exactly one of the two layers, chosen by IsMovable when it was added,
        /// so both are checked.
        /// </summary>
        public bool Contains(GeographicObject item)
        {
            return _PermanentItems.Contains(item) || _MovableItems.Contains(item);
        }

        /// <summary>
        /// The items live in two separate layers, so enumeration, CopyTo, the indexer and RemoveAt
        /// all throw. Callers reach the items through PermanentItems and MovableItems instead.
        /// </summary>
        public void CopyTo(GeographicObject[] array, int arrayIndex)
        {
            throw new NotImplementedException("Items cannot copied from the Map control directly. Use the individual collection properties to access collection methods.");
        }

        /// <summary>
        /// Rebuilds the painting surfaces for the current _PixelExtent and extent. The permanent
        /// context is created first and the movable and decoration contexts are cloned from it. The
        /// world matrices are cloned from it too, which keeps PixelAt and ProjectedAt consistent
        /// with what is drawn. Each old object is disposed before its replacement is stored, under
        /// the lock its users take.
        /// </summary>
        private void CreateContexts()
        {
            lock (BufferSwitchingSyncRoot)
            {
                // The off-screen buffer is reallocated only when it is missing or its size differs
                // from the pixel extent; the layer contexts are always rebuilt.
                if (_OffScreenBitmap == null || _PixelExtent.Size != _OffScreenBitmap.Size)
                {
                    if (_OffScreenBitmap != null)
                    {
                        _OffScreenBitmap.Dispose();
                        _OffScreenGraphics.Dispose();
                    }
                    _OffScreenBitmap = new Bitmap(_PixelExtent.Width, _PixelExtent.Height, GraphicsContext.DefaultPixelFormat);
                    _OffScreenGraphics = Graphics.FromImage(_OffScreenBitmap);
                    // The composite buffer only copies finished layer images, so it uses the
                    // high-performance settings rather than _GraphicsSettings.
                    GraphicsSettings.HighPerformance.Apply(_OffScreenGraphics);
                    _OffScreenGraphics.Clear(BackColor);
                }
            }

            lock (PermanentItemsPaintingSyncRoot)
            {
                if (_PermanentItemGraphicsContext != null)
                    _PermanentItemGraphicsContext.Dispose();
                // The last argument turns on cancellation support when the shared PerformanceBias
                // favours responsiveness; Repaint uses that support to cancel a pass in progress.
                _PermanentItemGraphicsContext = new GraphicsContext(_PermanentItems.Projection, _GraphicsSettings, _CurrentProjectedExtent, _PixelExtent, _BackColor, _Rotation, PaintReason.None, PerformanceBias == PerformanceBias.Responsiveness);

                // The movable and decoration locks are taken inside the permanent lock, so a
                // thread holding only one of them waits until all three contexts have been
                // replaced.
                lock (MovableItemsPaintingSyncRoot)
                {
                    if (_MovableItemGraphicsContext != null)
                        _MovableItemGraphicsContext.Dispose();
                    _MovableItemGraphicsContext = _PermanentItemGraphicsContext.Clone();
                }

                lock (DecorationsPaintingSyncRoot)
                {
                    if (_DecorationGraphicsContext != null)
                        _DecorationGraphicsContext.Dispose();
                    _DecorationGraphicsContext = _PermanentItemGraphicsContext.Clone();
                }

                // The matrices are replaced only after the contexts, so PixelAt and ProjectedAt
                // never convert with a matrix that is newer than the image on screen.
                lock (MatrixSwitchingSyncRoot)
                {
                    if (_WorldTransform != null)
                        _WorldTransform.Dispose();
                    if (_WorldReverseTransform != null)
                        _WorldReverseTransform.Dispose();
                    _WorldTransform = _PermanentItemGraphicsContext.Transform.Clone();
                    _WorldReverseTransform = _PermanentItemGraphicsContext.ReverseTransform.Clone();
                }
            }
        }

        private void Decoration_Invalidated(object sender, EventArgs e)
        {
            SignalDecorationThread();
        }

        /// <summary>
        /// Loop of the decoration painting thread. Each pass waits for the event and repaints all
        /// decorations, then the selection, into a transparent context. It then restores the cursor
        /// if the map has focus, overlays the hourglass while busy and composites on the UI thread.
        /// InvalidOperationException, ThreadAbortException and NullReferenceException end the
        /// thread. Other exceptions go to ExceptionOccurred and the loop continues.
        /// </summary>
        private void DecorationsThreadProc()
        {
            if (_IsDesignMode)
                return;

            // Focused and the cursor belong to the UI thread, so both are wrapped in delegates and
            // run through Invoke.
            FocusedDelegate isFocused = () => Focused;
            MethodInvoker restoreCursor = () => SetWaitCursor(_CurrentCursor);

            while (!IsDisposed)
            {
                try
                {
                    _DecorationsPaintingWaitHandle.WaitOne();
                    // Reset right after waking, so any signal that arrives during this pass sets
                    // the event again and causes exactly one more pass.
                    _DecorationsPaintingWaitHandle.Reset();

                    // A suspended pass is dropped, not deferred; ResumePaint later repaints
                    // everything directly.
                    if (_IsPaintingSuspended)
                        continue;

                    // The first pass can run before OnHandleCreated has built the contexts.
                    if (_DecorationGraphicsContext == null)
                        CreateContexts();

                    lock (BufferSwitchingSyncRoot)
                    {
                        lock (DecorationsPaintingSyncRoot)
                        {
                            _DecorationGraphicsContext.Graphics.Clear(_ClearColor);
                            _DecorationGraphicsContext.UnCancel();
                            int count = _Decorations.Count;
                            for (int index = 0; index < count; index++)
                                _Decorations[index].InvokePaint(_DecorationGraphicsContext);
                            // The selection is painted last, above every decoration.
                            _Selection.InvokePaint(_DecorationGraphicsContext);
                        }
                    }

                    if ((bool)Invoke(isFocused))
                        Invoke(restoreCursor);

                    if (_IsBusy)
                    {
                        _DecorationGraphicsContext.Graphics.ResetTransform();
                        // The transform is reset first so the hourglass is placed in plain pixels,
                        // centered. For an 800×600 map and a 32×32 image it lands at (384, 284).
                        _DecorationGraphicsContext.Graphics.DrawImage(_WaitImage, new Point(
                            Convert.ToInt32(Width * 0.5 - _WaitImage.Width * 0.5),
                            Convert.ToInt32(Height * 0.5 - _WaitImage.Height * 0.5)));
                    }

                    // In Responsiveness mode a pass that Repaint canceled is not composited.
                    // Instead the event is set again, so the next loop iteration paints afresh.
                    if (PerformanceBias == PerformanceBias.Responsiveness && _DecorationGraphicsContext.IsCanceled)
                        _DecorationsPaintingWaitHandle.Set();
                    else
                        Invoke(_CombineBitmapsMethod);
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (NullReferenceException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    OnExceptionOccurred(this, ex);
                }
            }
        }

        /// <summary>
        /// Tears down in layer order: permanent, movable and decorations, then timers, selection,
        /// matrices and the buffer. Each painting thread gets 100 ms to finish before it is
        /// aborted. Each layer lock is tried for 100 ms and released only if it was taken, so
        /// disposal continues even while a thread holds it. Every step nulls its field whatever
        /// happens, and a second call returns at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_IsDisposed)
                return;

            // Set first: the painting loops test IsDisposed, which reads this flag, and
            // SetWaitCursor stops touching the cursor once it is set.
            _IsDisposed = true;

            bool isLocked = Monitor.TryEnter(PermanentItemsPaintingSyncRoot, 100);
            try
            {
                if (_PermanentItemsThread != null && !_PermanentItemsThread.Join(100))
                    _PermanentItemsThread.Abort();
            }
            catch { }
            finally { _PermanentItemsThread = null; }

            if (_PermanentItemGraphicsContext != null)
            {
                try { _PermanentItemGraphicsContext.Dispose(); }
                catch { }
                finally { _PermanentItemGraphicsContext = null; }
            }

            if (_PermanentItemsPaintingWaitHandle != null)
            {
                try { _PermanentItemsPaintingWaitHandle.Close(); }
                catch { }
                finally { _PermanentItemsPaintingWaitHandle = null; }
            }

            // The layer and decoration lists are cleared only when disposing is true; on the
            // finalizer path only the threads, handles and GDI+ objects are released.
            if (disposing && _PermanentItems != null)
            {
                _PermanentItems.Clear();
                _PermanentItems = null;
            }

            if (isLocked)
                Monitor.Exit(PermanentItemsPaintingSyncRoot);

            isLocked = Monitor.TryEnter(MovableItemsPaintingSyncRoot, 100);
            try
            {
                if (_MovableItemsThread != null && !_MovableItemsThread.Join(100))
                    _MovableItemsThread.Abort();
            }
            catch { }
            finally { _MovableItemsThread = null; }

            if (disposing && _MovableItems != null)
            {
                _MovableItems.Clear();
                _MovableItems = null;
            }

            if (isLocked)
                Monitor.Exit(MovableItemsPaintingSyncRoot);

            try
            {
                if (_DecorationsThread != null && !_DecorationsThread.Join(100))
                    _DecorationsThread.Abort();
            }
            catch { }
            finally { _DecorationsThread = null; }

            if (_DecorationsPaintingWaitHandle != null)
            {
                try { _DecorationsPaintingWaitHandle.Close(); }
                catch { }
                finally { _DecorationsPaintingWaitHandle = null; }
            }

            if (_DecorationGraphicsContext != null)
            {
                try { _DecorationGraphicsContext.Dispose(); }
                catch { }
                finally { _DecorationGraphicsContext = null; }
            }

            if (disposing && _Decorations != null)
            {
                _Decorations.Clear();
                _Decorations = null;
            }

            if (_MouseHoverTimer != null)
            {
                try { _MouseHoverTimer.Dispose(); }
                catch { }
                finally { _MouseHoverTimer = null; }
            }

            if (_MouseFocusedItems != null)
            {
                try { _MouseFocusedItems.Clear(); }
                catch { }
                finally { _MouseFocusedItems = null; }
            }

            if (_Selection != null)
            {
                try { _Selection.Dispose(); }
                catch { }
                finally { _Selection = null; }
            }

            if (_BusySignalTimer != null)
            {
                try { _BusySignalTimer.Dispose(); }
                catch { }
                finally { _BusySignalTimer = null; }
            }

            if (_WorldTransform != null)
            {
                try { _WorldTransform.Dispose(); }
                catch { }
                finally { _WorldTransform = null; }
            }

            if (_WorldReverseTransform != null)
            {
                try { _WorldReverseTransform.Dispose(); }
                catch { }
                finally { _WorldReverseTransform = null; }
            }

            if (_OffScreenGraphics != null)
            {
                try { _OffScreenGraphics.Dispose(); }
                catch { }
                finally { _OffScreenGraphics = null; }
            }

            if (_OffScreenBitmap != null)
            {
                try { _OffScreenBitmap.Dispose(); }
                catch { }
                finally { _OffScreenBitmap = null; }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Paints the layers synchronously on the calling thread instead of waiting for the
        /// painting threads; Repaint and ToBitmap rely on this. A layer is painted only when it has
        /// content. Decorations are painted when there are any, when the selection is not empty, or
        /// when the hourglass is due. Each layer is painted under its own lock.
        /// </summary>
        private void DrawDirect()
        {
            // Before the handle exists there are no contexts to paint into.
            if (_PixelExtent.IsEmpty)
                return;

            if (_PermanentItems.Count != 0)
            {
                lock (PermanentItemsPaintingSyncRoot)
                {
                    GraphicsContext.InvokePaintStarted(_PermanentItemGraphicsContext);
                    _PermanentItemGraphicsContext.Graphics.Clear(_ClearColor);
                    _PermanentItemGraphicsContext.UnCancel();
                    try
                    {
                        _PermanentItems.InvokePaint(_PermanentItemGraphicsContext);
                    }
                    catch (Exception)
                    {
                        throw new WebException();
                    }

                    // The permanent context's Error text decides which event follows: the value
                    // "None" raises RepaintSuccessful, and any other non-empty text becomes the
                    // message of an Exception passed to ExceptionOccurred.
                    if (_PermanentItemGraphicsContext.Error == "None")
                        OnRepaintSuccessful(this, new EventArgs());
                    else if (_PermanentItemGraphicsContext.Error != string.Empty)
                        OnExceptionOccurred(this, new Exception(_PermanentItemGraphicsContext.Error));
                }
            }

            if (_MovableItems.Count != 0)
            {
                lock (MovableItemsPaintingSyncRoot)
                {
                    _MovableItemGraphicsContext.Graphics.Clear(_ClearColor);
                    _MovableItemGraphicsContext.UnCancel();
                    _MovableItems.InvokePaint(_MovableItemGraphicsContext);
                }
            }

            if (_Decorations.Count != 0 || !_Selection.IsEmpty || _IsBusy)
            {
                lock (DecorationsPaintingSyncRoot)
                {
                    _DecorationGraphicsContext.Graphics.Clear(_ClearColor);
                    _DecorationGraphicsContext.UnCancel();
                    int count = _Decorations.Count;
                    for (int index = 0; index < count; index++)
                        _Decorations[index].InvokePaint(_DecorationGraphicsContext);
                    _Selection.InvokePaint(_DecorationGraphicsContext);
                }
            }

            // The result is composited only from a thread that is not MTA, so a caller on an MTA
            // thread leaves the buffer and screen unchanged.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA)
                CombineBitmaps();
        }

        /// <summary>
        /// Starts or stops following. For a movable marker its current location is recorded, so
        /// MovableItems_Invalidated can detect its next move and pan there; a marker that is not
        /// movable throws, and null stops following. In every case bearing-up mode is switched off.
        /// </summary>
        public void Follow(Marker marker)
        {
            if (marker != null)
            {
                if (!marker.IsMovable)
                    throw new InvalidOperationException("The Follow() method of a Map control can only be performed on geographic objects whose IsMovable property returns True.");
                _FocusedItemLastPosition = marker.Location;
            }
            _FocusedItem = marker;
            _IsFocusedItemBearingUp = false;
        }

        /// <summary>
        /// Calls Follow first because Follow clears the bearing-up flag. Afterwards each move turns
        /// the map so the marker's direction of travel points up.
        /// </summary>
        public void FollowBearingUp(Marker marker)
        {
            Follow(marker);
            _IsFocusedItemBearingUp = true;
        }

        public void ForceRecalculation()
        {
            _PermanentItems.ForceRecalculation();
            _MovableItems.ForceRecalculation();
        }

        /// <summary>
        /// Keeps _Selection in step with objects selecting and deselecting themselves;
        /// OnHandleCreated wires this handler and the next one to both layers.
        /// </summary>
        private void GeographicObject_Deselected(object sender, GeographicObjectEventArgs e)
        {
            _Selection.Deselect(e.GeographicObject);
        }

        private void GeographicObject_Selected(object sender, GeographicObjectEventArgs e)
        {
            _Selection.Select(e.GeographicObject);
        }

        /// <summary>
        /// Maps the pressed button to its configured click action. X buttons and combinations of
        /// buttons fall through to None.
        /// </summary>
        private MouseClickAction GetCurrentMouseClickAction(MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    return _LeftMouseClickAction;
                case MouseButtons.Right:
                    return _RightMouseClickAction;
                case MouseButtons.Middle:
                    return _MiddleMouseClickAction;
                default:
                    return MouseClickAction.None;
            }
        }

        /// <summary>
        /// Same mapping as for clicks, but for double-click actions.
        /// </summary>
        private MouseDoubleClickAction GetCurrentMouseDoubleClickAction(MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    return _LeftMouseDoubleClickAction;
                case MouseButtons.Right:
                    return _RightMouseDoubleClickAction;
                case MouseButtons.Middle:
                    return _MiddleMouseDoubleClickAction;
                default:
                    return MouseDoubleClickAction.None;
            }
        }

        /// <summary>
        /// Same mapping for drag actions. With no button pressed it returns None, which OnMouseMove
        /// treats as plain hovering.
        /// </summary>
        private MouseDragAction GetCurrentMouseDragAction(MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    return _LeftMouseDragAction;
                case MouseButtons.Right:
                    return _RightMouseDragAction;
                case MouseButtons.Middle:
                    return _MiddleMouseDragAction;
                default:
                    return MouseDragAction.None;
            }
        }

        public IEnumerator<GeographicObject> GetEnumerator()
        {
            throw new NotImplementedException("Items cannot enumerated from the Map control directly. Use the individual collection properties to access collection methods.");
        }

        /// <summary>
        /// Builds a hit-test shape around a pixel. The square of pixelSize on each side is
        /// converted to projected corners, an ellipse inscribed in them is flattened to path
        /// points, and those points become a Polygon in the map's projection. With pixelSize 3 the
        /// ellipse spans pixels center−3 to center+3.
        /// </summary>
        private Polygon GetTargetEllipse(int pixelSize, Point center)
        {
            PointF upperLeft = ProjectedAt(center.X - pixelSize, center.Y - pixelSize);
            PointF lowerRight = ProjectedAt(center.X + pixelSize, center.Y + pixelSize);
            RectangleF bounds = RectangleF.FromLTRB(upperLeft.X, upperLeft.Y, lowerRight.X, lowerRight.Y);

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddEllipse(bounds);
                return new Polygon(Projection, Projection.ToPosition(path.PathPoints));
            }
        }

        /// <summary>
        /// Returns the first item of the layer at _GeographicLayerPosition cast to Tileset. Until
        /// FixedLevelZoomTo sets the position it is 0, the first permanent layer. Either cast
        /// throws if that item is not a Layer headed by a Tileset.
        /// </summary>
        private Tileset GetCurrentTileset()
        {
            Layer layer = (Layer)PermanentItems.Items[_GeographicLayerPosition];
            return (Tileset)layer.Items[0];
        }

        /// <summary>
        /// The index is relative to whichever layer holds the item, permanent first, so equal
        /// numbers can refer to objects in different layers.
        /// </summary>
        public int IndexOf(GeographicObject item)
        {
            int index = _PermanentItems.IndexOf(item);
            if (index == -1)
                return _MovableItems.IndexOf(item);
            return index;
        }

        /// <summary>
        /// As with IndexOf, the index applies to the layer chosen by IsMovable, not to a combined
        /// list.
        /// </summary>
        public void Insert(int index, GeographicObject item)
        {
            OnBeforeAddItem(item);
            if (item.IsMovable)
                _MovableItems.Insert(index, item);
            else
                _PermanentItems.Insert(index, item);
            OnAfterAddItem(item);
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke from the hover timer and reports the cursor
        /// position with no buttons pressed.
        /// </summary>
        private void InvokeMouseHover()
        {
            MouseHover(this, new MouseEventArgs(MouseButtons.None, 0, MousePosition.X, MousePosition.Y, 0));
        }

        /// <summary>
        /// Forwards exceptions raised inside the layers, keeping the layer as the sender.
        /// </summary>
        private void Items_ThreadExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            OnExceptionOccurred(sender, e.Exception);
        }

        /// <summary>
        /// Opens the file as a GeographicDataSource, adds it like any other object and repaints.
        /// </summary>
        public void Load(string filePath)
        {
            Add(GeographicDataSource.Open(filePath));
            Repaint();
        }

        /// <summary>
        /// Runs on a timer thread and does nothing when no MouseHover handler is attached.
        /// </summary>
        private void MouseHoverTimer_Tick(object empty)
        {
            if (MouseHover == null)
                return;

            try
            {
                // BeginInvoke does not wait, so the timer thread is never blocked by the UI. An
                // ObjectDisposedException is ignored, so a tick that races disposal ends quietly.
                BeginInvoke(new MethodInvoker(InvokeMouseHover));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Converts a pixel with the matrix frozen at the last button press, so every point of one
        /// drag shares one coordinate system.
        /// </summary>
        private PointF MouseProjectedAt(Point location)
        {
            lock (MatrixSwitchingSyncRoot)
            {
                // If no press has happened yet, the current world matrix is copied on first use.
                if (_MouseReverseTransform == null)
                    _MouseReverseTransform = _WorldReverseTransform.Clone();

                PointF[] points = new PointF[] { new PointF(location.X, location.Y) };
                _MouseReverseTransform.TransformPoints(points);
                return points[0];
            }
        }

        /// <summary>
        /// Handles changes in the movable layer. With no marker being followed it wakes the movable
        /// painting thread. With a followed marker that moved it records the bearing and queues a
        /// pan to the marker. A followed marker that has not moved causes neither a repaint nor a
        /// pan.
        /// </summary>
        private void MovableItems_Invalidated(object sender, GeographicObjectEventArgs e)
        {
            // Nothing happens while StreamMonitor.Current reports entries, before the pixel size
            // is known, or before the handle exists.
            if (StreamMonitor.Current.Count != 0 || _PixelExtent.IsEmpty || !IsHandleCreated)
                return;

            if (_FocusedItem == null && _MovableItems.Count != 0)
            {
                _MovableItemsPaintingWaitHandle.Set();
                return;
            }

            // Bearing-up mode turns the bearing from the last to the new location into
            // _FocusedItemBearingAngle; otherwise the angle is cleared, so Transpose resets
            // rotation to none.
            if (_FocusedItem != null && _FocusedItemLastPosition != _FocusedItem.Location)
            {
                if (_IsFocusedItemBearingUp)
                    _FocusedItemBearingAngle = Angle.FromRadians(_FocusedItemLastPosition.BearingTo(_FocusedItem.Location).ToRadians());
                else
                    _FocusedItemBearingAngle = Angle.Empty;

                _FocusedItemLastPosition = _FocusedItem.Location;

                // The pan is queued only if the permanent layer is not being painted right now;
                // otherwise this move is skipped and the next one tries again.
                if (Monitor.TryEnter(PermanentItemsPaintingSyncRoot))
                {
                    BeginInvoke(new PanToDelegate(PanTo), new object[] { _FocusedItem.Location });
                    Monitor.Exit(PermanentItemsPaintingSyncRoot);
                }
            }
        }

        /// <summary>
        /// Loop of the movable painting thread, the same shape as the decoration loop. It waits,
        /// resets the event, paints the movable layer into a transparent context under both locks
        /// and composites on the UI thread. A canceled pass in Responsiveness mode re-signals
        /// itself and skips compositing. ThreadAbortException and NullReferenceException end the
        /// thread; other exceptions are reported and the loop continues.
        /// </summary>
        private void MovableItemsThreadProc()
        {
            if (_IsDesignMode)
                return;

            while (!IsDisposed)
            {
                try
                {
                    _MovableItemsPaintingWaitHandle.WaitOne();
                    _MovableItemsPaintingWaitHandle.Reset();

                    if (_IsPaintingSuspended)
                        continue;

                    if (_MovableItemGraphicsContext == null)
                        CreateContexts();

                    lock (BufferSwitchingSyncRoot)
                    {
                        lock (MovableItemsPaintingSyncRoot)
                        {
                            _MovableItemGraphicsContext.Graphics.Clear(_ClearColor);
                            _MovableItemGraphicsContext.UnCancel();
                            GraphicsContext.InvokePaintStarted(_MovableItemGraphicsContext);
                            _MovableItems.InvokePaint(_MovableItemGraphicsContext);

                            if (PerformanceBias == PerformanceBias.Responsiveness && _MovableItemGraphicsContext.IsCanceled)
                            {
                                _MovableItemsPaintingWaitHandle.Set();
                                continue;
                            }
                        }
                    }

                    Invoke(_CombineBitmapsMethod);
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (NullReferenceException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    OnExceptionOccurred(this, ex);
                }
            }
        }

        /// <summary>
        /// Movable objects only need a re-sort and a signal to their thread. A permanent object can
        /// change the bounds the view may take, so the current extent is proposed again and the
        /// contexts re-transformed if it moved. The permanent layer is then sorted and its thread
        /// woken.
        /// </summary>
        private void OnAfterAddItem(GeographicObject item)
        {
            if (item.IsMovable)
            {
                _MovableItems.Sort();
                if (!_PixelExtent.IsEmpty && _MovableItems.Count > 0)
                    _MovableItemsPaintingWaitHandle.Set();
                return;
            }

            Tileset tileset = item as Tileset;
            // In Automatic mode the first tileset added switches the map to FixedZoomLevel and
            // takes over its tile size, resolution, minimum level and depth.
            if (tileset != null && _ZoomMode == ZoomModes.Automatic)
            {
                _ZoomLevelCoverageRatio = Tileset.CalculateCoverageRatio((int)tileset.TileSize, (int)tileset.TargetResolution);
                _ZoomMode = ZoomModes.FixedZoomLevel;
                _MinimumZoomLevel = tileset.MinimumZoomLevel;
                _ZoomLevelDepth = tileset.ZoomLevelDepth;
            }

            if (ProposeNewExtent(_CurrentProjectedExtent))
                ReTransformContexts();

            _PermanentItems.Sort();
            if (_PermanentItems.Count > 0)
                _PermanentItemsPaintingWaitHandle.Set();
        }

        private void OnAfterSelectComplete()
        {
            if (AfterSelectionComplete != null)
                AfterSelectionComplete(this, EventArgs.Empty);
        }

        /// <summary>
        /// Invalidate asks for an OnPaint, which redraws the buffer; the layers pick up the new
        /// _BackColor on their next painting pass.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            Invalidate();
        }

        private void OnBeforeAddItem(GeographicObject item)
        {
            if (item == null)
                throw new ArgumentNullException("item", "A map cannot contain a null geographic object.");
        }

        /// <summary>
        /// With no handler attached this returns false. With a handler it returns whatever the
        /// handler left in args.AllowSearch. OnMouseUpSelect runs its search only when this returns
        /// false.
        /// </summary>
        private bool OnBeforeSelectComplete(List<Polygon> selectedShape)
        {
            if (BeforeSelectionComplete != null)
            {
                SelectionEventArgs args = new SelectionEventArgs(selectedShape);
                BeforeSelectionComplete(this, args);
                return args.AllowSearch;
            }
            return false;
        }

        /// <summary>
        /// The sender is passed through, so exceptions forwarded from a layer keep the layer as
        /// their source.
        /// </summary>
        private void OnExceptionOccurred(object sender, Exception e)
        {
            if (ExceptionOccurred != null)
                ExceptionOccurred(sender, new ExceptionEventArgs(e));
        }

        private void OnRepaintSuccessful(object sender, EventArgs e)
        {
            if (RepaintSuccessful == null)
                return;

            if (PermanentItemGraphicsContext.Error == "None" || PermanentItemGraphicsContext.Error == "")
                RepaintSuccessful(sender, new EventArgs());
        }

        /// <summary>
        /// Sets up everything that needs a window handle. It hooks the layer and selection events,
        /// creates both timers stopped, starts the three painting threads and, on first creation,
        /// builds the contexts and applies the initial extent. The permanent thread runs at the
        /// highest priority, decorations above normal and movable objects at normal priority.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            try
            {
                _PixelExtent = ClientRectangle;
                base.OnHandleCreated(e);

                MouseMove += new MouseEventHandler(Map_MouseMove);

                _PermanentItems.Invalidated += new EventHandler<GeographicObjectEventArgs>(PermanentItems_Invalidated);
                _PermanentItems.Selected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Selected);
                _PermanentItems.Deselected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Deselected);
                _MovableItems.Invalidated += new EventHandler<GeographicObjectEventArgs>(MovableItems_Invalidated);
                _MovableItems.Selected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Selected);
                _MovableItems.Deselected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Deselected);
                _PermanentItems.ExceptionOccurred += new EventHandler<ExceptionEventArgs>(Items_ThreadExceptionOccurred);
                _MovableItems.ExceptionOccurred += new EventHandler<ExceptionEventArgs>(Items_ThreadExceptionOccurred);
                _Selection.Invalidated += new EventHandler(Decoration_Invalidated);

                // Both timers start stopped, with an infinite due time; OnMouseMove arms the hover
                // timer and OnPaintCompleted stops the busy timer.
                _MouseHoverTimer = new System.Threading.Timer(new TimerCallback(MouseHoverTimer_Tick), null, Timeout.Infinite, Timeout.Infinite);
                _BusySignalTimer = new System.Threading.Timer(new TimerCallback(BusySignalTimer_Tick), null, Timeout.Infinite, Timeout.Infinite);

                _PermanentItemsThread = new Thread(new ThreadStart(PermanentItemsThreadProc));
                _PermanentItemsThread.IsBackground = true;
                _PermanentItemsThread.Priority = ThreadPriority.Highest;
                _PermanentItemsThread.Start();

                _MovableItemsThread = new Thread(new ThreadStart(MovableItemsThreadProc));
                _MovableItemsThread.IsBackground = true;
                _MovableItemsThread.Priority = ThreadPriority.Normal;
                _MovableItemsThread.Start();

                _DecorationsThread = new Thread(new ThreadStart(DecorationsThreadProc));
                _DecorationsThread.IsBackground = true;
                _DecorationsThread.Priority = ThreadPriority.AboveNormal;
                _DecorationsThread.Start();

                _IsDesignMode = DesignMode;

                // The contexts are built here only the first time; after that OnResize rebuilds
                // them when the size changes.
                if (_PermanentItemGraphicsContext == null)
                {
                    _PixelExtent = ClientRectangle;
                    CreateContexts();
                    Transpose(_CurrentProjectedExtent);
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// The object's own click handlers run before the map's ItemClicked event.
        /// </summary>
        private void OnItemClicked(GeographicObject item)
        {
            item.InvokeClick(EventArgs.Empty);
            if (ItemClicked != null)
                ItemClicked(this, new GeographicObjectEventArgs(item));
        }

        /// <summary>
        /// Runs the configured click action and then, for the left button, a hit test that raises
        /// ItemClicked.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // A click whose location differs from the press point ends a drag, so neither the
            // action nor the item search runs.
            if (!_MouseDownPoint.Equals(new Point(e.X, e.Y)))
                return;

            switch (GetCurrentMouseClickAction(e))
            {
                case MouseClickAction.Recenter:
                    OnRecenterViewport(e);
                    break;
                case MouseClickAction.AddSelectionPoint:
                    OnMouseClickSelect(e);
                    break;
            }

            // The hit test runs on a thread-pool thread, so ItemClicked handlers run there too.
            if ((_AllowObjectMouseEvents || ItemClicked != null) && e.Button == MouseButtons.Left)
                ThreadPool.QueueUserWorkItem(new WaitCallback(OnMouseClickSearch), e);
        }

        /// <summary>
        /// Every object overlapping the click ellipse gets a click, in the order set by
        /// ZOrderReverseComparison, not only the first hit. Failures go to ExceptionOccurred
        /// because nothing on a pool thread would catch them.
        /// </summary>
        private void OnMouseClickSearch(object mouseEventArgs)
        {
            try
            {
                MouseEventArgs e = (MouseEventArgs)mouseEventArgs;
                Polygon target = GetTargetEllipse(_MouseClickRadius, new Point(e.X, e.Y));
                List<GeographicObject> results = Search(target, SearchMode.IsOverlapping);
                if (results != null)
                {
                    for (int index = 0; index < results.Count; index++)
                        OnItemClicked(results[index]);
                }
            }
            catch (Exception ex)
            {
                OnExceptionOccurred(this, ex);
            }
        }

        /// <summary>
        /// Adds a vertex only while a polygon selection is being drawn; other shapes ignore clicks.
        /// </summary>
        private void OnMouseClickSelect(MouseEventArgs e)
        {
            if (_Selection.IsDrawingNewSelection && _Selection.SelectionShape == SelectionShape.Polygon)
                _Selection.CommitPoint(ProjectedAt(e.X, e.Y));
        }

        /// <summary>
        /// ZoomMethod.Mouse tells ZoomIn and ZoomOut to keep the point under the pointer fixed on
        /// screen.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            switch (GetCurrentMouseDoubleClickAction(e))
            {
                case MouseDoubleClickAction.Recenter:
                    OnRecenterViewport(e);
                    break;
                case MouseDoubleClickAction.ZoomIn:
                    ZoomIn((int)ZoomMethod.Mouse);
                    break;
                case MouseDoubleClickAction.ZoomOut:
                    ZoomOut((int)ZoomMethod.Mouse);
                    break;
            }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Presses are ignored while the map is busy. Otherwise it stops the hover timer, freezes
        /// the pixel-to-projected matrix for the drag, records the press point and extent, and
        /// starts the configured drag action.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (_IsBusy)
                return;

            _MouseHoverTimer.Change(Timeout.Infinite, Timeout.Infinite);

            lock (MatrixSwitchingSyncRoot)
            {
                _MouseReverseTransform = _WorldReverseTransform.Clone();
            }

            _MouseDownProjected = MouseProjectedAt(new Point(e.X, e.Y));
            _MouseDownPoint = new Point(e.X, e.Y);
            _MouseDownProjectedExtent = _CurrentProjectedExtent;

            switch (GetCurrentMouseDragAction(e))
            {
                case MouseDragAction.Pan:
                    OnMouseDownPan(e);
                    break;
                case MouseDragAction.Select:
                    OnMouseDownSelect(e);
                    break;
            }
        }

        /// <summary>
        /// While a marker is followed, OnMouseMovePan refuses to pan, and the No cursor shows that;
        /// otherwise the move cursor is shown.
        /// </summary>
        private void OnMouseDownPan(MouseEventArgs e)
        {
            if (_FocusedItem != null)
                SetWaitCursor(Cursors.No);
            else
                SetWaitCursor(Cursors.NoMove2D);
        }

        /// <summary>
        /// A press inside a zoomable selection zooms to the selection's extent, by FixedLevelZoomTo
        /// or ZoomToRectangle depending on ZoomMode, and clears it. Any other press begins
        /// selecting. A Point selection picks the first search hit at once, and other shapes start
        /// a drag that OnMouseMoveSelect extends.
        /// </summary>
        private void OnMouseDownSelect(object mouseEventArgs)
        {
            MouseEventArgs e = (MouseEventArgs)mouseEventArgs;

            if (_Selection.AllowZoom && _Selection.IsVisible(ProjectedAt(e.X, e.Y)))
            {
                RectangleF selectedExtent = _Selection.ProjectedExtent;
                _Selection.Clear();

                if (ZoomMode == ZoomModes.FixedZoomLevel)
                    FixedLevelZoomTo(Projection.ToGeographicRectangle(selectedExtent));
                else if (ZoomMode == ZoomModes.Automatic)
                    ZoomToRectangle(Projection.ToGeographicRectangle(selectedExtent));

                _Selection.Clear();
                return;
            }

            // Holding Ctrl keeps the existing selection, so the new one is added to it.
            if ((ModifierKeys & Keys.Control) != Keys.Control)
                _Selection.Clear();

            if (_Selection.SelectionShape == SelectionShape.Point)
            {
                // Search sorts its results with ZOrderReverseComparison, so the first result is
                // the one picked.
                List<GeographicObject> results = Search(ProjectedAt(e.X, e.Y));
                if (results != null && results.Count != 0)
                    _Selection.Add(results[0]);
            }
            else
            {
                _Selection.StartSelection(ProjectedAt(e.X, e.Y));
            }
        }

        /// <summary>
        /// Making the map the active control as the mouse enters lets it receive the keys handled
        /// in OnPreviewKeyDown without a click.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            GetContainerControl().ActiveControl = this;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.X == MousePosition.X && e.Y == MousePosition.Y)
                return;

            // Restarts the one-shot hover timer, so MouseHover fires only after the mouse has
            // rested, for example 750 ms after the last move with the default.
            _MouseHoverTimer.Change((int)_MouseHoverTime.TotalMilliseconds, Timeout.Infinite);

            // With no button pressed the drag action is None, and hover hit testing runs on a
            // thread-pool thread.
            switch (GetCurrentMouseDragAction(e))
            {
                case MouseDragAction.None:
                    ThreadPool.QueueUserWorkItem(new WaitCallback(OnMouseMoveNone), e);
                    break;
                case MouseDragAction.Pan:
                    OnMouseMovePan(e);
                    break;
                case MouseDragAction.Select:
                    OnMouseMoveSelect(e);
                    break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Over a zoomable selection it shows the zoom cursor and
        /// stops there. Otherwise it hit-tests an ellipse around the pointer and raises enter for
        /// newly hit objects, move for all hit objects and leave for objects no longer hit, keeping
        /// _MouseFocusedItems in step.
        /// </summary>
        private void OnMouseMoveNone(object mouseEventArgs)
        {
            MouseEventArgs e = (MouseEventArgs)mouseEventArgs;
            PointF projectedLocation = ProjectedAt(e.X, e.Y);

            if (_Selection.AllowZoom)
            {
                if (_Selection.IsVisible(projectedLocation))
                {
                    SetWaitCursor(_ZoomCursor);
                    return;
                }
                // Moving off the selection restores the cross cursor, but only if the zoom cursor
                // is still showing.
                if (Cursor.Equals(_ZoomCursor))
                    SetWaitCursor(Cursors.Cross);
            }

            // If another pass holds the lock this move is dropped, so slow searches never pile up.
            if (!Monitor.TryEnter(MouseSearchingSyncRoot))
                return;

            try
            {
                // Without handlers and with object events turned off there is nothing to raise.
                if (ItemMouseMove == null && ItemMouseEnter == null && ItemMouseLeave == null && !_AllowObjectMouseEvents)
                    return;

                try
                {
                    PositionEventArgs positionArgs = new PositionEventArgs(Projection.ToPosition(projectedLocation));
                    Polygon target = GetTargetEllipse(_MouseClickRadius, new Point(e.X, e.Y));
                    List<GeographicObject> results = Search(target, SearchMode.IsOverlapping);

                    int count;
                    if (results != null)
                    {
                        count = results.Count;
                        for (int index = 0; index < count; index++)
                        {
                            GeographicObject item = results[index];
                            // Enter fires only the first time an object is hit; move fires on
                            // every pass while it stays under the mouse.
                            if (!_MouseFocusedItems.Contains(item))
                            {
                                item.InvokeMouseEnter(positionArgs);
                                if (ItemMouseEnter != null)
                                    ItemMouseEnter(this, new GeographicObjectEventArgs(item));
                                _MouseFocusedItems.Add(item);
                            }
                            item.InvokeMouseMove(positionArgs);
                            if (ItemMouseMove != null)
                                ItemMouseMove(this, new GeographicObjectEventArgs(item));
                        }
                    }

                    // Removing while iterating forward: after RemoveAt both index and count step
                    // back by one, so the element that slid into this slot is still checked.
                    // Removing the second of three items leaves index 1 to be visited again with
                    // count 2.
                    count = _MouseFocusedItems.Count;
                    for (int index = 0; index < count; index++)
                    {
                        GeographicObject item = _MouseFocusedItems[index];
                        if (results == null || !results.Contains(item))
                        {
                            item.InvokeMouseLeave(positionArgs);
                            if (ItemMouseLeave != null)
                                ItemMouseLeave(this, new GeographicObjectEventArgs(item));
                            _MouseFocusedItems.RemoveAt(index);
                            count--;
                            index--;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!IsDisposed)
                        OnExceptionOccurred(this, ex);
                }
            }
            finally
            {
                Monitor.Exit(MouseSearchingSyncRoot);
            }
        }

        /// <summary>
        /// Moves the view so the projected point grabbed at the press stays under the cursor.
        /// Dragging 10 pixels right at 2 projected units per pixel gives current.X 20 above the
        /// press point and offset.X of −20. The extent therefore moves 20 units left of where it
        /// was at the press.
        /// </summary>
        private void OnMouseMovePan(MouseEventArgs e)
        {
            // Movable objects are hidden while panning and shown again by OnMouseUpPan; they stay
            // hidden even when a followed marker blocks the pan.
            _MovableItems.Visible = false;

            if (_FocusedItem != null)
                return;

            PointF current = MouseProjectedAt(new Point(e.X, e.Y));
            PointF offset = new PointF(_MouseDownProjected.X - current.X, _MouseDownProjected.Y - current.Y);
            if (!offset.IsEmpty)
            {
                RectangleF extent = _CurrentProjectedExtent;
                extent.X = _MouseDownProjectedExtent.X + offset.X;
                extent.Y = _MouseDownProjectedExtent.Y + offset.Y;
                Transpose(extent);
            }
        }

        /// <summary>
        /// Point selections are complete at the press, so only area shapes grow with the drag.
        /// </summary>
        private void OnMouseMoveSelect(MouseEventArgs e)
        {
            if (_Selection.SelectionShape != SelectionShape.Point)
                _Selection.ContinueSelection(ProjectedAt(e.X, e.Y));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            switch (GetCurrentMouseDragAction(e))
            {
                case MouseDragAction.Pan:
                    OnMouseUpPan(e);
                    break;
                case MouseDragAction.Select:
                    // Committing a selection runs a search, so it is moved off the UI thread.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(OnMouseUpSelect), e);
                    break;
            }
        }

        private void OnMouseUpPan(MouseEventArgs e)
        {
            _MovableItems.Visible = true;
            SetWaitCursor(Cursors.Cross);
        }

        /// <summary>
        /// Runs on a thread-pool thread. It commits the dragged shape and, if anything was selected
        /// and OnBeforeSelectComplete returns false, searches the shapes with the selection's
        /// search mode. It selects the results and raises AfterSelectionComplete. OnPaintCompleted
        /// afterwards stops the busy timer and clears the hourglass.
        /// </summary>
        private void OnMouseUpSelect(object mouseEventArgs)
        {
            _Selection.CommitSelection();

            if (_Selection.IsEmpty)
                return;

            List<Polygon> shapes = _Selection.SelectionShapes;
            if (shapes.Count != 0 && !OnBeforeSelectComplete(shapes))
            {
                OnPaintStarted();
                List<GeographicObject> results = Search(shapes, _Selection.SearchMode);
                _Selection.Select(results);
                OnPaintCompleted();
                OnAfterSelectComplete();
            }
        }

        /// <summary>
        /// Positive wheel deltas zoom in, pan right or pan up; negative deltas do the opposite; a
        /// zero delta does nothing.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            switch (_MouseWheelAction)
            {
                case MouseWheelAction.PanEastWest:
                    if (e.Delta > 0)
                        PanRight();
                    else if (e.Delta < 0)
                        PanLeft();
                    break;
                case MouseWheelAction.PanNorthSouth:
                    if (e.Delta > 0)
                        PanUp();
                    else if (e.Delta < 0)
                        PanDown();
                    break;
                case MouseWheelAction.Zoom:
                    if (e.Delta > 0)
                        ZoomIn((int)ZoomMethod.Mouse);
                    else if (e.Delta < 0)
                        ZoomOut((int)ZoomMethod.Mouse);
                    break;
            }
        }

        /// <summary>
        /// At design time it draws only the globe image at the center. At run time it copies the
        /// composited buffer without painting any layer itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            GraphicsSettings.HighPerformance.Apply(e.Graphics);

            if (_IsDesignMode)
            {
                Rectangle globeBounds = new Rectangle(
                    Convert.ToInt32(Width * 0.5 - _GlobeImage.Width * 0.5),
                    Convert.ToInt32(Height * 0.5 - _GlobeImage.Height * 0.5),
                    _GlobeImage.Width * 2,
                    _GlobeImage.Height * 2);
                e.Graphics.Clear(BackColor);
                e.Graphics.DrawImage(_GlobeImage, globeBounds.X, globeBounds.Y);
                return;
            }

            // TryEnter keeps the UI thread from blocking on a painting thread. If the buffer is
            // busy, this pass copies nothing and the CombineBitmaps call that follows the thread's
            // work refreshes the control again.
            if (Monitor.TryEnter(BufferSwitchingSyncRoot))
            {
                try
                {
                    e.Graphics.DrawImage(_OffScreenBitmap, 0, 0);
                }
                finally
                {
                    Monitor.Exit(BufferSwitchingSyncRoot);
                }
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Stops the busy timer and, if the hourglass was showing, clears the flag and wakes the
        /// decoration thread to paint the layer without it.
        /// </summary>
        private void OnPaintCompleted()
        {
            _BusySignalTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (_IsBusy)
            {
                _IsBusy = false;
                SignalDecorationThread();
            }
        }

        private void OnPaintStarted()
        {
        }

        /// <summary>
        /// Enter and Home fit the map; the arrow keys pan; Backspace, Subtract and F17 zoom out;
        /// Add and Zoom zoom in. Key zooms are not anchored at the mouse and keep the view's
        /// center, because Zoom inflates about the center.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                case Keys.Home:
                    ZoomToFit();
                    break;
                case Keys.Left:
                    PanLeft();
                    break;
                case Keys.Up:
                    PanUp();
                    break;
                case Keys.Right:
                    PanRight();
                    break;
                case Keys.Down:
                    PanDown();
                    break;
                case Keys.Back:
                case Keys.Subtract:
                case Keys.F17:
                    ZoomOut((int)ZoomMethod.Key);
                    break;
                case Keys.Add:
                case Keys.Zoom:
                    ZoomIn((int)ZoomMethod.Key);
                    break;
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Pans so the clicked position becomes the center of the view.
        /// </summary>
        private void OnRecenterViewport(MouseEventArgs e)
        {
            PanTo(PositionAt(e.X, e.Y));
        }

        /// <summary>
        /// Rebuilds the contexts for the new size while keeping the scale. The extent grows or
        /// shrinks in proportion to the pixel size, so the same number of projected units covers
        /// each pixel. A zero-sized control is ignored.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (Size.IsEmpty || ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;

            RectangleF extent = _CurrentProjectedExtent;
            if (!_PixelExtent.IsEmpty)
            {
                // Example: an extent 100 wide shown over 500 pixels, resized to 600, is inflated
                // by (100×600/500 − 100)×0.5 = 10 on each side, giving 120 units over 600 pixels.
                extent.Inflate(
                    (extent.Width * Size.Width / _PixelExtent.Width - extent.Width) * 0.5f,
                    (extent.Height * Size.Height / _PixelExtent.Height - extent.Height) * 0.5f);
            }
            _PixelExtent = ClientRectangle;
            CreateContexts();
            Transpose(extent);
        }

        /// <summary>
        /// The Angle, Azimuth and plain-degree overloads all reduce to Pan(double, Percent) or
        /// Pan(double, Distance). Directions are decimal degrees, and the amount defaults to
        /// _PanPercent.
        /// </summary>
        public void Pan(Angle direction)
        {
            Pan(direction.DecimalDegrees, _PanPercent);
        }

        public void Pan(Azimuth direction)
        {
            Pan(direction.DecimalDegrees, _PanPercent);
        }

        /// <summary>
        /// Keeps the extent's size and only moves its center onto the projected point of the
        /// position.
        /// </summary>
        public void Pan(Position location)
        {
            PointF center = _PermanentItems.Projection.ToPointF(location);
            Transpose(RectangleFHelper.CenterOn(_CurrentProjectedExtent, center));
        }

        public void Pan(double direction)
        {
            Pan(direction, _PanPercent);
        }

        /// <summary>
        /// TransformVectors ignores translation, so a pixel delta becomes a projected delta of the
        /// same scale and rotation.
        /// </summary>
        public void Pan(Point delta)
        {
            PointF[] points = new PointF[] { new PointF(delta.X, delta.Y) };
            _WorldReverseTransform.TransformVectors(points);
            Pan(points[0]);
        }

        /// <summary>
        /// Offsets the extent by a delta already in projected units.
        /// </summary>
        public void Pan(PointF delta)
        {
            RectangleF extent = _CurrentProjectedExtent;
            extent.Offset(delta);
            Transpose(extent);
        }

        public void Pan(Angle direction, Distance distance)
        {
            Pan(direction.DecimalDegrees, distance);
        }

        public void Pan(Angle direction, Percent percent)
        {
            Pan(direction.DecimalDegrees, percent);
        }

        public void Pan(Azimuth direction, Distance distance)
        {
            Pan(direction.DecimalDegrees, distance);
        }

        public void Pan(Azimuth direction, Percent percent)
        {
            Pan(direction.DecimalDegrees, percent);
        }

        /// <summary>
        /// Turns a ground distance into a fraction of the view diagonal and then pans by that
        /// fraction. The center is moved by the distance in the given direction and the projected
        /// length of that move is divided by the diagonal. A 50-unit move in a view with a 500-unit
        /// diagonal becomes 10%.
        /// </summary>
        public void Pan(double direction, Distance distance)
        {
            Position centerPosition = Projection.ToPosition(RectangleFHelper.Center(_CurrentProjectedExtent));
            PointF center = RectangleFHelper.Center(_CurrentProjectedExtent);
            PointF destination = Projection.ToPointF(centerPosition.TranslateTo(direction, distance));
            RectangleF movement = new RectangleF(center.X, center.Y, destination.X - center.X, destination.Y - center.Y);
            Percent percent = new Percent(RectangleFHelper.Hypotenuse(movement) / RectangleFHelper.Hypotenuse(_CurrentProjectedExtent));
            Pan(direction, percent);
        }

        /// <summary>
        /// Moves the view by a fraction of its diagonal. Values above 1 are divided by the next
        /// power of ten, so 15 becomes 0.15 and 2 becomes 0.2, and the sign is dropped.
        /// </summary>
        public void Pan(double direction, Percent percent)
        {
            double fraction = Math.Abs(percent.Value);
            if (fraction > 1d)
            {
                int digits = (int)Math.Log10(fraction) + 1;
                fraction /= Math.Pow(10d, digits);
            }

            double distance = RectangleFHelper.Hypotenuse(_CurrentProjectedExtent) * fraction;
            // The map rotation is subtracted so the move is taken relative to the rotated view.
            direction -= _Rotation.DecimalDegrees;

            // The direction is shifted by −90°, so 90° gives an angle of 0, a cosine of 1 and a
            // sine of 0, a move straight along +X by the full distance; 0° gives a move of
            // −distance along Y.
            Radian angle = Radian.FromDegrees(direction - 90d);
            double offsetX = Math.Cos(angle.Value) * distance;
            double offsetY = Math.Sin(Radian.FromDegrees(direction - 90d).Value) * distance;

            RectangleF extent = _CurrentProjectedExtent;
            extent.Offset((float)offsetX, (float)offsetY);
            Transpose(extent);
        }

        /// <summary>
        /// PanDown, PanLeft, PanRight and PanUp pass fixed azimuths to Pan(double, ...), with
        /// _PanPercent as the amount when none is given.
        /// </summary>
        public void PanDown()
        {
            PanDown(_PanPercent);
        }

        public void PanDown(Distance distance)
        {
            Pan(Azimuth.South.DecimalDegrees, distance);
        }

        public void PanDown(Percent percent)
        {
            Pan(Azimuth.South.DecimalDegrees, percent);
        }

        public void PanLeft()
        {
            PanLeft(_PanPercent);
        }

        public void PanLeft(Distance distance)
        {
            Pan(Azimuth.West.DecimalDegrees, distance);
        }

        public void PanLeft(Percent percent)
        {
            Pan(Azimuth.West.DecimalDegrees, percent);
        }

        public void PanRight()
        {
            PanRight(_PanPercent);
        }

        public void PanRight(Distance distance)
        {
            Pan(Azimuth.East.DecimalDegrees, distance);
        }

        public void PanRight(Percent percent)
        {
            Pan(Azimuth.East.DecimalDegrees, percent);
        }

        /// <summary>
        /// Unlike ZoomTo(GeographicRectangle), which goes through the same Transpose, this is named
        /// as a move, but both apply the rectangle's extent as the new view.
        /// </summary>
        public void PanTo(GeographicRectangle rectangle)
        {
            Transpose(rectangle);
        }

        public void PanTo(Position position)
        {
            Pan(position);
        }

        public void PanUp()
        {
            PanUp(_PanPercent);
        }

        public void PanUp(Distance distance)
        {
            Pan(Azimuth.North.DecimalDegrees, distance);
        }

        public void PanUp(Percent percent)
        {
            Pan(Azimuth.North.DecimalDegrees, percent);
        }

        /// <summary>
        /// A changed permanent object can change the allowed bounds, so the current extent is
        /// proposed again first. Disposal racing this handler is ignored, and the permanent thread
        /// is woken only when there is a pixel size and content.
        /// </summary>
        private void PermanentItems_Invalidated(object sender, GeographicObjectEventArgs e)
        {
            try
            {
                if (ProposeNewExtent(_CurrentProjectedExtent))
                    ReTransformContexts();
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            if (!_PixelExtent.IsEmpty && _PermanentItems.Count != 0)
                _PermanentItemsPaintingWaitHandle.Set();
        }

        /// <summary>
        /// Loop of the permanent painting thread. Each pass paints the bottom layer under both
        /// locks, composites on the UI thread and then calls OnPaintCompleted to clear the busy
        /// state. In Responsiveness mode a canceled pass re-signals itself and skips compositing.
        /// ThreadAbortException and NullReferenceException end the thread, an
        /// InvalidOperationException is ignored and the loop continues, and other exceptions are
        /// reported.
        /// </summary>
        private void PermanentItemsThreadProc()
        {
            if (_IsDesignMode)
                return;

            // Tracks whether OnPaintStarted was already called for a run of repeated or canceled
            // passes, so it is called once per completed paint.
            bool isPaintStarted = false;
            while (!IsDisposed)
            {
                try
                {
                    _PermanentItemsPaintingWaitHandle.WaitOne();
                    _PermanentItemsPaintingWaitHandle.Reset();

                    if (_IsPaintingSuspended)
                        continue;

                    if (!isPaintStarted)
                    {
                        isPaintStarted = true;
                        OnPaintStarted();
                    }

                    if (_PermanentItemGraphicsContext == null)
                        CreateContexts();

                    lock (BufferSwitchingSyncRoot)
                    {
                        lock (PermanentItemsPaintingSyncRoot)
                        {
                            // The bottom layer is cleared to the opaque back color, not the
                            // transparent clear color, because nothing lies beneath it.
                            _PermanentItemGraphicsContext.Graphics.Clear(_BackColor);
                            _PermanentItemGraphicsContext.UnCancel();
                            GraphicsContext.InvokePaintStarted(_PermanentItemGraphicsContext);
                            _PermanentItems.InvokePaint(_PermanentItemGraphicsContext);

                            if (PerformanceBias == PerformanceBias.Responsiveness && _PermanentItemGraphicsContext.IsCanceled)
                            {
                                _PermanentItemsPaintingWaitHandle.Set();
                                continue;
                            }
                        }
                    }

                    isPaintStarted = false;
                    Invoke(_CombineBitmapsMethod);
                    OnPaintCompleted();
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                }
                catch (NullReferenceException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    OnExceptionOccurred(this, ex);
                }
            }
        }

        /// <summary>
        /// Projects the position with the map's projection, then converts the projected point to
        /// pixels.
        /// </summary>
        public Point PixelAt(Position location)
        {
            return PixelAt(Projection.ToPointF(location));
        }

        /// <summary>
        /// _WorldTransform maps projected points to pixels. The result is rounded with Math.Round's
        /// default to-even rule, so 10.5 becomes 10 and 11.5 becomes 12.
        /// </summary>
        public Point PixelAt(PointF projectedLocation)
        {
            PointF[] points = new PointF[] { projectedLocation };
            lock (MatrixSwitchingSyncRoot)
            {
                _WorldTransform.TransformPoints(points);
            }
            return new Point((int)Math.Round(points[0].X), (int)Math.Round(points[0].Y));
        }

        public Position PositionAt(Point point)
        {
            return PositionAt(point.X, point.Y);
        }

        public Position MousePositionAt(Point point)
        {
            return MousePositionAt(point.X, point.Y);
        }

        /// <summary>
        /// Uses the live world matrix under MatrixSwitchingSyncRoot, so the result matches the
        /// current view, rotation included.
        /// </summary>
        public Position PositionAt(PointF point)
        {
            PointF[] points = new PointF[] { point };
            lock (MatrixSwitchingSyncRoot)
            {
                _WorldReverseTransform.TransformPoints(points);
            }
            return Projection.ToPosition(points[0]);
        }

        /// <summary>
        /// Builds the pixel mapping from the extent alone and keeps the rotation out of it. The
        /// scale maps the extent onto pixels 0 to size−1, and after inverting, the extent's X and Y
        /// become the offset. With extent X of 10 and width 100 over 501 pixels, pixel 250 maps to
        /// 10 + 250 × 0.2 = 60.
        /// </summary>
        public Position MousePositionAt(PointF point)
        {
            PointF[] points = new PointF[] { point };
            lock (MatrixSwitchingSyncRoot)
            {
                Matrix scaling = new Matrix();
                scaling.Translate(-_CurrentProjectedExtent.X, -_CurrentProjectedExtent.Y, MatrixOrder.Append);
                scaling.Scale((_PixelExtent.Width - 1f) / _CurrentProjectedExtent.Width, (_PixelExtent.Height - 1f) / _CurrentProjectedExtent.Height, MatrixOrder.Append);
                scaling.Invert();

                Matrix reverse = new Matrix(scaling.Elements[0], scaling.Elements[1], scaling.Elements[2], scaling.Elements[3], _CurrentProjectedExtent.X, _CurrentProjectedExtent.Y);
                reverse.TransformPoints(points);
            }
            return Projection.ToPosition(points[0]);
        }

        public Position PositionAt(int x, int y)
        {
            return PositionAt(new PointF(x, y));
        }

        public Position MousePositionAt(int x, int y)
        {
            return MousePositionAt(new PointF(x, y));
        }

        /// <summary>
        /// Fits the current extent to the page's aspect ratio and paints both layers into a new
        /// white high-quality context sized to the page. Decorations and the selection are not
        /// printed. The work runs under the permanent layer lock so the permanent thread cannot
        /// paint at the same moment.
        /// </summary>
        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // A page of 850 by 1100 gives a ratio of about 0.773, and ToAspectRatio receives that
            // ratio.
            float aspectRatio = Convert.ToSingle(e.PageBounds.Width) / Convert.ToSingle(e.PageBounds.Height);
            GraphicsContext printContext = null;

            lock (PermanentItemsPaintingSyncRoot)
            {
                RectangleF printExtent = RectangleFHelper.ToAspectRatio(_CurrentProjectedExtent, aspectRatio);
                printContext = new GraphicsContext(_PermanentItems.Projection, GraphicsSettings.HighQuality, printExtent, e.PageBounds, Color.White, _Rotation, PaintReason.Print, false);
                _PermanentItems.InvokePaint(printContext);
                _MovableItems.InvokePaint(printContext);
            }

            e.Graphics.DrawImage(printContext.ProjectedImage, Point.Empty);
            printContext.Graphics.Dispose();
            printContext.ProjectedImage.Dispose();
        }

        public PointF ProjectedAt(Point point)
        {
            return ProjectedAt(point.X, point.Y);
        }

        /// <summary>
        /// Converts a pixel to projected coordinates with the live reverse matrix, rotation
        /// included.
        /// </summary>
        public PointF ProjectedAt(int x, int y)
        {
            PointF[] points = new PointF[] { new PointF(x, y) };
            lock (MatrixSwitchingSyncRoot)
            {
                _WorldReverseTransform.TransformPoints(points);
            }
            return points[0];
        }

        /// <summary>
        /// Settles a proposed extent and reports whether the view changed. Before the pixel size is
        /// known the proposal is stored as is and false is returned. Otherwise
        /// Projection.ProjectedArea adapts it to the pixel size. When both layers are empty the
        /// result is used as is, falling back to the current extent if it is empty; otherwise
        /// Projector.CalculateUserBounds limits it by the content and GeographicMargin.
        /// </summary>
        private bool ProposeNewExtent(RectangleF proposedProjectedExtent)
        {
            if (_PixelExtent.Size.IsEmpty)
            {
                _CurrentProjectedExtent = proposedProjectedExtent;
                _PreviousProjectedExtent = _CurrentProjectedExtent;
                return false;
            }

            proposedProjectedExtent = Projection.ProjectedArea(proposedProjectedExtent, _PixelExtent.Size);

            if (_PermanentItems.Count == 0 && _MovableItems.Count == 0)
            {
                if (proposedProjectedExtent.IsEmpty)
                    proposedProjectedExtent = _CurrentProjectedExtent;
                _UserAction = new UserAction(proposedProjectedExtent, PaintReason.None);
            }
            else
            {
                _UserAction = Projector.CalculateUserBounds(_PermanentItems, _PixelExtent.Size, proposedProjectedExtent, _PreviousProjectedExtent, _GeographicMargin);
            }

            _CurrentProjectedExtent = _UserAction.ProjectedExtent;

            if (_ZoomMode == ZoomModes.FixedZoomLevel)
            {
                int zoomLevel = Tileset.GetZoomLevel(Projection, _CurrentProjectedExtent);
                if (zoomLevel > MaximumZoomLevel)
                    zoomLevel = MaximumZoomLevel;
                else if (zoomLevel < _MinimumZoomLevel)
                    zoomLevel = _MinimumZoomLevel;
            }

            // An extent equal to the last accepted one counts as no change, so Transpose neither
            // repaints nor raises CurrentProjectedExtentChanged.
            if (_PreviousProjectedExtent.Equals(_CurrentProjectedExtent))
                return false;

            _PreviousProjectedExtent = _CurrentProjectedExtent;
            return true;
        }

        /// <summary>
        /// The handler is unsubscribed even when the decoration is not on the map; the thread is
        /// woken only when something was removed.
        /// </summary>
        public bool Remove(Decoration item)
        {
            item.Invalidated -= new EventHandler(Decoration_Invalidated);
            if (_Decorations.Remove(item))
            {
                SignalDecorationThread();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the object in the layer chosen by IsMovable, so an object whose IsMovable changed
        /// after it was added is not found. On success the layer is re-sorted and its painting
        /// thread woken; removing permanent content also re-proposes the extent.
        /// </summary>
        public bool Remove(GeographicObject item)
        {
            if (item == null)
                return false;

            if (item.IsMovable)
            {
                if (_MovableItems.Remove(item))
                {
                    _MovableItems.Sort();
                    if (!_PixelExtent.IsEmpty)
                        _MovableItemsPaintingWaitHandle.Set();
                    return true;
                }
            }
            else if (_PermanentItems.Remove(item))
            {
                // Removing a tileset in fixed mode hands zooming back to Automatic. The ZoomMode
                // setter then switches straight back to FixedZoomLevel if another tileset is still
                // on the map.
                if (item is Tileset && _ZoomMode == ZoomModes.FixedZoomLevel)
                    ZoomMode = ZoomModes.Automatic;

                if (ProposeNewExtent(_CurrentProjectedExtent))
                {
                    ReTransformContexts();
                }
                _PermanentItems.Sort();
                if (!_PixelExtent.IsEmpty)
                    _PermanentItemsPaintingWaitHandle.Set();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removal by index is unsupported because an index is only meaningful within one of the
        /// two layers.
        /// </summary>
        public void RemoveAt(int index)
        {
            throw new InvalidOperationException("Items cannot be removed from the Map control by index.");
        }

        /// <summary>
        /// Shows the wait cursor while drawing and then restores the previous cursor. In
        /// Responsiveness mode passes already running on the painting threads are canceled first,
        /// so those threads repeat them, before DrawDirect paints everything on this thread.
        /// </summary>
        public void Repaint()
        {
            Cursor previousCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            if (!_IsPaintingSuspended)
            {
                if (PerformanceBias == PerformanceBias.Responsiveness)
                {
                    if (_PermanentItemGraphicsContext != null)
                        _PermanentItemGraphicsContext.Cancel();
                    if (_MovableItemGraphicsContext != null)
                        _MovableItemGraphicsContext.Cancel();
                    if (_DecorationGraphicsContext != null)
                        _DecorationGraphicsContext.Cancel();
                }
                DrawDirect();
            }

            Cursor = previousCursor;
        }

        /// <summary>
        /// Clears the suspended flag and repaints once. A failure is reported through
        /// ExceptionOccurred as an ErrorException instead of being thrown.
        /// </summary>
        public void ResumePaint()
        {
            try
            {
                _IsPaintingSuspended = false;
                Repaint();
            }
            catch (Exception)
            {
                ErrorException error = new ErrorException();
                error.CustomMessage = "ResumPaintException";
                OnExceptionOccurred(this, error);
            }
        }

        /// <summary>
        /// Brings the three contexts and the world matrices up to the current extent and rotation
        /// without recreating them. It returns at once when the permanent context already shows
        /// this extent.
        /// </summary>
        private void ReTransformContexts()
        {
            if (_CurrentProjectedExtent.Equals(_PermanentItemGraphicsContext.ProjectedExtent))
                return;

            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItemGraphicsContext.RotateTransform(_Rotation, _CurrentProjectedExtent);

                lock (MatrixSwitchingSyncRoot)
                {
                    if (_WorldReverseTransform != null)
                        _WorldReverseTransform.Dispose();
                    if (_WorldTransform != null)
                        _WorldTransform.Dispose();
                    _WorldTransform = _PermanentItemGraphicsContext.Transform.Clone();
                    _WorldReverseTransform = _PermanentItemGraphicsContext.ReverseTransform.Clone();
                }
            }

            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItemGraphicsContext.RotateTransform(_Rotation, _CurrentProjectedExtent);
            }

            lock (DecorationsPaintingSyncRoot)
            {
                _DecorationGraphicsContext.RotateTransform(_Rotation, _CurrentProjectedExtent);
            }
        }

        /// <summary>
        /// Writes only the permanent objects, each passed to the GmlWriter as a one-element array;
        /// movable objects are not saved. BeginSave starts writing after all objects are queued.
        /// </summary>
        public void Save(Stream stream)
        {
            GmlWriter writer = new GmlWriter(stream);
            int count = _PermanentItems.Count;
            for (int index = 0; index < count; index++)
                writer.Add(new GeographicObject[] { _PermanentItems[index] });
            writer.BeginSave();
        }

        public void Save(string fileName)
        {
            // Creates or overwrites the file with exclusive access and a 65535-byte buffer.
            Save(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 65535));
        }

        /// <summary>
        /// Measures the projected X distance covered by a number of pixels across the vertical
        /// center, reads it as kilometers and converts it to local units. With a width of 800 and
        /// 96 dots it samples pixels 352 and 448.
        /// </summary>
        private Distance ScaleFromDots(float dots)
        {
            float halfDots = dots * 0.5f;
            float centerX = Width * 0.5f;
            float centerY = Height * 0.5f;
            PointF left = ProjectedAt((int)(centerX - halfDots), (int)centerY);
            PointF right = ProjectedAt((int)(centerX + halfDots), (int)centerY);
            return Distance.FromKilometers(Math.Abs(left.X - right.X)).ToLocalUnitType();
        }

        /// <summary>
        /// Builds an extent in which the given number of pixels covers the given distance. A square
        /// of that side is built around the projection center and converted to a projected
        /// rectangle. It is widened by Width/dots and Height/dots and centered on the requested
        /// position. With 96 dots on a 960-pixel-wide map the view spans ten times the distance.
        /// </summary>
        private RectangleF ScaleToDots(float dots, Distance scale, Position center)
        {
            Distance halfScale = scale.Divide(2d);
            ProjectedCoordinate projectionCenter = Projection.ToProjectedCoordinate(Projection.ProjectionCenter);

            ProjectedCoordinate[] corners = new ProjectedCoordinate[]
            {
                new ProjectedCoordinate(projectionCenter.Easting.Subtract(halfScale), projectionCenter.Northing.Add(halfScale)),
                new ProjectedCoordinate(projectionCenter.Easting.Add(halfScale), projectionCenter.Northing.Subtract(halfScale))
            };

            Position[] positions = Projection.ToPosition(corners);
            RectangleF extent = Projection.ToRectangleF(positions);
            PointF centerPoint = Projection.ToPointF(center);
            extent.Width *= Width / dots;
            extent.Height *= Height / dots;
            return RectangleFHelper.CenterOn(extent, centerPoint);
        }

        /// <summary>
        /// Point-style searches (position, pixel, x/y) all go through Search(PointF); the polygon
        /// overloads without a mode use IsCompletelyContained.
        /// </summary>
        public List<GeographicObject> Search(Position location)
        {
            return Search(Projection.ToPointF(location));
        }

        public List<GeographicObject> Search(Polygon polygon)
        {
            return Search(polygon, SearchMode.IsCompletelyContained);
        }

        public List<GeographicObject> Search(IEnumerable<Polygon> polygons)
        {
            return Search(polygons, SearchMode.IsCompletelyContained);
        }

        public List<GeographicObject> Search(IList<Polygon> polygons)
        {
            return Search(polygons, SearchMode.IsCompletelyContained);
        }

        public List<GeographicObject> Search(Point pixelLocation)
        {
            return Search(ProjectedAt(pixelLocation));
        }

        /// <summary>
        /// Searches each layer under its painting lock and sorts the matches with
        /// ZOrderReverseComparison.
        /// </summary>
        public List<GeographicObject> Search(PointF projectedLocation)
        {
            List<GeographicObject> results = new List<GeographicObject>(10);
            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItems.Search(projectedLocation, results);
            }
            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItems.Search(projectedLocation, results);
            }

            // Point, rectangle and type searches return null rather than an empty list when
            // nothing matches, so callers must check for null; polygon and keyword searches return
            // an empty list.
            if (results.Count == 0)
                return null;

            results.Sort(new Comparison<GeographicObject>(GeographicObject.ZOrderReverseComparison));
            return results;
        }

        public List<GeographicObject> Search(RectangleF projectedExtent)
        {
            List<GeographicObject> results = new List<GeographicObject>(10);
            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItems.Search(projectedExtent, results);
            }
            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItems.Search(projectedExtent, results);
            }

            if (results.Count == 0)
                return null;

            results.Sort(new Comparison<GeographicObject>(GeographicObject.ZOrderReverseComparison));
            return results;
        }

        public List<GeographicObject> Search(string keyword)
        {
            return Search(keyword, false);
        }

        public List<GeographicObject> Search(Type type)
        {
            List<GeographicObject> results = new List<GeographicObject>(10);
            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItems.Search(type, results);
            }
            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItems.Search(type, results);
            }

            if (results.Count == 0)
                return null;

            results.Sort(new Comparison<GeographicObject>(GeographicObject.ZOrderReverseComparison));
            return results;
        }

        /// <summary>
        /// Concatenates the results of each polygon without merging them, so an object matched by
        /// two polygons appears twice, and the combined list is not re-sorted.
        /// </summary>
        public List<GeographicObject> Search(IEnumerable<Polygon> polygons, SearchMode mode)
        {
            List<GeographicObject> results = new List<GeographicObject>(128);
            lock (polygons)
            {
                foreach (Polygon polygon in polygons)
                    results.AddRange(Search(polygon, mode));
            }
            return results;
        }

        public List<GeographicObject> Search(IList<Polygon> polygons, SearchMode mode)
        {
            List<GeographicObject> results = new List<GeographicObject>(128);
            lock (polygons)
            {
                for (int index = 0; index < polygons.Count; index++)
                    results.AddRange(Search(polygons[index], mode));
            }
            return results;
        }

        /// <summary>
        /// Searches one polygon with the given mode. When the polygon reaches outside the visible
        /// area and off-screen selection is off, only objects already within the visible extent are
        /// tested against it, so objects off screen never match. Otherwise both layers are searched
        /// directly. The results are sorted by ZOrderReverseComparison.
        /// </summary>
        public List<GeographicObject> Search(Polygon polygon, SearchMode mode)
        {
            List<GeographicObject> results = new List<GeographicObject>(32);
            RectangleF visibleExtent = VisibleExtent.ProjectedRectangle;

            if (!visibleExtent.Contains(polygon.ProjectedExtent) && !_Selection.IsSelectingOffScreen)
            {
                lock (PermanentItemsPaintingSyncRoot)
                {
                    _PermanentItems.Search(visibleExtent, results);
                }
                lock (MovableItemsPaintingSyncRoot)
                {
                    _MovableItems.Search(visibleExtent, results);
                }

                Layer visibleItems = new Layer(results);
                results.Clear();
                visibleItems.Search(polygon, mode, results);
            }
            else
            {
                lock (PermanentItemsPaintingSyncRoot)
                {
                    _PermanentItems.Search(polygon, mode, results);
                }
                lock (MovableItemsPaintingSyncRoot)
                {
                    _MovableItems.Search(polygon, mode, results);
                }
            }

            results.Sort(new Comparison<GeographicObject>(GeographicObject.ZOrderReverseComparison));
            return results;
        }

        public List<GeographicObject> Search(int x, int y)
        {
            return Search(ProjectedAt(new Point(x, y)));
        }

        /// <summary>
        /// Unlike the point and type searches, this returns an empty list rather than null when
        /// nothing matches.
        /// </summary>
        public List<GeographicObject> Search(string keyword, bool exactMatch)
        {
            List<GeographicObject> results = new List<GeographicObject>(10);
            lock (PermanentItemsPaintingSyncRoot)
            {
                _PermanentItems.Search(keyword, exactMatch, results);
            }
            lock (MovableItemsPaintingSyncRoot)
            {
                _MovableItems.Search(keyword, exactMatch, results);
            }
            results.Sort(new Comparison<GeographicObject>(GeographicObject.ZOrderReverseComparison));
            return results;
        }

        /// <summary>
        /// Target that the BackColor setter marshals to the UI thread through Invoke.
        /// </summary>
        private void SetBackgroundColor(Color value)
        {
            base.BackColor = value;
        }

        private void SetCursor(Cursor value)
        {
        }

        private void SetMinimumSize(Size value)
        {
            base.MinimumSize = value;
        }

        /// <summary>
        /// Converts centimeters to pixels with the screen resolution: at 96 DPI one centimeter is
        /// 96/2.54 ≈ 37.8 pixels, and the view is sized so those pixels cover scalePerCentimeter.
        /// </summary>
        public void SetScalePerCentimeter(Distance scalePerCentimeter, Position center)
        {
            Transpose(ScaleToDots(CurrentPixelsPerInch / 2.54f, scalePerCentimeter, center));
        }

        /// <summary>
        /// The distance is converted to inches first, so the extent is built with the same unit the
        /// screen DPI measures.
        /// </summary>
        public void SetScalePerInch(Distance scale, Position center)
        {
            Transpose(ScaleToDots(CurrentPixelsPerInch, scale.ToInches(), center));
        }

        public void SetScalePerPixel(Distance scalePerPixel, Position center)
        {
            Transpose(ScaleToDots(1f, scalePerPixel, center));
        }

        /// <summary>
        /// While the map is busy it only makes sure the wait cursor shows and leaves _CurrentCursor
        /// alone. Otherwise it shows the requested cursor and remembers it for the decoration
        /// thread to restore. An InvalidOperationException from setting the cursor is ignored.
        /// </summary>
        private void SetWaitCursor(Cursor intendedCursor)
        {
            if (_IsDisposed)
                return;

            try
            {
                if (_IsBusy)
                {
                    if (!Cursor.Equals(Cursors.WaitCursor))
                        Cursor = Cursors.WaitCursor;
                }
                else
                {
                    Cursor = intendedCursor;
                    _CurrentCursor = intendedCursor;
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Waking the decoration thread is pointless before there is a pixel size or a handle, so
        /// those calls are ignored.
        /// </summary>
        private void SignalDecorationThread()
        {
            if (!_PixelExtent.IsEmpty && IsHandleCreated)
                _DecorationsPaintingWaitHandle.Set();
        }

        public void Sort()
        {
            _PermanentItems.Sort();
            _MovableItems.Sort();
        }

        public void Sort(Comparison<GeographicObject> comparison)
        {
            _PermanentItems.Sort(comparison);
            _MovableItems.Sort(comparison);
        }

        public void StopFollowing()
        {
            Follow(null);
        }

        /// <summary>
        /// Only sets the flag; a Repaint or ResumePaint call is what draws again.
        /// </summary>
        public void SuspendPaint()
        {
            _IsPaintingSuspended = true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException("Items cannot enumerated from the Map control directly. Use the individual collection properties to access collection methods.");
        }

        public Bitmap ToBitmap()
        {
            return ToBitmap(true);
        }

        /// <summary>
        /// Optionally waits for each GeographicDataSource at the top of the permanent layer, paints
        /// directly and returns a clone of the composited buffer. Later frames then do not change
        /// the caller's image. It returns null when no buffer exists yet.
        /// </summary>
        public Bitmap ToBitmap(bool waitForLoadingObjects)
        {
            if (waitForLoadingObjects)
            {
                for (int index = 0; index < _PermanentItems.Count; index++)
                {
                    GeographicDataSource dataSource = _PermanentItems[index] as GeographicDataSource;
                    if (dataSource != null)
                        dataSource.Wait();
                }
            }

            DrawDirect();

            lock (BufferSwitchingSyncRoot)
            {
                if (_OffScreenBitmap == null)
                    return null;
                return _OffScreenBitmap.Clone() as Bitmap;
            }
        }

        /// <summary>
        /// Converts the geographic rectangle to projected coordinates, fits it to the control's
        /// size and applies it.
        /// </summary>
        private void Transpose(GeographicRectangle geographicRectangle)
        {
            RectangleF projectedRectangle = Projection.ProjectedArea(Projection.ToRectangleF(geographicRectangle), Size);
            Transpose(projectedRectangle);
        }

        /// <summary>
        /// Converts a pixel rectangle with the permanent context's own mapping before applying it.
        /// </summary>
        private void Transpose(Rectangle pixelRectangle)
        {
            RectangleF projectedRectangle = _PermanentItemGraphicsContext.ToProjected(pixelRectangle);
            Transpose(projectedRectangle);
        }

        /// <summary>
        /// Common end point of panning and zooming. It proposes the extent and, only if the view
        /// changed, applies the follow rotation, re-transforms the contexts, repaints and raises
        /// CurrentProjectedExtentChanged.
        /// </summary>
        private void Transpose(RectangleF projectedRectangle)
        {
            // Requests made while the map is busy are dropped, not queued.
            if (_IsBusy)
                return;

            // Captured before ProposeNewExtent overwrites _PreviousProjectedExtent, so the event
            // can report the extent that was replaced.
            RectangleF previousExtent = _PreviousProjectedExtent;
            if (ProposeNewExtent(projectedRectangle))
            {
                // In bearing-up mode the map turns by the negated bearing of the followed marker,
                // so its heading points up.
                if (_IsFocusedItemBearingUp)
                    _Rotation = _FocusedItemBearingAngle.Multiply(-1d);

                ReTransformContexts();
                Repaint();

                if (CurrentProjectedExtentChanged != null)
                    CurrentProjectedExtentChanged(this, new CurrentProjectedExtentChangedEventArgs(_CurrentProjectedExtent, previousExtent));
            }
        }

        /// <summary>
        /// Inflates the extent by value times its own width and height on each side, keeping the
        /// center. With width 100, −0.25 gives 50, 0.5 gives 200 and 0.01 gives 102. Values beyond
        /// ±1 are divided by the next power of ten, so −15 becomes −0.15.
        /// </summary>
        public void Zoom(Percent percent)
        {
            float value = percent.Value;
            float magnitude = Math.Abs(value);
            if (magnitude > 1d)
            {
                int digits = (int)Math.Log10(magnitude) + 1;
                value /= (float)Math.Pow(10d, digits);
            }

            double inflateX = _CurrentProjectedExtent.Width * value;
            double inflateY = _CurrentProjectedExtent.Height * value;
            RectangleF extent = _CurrentProjectedExtent;
            extent.Inflate((float)inflateX, (float)inflateY);
            Transpose(extent);
        }

        /// <summary>
        /// Runs a zoom and, for mouse zooms, pans so the point under the mouse keeps its relative
        /// place in the view. Before zooming it records how far across and down the mouse lies. The
        /// mouse easting and northing are scaled by 1/1000 to compare with the extent. Afterwards
        /// it recenters so the same ratios hold in the new extent.
        /// </summary>
        private void ZoomAroundMousePosition(Action zoom, int method)
        {
            ProjectedCoordinate mouse = Projection.ToProjectedCoordinate(_MousePosition);
            RectangleF extent = CurrentProjectedExtent;
            double horizontalRatio = Math.Abs((extent.X - mouse.EastingValue / 1000d) / extent.Width);
            double verticalRatio = Math.Abs((-extent.Y - mouse.NorthingValue / 1000d) / extent.Height);

            zoom();

            if (method == (int)ZoomMethod.Mouse)
            {
                extent = CurrentProjectedExtent;
                // Example: an extent from 0 to 100 with the mouse at 25 gives a ratio of 0.25.
                // After halving to width 50, left = 25 − 12.5 = 12.5 and the new extent runs 12.5
                // to 62.5, keeping the mouse a quarter of the way across.
                double left = mouse.EastingValue / 1000d - extent.Width * horizontalRatio;
                double top = mouse.NorthingValue / 1000d + extent.Height * verticalRatio;
                ProjectedCoordinate newCenter = new ProjectedCoordinate((left + extent.Width / 2f) * 1000d, (top - extent.Height / 2f) * 1000d);
                Pan(Projection.ToPosition(newCenter));
            }
        }

        /// <summary>
        /// In FixedZoomLevel mode it raises the tileset's level by one and halves the extent, up to
        /// the tileset's maximum level. In the other modes it deflates by ZoomPercent while the
        /// extent is wider than 0.07 projected units. Painting is suspended so the zoom and the
        /// anchoring pan draw once.
        /// </summary>
        public void ZoomIn(int method)
        {
            if (_ZoomMode == ZoomModes.FixedZoomLevel)
            {
                Tileset tileset = GetCurrentTileset();
                if (tileset.CurrentZoomLevel < tileset.MaximumZoomLevel)
                {
                    SuspendPaint();
                    ZoomAroundMousePosition(() =>
                    {
                        tileset.CurrentZoomLevel += 1;
                        Zoom(new Percent(-0.25f));
                    }, method);
                    ResumePaint();
                }
            }
            else if (CurrentProjectedExtent.Width > 0.07)
            {
                SuspendPaint();
                ZoomAroundMousePosition(() => Zoom(_ZoomPercent.Multiply(-1)), method);
                ResumePaint();
            }
        }

        /// <summary>
        /// Each mode zooms out differently: Percent inflates by ZoomPercent about the center, and
        /// FixedZoomLevel lowers the tileset level by one and doubles the extent. Automatic
        /// inflates around the mouse while the view stays inside latitudes 83 and −83. Any other
        /// mode inflates by ZoomPercent.
        /// </summary>
        public void ZoomOut(int method)
        {
            switch (_ZoomMode)
            {
                case ZoomModes.Percent:
                    Zoom(_ZoomPercent);
                    return;
                case ZoomModes.PercentZoomLevel:
                    // Uses p/(1−2p), the exact inverse of a ZoomIn by −p. With p of 0.1 this is
                    // 0.125: zooming in takes width W to 0.8W, and zooming out takes 0.8W back to
                    // 0.8W × 1.25 = W.
                    Zoom(new Percent(_ZoomPercent.Value / (1f - _ZoomPercent.Value * 2f)));
                    return;
                case ZoomModes.FixedZoomLevel:
                    {
                        Tileset tileset = GetCurrentTileset();
                        if (tileset.CurrentZoomLevel > tileset.MinimumZoomLevel)
                        {
                            SuspendPaint();
                            ZoomAroundMousePosition(() =>
                            {
                                tileset.CurrentZoomLevel -= 1;
                                Zoom(new Percent(0.5f));
                            }, method);
                            ResumePaint();
                        }
                        return;
                    }
                case ZoomModes.Automatic:
                    // Zooming out is skipped when the upper-right corner is not south of latitude
                    // 83 or the lower-right corner is not north of −83.
                    if (VisibleExtent.UpperRight.Latitude.IsSouthOf(new Latitude("83"))
                        && VisibleExtent.LowerRight.Latitude.IsNorthOf(new Latitude("-83")))
                    {
                        SuspendPaint();
                        ZoomAroundMousePosition(() => Zoom(_ZoomPercent), method);
                        ResumePaint();
                    }
                    return;
                default:
                    Zoom(_ZoomPercent);
                    return;
            }
        }

        /// <summary>
        /// Centers on the object's extent and then raises the tileset level one step at a time,
        /// halving the extent each time, while the view still contains the whole object and the
        /// level is below the maximum. The last step can therefore leave the object larger than the
        /// view.
        /// </summary>
        public void FixedLevelZoomTo(GeographicObject item)
        {
            Tileset tileset = GetCurrentTileset();
            PanTo(item.Extent.Center);

            if (tileset.CurrentZoomLevel < tileset.MaximumZoomLevel)
            {
                while (_CurrentProjectedExtent.Contains(item.ProjectedExtent) && tileset.CurrentZoomLevel < tileset.MaximumZoomLevel)
                {
                    tileset.CurrentZoomLevel += 1;
                    Zoom(new Percent(-0.25f));
                }
            }
        }

        /// <summary>
        /// Finds the first non-empty permanent layer headed by a TilesetOpenStreetMap, records its
        /// index for GetCurrentTileset and centers on the rectangle. It then zooms in while the
        /// target fits strictly inside the view and zooms out while any edge sticks out, within the
        /// tileset's levels. Painting is suspended so only the final view is drawn.
        /// </summary>
        public void FixedLevelZoomTo(GeographicRectangle extent)
        {
            SuspendPaint();

            Tileset tileset = null;
            RectangleF target = default(RectangleF);

            for (int index = 0; index < PermanentItems.Items.Count; index++)
            {
                Layer layer = (Layer)PermanentItems.Items[index];
                if (!layer.IsEmpty && layer.Items[0] is TilesetOpenStreetMap)
                {
                    _GeographicLayerPosition = (short)index;
                    tileset = (Tileset)layer.Items[0];
                    target = extent.ToProjectedRectangle(Projection);
                    PanTo(extent.Center);
                    break;
                }
            }

            // Each step raises the level by one and halves the extent; it stops as soon as any
            // edge of the target touches or crosses the view.
            while (target.Bottom < _CurrentProjectedExtent.Bottom
                && target.Top > _CurrentProjectedExtent.Top
                && target.Right < _CurrentProjectedExtent.Right
                && target.Left > _CurrentProjectedExtent.Left
                && tileset.CurrentZoomLevel < tileset.MaximumZoomLevel)
            {
                tileset.CurrentZoomLevel += 1;
                Zoom(new Percent(-0.25f));
            }

            // Each step lowers the level by one and doubles the extent, so after the loop the
            // whole target is visible unless the minimum level was reached first.
            while ((target.Bottom > _CurrentProjectedExtent.Bottom
                    || target.Top < _CurrentProjectedExtent.Top
                    || target.Right > _CurrentProjectedExtent.Right
                    || target.Left < _CurrentProjectedExtent.Left)
                && tileset.CurrentZoomLevel > tileset.MinimumZoomLevel)
            {
                tileset.CurrentZoomLevel -= 1;
                Zoom(new Percent(0.5f));
            }

            ResumePaint();
        }

        /// <summary>
        /// Same two-phase fit as the fixed-level version but without tiles. It halves the extent
        /// while the target fits strictly inside, then grows it 2% at a time until every edge is
        /// covered, so the final view is at most about 2% larger than needed.
        /// </summary>
        public void ZoomToRectangle(GeographicRectangle extent)
        {
            SuspendPaint();

            RectangleF target = extent.ToProjectedRectangle(Projection);
            PanTo(extent.Center);

            while (target.Bottom < _CurrentProjectedExtent.Bottom
                && target.Top > _CurrentProjectedExtent.Top
                && target.Right < _CurrentProjectedExtent.Right
                && target.Left > _CurrentProjectedExtent.Left)
            {
                Zoom(new Percent(-0.25f));
            }

            while (target.Bottom > _CurrentProjectedExtent.Bottom
                || target.Top < _CurrentProjectedExtent.Top
                || target.Right > _CurrentProjectedExtent.Right
                || target.Left < _CurrentProjectedExtent.Left)
            {
                Zoom(new Percent(0.01f));
            }

            ResumePaint();
        }

        public void ZoomTo(GeographicRectangle rectangle)
        {
            Transpose(rectangle);
        }

        public void ZoomTo(GeographicObject item)
        {
            Transpose(item.ProjectedExtent);
        }

        /// <summary>
        /// Zooms to the union of all the objects' projected extents; an empty list makes items[0]
        /// throw.
        /// </summary>
        public void ZoomTo(List<GeographicObject> items)
        {
            RectangleF extent = items[0].ProjectedExtent;
            int count = items.Count;
            for (int index = 1; index < count; index++)
                extent = RectangleF.Union(extent, items[index].ProjectedExtent);
            Transpose(extent);
        }

        public void ZoomTo(RectangleF projectedExtent)
        {
            Transpose(projectedExtent);
        }

        /// <summary>
        /// Clearing the previous extent makes ProposeNewExtent report a change even if the fitted
        /// view equals the last one. The very large rectangle is then passed through
        /// ProposeNewExtent, whose bounds calculation limits it.
        /// </summary>
        public void ZoomToFit()
        {
            _PreviousProjectedExtent = RectangleF.Empty;
            Transpose(RectangleF.FromLTRB(-32768f, -32768f, 32767f, 32767f));
        }

        /// <summary>
        /// Recorded for every move, so ZoomAroundMousePosition always has the latest pointer
        /// position, even for wheel zooms.
        /// </summary>
        private void Map_MouseMove(object sender, MouseEventArgs e)
        {
            _MousePosition = MousePositionAt(e.Location);
        }

        [Localizable(false)]
        [Description("Returns a description of the map's contents.")]
        [Browsable(true)]
        [Category("Accessibility")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(string), "A map")]
        public new string AccessibleDescription
        {
            get { return base.AccessibleDescription; }
            set { base.AccessibleDescription = value; }
        }

        [DefaultValue(typeof(string), "A map")]
        [Category("Accessibility")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Returns a descriptive name for the map.")]
        [Localizable(false)]
        public new string AccessibleName
        {
            get { return base.AccessibleName; }
            set { base.AccessibleName = value; }
        }

        [Description("Returns the accessibility role of the map.")]
        [Localizable(false)]
        [DefaultValue(typeof(AccessibleRole), "Window")]
        [Category("Accessibility")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public new AccessibleRole AccessibleRole
        {
            get { return base.AccessibleRole; }
            set { base.AccessibleRole = value; }
        }

        [DefaultValue(false)]
        [Localizable(false)]
        [Category("Mouse")]
        [Description("Controls whether the map will raise events for geographic objects underneath the mouse.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowObjectMouseEvents
        {
            // Clearing the focused list when events are turned off means turning them back on
            // raises enter again for objects still under the mouse.
            get { return _AllowObjectMouseEvents; }
            set
            {
                if (_AllowObjectMouseEvents == value)
                    return;

                _AllowObjectMouseEvents = value;
                if (!_AllowObjectMouseEvents)
                    _MouseFocusedItems.Clear();
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        [Description("Controls the color of areas not covered by map data.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(false)]
        [Browsable(true)]
        public new Color BackColor
        {
            // _BackColor is stored first so the painting threads use the new color on their next
            // pass. base.BackColor must be set on the UI thread, so calls from other threads are
            // marshalled through Invoke.
            get { return _BackColor; }
            set
            {
                _BackColor = value;
                if (InvokeRequired)
                {
                    Invoke(new SetBackgroundColorDelegate(SetBackgroundColor), new object[] { value });
                    return;
                }
                base.BackColor = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Image BackgroundImage
        {
            get { return null; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Image BackgroundImageLayout
        {
            get { return null; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool CausesValidation
        {
            get { return false; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Returns the total number of items in the map.")]
        public int Count
        {
            // Total of both layers' top-level counts.
            get { return _PermanentItems.Count + _MovableItems.Count; }
        }

        private float CurrentPixelsPerInch
        {
            // Averages the horizontal and vertical resolution of the screen, using a Graphics for
            // the desktop window; at 96 by 96 DPI it returns 96.
            get
            {
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    graphics.PageUnit = GraphicsUnit.Pixel;
                    return (graphics.DpiX + graphics.DpiY) * 0.5f;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(false)]
        [Category("Appearance")]
        [DefaultValue(typeof(Cursor), "Cross")]
        [Description("Controls the current cursor for the map.")]
        [Browsable(true)]
        public new Cursor Cursor
        {
            get { return _Cursor; }
            set
            {
                _Cursor = value;
                if (InvokeRequired)
                {
                    SetCursorDelegate setCursor = new SetCursorDelegate(SetCursor);
                    setCursor.Invoke(value);
                    Invoke(setCursor, new object[] { value });
                    return;
                }
                base.Cursor = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new ControlBindingsCollection DataBindings
        {
            get { return null; }
        }

        protected override Cursor DefaultCursor
        {
            // The cross is the map's resting cursor; pans and zoomable selections switch it
            // temporarily.
            get { return Cursors.Cross; }
        }

        [Category("Geography")]
        [Description("Returns the corner points of the visable area of the map in geographic coordinates.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public GeographicExtent Extent
        {
            get
            {
                // The union of both layers' projected extents, or the one that is not empty. If
                // both are empty the movable layer's empty extent is used.
                RectangleF extent;
                if (!_PermanentItems.ProjectedExtent.IsEmpty && !_MovableItems.ProjectedExtent.IsEmpty)
                    extent = RectangleF.Union(_PermanentItems.ProjectedExtent, _MovableItems.ProjectedExtent);
                else if (!_PermanentItems.ProjectedExtent.IsEmpty)
                    extent = _PermanentItems.ProjectedExtent;
                else
                    extent = _MovableItems.ProjectedExtent;

                return new GeographicExtent(Projection, extent);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new Font Font
        {
            get { return null; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Color ForeColor
        {
            get { return Color.Transparent; }
        }

        [Localizable(false)]
        [Category("Geography")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DefaultValue(typeof(Distance), "0")]
        [Description("Controls how far a map can be panned beyond actual content.")]
        public Distance GeographicMargin
        {
            // Only a smaller margin re-proposes the current extent and repaints, because the view
            // may now lie outside the tighter bounds; a larger margin is stored and takes effect
            // on the next extent change.
            get { return _GeographicMargin; }
            set
            {
                if (value.Equals(_GeographicMargin))
                    return;

                if (value < _GeographicMargin)
                {
                    _GeographicMargin = value;
                    ProposeNewExtent(_CurrentProjectedExtent);
                    Repaint();
                }
                _GeographicMargin = value;
            }
        }

        [Browsable(true)]
        [Category("Performance")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Controls the amount of time to wait for painting before an hourglass is displayed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(TimeSpan), "00:00:00.7000000")]
        public TimeSpan HourglassTime
        {
            get { return _HourglassTime; }
            set
            {
                // Must be positive; zero or negative values throw.
                if (value.TotalMilliseconds <= 0d)
                    throw new ArgumentOutOfRangeException("HourglassTime", "The delay before the OnMouseHover method is called must be greater than zero.");
                _HourglassTime = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new bool IsDisposed
        {
            // Hides Control.IsDisposed with the flag Dispose sets first, which is what the
            // painting loops test.
            get { return _IsDisposed; }
        }

        [Description("Returns whether painting has been temporarily paused.")]
        [Localizable(false)]
        [Browsable(true)]
        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool IsPaintingSuspended
        {
            get { return _IsPaintingSuspended; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Returns whether the map is read-only.  Always false.")]
        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsReadOnly
        {
            get { return false; }
        }

        public GeographicObject this[int index]
        {
            // Access by index is unsupported for the same two-layer reason as RemoveAt.
            get { throw new InvalidOperationException("Items cannot be accessed in the the Map control by index."); }
            set { throw new InvalidOperationException("Items cannot be accessed in the the Map control by index."); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [Localizable(false)]
        [Category("Mouse")]
        [DefaultValue(typeof(MouseClickAction), "AddSelectionPoint")]
        [Description("Controls the action which occurs when the left mouse button is clicked.")]
        [Browsable(true)]
        public MouseClickAction LeftMouseClickAction
        {
            // A click action and a double-click action for the same button exclude each other:
            // setting one to anything but None resets the other to None. The setters for the other
            // buttons keep the same rule.
            get { return _LeftMouseClickAction; }
            set
            {
                if (_LeftMouseClickAction == value)
                    return;

                _LeftMouseClickAction = value;
                if (value != MouseClickAction.None)
                    _LeftMouseDoubleClickAction = MouseDoubleClickAction.None;
            }
        }

        [Description("Controls the action which occurs when the left mouse button is double-clicked.")]
        [Localizable(true)]
        [Category("Mouse")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(MouseDoubleClickAction), "ZoomIn")]
        public MouseDoubleClickAction LeftMouseDoubleClickAction
        {
            get { return _LeftMouseDoubleClickAction; }
            set
            {
                if (_LeftMouseDoubleClickAction == value)
                    return;

                _LeftMouseDoubleClickAction = value;
                if (value != MouseDoubleClickAction.None)
                    _LeftMouseClickAction = MouseClickAction.None;
            }
        }

        [DefaultValue(typeof(MouseDragAction), "Pan")]
        [Category("Mouse")]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Controls the action which occurs when the mouse is moved while the left mouse button is pressed.")]
        [Browsable(true)]
        public MouseDragAction LeftMouseDragAction
        {
            get { return _LeftMouseDragAction; }
            set { _LeftMouseDragAction = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new Padding Margin
        {
            get { return Padding.Empty; }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Localizable(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [DefaultValue(17)]
        [Description("The maximum zoom level that the map will cover when ZoomMode is set to FixedZoomLevel.")]
        public int MaximumZoomLevel
        {
            // The highest level reachable from the minimum level within the depth; a minimum of 2
            // with a depth of 16 gives 17.
            get { return _MinimumZoomLevel + _ZoomLevelDepth - 1; }
        }

        [Description("Controls the action which occurs when the middle mouse button (or mouse wheel) is clicked.")]
        [DefaultValue(typeof(MouseClickAction), "None")]
        [Category("Mouse")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Localizable(false)]
        public MouseClickAction MiddleMouseClickAction
        {
            get { return _MiddleMouseClickAction; }
            set
            {
                if (_MiddleMouseClickAction == value)
                    return;

                _MiddleMouseClickAction = value;
                if (value != MouseClickAction.None)
                    _MiddleMouseDoubleClickAction = MouseDoubleClickAction.None;
            }
        }

        [Description("Controls the action which occurs when the middle mouse button (or mouse wheel) is double-clicked.")]
        [Category("Mouse")]
        [DefaultValue(typeof(MouseDoubleClickAction), "Recenter")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public MouseDoubleClickAction MiddleMouseDoubleClickAction
        {
            get { return _MiddleMouseDoubleClickAction; }
            set
            {
                if (_MiddleMouseDoubleClickAction == value)
                    return;

                _MiddleMouseDoubleClickAction = value;
                if (value != MouseDoubleClickAction.None)
                    _MiddleMouseClickAction = MouseClickAction.None;
            }
        }

        [Description("Controls the action which occurs when the middle mouse button (or mouse wheel) is pressed while the mouse is moved.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(MouseDragAction), "None")]
        [Category("Mouse")]
        [Browsable(true)]
        [Localizable(false)]
        public MouseDragAction MiddleMouseDragAction
        {
            get { return _MiddleMouseDragAction; }
            set { _MiddleMouseDragAction = value; }
        }

        [Localizable(false)]
        [DefaultValue(typeof(Size), "1,1")]
        [Browsable(true)]
        [Description("Controls the minimum size of the Map control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Layout")]
        public override Size MinimumSize
        {
            // The size is stored first and base.MinimumSize is set on the UI thread, through
            // Invoke when needed.
            get { return _MinimumSize; }
            set
            {
                _MinimumSize = value;
                if (InvokeRequired)
                {
                    Invoke(new SetMinimumSizeDelegate(SetMinimumSize), new object[] { value });
                    return;
                }
                base.MinimumSize = value;
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("The minimum zoom level that the map will cover when ZoomMode is set to FixedZoomLevel.")]
        [Browsable(true)]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int MinimumZoomLevel
        {
            get { return _MinimumZoomLevel; }
            set
            {
                // Negative levels throw; a changed value repaints the map.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("The MinimumZoomLevel cannot be less than zero");

                if (_MinimumZoomLevel != value)
                {
                    _MinimumZoomLevel = value;
                    Repaint();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Controls the hit test precision for object mouse events.")]
        [Category("Mouse")]
        [DefaultValue(3)]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Localizable(false)]
        public int MouseClickRadius
        {
            get { return _MouseClickRadius; }
            // Negative radii are stored as their absolute value, so −5 becomes 5.
            set { _MouseClickRadius = Math.Abs(value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [DefaultValue(typeof(TimeSpan), "00:00:00.7500000")]
        [Description("Controls the amount of time to wait before raising the MouseHover event.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public TimeSpan MouseHoverTime
        {
            get { return _MouseHoverTime; }
            set
            {
                // Must be positive; zero or negative values throw.
                if (value.TotalMilliseconds <= 0d)
                    throw new ArgumentOutOfRangeException("MouseHoverTime", "The delay before the OnMouseHover method is called cannot be zero or less.");
                _MouseHoverTime = value;
            }
        }

        [DefaultValue(typeof(MouseWheelAction), "Zoom")]
        [Description("Controls the action which occurs when the mouse wheel is rolled.")]
        [Browsable(true)]
        [Category("Mouse")]
        [Localizable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MouseWheelAction MouseWheelAction
        {
            get { return _MouseWheelAction; }
            set { _MouseWheelAction = value; }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        [ParenthesizePropertyName(true)]
        [Description("Returns movable objects within the map.")]
        [Category("Data")]
        public Layer MovableItems
        {
            get { return _MovableItems; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new Padding Padding
        {
            get { return Padding.Empty; }
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Controls the distance the map is shifted when a Pan method is called.")]
        [Browsable(true)]
        [Localizable(true)]
        [DefaultValue(typeof(Percent), "15%")]
        [Category("Behavior")]
        public Percent PanPercent
        {
            get { return _PanPercent; }
            set
            {
                // Accepts values from 0 to 1 inclusive; anything else throws.
                if (value.Value > 1f || value.Value < 0f)
                    throw new ArgumentOutOfRangeException("PanPercent", "The PanPercent percentage value must be between zero and one.");
                _PanPercent = value;
            }
        }

        [Localizable(false)]
        [Category("Performance")]
        [Description("Controls whether the map is optimized for speed or responsiveness.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(PerformanceBias), "Responsiveness")]
        [Browsable(true)]
        public PerformanceBias PerformanceBias
        {
            // Reads and writes a static on GeographicObject, so the setting is shared by every map
            // and object in the process.
            get { return GeographicObject.PerformanceBias; }
            set { GeographicObject.PerformanceBias = value; }
        }

        [Browsable(true)]
        [Category("Data")]
        [Description("Returns unmovable objects within the map.")]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ParenthesizePropertyName(true)]
        public Layer PermanentItems
        {
            get { return _PermanentItems; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Returns the total number of vertices being managed by the map.")]
        [Category("Geography")]
        [Browsable(true)]
        [Localizable(false)]
        public int PointCount
        {
            get { return _PermanentItems.PointCount + _MovableItems.PointCount; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrintDocument PrintDocument
        {
            get { return _PrintDocument; }
        }

        [Category("Geography")]
        [Description("Controls the map projection technique applied to all geographic objects.")]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public Projection Projection
        {
            // Throws on null. It applies the projection to both layers and the selection and
            // raises ProjectionChanged with a null sender. It then proposes the projection's
            // maximum extent and repaints.
            get { return _PermanentItems.Projection; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("Projection", "A map's projection cannot be null.  Use a value of Projection.Default instead of a null value.");

                VisibleExtent.ToArray();
                _PermanentItems.Projection = value;
                _MovableItems.Projection = value;
                _Selection.Projection = value;

                if (ProjectionChanged != null)
                    ProjectionChanged(null, new ProjectionEventArgs(Projection));

                ProposeNewExtent(value.MaximumProjectedExtent);
                Repaint();
            }
        }

        [Browsable(true)]
        [Category("Performance")]
        [DefaultValue(typeof(MapQuality), "HighQuality")]
        [Localizable(false)]
        [Description("Controls whether smoothing effects are used when painting the map.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MapQuality Quality
        {
            get { return _Quality; }
            // Maps the quality to a GraphicsSettings preset and applies it to each existing
            // context under its own lock before repainting.
            set
            {
                if (_Quality == value)
                    return;

                _Quality = value;
                switch (_Quality)
                {
                    case MapQuality.Balanced:
                        _GraphicsSettings = GraphicsSettings.Balanced;
                        break;
                    case MapQuality.HighQuality:
                        _GraphicsSettings = GraphicsSettings.HighQuality;
                        break;
                    case MapQuality.HighPerformance:
                        _GraphicsSettings = GraphicsSettings.HighPerformance;
                        break;
                }

                if (_PermanentItemGraphicsContext != null)
                {
                    lock (PermanentItemsPaintingSyncRoot)
                    {
                        _PermanentItemGraphicsContext.SetSettings(_GraphicsSettings);
                    }
                }
                if (_MovableItemGraphicsContext != null)
                {
                    lock (MovableItemsPaintingSyncRoot)
                    {
                        _MovableItemGraphicsContext.SetSettings(_GraphicsSettings);
                    }
                }
                if (_DecorationGraphicsContext != null)
                {
                    lock (DecorationsPaintingSyncRoot)
                    {
                        _DecorationGraphicsContext.SetSettings(_GraphicsSettings);
                    }
                }
                Repaint();
            }
        }

        [DefaultValue(typeof(MouseClickAction), "None")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Controls the action which occurs when the right mouse button is clicked.")]
        [Browsable(true)]
        [Localizable(false)]
        [Category("Mouse")]
        public MouseClickAction RightMouseClickAction
        {
            get { return _RightMouseClickAction; }
            set
            {
                if (_RightMouseClickAction == value)
                    return;

                _RightMouseClickAction = value;
                if (value != MouseClickAction.None)
                    _RightMouseDoubleClickAction = MouseDoubleClickAction.None;
            }
        }

        [DefaultValue(typeof(MouseDoubleClickAction), "ZoomOut")]
        [Localizable(true)]
        [Category("Mouse")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Controls the action which occurs when the right mouse button is double-clicked.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MouseDoubleClickAction RightMouseDoubleClickAction
        {
            get { return _RightMouseDoubleClickAction; }
            set
            {
                if (_RightMouseDoubleClickAction == value)
                    return;

                _RightMouseDoubleClickAction = value;
                if (value != MouseDoubleClickAction.None)
                    _RightMouseClickAction = MouseClickAction.None;
            }
        }

        [Localizable(true)]
        [DefaultValue(typeof(MouseDragAction), "Select")]
        [Description("Controls the action which occurs when the right mouse button is pressed wihle the mouse is moved.")]
        [Browsable(true)]
        [Category("Mouse")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public MouseDragAction RightMouseDragAction
        {
            get { return _RightMouseDragAction; }
            set { _RightMouseDragAction = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(Angle), "0")]
        [Browsable(true)]
        [Localizable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Controls the amount of rotation applied to the entire map.")]
        [Category("Geography")]
        public Angle Rotation
        {
            get { return _Rotation; }
            // The angle is normalized before storing. If the contexts exist, each is rotated under
            // its lock and the map repaints; otherwise the rotation waits until CreateContexts
            // passes it to the new contexts.
            set
            {
                if (_Rotation.Equals(value))
                    return;

                _Rotation = value.Normalize();

                if (_PermanentItemGraphicsContext != null)
                {
                    lock (DecorationsPaintingSyncRoot)
                    {
                        _DecorationGraphicsContext.Rotate(_Rotation);
                    }
                    lock (MovableItemsPaintingSyncRoot)
                    {
                        _MovableItemGraphicsContext.Rotate(_Rotation);
                    }
                    lock (PermanentItemsPaintingSyncRoot)
                    {
                        _PermanentItemGraphicsContext.Rotate(_Rotation);
                    }
                    Repaint();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [Category("Geography")]
        [Localizable(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Returns the geographic distance which corresponds to a single centimeter on the map.")]
        public Distance ScalePerCentimeter
        {
            // Uses the screen resolution to turn one centimeter into pixels, 96/2.54 ≈ 37.8 at 96
            // DPI, and measures how far that many pixels reach.
            get { return ScaleFromDots(CurrentPixelsPerInch / 2.54f); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Geography")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Returns the geographic distance which corresponds to a single inch on the map.")]
        [Localizable(false)]
        [Browsable(true)]
        public Distance ScalePerInch
        {
            get { return ScaleFromDots(CurrentPixelsPerInch); }
        }

        [Category("Geography")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        [Description("Returns the geographic distance which corresponds to a single pixel on the map.")]
        [RefreshProperties(RefreshProperties.All)]
        public Distance ScalePerPixel
        {
            get { return ScaleFromDots(1f); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [Description("Controls the selected items in the map.")]
        [Localizable(false)]
        [ParenthesizePropertyName(true)]
        [Category("Data")]
        public Selection Selection
        {
            get { return _Selection; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Returns the corner points of the visable area of the map in geographic coordinates.")]
        [Localizable(false)]
        [Category("Geography")]
        [Browsable(true)]
        public GeographicExtent VisibleExtent
        {
            get
            {
                // Takes the corners of the unrotated view and, when the map is rotated, turns them
                // back about the center of the current extent. The result is the four corners
                // actually on screen, which may form a tilted quadrilateral.
                PointF[] corners = RectangleFHelper.Corners(_PermanentItemGraphicsContext != null
                    ? _PermanentItemGraphicsContext.UnrotatedProjectedExtent
                    : _CurrentProjectedExtent);

                if (!_Rotation.IsEmpty)
                {
                    using (Matrix rotation = new Matrix())
                    {
                        rotation.RotateAt((float)(-_Rotation.DecimalDegrees), RectangleFHelper.Center(_CurrentProjectedExtent));
                        rotation.TransformPoints(corners);
                    }
                }
                return new GeographicExtent(Projection, corners);
            }
        }

        [Localizable(false)]
        [DefaultValue(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Behavior")]
        [Browsable(true)]
        [Description("The number of zoom levels that the map will cover when ZoomMode is set to FixedZoomLevel.")]
        public int ZoomLevelDepth
        {
            get { return _ZoomLevelDepth; }
            // Must be at least 1; a changed value repaints the map.
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException("The ZoomLevelDepth cannot be less than 1");

                if (_ZoomLevelDepth != value)
                {
                    _ZoomLevelDepth = value;
                    Repaint();
                }
            }
        }

        [DefaultValue(typeof(ZoomModes), "Automatic")]
        [Description("Controls the the way in which the map is zoomed in or out on mouse wheel or mouse click actions.")]
        [Browsable(true)]
        [Localizable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public ZoomModes ZoomMode
        {
            get { return _ZoomMode; }
            // Choosing Automatic resets the zoom range to level 0 and the default depth. If any
            // tileset is on the map, the setter then switches back to FixedZoomLevel with that
            // tileset's range and ratio. Every change repaints.
            set
            {
                if (_ZoomMode == value)
                    return;

                _ZoomMode = value;
                if (value == ZoomModes.Automatic)
                {
                    _MinimumZoomLevel = 0;
                    _ZoomLevelDepth = Tileset.DefaultMaximumZoomDepth;

                    IList<GeographicObject> tilesets = Search(typeof(Tileset));
                    if (tilesets != null && tilesets.Count > 0)
                    {
                        Tileset tileset = tilesets[0] as Tileset;
                        _ZoomLevelCoverageRatio = Tileset.CalculateCoverageRatio((int)tileset.TileSize, (int)tileset.TargetResolution);
                        _ZoomMode = ZoomModes.FixedZoomLevel;
                        _MinimumZoomLevel = tileset.MinimumZoomLevel;
                        _ZoomLevelDepth = tileset.ZoomLevelDepth;
                    }
                }
                Repaint();
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Behavior")]
        [DefaultValue(typeof(Percent), "10%")]
        [NotifyParentProperty(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("Controls the amount of change in altitude when the map is zoomed in or out.")]
        public Percent ZoomPercent
        {
            get { return _ZoomPercent; }
            // Accepts values from 0 to 1 inclusive; anything else throws.
            set
            {
                if (value.Value > 1f || value.Value < 0f)
                    throw new ArgumentOutOfRangeException();
                _ZoomPercent = value;
            }
        }

        /// <summary>
        /// Lets the decoration thread read Focused on the UI thread through Invoke.
        /// </summary>
        private delegate bool FocusedDelegate();

        /// <summary>
        /// Lets MovableItems_Invalidated queue PanTo on the UI thread through BeginInvoke.
        /// </summary>
        private delegate void PanToDelegate(Position pos);

        /// <summary>
        /// Signatures used to marshal the BackColor, Cursor and MinimumSize setters to the UI
        /// thread.
        /// </summary>
        public delegate void SetBackgroundColorDelegate(Color color);

        public delegate void SetCursorDelegate(Cursor cursor);

        public delegate void SetMinimumSizeDelegate(Size size);

        /// <summary>
        /// Passed as an int to ZoomIn and ZoomOut. Mouse keeps the point under the pointer fixed
        /// through ZoomAroundMousePosition; Key zooms about the view's center.
        /// </summary>
        public enum ZoomMethod : int
        {
            Mouse = 0,
            Key = 1,
        }
    }
}
