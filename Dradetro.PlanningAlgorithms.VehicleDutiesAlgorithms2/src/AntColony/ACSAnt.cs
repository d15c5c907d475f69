/*
 * Builds one ant's route through a CBN graph by walking from node to node, picking each next link
 * with a caller-supplied selector and pruning links that can no longer be used. The caller sets
 * DepotCount, NoLinkGraph and LinkSelector, then sets FirstNode to place the ant. It may call
 * SolveUnlinked to fix the mandatory links, then steps with AssignNext until IsCompleteAssignment
 * reports the route closed. All methods share the available-link lists of the cloned graph, the
 * _inSolution map, the current node and depot, and the growing link list. Pruning cascades:
 * removing a link can empty a node's per-depot lists, which leads RemoveUselessDepotLinks to
 * remove more links through RemoveLinkAuxiliar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.AntColony
{
    /// <summary>
    /// Class that contains the variables and functions needed for one ant.
    /// </summary>
    class ACSAnt
    {

        /// <summary>
        /// Picks one element from a candidate list; AssignNext passes the current node's allowed
        /// links and moves along the link it returns.
        /// </summary>
        public delegate T Selector<T>(List<T> t);
        Random _rnd = new Random();
        Selector<CBNLink> _selector;
        CBNGraph _graph;
        CBNDepot _firstNode;
        int _depotCount;
        UnlinkedGraph _unlinkedGraph;
		/// <summary>
		/// Running totals of time spent in AssignNext and in the two halves of the four-argument
		/// RemoveLinkAuxiliar; they are only ever increased.
		/// </summary>
		TimeSpan _assigningTime = TimeSpan.Zero;
		TimeSpan _removeLinksTime = TimeSpan.Zero;
		TimeSpan _removeOtherLinksTime = TimeSpan.Zero;

        /// <summary>
        /// Live view of the cloned graph's node list; RemoveLinksToActual shrinks it as nodes are
        /// visited, and IsCompleteAssignment compares its count with _depotCount.
        /// </summary>
        private List<CBNNode> _nodes { get { return _graph.Nodes; } set { _graph.Nodes = value; } }

        public ACSAnt(CBNGraph graph)
        {
            // Every node starts mapped to null, meaning not yet reached; the pruning checks index
            // _inSolution by node, so each node needs a key here.
            _graph = graph.Clone();
            _inSolution = new Dictionary<CBNNode, CBNDepot>();
            foreach (var node in _graph.Nodes)
            {
                _inSolution.Add(node, null);
            }
            _solution = new List<CBNLink>();
        }

        public int DepotCount
        {
            set
            {
                _depotCount = value;
            }
        }

        public CBNDepot FirstNode
        {
            get { return _firstNode; }
            // Places the ant on one link leaving the given depot's arrival node. Links whose
            // target has no links for the link's depot are dropped first, then one remaining link
            // is chosen at random. The ant starts at that link's target, and FirstNode, _depot and
            // the target's _inSolution entry are set from the chosen link's depot, not from value.
            // If no link survives, RandomPick throws.
            set
            {
                // possible not the last node, so it should be dropped now if it has no available links since it is irredeemable
                CBNNode node = value.ArrivalNode;
                // A copy is iterated because matching links are removed from node.AvailableLinks
                // inside the loop.
                List<CBNLink> links = new List<CBNLink>(node.AvailableLinks);
				foreach (var link in links)
                {
                    CBNNode start = link.Direction;
                    CBNDepot depot = link.Depot;
					List<CBNLink> subLinks = start.AvailableLinksPerDepot[depot];
					// A target with no outgoing links for this depot is a dead end, so the link
					// leaves all four lists that hold it: outgoing and incoming, total and per
					// depot.
					if (subLinks.Count == 0)
					{
						node.AvailableLinks.Remove(link);
						link.Direction.AvailableBackLinks.Remove(link);
						link.Direction.AvailableBackLinksPerDepot[link.Depot].Remove(link);
                        node.AvailableLinksPerDepot[link.Depot].Remove(link);
                    }
                }

                CBNLink random = RandomPick(node.AvailableLinks);
                _actualNode = random.Direction;
                _firstNode = random.Depot;
                _inSolution[_actualNode] = _firstNode;
                _depot = _firstNode;
            }
        }

        public UnlinkedGraph NoLinkGraph
        {
            set
            {
                _unlinkedGraph = value;
            }
        }

        public Selector<CBNLink> LinkSelector
        {
            set
            {
                _selector = value;
            }
        }

        public List<CBNLink> Solution
        {
            get
            {
                return _solution;
            }
        }

        public List<CPLink> MandatorySolution
        {
          get
          { 
            return _unlinkedToUpdate;
          }
        }

        /// <summary>
        /// The search runs only when the remaining node count equals _depotCount. It looks for a
        /// link from the current node to the first depot's exit node inside that depot's
        /// subnetwork. A found link is appended to the solution, so a true result has already
        /// recorded the closing step; false leaves everything unchanged.
        /// </summary>
        internal bool IsCompleteAssignment()
        {
            if (_nodes.Count == _depotCount)
            {
                foreach (var link in _actualNode.Links)
                {
                    if (link.Direction == _firstNode.ExitNode &&
                        link.InSubNetwork(_firstNode))
                    {
                        _solution.Add(link);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// At a start depot the ant may take a link of any depot, which is how a new depot is
        /// chosen; elsewhere it is held to the links of the current _depot.
        /// </summary>
        private List<CBNLink> GetAllowedLinks()
        {
            if (_actualNode.IsDepot && _actualNode.IsStart)
            {
                return _actualNode.AvailableLinks;
            }
            else
            {
                return _actualNode.AvailableLinksPerDepot[_depot];
            }
        }

        /// <summary>
        /// Next() is non-negative, so the modulo keeps the index in range; for example, Next()
        /// returning 17 with 5 items gives index 2. An empty list throws on the division by zero.
        /// </summary>
        private T RandomPick<T>(List<T> list)
        {
            return list[_rnd.Next() % list.Count];
        }

        List<CBNLink> _mandatoryLinks;
        /// <summary>
        /// Maps each node to the depot of the link that reached it, or null while unreached;
        /// pruning leaves reached nodes alone.
        /// </summary>
        Dictionary<CBNNode, CBNDepot> _inSolution;
        CBNNode _actualNode;
        CBNDepot _depot;
        List<CBNLink> _solution;
        /// <summary>
        /// Set by SolveUnlinked and exposed as MandatorySolution; null until SolveUnlinked runs.
        /// </summary>
        List<CPLink> _unlinkedToUpdate;

        /// <summary>
        /// Needs NoLinkGraph set. Removes every other link that leaves a mandatory link's parent
        /// for a different node, and every link that enters its target from a different parent. The
        /// pair can then only be joined by links between those two nodes. Each removal also updates
        /// the per-depot lists and may cascade.
        /// </summary>
        internal void SolveUnlinked()
        {
            _mandatoryLinks = _unlinkedGraph.SolveMandatoryLinks();
            _unlinkedToUpdate = _unlinkedGraph.Solution;
            foreach (CBNLink link in _mandatoryLinks)
            {
                var links = new List<CBNLink>(link.Parent.AvailableLinks);
                foreach (var available in links)
                {
                    if (available.Direction != link.Direction)
                    {
                        available.Parent.AvailableLinks.Remove(available);
                        available.Direction.AvailableBackLinks.Remove(available);
                        RemoveLinkAuxiliar(available);
                    }
                }

                links = new List<CBNLink>(link.Direction.AvailableBackLinks);
                foreach (var available in links)
                {
                    if (available.Parent != link.Parent)
                    {
                        available.Parent.AvailableLinks.Remove(available);
                        available.Direction.AvailableBackLinks.Remove(available);
                        RemoveLinkAuxiliar(available);
                    }
                }
            }
        }

        /// <summary>
        /// Clears, for one depot, the links entering start, the links leaving end and the links
        /// leaving start. Each link is removed from both ends' total lists and then passed on to
        /// update the per-depot lists. The live per-depot list is handed down so it is emptied in
        /// place while its copy drives the loop.
        /// </summary>
        private void RemoveUselessDepotLinks(CBNNode start, CBNNode end, CBNDepot depot)
        {
            var links = start.AvailableBackLinksPerDepot[depot];
            var internalLinks = new List<CBNLink>(links);
            foreach (var link in internalLinks)
            {
                link.Parent.AvailableLinks.Remove(link);
                link.Direction.AvailableBackLinks.Remove(link);
                RemoveLinkAuxiliar(link, links, false);
            }

            links = end.AvailableLinksPerDepot[depot];
            internalLinks = new List<CBNLink>(links);
            foreach (var link in internalLinks)
            {
                link.Parent.AvailableLinks.Remove(link);
                link.Direction.AvailableBackLinks.Remove(link);
                RemoveLinkAuxiliar(link, links, true);
            }

            links = start.AvailableLinksPerDepot[depot];
            internalLinks = new List<CBNLink>(links);
            foreach (var link in internalLinks)
            {
                link.Parent.AvailableLinks.Remove(link);
                link.Direction.AvailableBackLinks.Remove(link);
                RemoveLinkAuxiliar(link, links, true);
            }
        }

        /// <summary>
        /// With isLinks true, inputLinks is the parent's outgoing per-depot list and the target's
        /// incoming list is looked up. With false, inputLinks is the target's incoming list and the
        /// parent's outgoing list is looked up.
        /// </summary>
        private void RemoveLinkAuxiliar(CBNLink link, List<CBNLink> inputLinks, bool isLinks)
        {
            List<CBNLink> inputBackLinks;
            List<CBNLink> otherLinks;
            if (isLinks)
            {
                inputBackLinks = link.Direction.AvailableBackLinksPerDepot[link.Depot];
                RemoveLinkAuxiliar(link, new List<CBNNode>(), inputBackLinks, inputLinks);
            }
            else
            {
                otherLinks = link.Parent.AvailableLinksPerDepot[link.Depot];
                RemoveLinkAuxiliar(link, new List<CBNNode>(), inputLinks, otherLinks);
            }
        }

        /// <summary>
        /// Looks up both per-depot lists from the link's own depot, for callers that have already
        /// removed it from the total lists.
        /// </summary>
        private void RemoveLinkAuxiliar(CBNLink link)
        {
            List<CBNLink> inputBackLinks = link.Direction.AvailableBackLinksPerDepot[link.Depot];
            List<CBNLink> inputLinks = link.Parent.AvailableLinksPerDepot[link.Depot];

            RemoveLinkAuxiliar(link, new List<CBNNode>(), inputBackLinks, inputLinks);
        }

        /// <summary>
        /// Removes the link from the parent's outgoing per-depot list, then from the target's
        /// incoming one, checking after each whether a node has none left. An emptied parent that
        /// is not a start, depot or reached node is pruned together with the parent of its first
        /// available back link. An emptied non-depot, unreached target is pruned together with the
        /// target of its first available link. Both indexes need such a link to exist.
        /// </summary>
        private void RemoveLinkAuxiliar(CBNLink link, List<CBNNode> beingRemoved, List<CBNLink> inputBackLinks, List<CBNLink> inputLinks)
        {
            CBNNode parent = link.Parent;
            CBNNode direction = link.Direction;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            var linksToDelete = inputLinks;
            linksToDelete.Remove(link);
            _removeLinksTime += stopwatch.Elapsed;
            stopwatch.Reset();
            stopwatch.Start();
            if (linksToDelete.Count == 0 && !parent.IsStart && !parent.IsDepot && _inSolution[parent] == null)
            {
                if (beingRemoved.Count == 0 || !(beingRemoved.Contains(parent)))
                {
                    var me = new List<CBNNode>(beingRemoved);
                    me.Add(parent.AvailableBackLinks[0].Parent);
                    me.Add(parent);
                    RemoveUselessDepotLinks(parent.AvailableBackLinks[0].Parent, parent, link.Depot);
                }
            }
            _removeOtherLinksTime += stopwatch.Elapsed;
            stopwatch.Reset();

            stopwatch.Start();
            linksToDelete = inputBackLinks;
            linksToDelete.Remove(link);
            _removeLinksTime += stopwatch.Elapsed;
            stopwatch.Reset();
            stopwatch.Start();
            if (linksToDelete.Count == 0 && !parent.IsStart && !parent.IsDepot && _inSolution[direction] == null)
            {
                if (beingRemoved.Count == 0 || !(beingRemoved.Contains(parent)))
                {
                    if (!direction.IsDepot)
                    {
                        var me = new List<CBNNode>(beingRemoved);
                        me.Add(direction);
                        me.Add(direction.AvailableLinks[0].Direction);
                        RemoveUselessDepotLinks(direction, direction.AvailableLinks[0].Direction, link.Depot);
                    }
                }
            }
            _removeOtherLinksTime += stopwatch.Elapsed;
            stopwatch.Stop();
        }

        /// <summary>
        /// Only the parent's outgoing per-depot list is updated here; the target's per-depot
        /// incoming list is left as it is.
        /// </summary>
        private void RemoveFromActualAuxiliar(CBNLink link)
        {
            var inputLinks = link.Parent.AvailableLinksPerDepot[link.Depot];
            RemoveFromActualAuxiliar(link, new List<CBNNode>(), inputLinks);
        }

        /// <summary>
        /// Applies the parent rule of the four-argument RemoveLinkAuxiliar: an emptied parent that
        /// is not a start, depot or reached node is pruned along with its first available
        /// predecessor.
        /// </summary>
        private void RemoveFromActualAuxiliar(CBNLink link, List<CBNNode> beingRemoved, List<CBNLink> inputLinks)
        {
            var linksToDelete = inputLinks;
            linksToDelete.Remove(link);

            CBNNode parent = link.Parent;
            if (linksToDelete.Count == 0 && !parent.IsStart && !parent.IsDepot && _inSolution[parent] == null)
            {
                if (beingRemoved.Count == 0 || !(beingRemoved.Contains(parent)))
                {
                    var me = new List<CBNNode>(beingRemoved);
                    me.Add(parent.AvailableBackLinks[0].Parent);
                    me.Add(parent);
                    RemoveUselessDepotLinks(parent.AvailableBackLinks[0].Parent, parent, link.Depot);
                }
            }
        }

        /// <summary>
        /// Needs FirstNode and LinkSelector set. A plain node is first closed to further entry,
        /// while a start depot instead drops links into dead-end targets. Throws if the node has no
        /// available links. Otherwise the selector picks an allowed link, _depot switches when
        /// leaving a start depot, and the ant moves to the link's target and records it.
        /// </summary>
        internal void AssignNext()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            if (!_actualNode.IsDepot)
            {
                RemoveLinksToActual();
            }
            else if (_actualNode.IsStart)
            {
                var links = new List<CBNLink>(_actualNode.AvailableLinks);
                foreach (var link in links)
                {
                    CBNNode start = link.Direction;
                    CBNDepot depot = link.Depot;
                    var subLinks = start.AvailableLinksPerDepot[depot];
                    if (subLinks.Count == 0)
                    {
                        _actualNode.AvailableLinks.Remove(link);
                        link.Direction.AvailableBackLinks.Remove(link);
                        link.Direction.AvailableBackLinksPerDepot[link.Depot].Remove(link);
                        _actualNode.AvailableLinksPerDepot[link.Depot].Remove(link);
                    }
                }
            }

            stopwatch.Stop();
            stopwatch = new Stopwatch();
            stopwatch.Start();
            if (_actualNode.AvailableLinks.Count == 0)
            {
                throw new Exception();
            }

            List<CBNLink> allowedLinks = GetAllowedLinks();

            CBNLink selectedLink = _selector(allowedLinks);

            if (_actualNode.IsDepot && _actualNode.IsStart)
            {
                _depot = selectedLink.Depot;
            }
            _actualNode = selectedLink.Direction;
            _inSolution[_actualNode] = selectedLink.Depot;
            _solution.Add(selectedLink);

            _assigningTime += stopwatch.Elapsed;
            stopwatch.Stop();
        }

        /// <summary>
        /// Removes each available link into the current node whose parent is unreached or a depot,
        /// so no later step can enter it again. At a start node the parent's per-depot list is
        /// updated too and may cascade. Removing the node from the graph's list is what lowers
        /// IsCompleteAssignment's count.
        /// </summary>
        private void RemoveLinksToActual()
        {
            var links = new List<CBNLink>(_actualNode.AvailableBackLinks);
            foreach (var link in links)
            {
                if (_inSolution[link.Parent] == null || link.Parent.IsDepot)
                {
                    link.Parent.AvailableLinks.Remove(link);
                    link.Direction.AvailableBackLinks.Remove(link);
                    if (_actualNode.IsStart)
                    {
                        RemoveFromActualAuxiliar(link);
                    }
                }
            }
            links.Clear();
            _nodes.Remove(_actualNode);
        }
    }
}
