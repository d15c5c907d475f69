/*
 * Progress bar that follows a stream's Position up to the Length the stream had at construction,
 * polled by a System.Threading.Timer on pool threads. Polling starts at once and repeats every
 * DefaultRefreshInterval. When the stream ends, cannot be read or is disposed, the timer is
 * released and the bar is hidden.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Threading;

namespace Dradetro.TorveLin.Shapes.Decorations
{
    public class StreamProgressBar : ProgressIndicator
    {

        #region Public Constructors

        public StreamProgressBar(Stream stream) :
            this(stream, DefaultSize, DefaultAlignment, DefaultBackgroundColor, DefaultFillColor, DefaultOutlineColor, DefaultTextColor, DefaultFont)
        { }

        /// <summary>
        /// Maximum is read once from stream.Length, so a stream that grows later still tops out at
        /// the old length.
        /// </summary>
        public StreamProgressBar(Stream stream, SizeF size, ContentAlignment alignment, Color backgroundColor, Color fillColor, Color outlineColor, Color textColor, Font font)
            : base(0, stream.Length, size, alignment, backgroundColor, fillColor, outlineColor, textColor, font)
        {
            _Stream = stream;
            // With a due time of zero, the first callback can run on a pool thread before Text is
            // set below.
            _Timer = new Timer(new TimerCallback(UpdateStream), null, TimeSpan.Zero, _DefaultRefreshInterval);
            FileStream fs = _Stream as FileStream;
            if (fs != null)
                this.Text = Path.GetFileName(fs.Name);
        }

        #endregion

        #region Public Properties

        public static TimeSpan DefaultRefreshInterval
        {
            get { return _DefaultRefreshInterval; }
            set
            {
                // A non-positive interval is refused unless it equals the current value; the
                // interval is read only when a bar is constructed.
                if (!_DefaultRefreshInterval.Equals(value) && value.TotalMilliseconds <= 0)
                    throw new ArgumentOutOfRangeException("DefaultRefreshInterval", "The default refresh rate of a StreamProgressBar must be greater than zero.");
                _DefaultRefreshInterval = value;
            }
        }

        public Stream Stream
        {
            get { return _Stream; }
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (_Timer != null)
            {
                try { _Timer.Dispose(); }
                catch { }
                finally { _Timer = null; }
            }
            // Only the reference is dropped; the stream itself is not closed here.
            if (disposing) _Stream = null;
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Public Methods

        public void Stop()
        {
            if (_Timer != null)
            {
                try { _Timer.Dispose(); _Timer = null; }
                catch { }
            }
            // Stop can run from the timer callback itself, and it hides the bar instead of
            // removing it.
            this.Visible = false;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateStream(object chezburger)
        {
            try
            {
                Stream stream = _Stream;
                // The position is read once, so a read moving it past Maximum between the check
                // and the assignment cannot make the Value setter throw on the pool thread.
                long position = (stream == null || !stream.CanRead) ? 0 : stream.Position;
                // With a Length of 1000, a position of 400 sets Value to 400, which is 40 percent,
                // and a position of 1000 stops polling.
                if (stream == null || !stream.CanRead || position >= this.Maximum)
                    Stop();
                else if (position >= 0)
                    this.Value = position;
            }
            catch (ObjectDisposedException) { Stop(); }
        }

        #endregion

        #region Private Fields

        private Stream _Stream;
        private Timer _Timer;

        #endregion

        #region Private Static Fields

        static TimeSpan _DefaultRefreshInterval = TimeSpan.FromMilliseconds(50);

        #endregion Private Static Fields

    }
}
