using System.Collections.Generic;

namespace Dradetro.GraphicElements.Controls.Trips.Model
{
    /// <summary>
    /// The model the trips diagram draws: its nodes (levels, in display order) and its trips.
    /// Missing from the shipped sources; members are the ones the controls use.
    /// </summary>
    public class TripsList
    {
        public List<Node> Nodes { get; set; }

        public List<Trip> Trips { get; set; }

        public TripsList()
        {
            Nodes = new List<Node>();
            Trips = new List<Trip>();
        }
    }
}
