/*
 * Models a vertex of the duty graph: the start or end of a trip, or the entry or exit side of a
 * depot node. Each node owns its outgoing links, one per allowed depot for a given target. Each
 * new link is also registered on its target through AddBackLink, which skips duplicates by parent,
 * depot and rest flag. After every link addition or removal the available list is rebuilt from the
 * full list, and Links returns that available list. ProbabilityPick gives cheaper links a larger
 * share in a random choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    class CBNNode
    {
        /// <summary>
        /// Exactly one of _trip and _node is set: trip nodes use _trip and depot nodes use _node.
        /// </summary>
        private VDATrip _trip;
        private bool _isTripStart;
        private bool _isTripEnd;
        private bool _isDepotEntry;
        private bool _isDepotExit;
        private VDANode _node;
        private List<CBNLink> _links;
        private List<CBNLink> _backLinks;
        private List<CBNDepot> _feasibleDepots;

        private List<CBNLink> _availableLinks;

        /// <summary>
        /// The node's feasible depots are those in the given list whose vehicle type appears in the
        /// trip's FeasibleVehicleTypes.
        /// </summary>
        public CBNNode(VDATrip trip, bool isStart, List<CBNDepot> depots)
        {
            IsAssignedInDuty = false;
            this._trip = trip;
            this._node = null;
            this._isTripStart = isStart;
            this._isTripEnd = (!isStart);
            this._isDepotExit = false;
            this._isDepotEntry = false;
            this._links = new List<CBNLink>();
            this._backLinks = new List<CBNLink>();
            this._availableLinks = new List<CBNLink>();
            this._feasibleDepots = new List<CBNDepot>();
            foreach (CBNDepot d in depots)
            {
                if (this._trip.FeasibleVehicleTypes.Contains(d.VehicleType))
                {
                    this.FeasibleDepots.Add(d);
                }
            }
        }

        /// <summary>
        /// Depot nodes start with an empty FeasibleDepots list, and LinkDepotNodes reads that list
        /// from the target node.
        /// </summary>
        public CBNNode(VDANode node, bool isEntry)
        {
            IsAssignedInDuty = false;
            this._trip = null;
            this._node = node;
            this._isTripStart = false;
            this._isTripEnd = false;
            this._isDepotExit = (!isEntry);
            this._isDepotEntry = isEntry;
            this._links = new List<CBNLink>();
            this._backLinks = new List<CBNLink>();
            this._availableLinks = new List<CBNLink>();
            this._feasibleDepots = new List<CBNDepot>();


        }

        /// <summary>
        /// Copies only the trip or node and the start or entry flag; links, OtherNode and tempIndex
        /// are not carried over, and IsAssignedInDuty is false again. A cloned depot node has empty
        /// FeasibleDepots. A cloned trip node re-filters the existing feasible depots against the
        /// trip's vehicle types.
        /// </summary>
        public CBNNode Clone()
        {
            if (IsDepot)
            {
                return new CBNNode(this._node, this._isDepotEntry);
            }
            else
            {
                return new CBNNode(this._trip, this._isTripStart, this._feasibleDepots);
            }
        }

        public int tempIndex { get; set; }

        public bool IsDepot
        {
            get
            {
                return _isDepotEntry || _isDepotExit;
            }
        }

        public bool IsStart
        {
            get
            {
                return _isTripStart || _isDepotEntry;
            }
        }

        public CBNNode OtherNode { get; set; }

        /// <summary>
        /// A depot entry reports double.MaxValue and a depot exit reports 0, so entries compare
        /// later and exits no later than any non-negative trip time.
        /// </summary>
        public double Time
        {
            get
            {
                if (IsDepot)
                {
                    if (IsStart)
                    {
                        return Double.MaxValue;
                    }
                    else
                    {
                        return 0;
                    }
                }   //Trip
                if (_isTripStart)
                {
                    return _trip.StartTime;
                }
                else
                {
                    return _trip.EndTime;
                }
            }
        }

        public VDATrip Trip { get { return _trip; } }

        public bool IsAssignedInDuty { get; set; }
        
        public VDANode Node
        {
            get
            {
                if (IsDepot)
                {
                    return _node;
                }
                else
                {
                    if (_isTripStart)
                    {
                        return _trip.StartNode;
                    }
                    else
                    {
                        return _trip.EndNode;
                    }
                }
            }
        }

        public List<CBNDepot> FeasibleDepots
        {
            get { return _feasibleDepots; }
            set { _feasibleDepots = value; }
        }

        /// <summary>
        /// Returns the available-link list rather than the full _links, so callers iterating Links
        /// see only what ResetAvailable or the linking methods last copied.
        /// </summary>
        public List<CBNLink> Links
        {
            get
            {
                if (_links == null)
                {
                    return new List<CBNLink>();
                }
                else
                {
                    return _availableLinks;
                }
            }
        }
        public List<CBNLink> BackLinks
        {
            get 
            {
                if (_backLinks == null)
                {
                    return new List<CBNLink>();
                }
                return _backLinks; 
            }
        }

        /// <summary>
        /// A separate auto-property, not backed by the _availableLinks field that Links returns.
        /// </summary>
        public List<CBNLink> AvailableLinks
        {
            get;
            set;
        }

        public List<CBNLink> AvailableBackLinks { get; set; }
        public Dictionary<CBNDepot, List<CBNLink>> AvailableBackLinksPerDepot { get; set; }
        public Dictionary<CBNDepot, List<CBNLink>> AvailableLinksPerDepot { get; set; }

        /// <summary>
        /// Removing a link rebuilds the available list from the full list, so any narrowing made to
        /// it before is lost.
        /// </summary>
        internal void RemoveLink(CBNLink link)
        {
            this._links.Remove(link);
            this.ResetAvailable();
        }

        /// <summary>
        /// One link is created per feasible depot of this node, with a duration equal to the time
        /// gap. For example, a start at 480 and an end at 540 give 60. The wait is 0 and the last
        /// constructor flag is false.
        /// </summary>
        internal void LinkTripToEnd(CBNNode tripEnd)
        {
            CBNLink link;
            foreach (CBNDepot d in this._feasibleDepots)
            {
                link = new CBNLink(this, tripEnd, tripEnd.Time - this.Time, 0, d, false);
                this._links.Add(link);
                tripEnd.AddBackLink(link);
            }
            this._availableLinks = new List<CBNLink>(this._links);
        }

        /// <summary>
        /// Only depots that are both passed in and feasible for this node get a link; with no
        /// common depot, no link is added.
        /// </summary>
        internal void LinkTripToTrip(CBNNode tripEnd, double duration, double wait, List<CBNDepot> depots)
        {
            List<CBNDepot> linkDepots = depots;
            CBNLink link = null;
            linkDepots =  depots.FindAll(m => this.FeasibleDepots.Contains(m));
            foreach (CBNDepot d in linkDepots)
            {

                link = new CBNLink(this, tripEnd, duration, wait, d, true);
                this._links.Add(link);
                tripEnd.AddBackLink(link);
            }
            this._availableLinks = new List<CBNLink>(this._links);
        }


        /// <summary>
        /// The depots come from the target's FeasibleDepots, not from this node's.
        /// </summary>
        internal void LinkDepotNodes(CBNNode depotStart)
        {
            CBNLink link = null;
            foreach (CBNDepot d in depotStart.FeasibleDepots)
            {
                link = new CBNLink(this, depotStart, d);
                this._links.Add(link);
                depotStart.AddBackLink(link);
            }
            this._availableLinks = new List<CBNLink>(this._links);
        }

        /// <summary>
        /// A link from the same parent with the same depot and rest flag is already recorded, so
        /// the new one is not added; the parent's own _links still holds it.
        /// </summary>
        private void AddBackLink(CBNLink nLink)
        {
            foreach (CBNLink ec in _backLinks)
            {
                if (ec.Parent == nLink.Parent && ec.Depot == nLink.Depot && ec.IsRestLink == nLink.IsRestLink)
                {
                    return;
                }
            }
            this._backLinks.Add(nLink);
        }

        /// <summary>
        /// Searches the full _links list, so links missing from the available list are still found.
        /// </summary>
        internal List<CBNLink> GetLinksTo(CBNNode node)
        {
            List<CBNLink> toReturn = new List<CBNLink>();
            foreach (CBNLink l in _links)
            {
                if (l.Direction == node)
                {
                    toReturn.Add(l);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Returns the first link matching both target and depot, or null.
        /// </summary>
        internal CBNLink GetLinkTo(CBNNode node, CBNDepot depot)
        {
            foreach (CBNLink l in _links)
            {
                if (l.Direction == node && l.Depot == depot)
                {
                    return l;
                }
            }
            return null;
        }

        internal void ResetAvailable()
        {
            this._availableLinks = new List<CBNLink>(_links);
        }

        /// <summary>
        /// Turns costs into inverted weights: each link gets (max cost + 100 * count) - its cost,
        /// then the weights are summed cumulatively. For example, costs 10 and 30 give a ceiling of
        /// 30 + 200 = 230, weights 220 and 200, and sums 220 and 420. A uniform p below 420 then
        /// picks the cheaper link slightly more often. An empty list returns null.
        /// </summary>
        internal static CBNLink ProbabilityPick(List<CBNLink> possible)
        {
            List<double> weightList = new List<double>();
            double sum = 0;
            double max = 0;
            foreach (CBNLink link in possible)
            {
                double value = link.CalculateCosts();
                sum += value;
                if (value > max) { max = value; }
                weightList.Add(value);
            }
            max += 100 * possible.Count;
            double validSum = 0;
            for (int i = 0; i != weightList.Count; i++)
            {
                validSum += max - weightList[i];
                weightList[i] = validSum;
            }
            Random rnd = new Random();
            double p = rnd.NextDouble() * validSum;
            for (int e = 0; e != weightList.Count; e++)
            {
                if (p <= weightList[e])
                {
                    return possible[e];
                }
            }

            return null;
        }
      
        /// <summary>
        /// Depot nodes print their node name plus "d", and trip nodes print the trip; a single
        /// quote marks a start or entry and two quotes mark an end or exit.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (IsDepot)
            {
                result += Node.Name + "d";
            }
            else
            {
                result += Trip;
            }

            if (IsStart)
            {
                result += "'";
            }
            else
            {
                result += "''";
            }
            return result;
        }




        /// <summary>
        /// Adds a single link for the given depot only, using the five-argument constructor, and
        /// registers it on the target like the other linking methods.
        /// </summary>
        internal void LinkTripToTripWithRest(CBNNode node2, double linkTime, double waitTime, CBNDepot depot)
        {
            CBNLink link = null;
            link = new CBNLink(this, node2, linkTime, waitTime, depot);
            this._links.Add(link);
            node2.AddBackLink(link);
            this._availableLinks = new List<CBNLink>(this._links);
        } 
  }
}
