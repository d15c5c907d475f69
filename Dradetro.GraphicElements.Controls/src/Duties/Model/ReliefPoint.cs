using System.Windows.Media;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls.Duties.Model
{
    /// <summary>
    /// A relief point drawn on a duty row: its x position, vertical span, the passing time it
    /// comes from (or a time, for points in empty space) and its drawn line. Missing from the
    /// shipped sources; members are the ones the duty control uses.
    /// </summary>
    public class ReliefPoint
    {
        public double X { get; set; }
        public double Y0 { get; set; }
        public double Y1 { get; set; }
        public int Time { get; set; }
        public PassingTime PassingTime { get; set; }
        public DrawingVisual ReliefPointVisualLine { get; set; }
        public bool IsEmptySpace { get; set; }
        public int DutyId { get; set; }
    }
}
