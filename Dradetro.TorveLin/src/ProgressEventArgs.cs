/*
 * Event data carrying a current count and a total, both fixed at construction and exposed
 * read-only.
 */
using System;

namespace Dradetro.TorveLin
{
    public class ProgressEventArgs:EventArgs
    {

        /// <summary>
        /// Hides the inherited Empty with an instance whose current and total are both 0.
        /// </summary>
        public static readonly new ProgressEventArgs Empty = new ProgressEventArgs(0, 0);
        private int _Current;
        private int _Total;

        public ProgressEventArgs(int total)
        {
            _Total = total;
        }

        public ProgressEventArgs(int current, int total)
        {
            _Current = current;
            _Total = total;
        }

        public int Current
        {
            get
            {
                return _Current;
            }
        }

        public int Total
        {
            get
            {
                return _Total;
            }
        }
    }
}
