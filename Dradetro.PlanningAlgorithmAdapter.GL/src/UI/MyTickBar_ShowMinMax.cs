using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Globalization;

namespace Dradetro.PlanningAlgorithmAdapter.GL.UI
{
    /// <summary>
    /// Draws only the Minimum and Maximum labels, at the start and the end of the bar.
    /// </summary>
    public class MyTickBar_ShowMinMax : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            Size actualSize = new Size(this.ActualWidth, this.ActualHeight);
            int tickcount;
            double d_ticksize;

            // Example: range 0 to 7 with TickFrequency 2 gives tickcount 4, so x = 4 * width * 2 / 7
            // would lie beyond the width of the bar; the Maximum label is kept at the bar's end.
            tickcount = (int)((Maximum - Minimum) / TickFrequency) + 1;
            if ((Maximum - Minimum) % TickFrequency == 0) tickcount--;//所有分割线
            d_ticksize = (double)actualSize.Width * TickFrequency / (Maximum - Minimum);//分割线之间的距离

            string str = "";
            FormattedText text = null;
            // Values are rounded to whole numbers and formatted with the en-us culture, whatever
            // the UI culture is.
            str = Convert.ToString(Convert.ToInt32(Minimum), 10);
            text = new FormattedText(
            str,
            CultureInfo.GetCultureInfo("en-us"),
            FlowDirection.LeftToRight,
            new Typeface("Verdana"),
            9,
            Brushes.Black);
            dc.DrawText(text, new Point(d_ticksize * 0, 30));
            str = Convert.ToString(Convert.ToInt32(Maximum), 10);
            text = new FormattedText(
            str,
            CultureInfo.GetCultureInfo("en-us"),
            FlowDirection.LeftToRight,
            new Typeface("Verdana"),
            9,
            Brushes.Black);
            dc.DrawText(text, new Point(Math.Min(d_ticksize * tickcount, actualSize.Width), 30));
        }
    }
}
