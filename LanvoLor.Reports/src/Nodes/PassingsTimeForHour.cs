/*
 * Collects passing times per node and line: NodeScheduleList keeps NodeSchedule entries, Add
 * appends a time to the matching entries or creates one, and GetMin reads them back per hour.
 */
using System.Collections.Generic;
namespace LanvoLor.Reports.Nodes
{
    public class PassingsTimeForHour
    {
        public PassingsTimeForHour() 
        {
            PassingsTime = new List<int>();
        }
        public int Hour { get; set; }
        public List<int> PassingsTime { get; set; } 
    }

    public class NodeScheduleList
    {
        private List<NodeSchedule> _items;

        public NodeScheduleList()
        {
            _items = new List<NodeSchedule>();
        }

        public List<NodeSchedule> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Adds the time to every entry whose Verify returns true, not just the first. A new entry
        /// is created only when none matched.
        /// </summary>
        public void Add(LanvoLor.Domain.Network.Node node, LanvoLor.Domain.Network.Line line, int hour, int min)
        {
            bool b = false;
            foreach (NodeSchedule ns in _items)
            {
                if(ns.Verify(node,line))
                {
                    ns.AddPassingTime(hour,min);
                    b=true;
                }
            }
            if (!b)
            {
                NodeSchedule ns = new NodeSchedule();
                ns.Line = line;
                ns.Node = node;
                ns.AddPassingTime(hour,min);
                _items.Add(ns);
            }
        }

        /// <summary>
        /// Returns the times of the first matching entry for that hour, or null when no entry
        /// matches.
        /// </summary>
        public List<int> GetMin(LanvoLor.Domain.Network.Node node, LanvoLor.Domain.Network.Line line, int hour)
        {
            foreach (NodeSchedule ns in _items)
            {
                if (ns.Verify(node, line))
                {
                    return ns.GetPassingsTime(hour);
                    
                }
            }
            return null;
        }
    }
}
