/*
 * Base class for a paintable effect that holds one brush and one region. Subclasses supply the
 * brush through SetBrush, recompute in OnResize whenever EffectRegion is assigned, and draw in
 * Paint. Disposal runs once and disposes whatever brush is current at that time.
 */
using System;
using System.Drawing;
using Dradetro.TorveLin.Drawing;

namespace Dradetro.TorveLin.Controls
{
    public abstract class Effect : IDisposable
    {
        #region Fields
        private Brush _effectBrush;
        private RectangleF _effectRegion;
        private bool _isDisposed;
        #endregion

        #region Ctor, Finalizer, IDisposable

        protected Effect()
        { }

        public void Dispose()
        {
            Dispose(true);
            // The object is already cleaned up, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of any objects managed by this instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the brush is disposed at most once.
            if (_isDisposed)
                return;

            _isDisposed = true;

            // The brush is disposed on both paths, including from the finalizer; the reference is
            // cleared only on explicit disposal.
            if (_effectBrush != null)
                _effectBrush.Dispose();

            if (disposing)
            {
                _effectBrush = null;
            }
        }

        ~Effect()
        {
            Dispose(false);
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Creates a brush for the effect that blends the current selection color and the selection background color.
        /// </summary>
        /// <param name="color">Color to blend</param>
        protected abstract void CalculateColorBlend(Color color);
        protected abstract void OnResize(RectangleF region);
        #endregion

        #region Public methods
        public abstract void Paint(Graphics buffer);

        #endregion

        #region Protected methods
        /// <summary>
        /// The previous brush is replaced without being disposed; only the brush held at disposal
        /// is released.
        /// </summary>
        protected void SetBrush(Brush brush)
        {
            _effectBrush = brush;
        }
        #endregion

        #region Public Properties

        public Brush EffectBrush
        {
            get { return _effectBrush; }
        }

        public RectangleF EffectRegion
        {
            get { return _effectRegion; }
            set
            {
                _effectRegion = value;
                // OnResize runs on every assignment, even when the region is unchanged.
                OnResize(_effectRegion);
            }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }
        #endregion

    }
}
