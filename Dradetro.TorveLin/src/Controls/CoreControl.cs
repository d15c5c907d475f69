namespace Dradetro.TorveLin.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Dradetro.TorveLin.Drawing;


    /// <summary>A base core form control.</summary>
    public abstract class CoreControl : Control {
        /// <summary>A buffer to hold uncommitted paint operations.</summary>
        private GraphicsContextBase _backBuffer;

        /// <summary>The color behind the graphics elements.</summary>
        private Color _backColor;

        /// <summary>A left-right, bottom-top rectangle for the entire control.</summary>
        private Rectangle _pixelExtent = new Rectangle(0, 0, 1, 1);

        /// <summary>A settings object that defines the quality of graphics produced by the control.</summary>
        private GraphicsSettings _graphicsSettings = GraphicsSettings.HighQuality;

        /// <summary>A Boolean value indicating whether the control is in design mode.</summary>
        private bool _isDesignMode = (AppDomain.CurrentDomain.FriendlyName.IndexOf("DefaultDomain") != -1);

        /// <summary>A Boolean value indicating whether the control has an open graphical window handle.</summary>
        private bool _isHandleCreated = false;

        /// <summary>A Boolean value indicating whether painting is suspended.</summary>
        private bool _isPaintingSuspended = false;

        /// <summary>A Boolean value indicating whether the control has a defined size that is large enough for graphics.</summary>
        private bool _isRectified = false;

        /// <summary>A Boolean value indicating whether the control is stabilized and ready to display graphics.</summary>
        private bool _isStable = false;

        /// <summary>A synchronizing object used to control access to the back buffer to prevent invalid cross threading operations.</summary>
        protected readonly object BufferAccessSyncRoot = new object();

        /// <summary>Called after the back buffer has been resized.</summary>
        protected abstract void OnBackBufferResize();

        /// <summary>Initializes the core control.</summary>
        public CoreControl()
            : this("PrireLin Core Form Control (http://www.mapping.example") {
        }

        /// <summary>
        /// Marks the control opaque so WinForms skips erasing the background; OnPaint always covers
        /// the whole client area with the back buffer image. OnInitialize runs last, after the
        /// styles have been applied.
        /// </summary>
        protected CoreControl(string text) : base(text) {
            this.SetStyle(ControlStyles.Opaque, true);
            this.UpdateStyles();
            this.OnInitialize();
        }

        /// <summary>Creates or destroys the back graphical buffer based on the current size of the control.</summary>
        protected void CreateBuffer() {
            // The same lock is taken by painting and by OnPaint, so the buffer is never swapped
            // out while another thread draws into it or blits it.
            lock (this.BufferAccessSyncRoot) {
                // Rebuilds only when there is no buffer yet or the client size has changed; a
                // resize to the same size keeps the existing buffer.
                if (_backBuffer == null || (_backBuffer != null && _pixelExtent.Size != _backBuffer.ScreenSize)) {
                    if (_backBuffer != null) {
                        _backBuffer.Dispose();
                    }

                    // Each new buffer gets the current quality settings, because a fresh Graphics
                    // starts with default rendering modes.
                    _backBuffer = this.OnCreateBuffer();
                    _graphicsSettings.Apply(_backBuffer.Graphics);
                }
            }
        }

        /// <summary>Releases all graphics associated with the control.</summary>
        protected override void Dispose(bool disposing) {
            // The buffer is released here even when called from the finalizer; IsDisposed keeps a
            // second Dispose from releasing it twice.
            if (!this.IsDisposed && _backBuffer != null) {
                _backBuffer.Dispose();
            }

            base.Dispose(disposing);
            if (disposing) {
                // The reference is cleared only on explicit disposal. _isStable is always reset,
                // so Repaint does nothing afterwards.
                _backBuffer = null;
            }

            _isStable = false;
        }

        /// <summary>Destroys the instance of the TorveLin control.</summary>
        ~CoreControl() {
            this.Dispose(false);
        }

        protected GraphicsContextBase BackBuffer {
            get { return _backBuffer; }
            set { _backBuffer = value; }
        }

        /// <summary>Gets the Value indicating whether the control is in design mode.</summary>
        [Browsable(false)]
        public bool IsDesignMode {
            get { return _isDesignMode; }
        }

        /// <summary>Gets the Value indicating whether the control is showing.</summary>
        [Browsable(false)]
        public bool IsHandleCreated {
            get { return _isHandleCreated; }
        }

        /// <summary>Gets or sets a flag indicating whether painting is suspended.</summary>
        /// <value>
        ///   <c>True</c> if painting is suspended; otherwise, <c>false</c>. The default is <c>false</c>.
        /// </value>
        [Category("Behavior")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Controls whether painting operations are being allowed.")]
        [DefaultValue(false)]
        public bool IsPaintingSuspended {
            get { return _isPaintingSuspended; }
            protected set { _isPaintingSuspended = value; }
        }

        /// <summary>Gets the Value indicating whether the rectangle defining the viewable area of the control has been set to a non-negative and non-zero area.</summary>
        [Browsable(false)]
        protected bool IsRectified {
            get { return _isRectified; }
        }

        /// <summary>Gets a flag indicating whether the control is stabilized and ready to display graphics.</summary>
        [Browsable(false)]
        protected bool IsStablized {
            get { return _isStable; }
        }

        /// <summary>
        /// The minimum is clamped to at least 1x1, so layout can never shrink the control to a
        /// zero-area client rectangle, and a zero-size buffer is never built.
        /// </summary>
        public override Size MinimumSize {
            get {
                return base.MinimumSize;
            }
            set {
                Size size = value;
                if (size.Height < 1)
                    size.Height = 1;
                if (size.Width < 1)
                    size.Width = 1;

                base.MinimumSize = size;
            }
        }
        /// <summary>Gets or sets the quality of graphics created by the control.</summary>
        [Browsable(false)]
        [Category("Appearance")]
        [Description("Controls the quality of graphics created by the control.")]
        [DefaultValue(typeof(GraphicsSettings), "HighQuality")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GraphicsSettings Quality {
            get { return _graphicsSettings; }
            set {
                // Changing quality repaints only when a buffer already exists. The new settings
                // are applied to the existing buffer's Graphics before this repaint.
                if (!_graphicsSettings.Equals(value)) {
                    _graphicsSettings = value;
                    if (_backBuffer != null) {
                        lock (this.BufferAccessSyncRoot) {
                            if (_backBuffer != null) {
                                _graphicsSettings.Apply(_backBuffer.Graphics);
                            }
                        }
                        this.Repaint();
                    }
                }
            }
        }

        /// <summary>
        /// Override to draw into the back buffer. It runs under BufferAccessSyncRoot with the
        /// transform already reset, so each paint starts from identity.
        /// </summary>
        protected virtual void OnBackBufferPaint(GraphicsContextBase backBuffer) {
        }

        /// <summary>Invokes each layer capable of painting the back buffer.</summary>
        /// <param name="backBuffer"></param>
        private void OnBackBufferPaintInternal(GraphicsContextBase backBuffer) {
            // Without a window handle or a non-zero client area there is nothing to show, so both
            // the paint and the refresh are skipped.
            if (this.IsHandleCreated && this.IsRectified) {
                lock (this.BufferAccessSyncRoot) {
                    // The transform is reset before each paint so that transforms left by the
                    // previous paint do not stack up.
                    backBuffer.Graphics.ResetTransform();
                    this.OnBackBufferPaint(backBuffer);
                }

                // Refresh is called after the lock is released. OnPaint only TryEnters the lock,
                // so a refresh while it was held would draw nothing.
                try {
                    this.Refresh();
                } catch (InvalidOperationException) {
                    // Refresh throws InvalidOperationException when called off the UI thread, so
                    // the call is marshalled to the owning thread instead.
                    this.Invoke(new MethodInvoker(this.Refresh));
                }
            }
        }

        /// <summary>
        /// Keeps a cached copy of the back color; it is refreshed here and when the handle is
        /// created.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e) {
            base.OnBackColorChanged(e);
            _backColor = base.BackColor;
        }

        /// <summary>
        /// Default buffer covers the current client rectangle. Override to supply another
        /// GraphicsContextBase.
        /// </summary>
        protected virtual GraphicsContextBase OnCreateBuffer() {
            return new SimpleGraphicsContext(this.ClientRectangle);
        }

        protected override void OnHandleCreated(EventArgs e) {
            _isHandleCreated = true;
            _backColor = base.BackColor;
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e) {
            _isHandleCreated = false;
            base.OnHandleDestroyed(e);
        }

        /// <summary>When overridden in the derived class, a point at which any needed code can be inserted during control initialization.</summary>
        protected virtual void OnInitialize() {
            // Forces handle creation during construction, so IsHandleCreated is set before the
            // first resize can stabilize the control.
            this.CreateControl();
        }

        /// <summary>Paints the visible buffer to the control.</summary>
        /// <remarks>This paint method is very fast because all expensive painting operations have already occurred on the backbuffer BitMap.</remarks>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e) {
            // Blitting a finished bitmap needs no anti-aliasing, so the fast settings are used on
            // the screen surface.
            GraphicsSettings.HighPerformance.Apply(e.Graphics);

            // TryEnter never blocks the UI thread. If a background paint holds the buffer, this
            // frame is skipped and the next Refresh redraws it.
            if (Monitor.TryEnter(this.BufferAccessSyncRoot)) {
                try {
                    e.Graphics.DrawImage(_backBuffer.BufferedImage, 0, 0);
                } finally {
                    Monitor.Exit(this.BufferAccessSyncRoot);
                }
            }

            base.OnPaint(e);
        }

        /// <summary>Handles the window-movement message indicating that the window has been moved or resized.</summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);

            // Do not try to resize when there is no size (like minimized windows)
            if (!this.Size.IsEmpty) {
                Size size = this.Size;
                // Only one side can be zero here. Setting Size raises OnResize again, and that
                // nested call runs with the corrected size.
                if (size.Height < 1 || size.Width < 1) {
                    if (size.Height < 1)
                        size.Height = 1;
                    if (size.Width < 1)
                        size.Width = 1;
                    
                    this.Size = size;
                }

                _pixelExtent = this.ClientRectangle;
                // Buffers and layers need a non-zero client area. Example: a 200x0 client area
                // leaves the control unrectified and no painting happens.
                _isRectified = ((_pixelExtent.Width != 0) && (_pixelExtent.Height != 0));
                this.CreateBuffer();

                // Stabilization happens exactly once, the first time handle, area and buffer all
                // exist. Only then does Repaint do anything.
                if (!_isStable && this.IsHandleCreated && this.IsRectified && (_backBuffer != null)) {
                    _isStable = true;
                    this.OnStabilized();
                }

                // Derived classes are told about the new size before the repaint, so layers can
                // adapt before they are drawn.
                this.OnBackBufferResize();
                this.Repaint();
            }
        }

        protected virtual void OnStabilized() {
        }

        /// <summary>Repaints all visible layers, recomposes the back buffer, and repaints the display control.</summary>
        public void Repaint() {
            // While suspended or not yet stable, Repaint does nothing; ResumePaint issues the
            // pending repaint.
            if (!_isPaintingSuspended && _isStable) {
                this.OnBackBufferPaintInternal(this.BackBuffer);
            }
        }

        /// <summary>Resumes painting on the control.</summary>
        public virtual void ResumePaint() {
            _isPaintingSuspended = false;
            this.Repaint();
        }

        /// <summary>Stops painting on the control.</summary>
        public virtual void SuspendPaint() {
            // Only sets the flag; a paint already in progress runs to completion.
            _isPaintingSuspended = true;
        }

        /// <summary>Checks for thread safety before raising an event.</summary>
        /// <param name = "raiseEvent">The event to be raised.</param>
        /// <param name = "sender">Event sender.</param>
        /// <param name = "args">Event arguments.</param>
        internal static void ThreadSafeRaiseEvent(Delegate raiseEvent, object sender, EventArgs args) {
            // A null delegate means there are no subscribers, so nothing is raised.
            if (raiseEvent != null) {
                Delegate[] chainedEvents = raiseEvent.GetInvocationList();
                foreach (Delegate d in chainedEvents) {
                    object subscriber = d.Target;
                    // Each handler is examined separately, so control subscribers run on their own
                    // UI thread while the others run on the caller's thread.
                    if ((subscriber is Control) && (((Control)subscriber).InvokeRequired)) {
                        // Subscriber is a control and prefers to be called on its owning thread.
                        try {
                            ((Control)subscriber).Invoke(d, sender, args);
                        } catch (InvalidOperationException) {
                        }
                    } else {
                        // Subscriber is an arbitrary object that does not care which thread it runs on.
                        d.Method.Invoke(subscriber, new object[2] { sender, args });
                    }
                }
            }
        }
    } // end CoreControl
} // end Dradetro.TorveLin.Controls namespace
