/*
 * Base class for drawable decorations that keeps a visibility flag and two change events. Changing
 * Visible raises VisibleChanged and then Invalidated through Refresh. InvokePaint calls the
 * subclass's OnPaint only while the decoration is visible. Dispose clears the event handlers once
 * and turns off finalization.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Globalization;
using Dradetro.TorveLin.Drawing;

#endregion

namespace Dradetro.TorveLin.Shapes.Decorations
{
    public abstract class Decoration : IDisposable, IFormattable
    {
        #region Private Data Members

        /// <summary>
        /// Set by the first Dispose call, so any later call, including the one from the finalizer,
        /// does nothing.
        /// </summary>
        private bool _IsDisposed;
        private bool _Visible = true;

        #endregion

        #region Custom Attributes

        public event EventHandler Invalidated;
        public event EventHandler VisibleChanged;

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            if (!_IsDisposed)
            {
                _IsDisposed = true;
                // Handlers are cleared only on an explicit Dispose; when the finalizer calls with
                // false, the delegates are left alone.
                if (disposing)
                {
                    Invalidated = null;
                    VisibleChanged = null;
                }
            }
        }

        protected virtual void OnInvalidated()
        {
            if (Invalidated != null)
            {
                Invalidated(this, EventArgs.Empty);
            }
        }

        protected virtual void OnVisibleChanged()
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, EventArgs.Empty);
            }
        }

        protected abstract void OnPaint(GraphicsContext context);

        #endregion

        #region Protected Properties

        /// <summary>
        /// Painting is not done here: it only raises Invalidated so that listeners can schedule a
        /// repaint.
        /// </summary>
        protected void Refresh()
        {
            OnInvalidated();
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            // After this call the finalizer does not run for this instance, so cleanup happens
            // only once.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        ~Decoration()
        {
            Dispose(false);
        }

        public void Hide()
        {
            Visible = false;
        }

        internal void InvokePaint(GraphicsContext context)
        {
            // A hidden decoration is skipped without any notice to the caller.
            if (_Visible)
            {
                OnPaint(context);
            }
        }

        public void Show()
        {
            Visible = true;
        }

        public override string ToString()
        {
            return ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Ignores format and provider and returns the type name; because ToString() passes "G"
        /// through here, overriding this method changes both.
        /// </summary>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            return base.ToString();
        }

        #endregion

        #region Public Properties

        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Controls whether the decoration can be seen.")]
        [Localizable(false)]
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Setting the current value again raises no events.
                if (!_Visible.Equals(value))
                {
                    _Visible = value;
                    OnVisibleChanged();
                    Refresh();
                }
            }
        }
        #endregion
    }
}
