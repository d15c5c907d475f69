/*
 * Keeps one progress bar per added stream and repaints them on a timer so they stay current. Add
 * creates a bar and, on first use, starts a System.Threading.Timer that calls Refresh at the bar's
 * default interval. Remove disposes a stream's bar and stops the timer when the list empties.
 * OnPaint stacks the visible bars upward from the bottom-right corner. A lock object guards the
 * list across Add, Remove and painting, because the timer callback runs on a thread-pool thread.
 */
namespace Dradetro.TorveLin.Shapes.Decorations
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Dradetro.TorveLin.Drawing;

    /// <summary>
    /// Draws progress bars for the streams being monitored.
    /// </summary>
    public class StreamMonitor : Decoration
    {
        private Timer _Timer;
        private List<StreamProgressBar> _Items = new List<StreamProgressBar>();

        private object SyncRoot = new object();

        /// <summary>
        /// Shared instance; the constructor is internal, so code outside the assembly obtains the
        /// monitor through this field.
        /// </summary>
        public static readonly StreamMonitor Current = new StreamMonitor();

	    internal StreamMonitor()
        {
        }

        /// <summary>
        /// Adds a stream to monitor progress on.
        /// </summary>
        public void Add(Stream stream)
        {
            if (stream != null)
            {
                StreamProgressBar pBar = new StreamProgressBar(stream);
                pBar.Alignment = System.Drawing.ContentAlignment.TopLeft;

                lock (SyncRoot)
                {
                    _Items.Add(pBar);
                }

                // The first added stream starts the timer with no delay, and later adds reuse it.
                // Remove clears the field, so a later Add can start a new timer.
                if (_Timer == null)
                {
                    _Timer = new Timer(UpdateProgressBars, null,
                        TimeSpan.Zero, StreamProgressBar.DefaultRefreshInterval);
                }
            }
        }

        /// <summary>
        /// Disposes of all resources held by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer is stopped whether or not disposing is true; the list and lock object are
            // dropped only on a managed dispose.
            if (_Timer != null)
            {
                try
                {
                    _Timer.Dispose();
                }
                catch { }
                finally
                {
                    _Timer = null;
                }
            }

            if (disposing)
            {
                // Free other state (managed objects).
                if (_Items != null)
                {
                    try
                    {
                        _Items.Clear();
                    }
                    catch { }
                    finally
                    {
                        _Items = null;
                    }
                }

                SyncRoot = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnPaint(Dradetro.TorveLin.Drawing.GraphicsContext context)
        {
            lock (SyncRoot)
            {
                int itemsStacked = 0;

                for (int itemIndex = 0; itemIndex < _Items.Count; itemIndex++)
                {
                    StreamProgressBar pBar = _Items[itemIndex];

                    if (pBar.Visible)
                    {
                        itemsStacked++;

                        // Each visible bar sits 4 pixels from the right edge and one bar height
                        // plus 4 pixels higher than the previous one. With 20-pixel bars, the
                        // first is placed 24 pixels and the second 48 pixels above the bottom.
                        // Hidden bars take no slot.
                        pBar.Location = new System.Drawing.PointF(
                            context.PixelExtent.Width - pBar.Size.Width - 4,
                            context.PixelExtent.Height - (pBar.Size.Height + 4) * itemsStacked);

                        pBar.InvokePaint(context);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a stream from the monitor.
        /// </summary>
        public void Remove(Stream stream)
        {
            lock (SyncRoot)
            {
                int count = _Items.Count;

                for (int index = 0; index < count; index++)
                {
                    StreamProgressBar pBar = _Items[index];

                    // Matches by reference and removes only the first bar for that stream; nothing
                    // happens when the stream is not monitored.
                    if (Object.ReferenceEquals(pBar.Stream, stream))
                    {
                        pBar.Dispose();
                        _Items.RemoveAt(index);

                        if (_Items.Count == 0)
                        {
                            _Timer.Dispose();
                            _Timer = null;
                        }

                        break;
                    }
                }
            }
        }

        private void UpdateProgressBars(object chezburger)
        {
            // Runs on the timer's thread and repaints through Refresh.
            this.Refresh();
        }

        /// <summary>
        /// Gets the number of streams being monitored.
        /// </summary>
        public int Count
        {
            get { return _Items.Count; }
        }
    }
}
