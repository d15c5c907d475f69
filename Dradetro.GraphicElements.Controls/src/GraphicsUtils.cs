/*
 * Detects double-clicks from separate mouse events and offers two static comparisons, one for
 * colors and one for times in seconds. An instance remembers the last left-button release and a
 * single callback, so AttachDoubleClick must run before any clicks are detected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls
{
    public class GraphicsUtils
    {
        private long _lastClickedTime;
        /// <summary>
        /// One callback per instance; attaching again replaces it for every target already hooked,
        /// and all targets share _lastClickedTime.
        /// </summary>
        private DoubleClickHandler _doubleClickCallBackFunction;

        public delegate void DoubleClickHandler(object sender, MouseButtonEventArgs e);

        public void AttachDoubleClick(object doubleClickTarget, DoubleClickHandler function)
        {
            var button = (UIElement)doubleClickTarget;
            button.MouseLeftButtonUp += TargetMouseLeftButtonUp;
            button.MouseLeftButtonDown += TargetMouseLeftButtonDown;

            _doubleClickCallBackFunction = function;
        }

        private void TargetMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ticks count 100 ns units, so dividing by 10000 gives milliseconds.
            _lastClickedTime = DateTime.Now.Ticks / 10000;
        }

        private void TargetMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thisTickCount = DateTime.Now.Ticks / 10000;
            // A press 1 to 249 ms after the last release fires the callback; a difference of 0
            // does not.
            if ((thisTickCount - _lastClickedTime < 250) && (thisTickCount - _lastClickedTime > 0))
            {
                _doubleClickCallBackFunction(sender, e);
            }
        }

        public static bool IsColorClose(Color color1, Color color2)
        {
            var r1 = Convert.ToDouble(color1.R);
            var r2 = Convert.ToDouble(color2.R);

            var g1 = Convert.ToDouble(color1.G);
            var g2 = Convert.ToDouble(color2.G);

            var b1 = Convert.ToDouble(color1.B);
            var b2 = Convert.ToDouble(color2.B);

            // Weights the RGB differences by 0.30, 0.59 and 0.11 and ignores alpha; a red
            // difference of 100 gives 30, not close, while 80 gives 24, close.
            var compare = Math.Sqrt(Math.Pow((r2 - r1)*0.30, 2) + Math.Pow((g2 - g1)*0.59, 2) + Math.Pow((b2 - b1)*0.11, 2));

            return (compare < 25);
        }

        public static bool IsSameHourMin(int time1, int time2)
        {
            // Times are seconds; hours are truncated and compared before any rounding.
            var hr1 = time1 / 3600;
            var hr2 = time2 / 3600;
            
            if (hr1 != hr2)
            {
                return false;
            }

            var minutes1 = (time1 / 60) - (hr1 * 60);
            // A remainder of 30 seconds or more rounds the minute up, so 3690 gives hour 1, minute
            // 2.
            if ((time1 % 60) / 60.0 >= 0.50)
            {
                minutes1 = minutes1 + 1;
            }
            
            var minutes2 = (time2 / 60) - (hr2 * 60);
            if ((time2 % 60) / 60.0 >= 0.50)
            {
                minutes2 = minutes2 + 1;
            }

            if (minutes1 != minutes2)
            {
                return false;
            }

            return true;
        }
    }
}
