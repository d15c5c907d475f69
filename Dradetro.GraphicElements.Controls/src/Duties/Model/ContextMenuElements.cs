/*
 * Groups a list of work blocks and a list of trips. The constructor creates both lists empty, so
 * callers can add items without checking for null.
 */
using System.Collections.Generic;
using Dradetro.GraphicElements.Controls.Trips.Model;


namespace Dradetro.GraphicElements.Controls.Duties.Model
{
    public class ContextMenuElements
    {
        public List<WorkBlock> WorkBlocks { get; set; }
        public List<Trip> Trips { get; set; }

        public ContextMenuElements()
        {
            WorkBlocks = new List<WorkBlock>();
            Trips = new List<Trip>();
        }
    }
}
