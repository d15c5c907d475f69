/*
 * Replaces a slider tick bar's tick marks with numeric labels. OnRender draws no marks: it counts
 * the whole TickFrequency steps between Minimum and Maximum and writes each step's value at its
 * proportional x position, 30 units down.
 */
namespace Dradetro.PlanningAlgorithmAdapter.GL.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Globalization;

    public class MyTickBar : TickBar
    {
        protected override void OnRender(DrawingContext dc)
        {
            Size actualSize = new Size(this.ActualWidth, this.ActualHeight);
            int tickcount;
            double d_ticksize;

            // Example: Minimum 0, Maximum 10, TickFrequency 2 gives 5, so labels are drawn
            // for i = 0..5.
            tickcount = (int)Math.Ceiling((Maximum - Minimum) / TickFrequency);
            // Drops the partial last step so no label lies past Maximum. Example: range 0 to 7
            // with TickFrequency 2 gives Ceiling(3.5) = 4, then 3, so the labels are 0, 2, 4 and
            // 6.
            if ((Maximum - Minimum) % TickFrequency != 0) tickcount--;//所有分割线
            d_ticksize = (double)actualSize.Width * TickFrequency / (Maximum - Minimum);//分割线之间的距离

            string str = "";
            FormattedText text = null;
            for (int i = 0; i <= tickcount; i++)
            {
                str = Convert.ToString(Convert.ToInt32(Minimum + TickFrequency*i), 10);
                text = new FormattedText(
                str,
                CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                9,
                Brushes.Black);
                // Each label's left edge sits at i step widths, so the text starts at its tick
                // instead of being centred on it.
                dc.DrawText(text, new Point(d_ticksize * i, 30));
            }
        }
    }
}
