/*
 * Holds one timed stop at a network node: hour, minute, node identity, canvas coordinates and
 * display text. Internal links chain instances in two separate orders, sequence and visual, so
 * neighbouring stops are reached through references instead of a list.
 */
using System;
using System.Xml.Serialization;

namespace Dradetro.GraphicElements.Controls.Trips.Model
{
    public class PassingTime
    {
        public int Hour { get; set; }
        public int Min { get; set; }
        public int NodeId { get; set; }
        public string NodeName { get; set; }
        internal PassingTime PreviousPassingTime { get; set; }
        internal PassingTime NextPassingTime { get; set; }
        internal PassingTime VisualPreviousPassingTime { get; set; }
        internal PassingTime VisualNextPassingTime { get; set; }
        internal string HourLabelKey { get; set; }
        internal Boolean ParentLine { get; set; }

        public bool IsActive { get; set; }
        public bool IsReliefPoint { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public int Id { get; set; }
        public int Time { get; set; }
        public string TimeText { get; set; }

        public PassingTime()
        {
            // Every new instance starts active, so IsActive must be cleared explicitly.
            this.IsActive = true; 
        }
    }
}
