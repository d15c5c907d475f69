using System.Windows;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// A coloured line segment (start and end point) drawn to join the work blocks of another
    /// duty, with the y of the row it was drawn in. Missing from the shipped sources; members are
    /// the ones the duty control uses.
    /// </summary>
    public class PointPairColor
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public SolidColorBrush Color { get; set; }
        public double Y { get; set; }
    }
}
