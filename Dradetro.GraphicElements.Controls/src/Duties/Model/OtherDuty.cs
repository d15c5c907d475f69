/*
 * Plain data holder that pairs a duty id and name with its display brush.
 */
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Duties.Model
{
    public class OtherDuty
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public SolidColorBrush Color { get; set; }
    }
}
