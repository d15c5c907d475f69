/*
 * Builds a per-search copy of a CBNNode that holds outgoing and incoming CPLinks plus per-depot
 * indexes of them. LinkToTrip creates a link and registers it on both ends. RemoveLinkDepot and
 * RemoveBackLinkDepot take one depot off a link and drop the link once no depots remain, and
 * AddLinkDepot and AddBackLinkDepot put it back. CPStateTransition drives these calls while
 * exploring and rolling back, and uses Assigned, OtherNode and LinkedDepots as search state.
 */
using System.Collections.Generic;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    /// <summary>
    /// Representa un nodo temporal que se encuentra dentro del grafo
    /// agrega arcos temporales y permite la elección de los mismos de modo aleatorio.
    /// </summary>
    internal class CPNode
    {
        VDATrip _trip;

        VDANode _node;

        List<CBNDepot> _feasibleDepots;

        /// <summary>
        /// Nodo al que se le pudo haber hecho exit a un depósito.
        /// </summary>
        bool _isDepotEntry;

        /// <summary>
        /// Nodo al que se le hizo exit a un depósito
        /// </summary>
        bool _isDepotExit;

        /// <summary>
        /// Indica si el nodo es inicio del viaje (True) o fin del viaje (False)
        /// </summary>
        bool _isTripStart;

        List<CPLink> _links;

        List<CPLink> _availableLinks;

        /// <summary>
        /// Incoming links; there is no separate available copy, so removals edit this list
        /// directly.
        /// </summary>
        List<CPLink> _backLinks;

        public CPNode(CBNNode clone)
        {
            Assigned = false;
            // clona el nodo haciendo referencia a los objetos iniciales
            _trip = clone.Trip;
            // _node stays null and both depot flags stay false here, so Node and Time take the
            // trip branches for nodes built by this constructor.
            _node = null;
            _isTripStart = clone.IsStart;
            _isDepotExit = false;
            _isDepotEntry = false;

            _links = new List<CPLink>();
            _backLinks = new List<CPLink>();
            _availableLinks = new List<CPLink>();

            // A new list is made, so removing depots here does not change the CBNNode's list,
            // although the depot objects are shared.
            FeasibleDepots = new List<CBNDepot>(clone.FeasibleDepots);

            // A depot key appears only when a link carrying that depot is added, and removals
            // empty those lists without deleting keys.
            AvailableLinksPerDepot = new Dictionary<CBNDepot, List<CPLink>>();
            AvailableBackLinksPerDepot = new Dictionary<CBNDepot, List<CPLink>>();
        }

        /// <summary>
        /// Set by CPStateTransition when a chosen link touches this node and cleared on rollback.
        /// </summary>
        public bool Assigned
        {
            get;
            set;
        }

        public int tempIndex
        {
            get;
            set;
        }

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

        public CPNode OtherNode
        {
            get;
            set;
        }

        /// <summary>
        /// Depot starts report double.MaxValue and depot ends report 0, while trip nodes report the
        /// trip's start or end time.
        /// </summary>
        public double Time
        {
            get
            {
                if (IsDepot)
                {
                    if (IsStart)
                    {
                        return double.MaxValue;
                    }
                    return 0;
                }
                else if (_isTripStart)
                {
                    return _trip.StartTime;
                }
                else
                {
                    return _trip.EndTime;
                }
            }
        }

        /// <summary>
        /// obtiene el viaje del nodo.
        /// </summary>
        public VDATrip Trip
        {
            get
            {
                return _trip;
            }
        }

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

        /// <summary>
        /// Not set in this class, so it is null until a caller assigns it; CPStateTransition reads
        /// it when pruning and choosing links.
        /// </summary>
        public List<CBNDepot> LinkedDepots
        {
            get;
            set;
        }

        public List<CBNDepot> FeasibleDepots
        {
            get
            {
                return _feasibleDepots;
            }
            set
            {
                _feasibleDepots = value;
            }
        }

        /// <summary>
        /// Returns _availableLinks, the outgoing links still open, rather than the full _links
        /// list.
        /// </summary>
        public List<CPLink> Links
        {
            get
            {
                if (_links == null)
                {
                    return new List<CPLink>();
                }
                return _availableLinks;
            }
        }

        public List<CPLink> BackLinks
        {
            get
            {
                if (_backLinks == null)
                {
                    return new List<CPLink>();
                }
                return _backLinks;
            }
        }

        public List<CPLink> AvailableLinks
        {
            get;
            set;
        }

        public List<CPLink> AvailableBackLinks
        {
            get;
            set;
        }

        public Dictionary<CBNDepot, List<CPLink>> AvailableBackLinksPerDepot
        {
            get;
            set;
        }

        public Dictionary<CBNDepot, List<CPLink>> AvailableLinksPerDepot
        {
            get;
            set;
        }

        /// <summary>
        /// Start nodes look for an incoming link from tempNode, and end nodes look for an available
        /// outgoing link to it, so links fully removed by depot pruning no longer count.
        /// </summary>
        internal bool IsLinkedTo(CPNode tempNode)
        {
            if (IsStart)
            {
                CPLink link = BackLinks.Find(m => m.Parent == tempNode);
                return link != null;
            }
            else
            {
                CPLink link = Links.Find(m => m.Direction == tempNode);
                return link != null;
            }
        }

        internal void LinkToTrip(CPNode tempNode, double tripTime, double waitTime, List<CBNDepot> list)
        {
            List<CBNDepot> linkedDepots;

            CPLink nLink = null;
            // Keeps only the depots in list that are also feasible here, in list's order; if none
            // match, the link is still created with an empty depot list and enters no per-depot
            // index.
            linkedDepots = list.FindAll(m => FeasibleDepots.Contains(m));

            nLink = new CPLink(this, tempNode, tripTime, waitTime, linkedDepots);
            AddLink(nLink);
            tempNode.AddBackLink(nLink);

            // Rebuilds the available list from every link added so far, which discards any earlier
            // removals, so all linking should finish before pruning starts.
            _availableLinks = new List<CPLink>(_links);

        }

        private void AddLink(CPLink nLink)
        {
            _links.Add(nLink);

            

            // Indexes the link under each of its depots, creating the list the first time a depot
            // is seen.
            foreach (CBNDepot depot in nLink.Depots)
            {
                if (AvailableLinksPerDepot.ContainsKey(depot))
                {
                    AvailableLinksPerDepot[depot].Add(nLink);
                }
                else
                {
                    List<CPLink> availLink = new List<CPLink>();
                    availLink.Add(nLink);
                    AvailableLinksPerDepot.Add(depot, availLink);
                }
            }
        }

        private void AddBackLink(CPLink nLink)
        {
            BackLinks.Add(nLink);
            foreach (CBNDepot depot in nLink.Depots)
            {
                if (AvailableBackLinksPerDepot.ContainsKey(depot))
                {
                    AvailableBackLinksPerDepot[depot].Add(nLink);
                }
                else
                {
                    List<CPLink> availLink = new List<CPLink>();
                    availLink.Add(nLink);
                    AvailableBackLinksPerDepot.Add(depot, availLink);
                }
            }
        }

        /// <summary>
        /// The same CPLink object sits in tempNode's BackLinks, so taking the depot off it changes
        /// the incoming view there as well.
        /// </summary>
        internal void RemoveLinkDepot(CPNode tempNode, CBNDepot dep)
        {
            // remueve el arco del nodo hasta tempNode
            CPLink link = Links.Find(m => m.Direction == tempNode);
            if (link == null)
            {
                return;
            }            
            // remueve el arco de la lista de arcos
            link.Depots.Remove(dep);
            // si la lista de arcos está vacía se remueve el arco por completo
            if (link.Depots.Count == 0)
            {
                // Only a link with no depots left leaves the available list; a link with other
                // depots stays selectable for them.
                Links.Remove(link);
            }

            // The link leaves this depot's index even when other depots remain; dep must already
            // be a key here, or the indexer throws KeyNotFoundException.
            AvailableLinksPerDepot[dep].Remove(link);
        }

        internal List<CBNDepot> GetDepotLinksTo(CPNode tempNode)
        {
            CPLink link = Links.Find(m => m.Direction == tempNode);
            if (link == null)
            {
                return new List<CBNDepot>();
            }
            return link.Depots;
        }

        internal void RemoveBackLinkDepot(CPNode newNode, CBNDepot dep)
        {
            // remueve el arco del nodo hasta tempNode
            CPLink link = BackLinks.Find(m => m.Parent == newNode);
            if (link == null)
            {
                return;
            }
            // remueve el arco de la lista de arcos
            link.Depots.Remove(dep);
            // si la lista de arcos está vacía se remueve el arco por completo
            if (link.Depots.Count == 0)
            {
                // The link is dropped from _backLinks itself, since incoming links have no
                // separate available list.
                _backLinks.Remove(link);
            }
            AvailableBackLinksPerDepot[dep].Remove(link);
        }

        internal CPLink GetLinkTo(CPNode tempNode)
        {
            return Links.Find(m => m.Direction == tempNode);
        }

        /// <summary>
        /// Undoes RemoveLinkDepot; each check skips work already done, so repeating the call
        /// changes nothing. The depot key must exist, which holds for any depot removed earlier
        /// because removal keeps keys.
        /// </summary>
        internal void AddLinkDepot(CPLink link, CBNDepot depot)
        {
            if (!link.Depots.Contains(depot))
            {
                link.Depots.Add(depot);
            }

            if (!Links.Contains(link))
            {
                Links.Add(link);
            }

            if (!AvailableLinksPerDepot[depot].Contains(link))
            {
                AvailableLinksPerDepot[depot].Add(link);
            }
        }

        internal void AddBackLinkDepot(CPLink link, CBNDepot depot)
        {
            if (!link.Depots.Contains(depot))
            {
                link.Depots.Add(depot);
            }

            if (!BackLinks.Contains(link))
            {
                BackLinks.Add(link);
            }

            if (!AvailableBackLinksPerDepot[depot].Contains(link))
            {
                AvailableBackLinksPerDepot[depot].Add(link);
            }
        }

        /// <summary>
        /// Depot nodes print their node name followed by d, and trip nodes print the trip; one
        /// quote marks a start and two quotes mark an end.
        /// </summary>
        public override string ToString()
        {
            string str = "";

            if (IsDepot)
            {
                str += Node.Name + "d";
            }
            else
            {
                str += Trip;
            }

            if (IsStart)
            {
                str += "'";
            }
            else
            {
                str += "''";
            }

            return str;
        }
    }
}
