/*
 * Builds a directed graph for assigning trips to vehicles and depots from a VDAData instance, then
 * offers the operations that search it and turn a chosen set of links back into vehicle duties.
 * Each depot place gets two nodes and one CBNDepot per vehicle type. Each trip gets a start node
 * and an end node joined by a trip link. The constructor runs a fixed pipeline: node creation
 * fills the endpoint sets that best-path search needs, and existing duties are linked before
 * candidate links so nodes they mark are skipped. Candidate links are then pruned to depots usable
 * on both sides of each trip, and the remaining links are stored in available-link dictionaries
 * that the nodes share by reference and that Clone copies for independent runs. CreateDuties walks
 * an ordered list of chosen links, creating empty and rest trips and writing duties back into the
 * data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    
    /// <summary>
    /// A trip appears as a start node whose first outgoing link leads to its end node. Candidate
    /// links run from nodes whose IsStart is false to nodes whose IsStart is true, so a duty
    /// alternates trip links and connection links between depot nodes.
    /// </summary>
    internal class CBNGraph
    {
        /// <summary>
        /// All graph nodes: depot node pairs first, then trip node pairs. VerifyUnveasible and
        /// RemoveUselessLinks remove depot nodes from this list; CreateLinks and
        /// CreateVehicleDutyLinks search it linearly.
        /// </summary>
        private List<CBNNode> _nodes;
        private VDAData _data;
        /// <summary>
        /// One entry per depot place and vehicle type; all entries for the same place share the
        /// same two CBNNode objects, so the list holds more entries than there are depot node
        /// pairs.
        /// </summary>
        private List<CBNDepot> _depots = new List<CBNDepot>();
        /// <summary>
        /// Places where an empty movement may begin: every depot place and every trip's end place.
        /// The first best-path level only accepts paths that start here.
        /// </summary>
        private HashSet<VDANode> _fromNodes;
        /// <summary>
        /// Places where an empty movement may finish: every depot place and every trip's start
        /// place; every path level checks the path end against this set.
        /// </summary>
        private HashSet<VDANode> _toNodes;
        /// <summary>
        /// For each (from place, to place) pair, the chain of empty paths with the smallest summed
        /// Duration found within PathDepth hops; TimeToLink and TimeToLinkToRest evaluate it
        /// against actual departure times.
        /// </summary>
        private Dictionary<KeyValuePair<VDANode,VDANode>, List<VDAPath>> _bestPath;
        /// <summary>
        /// Set to true by CreateVehicleDutyLinks only when the number of nodes marked
        /// IsAssignedInDuty equals the number of nodes in the graph.
        /// </summary>
        public bool isComplete = false;

        /// <summary>
        /// Number of distinct nodes marked IsAssignedInDuty; each node is counted only on its first
        /// marking.
        /// </summary>
        private int _assignedCounter;
        public Dictionary<CBNNode, CBNNode> subToMajor;
        /// <summary>
        /// These four maps are filled by RemoveUselessLinks and left null before that; the per-node
        /// lists are the same objects the nodes reference through their Available properties.
        /// </summary>
        private Dictionary<CBNNode, List<CBNLink>> _availableLinks = null;
        private Dictionary<CBNNode, List<CBNLink>> _availableBackLinks = null;
        private Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>> _availableLinksPerDepot = null;
        private Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>> _availableBackLinksPerDepot = null;

        /// <summary>
        /// Used by Clone, which assigns every field it needs afterwards; all maps and lists except
        /// _depots stay null here.
        /// </summary>
        public CBNGraph()
        {
        }

        public CBNGraph(VDAData data)
        {
            _data = data;

            _nodes = new List<CBNNode>();

            _toNodes = new HashSet<VDANode>();
            _fromNodes = new HashSet<VDANode>();

            _bestPath = new Dictionary<KeyValuePair<VDANode, VDANode>, List<VDAPath>>();
            isComplete = false;
           _assignedCounter = 0;
            // These penalty fields are static, so constructing any graph changes the penalties
            // used by links of every existing graph.
            CBNLink.emptyTravelPenalty = Convert.ToDouble(data.Parameters.EmptyTravelPenalty);
            CBNLink.waitingTimePenalty = Convert.ToDouble(data.Parameters.WaitingTimePenalty);
            CBNLink.lineChangePenalty = Convert.ToDouble(data.Parameters.LineChangePenalty);
            CBNLink.dutyCost = Convert.ToDouble(data.Parameters.DutyCost);
            CPLink.emptyTravelPenalty = Convert.ToDouble(data.Parameters.EmptyTravelPenalty);
            CPLink.waitingTimePenalty = Convert.ToDouble(data.Parameters.WaitingTimePenalty);
            CPLink.dutyCost = Convert.ToDouble(data.Parameters.DutyCost);

            // Depot nodes must exist before trip nodes, because trip nodes receive the full
            // _depots list at construction.
            CreateDepotNodes(data);
            CreateTripNodes(data);
            // Duty links must be created before CreateLinks, which skips every node these calls
            // mark as assigned.
            CreateVehicleDutyLinks();           
            // Best paths need _fromNodes and _toNodes, which the two node-creation steps fill.
            CreateBestPath();
            CreateLinks();
            // Pruning needs all candidate links in place; VerifyUnveasible then checks the pruned
            // result.
            RemoveUselessLinks();
            VerifyUnveasible();
        }

        /// <summary>
        /// A node with no incoming or no outgoing links cannot lie on a duty. For a trip node this
        /// aborts generation with a GenerationException naming the trip. For a depot node, the
        /// matching depot entry is dropped and both of its nodes are queued for removal.
        /// </summary>
        private void VerifyUnveasible()
        {
            List<CBNNode> toBeRemoved = new List<CBNNode>();
            foreach (CBNNode node in _nodes)
            {
                if (node.BackLinks.Count == 0 || node.Links.Count == 0)
                {
                    if (node.Trip != null)
                    {
                        ThrowGenerationException(node);
                    }
                    else
                    {
                        // Find returns only the first entry whose node pair contains this node,
                        // and each call removes only that entry.
                        CBNDepot depot = _depots.Find(m => m.ArrivalNode == node || m.ExitNode == node);
                        // No entry matches when the depot entries for this node are already gone,
                        // so there is nothing left to remove.
                        if (depot == null) continue;
                        toBeRemoved.Add(depot.ExitNode);
                        toBeRemoved.Add(depot.ArrivalNode);
                        _depots.Remove(depot);
                    }
                }
            }

            // Removal happens after the loop because changing _nodes while enumerating it would
            // throw InvalidOperationException.
            foreach (CBNNode node in toBeRemoved)
            {
                _nodes.Remove(node);
            }
        }

        /// <summary>
        /// Level one holds single empty paths; each further round extends every stored chain by one
        /// path, and a pair keeps whichever chain has the lower summed Duration. For example, with
        /// depth 2, a direct A→C of 30 is replaced by A→B (10) plus B→C (15), totalling 25. A depth
        /// of 1 or less keeps only direct paths.
        /// </summary>
        private void CreateBestPath()
        {
            int depth = _data.PathDepth;

            _bestPath = FindBestPath(true);

            for (int i = 1; i < depth; i++)
            {
                Dictionary<KeyValuePair<VDANode, VDANode>, List<VDAPath>> newDic = FindBestPath(false);

                foreach (KeyValuePair<VDANode, VDANode> oKey in newDic.Keys)
                {
                    if (!_bestPath.ContainsKey(oKey))
                    {
                        _bestPath.Add(oKey, newDic[oKey]);
                    }
                    else
                    {
                        // The comparison uses the static Duration of each path, not the
                        // time-dependent GetDuration used later when links are timed.
                        double costPath1 = 0;
                        foreach (VDAPath oPath in _bestPath[oKey])
                        {
                            costPath1 += oPath.Duration;
                        }

                        double costPath2 = 0;
                        foreach (VDAPath oPath in newDic[oKey])
                        {
                            costPath2 += oPath.Duration;
                        }

                        if (costPath2 < costPath1)
                            _bestPath[oKey] = newDic[oKey];

                    }
                }
            }
        }

        /// <summary>
        /// On the first call, each empty path between a from place and a to place competes for its
        /// pair, and the shortest single path wins. On later calls, each empty path is appended to
        /// every stored chain that ends where the path starts. Non-empty paths are ignored in both
        /// modes.
        /// </summary>
        private Dictionary<KeyValuePair<VDANode, VDANode>, List<VDAPath>> FindBestPath(bool isFirst)
        {
            Dictionary<KeyValuePair<VDANode, VDANode>, List<VDAPath>> newPaths = new Dictionary<KeyValuePair<VDANode, VDANode>, List<VDAPath>>();

            foreach (VDAPath oFirstPath in _data.Paths)
            {
                if (oFirstPath.IsEmpty)
                {
                    if (isFirst)
                    {
                        if (_fromNodes.Contains(oFirstPath.StartNode) && _toNodes.Contains(oFirstPath.EndNode))
                        {
                            KeyValuePair<VDANode, VDANode> newKey = new KeyValuePair<VDANode, VDANode>(oFirstPath.StartNode, oFirstPath.EndNode);
                            // An existing entry for this key means start and end already differ,
                            // so only a strictly shorter single path replaces it.
                            if (newPaths.Keys.Contains(newKey))
                            {
                                double oldCost = 0;
                                foreach (VDAPath oldPath in newPaths[newKey])
                                {
                                    oldCost += oldPath.Duration;
                                }

                                if (oFirstPath.Duration < oldCost)
                                {
                                    List<VDAPath> oList = new List<VDAPath>();
                                    oList.Add(oFirstPath);
                                    newPaths[newKey] = oList;
                                }

                            }
                            else
                            {
                                // A path that starts and ends at the same place is never stored as
                                // a new pair.
                                if (oFirstPath.StartNode != oFirstPath.EndNode)
                                {
                                    List<VDAPath> oList = new List<VDAPath>();
                                    oList.Add(oFirstPath);
                                    newPaths.Add(newKey, oList);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Matches stored chains whose destination (the key's Value) equals this
                        // path's start, so the path can extend them by one hop.
                        List<KeyValuePair<VDANode, VDANode>> keys = _bestPath.Keys.ToList();
                        List<KeyValuePair<VDANode, VDANode>> oItens = keys.FindAll(m => m.Value == oFirstPath.StartNode);
                        foreach (KeyValuePair<VDANode, VDANode> keyValuePair in oItens)
                        {
                            // The chain's origin already passed the from-place check, so only the
                            // new end is checked. The end must also differ from the origin, which
                            // stops a chain from looping back.
                            if (_toNodes.Contains(oFirstPath.EndNode) && keyValuePair.Key != oFirstPath.EndNode)
                            {
                                KeyValuePair<VDANode, VDANode> newKey = new KeyValuePair<VDANode, VDANode>(keyValuePair.Key, oFirstPath.EndNode);
                                if (newPaths.Keys.Contains(newKey))
                                {
                                    double oldCost = 0;
                                    foreach (VDAPath oldPath in newPaths[newKey])
                                    {
                                        oldCost += oldPath.Duration;
                                    }
                                    double newCost = 0;
                                    foreach (VDAPath oldPath in _bestPath[keyValuePair])
                                    {
                                        newCost += oldPath.Duration;
                                    }
                                    // Candidate cost is the stored chain's summed Duration plus
                                    // this path's Duration; it replaces the pair's current entry
                                    // only when strictly lower.
                                    newCost = newCost + oFirstPath.Duration;

                                    if (newCost < oldCost)
                                    {
                                        // The chain is copied before appending so the list stored
                                        // in _bestPath is not changed.
                                        List<VDAPath> oList = new List<VDAPath>(_bestPath[keyValuePair]);
                                        oList.Add(oFirstPath);
                                        newPaths[newKey] = oList;
                                    }
                                }
                                else
                                {
                                    List<VDAPath> oList = new List<VDAPath>(_bestPath[keyValuePair]);
                                    oList.Add(oFirstPath);
                                    newPaths.Add(newKey, oList);
                                }
                            }
                        }
                    }
                }
            }
            return newPaths;
        }

        /// <summary>
        /// For every trip, keeps only links whose depot can serve both the trip's incoming side and
        /// its outgoing side, cascading removals to neighbouring trips. It then publishes each
        /// node's link lists and per-depot splits, and drops from _nodes any depot pair whose node
        /// has no outgoing links.
        /// </summary>
        private void RemoveUselessLinks()
        {
            _availableLinks = new Dictionary<CBNNode, List<CBNLink>>();
            _availableBackLinks = new Dictionary<CBNNode, List<CBNLink>>();
            _availableBackLinksPerDepot = new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>();
            _availableLinksPerDepot = new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>();
            Stopwatch timer = new Stopwatch();
            timer.Start();

            foreach (CBNNode start in _nodes)
            {
                // Each trip is processed exactly once, through its start node; depot nodes and end
                // nodes are skipped.
                if (start.IsDepot || !start.IsStart) continue; //Impossível gerar viagens do início para o fim ou com os dois se ando depósitos
                try
                {
                    // The first outgoing link of a trip start node is the trip link, so its
                    // Direction is the trip's end node. Any exception here, such as a start node
                    // without links, is reported as a GenerationException for that trip.
                    CBNNode end = start.Links[0].Direction;

                    List<CBNDepot> availableDepots = UsefulDepots(start, end);
                    // Null means the two sides reach the same number of distinct depots, so
                    // nothing is pruned for this trip.
                    if (availableDepots == null) continue;
                    RemoveUselessDepotLinks(start, end, availableDepots);
                }
                catch (Exception)
                {
                    ThrowGenerationException(start);
                }

            }

            foreach (CBNNode node in _nodes)
            {
                // The node's own Links and BackLinks lists are stored by reference, not copied, so
                // later edits to either are visible through both.
                _availableLinks.Add(node, node.Links);
                node.AvailableLinks = _availableLinks[node];
                _availableBackLinks.Add(node, node.BackLinks);
                node.AvailableBackLinks = _availableBackLinks[node];

                Dictionary<CBNDepot, List<CBNLink>> dicBackAvailable = new Dictionary<CBNDepot, List<CBNLink>>();
                Dictionary<CBNDepot, List<CBNLink>> dicAvailable = new Dictionary<CBNDepot, List<CBNLink>>();
                foreach (CBNDepot dep in _depots)
                {
                    // FindAll returns new lists, so the per-depot splits reflect the links as they
                    // are at this moment only.
                    dicAvailable.Add(dep, _availableLinks[node].FindAll(m => m.Depot == dep));
                    dicBackAvailable.Add(dep, _availableBackLinks[node].FindAll(m => m.Depot == dep));
                }
                _availableLinksPerDepot.Add(node, dicAvailable);
                node.AvailableLinksPerDepot = _availableLinksPerDepot[node];
                _availableBackLinksPerDepot.Add(node, dicBackAvailable);
                node.AvailableBackLinksPerDepot = _availableBackLinksPerDepot[node];
            }

            Debug.WriteLine("Tempo remove links" + timer.ElapsedMilliseconds);
            timer.Stop();

            // Only the nodes are dropped here; the CBNDepot entries stay in _depots, and GetDepots
            // filters them with the same test.
            foreach (CBNDepot dep in _depots)
            {
                if (dep.ExitNode.Links.Count == 0)
                {
                    _nodes.Remove(dep.ExitNode);
                    _nodes.Remove(dep.ArrivalNode);
                }
            }
        }

        /// <summary>
        /// Looks up a localized message and appends the trip's start and end places with times.
        /// Times are seconds split into hours and minutes, e.g. 27000 gives 27000/3600 = 7 and
        /// (27000 % 3600)/60 = 30, shown as "7:30". The "##" format prints nothing for a zero hour.
        /// The node must carry a Trip.
        /// </summary>
        private void ThrowGenerationException(CBNNode node)
        {
            ResourceDictionary resources = Utils.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            object message = resources["Algorithm_GenerationTripError"];
            string startNodeName = node.Trip.StartNode.Name;
            string start = string.Format("{0:##}:{1:00}", (int)node.Trip.StartTime/3600, (node.Trip.StartTime % 3600) /60);
            string endNodeName = node.Trip.EndNode.Name;
            string end = string.Format("{0:##}:{1:00}", (int)node.Trip.EndTime/3600, (node.Trip.EndTime % 3600)/60);
            throw new GenerationException(string.Format("{0}\n {1} {2} -> {3} {4}", message, startNodeName, start, endNodeName, end));
        }

        /// <summary>
        /// Prunes once, then recomputes the useful depots, because cascaded removals can shrink
        /// either side further. It repeats with the smaller set until the counts no longer change
        /// or UsefulDepots returns null.
        /// </summary>
        private void RemoveUselessDepotLinks(CBNNode start, CBNNode end, List<CBNDepot> availableDepots)
        {
            // Listing this trip's own nodes stops the cascade in RemoveLinkAuxiliar from
            // reprocessing the trip currently being pruned.
            List<CBNNode> beingRemoved = new List<CBNNode>() {start, end}; //Impede viagem de entrada para fim ou vice versa
            RemoveUselessDepotLinks(start, end, availableDepots, beingRemoved);

            List<CBNDepot> usefulDepots = UsefulDepots(start, end);
            if ((usefulDepots != null) && (usefulDepots.Count != availableDepots.Count)) //Significa que foi removido algum depósito
                RemoveUselessDepotLinks(start, end, usefulDepots);
        }

        private void RemoveUselessDepotLinks(CBNNode start, CBNNode end, List<CBNDepot> availableDepots, List<CBNNode> beingRemoved)
        {
            // Removal candidates are collected first from the start's incoming links, the end's
            // outgoing links and the start's outgoing links. RemoveLinkAuxiliar edits these same
            // lists, so removing while enumerating them would throw.
            List<CBNLink> linksRemoved = start.BackLinks.FindAll(m => !availableDepots.Contains(m.Depot));
            linksRemoved.AddRange(end.Links.FindAll(m => !availableDepots.Contains(m.Depot)));
            linksRemoved.AddRange(start.Links.FindAll(m => !availableDepots.Contains(m.Depot)));

            foreach (CBNLink link in linksRemoved)
            {
                RemoveLinkAuxiliar(link, beingRemoved);
            }
        }

        /// <summary>
        /// Collects the distinct depots on the end node's outgoing links and on the start node's
        /// incoming links. If the counts differ, it returns their intersection; if they are equal,
        /// including both empty, it returns null. For example, outgoing via D1, D2, D3 and incoming
        /// via D1, D2 give [D1, D2].
        /// </summary>
        private static List<CBNDepot> UsefulDepots(CBNNode start, CBNNode end)
        {
            List<CBNDepot> usefulForEnd = new List<CBNDepot>();
            List<CBNDepot> usefulForStart = new List<CBNDepot>();
            foreach (CBNLink link in end.Links)
            {
                if (!usefulForEnd.Contains(link.Depot))
                    usefulForEnd.Add(link.Depot);
            }
            foreach (CBNLink link in start.BackLinks)
            {
                if (!usefulForStart.Contains(link.Depot))
                    usefulForStart.Add(link.Depot);
            }

            List<CBNDepot> availableDepots = null;
            if (usefulForEnd.Count != usefulForStart.Count)
            {
                availableDepots = new List<CBNDepot>();
                foreach (CBNDepot depot in usefulForEnd)
                {
                    if (usefulForStart.Contains(depot))
                    {
                        availableDepots.Add(depot);
                    }
                }
            }
            return availableDepots;
        }

        /// <summary>
        /// Detaches the link from both endpoints. Unless the parent is a start node, it then
        /// re-prunes the trip that feeds the parent and the trip that begins at the target, since
        /// losing this link can shrink their depot sets. The beingRemoved list grows with each
        /// level and keeps the recursion from revisiting the same nodes.
        /// </summary>
        private void RemoveLinkAuxiliar(CBNLink link, List<CBNNode> beingRemoved)
        {
            CBNNode parent = link.Parent;
            CBNNode node2 = link.Direction;

            node2.BackLinks.Remove(link);
            parent.RemoveLink(link);

            // Links leaving start nodes, such as trip links, do not trigger the cascade.
            if (!parent.IsStart)
            {
                if (!beingRemoved.Contains(parent) && parent.BackLinks.Count != 0) //Evitar caso em que removerá viagem de entrada ou de fim
                {
                    // The node feeding the parent through its first back link is paired with the
                    // parent as the trip to re-check.
                    CBNNode start1 = parent.BackLinks[0].Parent;
                    CBNNode end1 = parent;
                    List<CBNDepot> availableDepots = UsefulDepots(start1, end1);
                    if (availableDepots != null)
                    {
                        List<CBNNode> beingRemovedNew = new List<CBNNode>(beingRemoved) {start1, end1};
                        RemoveUselessDepotLinks(start1, end1, availableDepots, beingRemovedNew);
                    }
                }
                if (!beingRemoved.Contains(node2))
                {
                    CBNNode start2 = node2;
                    if (node2.Links.Count != 0)
                    {
                        // For a trip start node, the first outgoing link leads to that trip's end
                        // node, giving the pair UsefulDepots expects.
                        CBNNode end2 = node2.Links[0].Direction;
                        List<CBNDepot> availableDepots = UsefulDepots(start2, end2);
                        if (availableDepots != null)
                        {
                            List<CBNNode> beingRemovedNew = new List<CBNNode>(beingRemoved) {start2, end2};
                            RemoveUselessDepotLinks(start2, end2, availableDepots, beingRemovedNew);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the backing field is null, these getters return a fresh empty dictionary that is
        /// not stored, so anything added to it is lost; Clone assigns through the setters first,
        /// for this reason.
        /// </summary>
        public Dictionary<CBNNode, List<CBNLink>> AvailableLinks
        {
            get { return _availableLinks ?? new Dictionary<CBNNode, List<CBNLink>>(); }
            set { _availableLinks = value; }
        }

        public Dictionary<CBNNode, List<CBNLink>> AvailableBackLinks
        {
            get { return _availableBackLinks ?? new Dictionary<CBNNode, List<CBNLink>>(); }
            set { _availableBackLinks = value; }
        }

        public Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>> AvailableLinksPerDepot
        {
            get { return _availableLinksPerDepot ?? new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>(); }
            set { _availableLinksPerDepot = value; }
        }

        public Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>> AvailableBackLinksPerDepot
        {
            get { return _availableBackLinksPerDepot ?? new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>(); }
            set { _availableBackLinksPerDepot = value; }
        }

        /// <summary>
        /// For every node not fixed by an existing duty, adds candidate links to the start nodes of
        /// every other trip it can reach in time. Between two trip nodes it also adds rest links
        /// through each depot feasible for both. Depot nodes whose IsStart is true link to the
        /// non-start depot nodes of other places. The work grows with nodes squared times depots.
        /// </summary>
        private void CreateLinks()
        {
            foreach (CBNNode node in _nodes)
            {
                if (node.IsAssignedInDuty) continue;
                double linkAverage = 0;
                if (!node.IsStart)
                {
                    // Targets are unassigned start nodes of other trips. A depot node has no Trip,
                    // so the first test passes for every target, but links between two depot nodes
                    // are excluded.
                    List<CBNNode> otherNodes =
                        _nodes.FindAll(
                            m =>
                                (node.Trip == null || node.Trip != m.Trip) &&
                                !(node.IsDepot && m.IsDepot) && m.IsStart && !m.IsAssignedInDuty);
                    foreach (CBNNode other in otherNodes)
                    {
                        Stopwatch timer = new Stopwatch();
                        timer.Start();
                        double timeToLink = TimeToLink(node, other);
                        linkAverage += timer.ElapsedMilliseconds;
                        // TimeToLink returns Double.MaxValue for an unreachable or unsuitable
                        // pair, and no link is created in that case.
                        if (timeToLink < Double.MaxValue)
                        {
                            // Waiting is the slack after travel. For example, node at 36000,
                            // target at 37800 and travel 600 give 1200. It is forced to 0 when the
                            // target is a depot node.
                            double waiting = other.Time - node.Time - timeToLink;
                            if (other.IsDepot) waiting = 0;
                            node.LinkTripToTrip(other, timeToLink, waiting, other.FeasibleDepots);
                        }
                        foreach (CBNDepot dep in _depots)
                        {
                            if (node.FeasibleDepots.Contains(dep) && other.FeasibleDepots.Contains(dep) && !node.IsDepot && !other.IsDepot)
                            {
                                // Both legs go through the depot's exit node. A missing chain
                                // yields Double.MaxValue, which makes the sum too large to pass
                                // the next test.
                                double time1 = TimeToLinkToRest(node, dep.ExitNode);
                                double time2 = TimeToLinkToRest(dep.ExitNode, other);
                                // For example, legs of 300 and 400 inside a gap of 1800 leave 1100
                                // of waiting, and a rest link is added only if that exceeds
                                // MinDepotStopTime.
                                if (time1 + time2 < other.Time - node.Time)
                                {
                                    double waiting = other.Time - node.Time - time1 - time2;
                                    if (waiting > _data.MinDepotStopTime)
                                        node.LinkTripToTripWithRest(other, time1 + time2, waiting, dep);
                                }
                            }

                        }
                    }
                }
                else if (node.IsDepot) //Apenas depósito de saída pode ser de chegada a depósito
                {
                    // The link to the same place's own non-start node was already made in
                    // CreateDepotNodes, so same-place targets are excluded.
                    List<CBNNode> otherNodes =
                        _nodes.FindAll(m => !m.IsStart && m.IsDepot && !(m.Node == node.Node));
                    foreach (CBNNode other in otherNodes)
                    {
                        node.LinkDepotNodes(other);
                    }

                }
            }
        }

        /// <summary>
        /// Runs only when ChangeDutiesAllowed is true. For each duty, trips are sorted by end time
        /// and the end node of each trip except the last is linked to the start node of the next
        /// trip. For example, T0, T1, T2 give end0→start1 and end1→start2. All these nodes are
        /// marked assigned, so CreateLinks adds nothing from them.
        /// </summary>
        private void CreateVehicleDutyLinks()
        {
            if (!_data.ChangeDutiesAllowed) return;
            foreach (VDAVehicleDuty oDuty in _data.VehicleDuties)
            {
                if (oDuty.Trips.Count == 0) continue;

                // The sorted list replaces the duty's own trip list.
                oDuty.Trips = SortTrips(oDuty.Trips);
                //Cria a ligação de tempo do primeiro ao último
                VDATrip firstTrip = oDuty.Trips[0];
                // Passing false selects the end node. All calls here pass end nodes, so only the
                // second branch of the helper runs.
                CBNNode firstNode = GetNode(firstTrip, false);

                CreateVehicleDutyLinks(oDuty, firstNode, 0);

                for (int i = 1; i < oDuty.Trips.Count - 1; i++)
                {
                    VDATrip tripi = oDuty.Trips[i];
                    CBNNode nodei = GetNode(tripi, false);
                    CreateVehicleDutyLinks(oDuty, nodei, i);
                }
            }
            if (_assignedCounter == _nodes.Count)
            {
                isComplete = true;
            } 
        }

        /// <summary>
        /// Insertion sort by ascending EndTime. A trip goes before the first entry with a strictly
        /// greater EndTime, so equal times keep input order. For example, 50, 30, 40 become [50],
        /// then [30, 50], then [30, 40, 50].
        /// </summary>
        private List<VDATrip> SortTrips(List<VDATrip> list)
        {
            List<VDATrip> insertSortList = new List<VDATrip>();
            //Insertion sort, quase sorted
            foreach (VDATrip trip in list)
            {
                if (insertSortList.Count == 0) 
                    insertSortList.Add(trip);
                else
                {
                    for (int i = 0; i != insertSortList.Count; i++)
                    {
                        if (trip.EndTime < insertSortList[i].EndTime)
                        {
                            insertSortList.Insert(i, trip);
                            break;
                        }   
                        if (i == insertSortList.Count-1)
                        {
                            insertSortList.Add(trip);
                            break;
                        }                        
                    }
                }                                                          
            }
            return insertSortList;
        }

        /// <summary>
        /// A start node at position i is linked from the previous trip's end node. An end node that
        /// is not the last trip's is linked to the next trip's start node. Each link has zero
        /// travel and waiting time, and every depot is allowed on it. Both endpoints are marked
        /// assigned, and the counter only grows on a node's first marking.
        /// </summary>
        private void CreateVehicleDutyLinks(VDAVehicleDuty vdaDuty, CBNNode node, int i)
        {
            if (node.IsStart && i != 0)
            {
                VDATrip tripBefore = vdaDuty.Trips[i - 1];
                CBNNode nodeBefore = GetNode(tripBefore, false);

                if (!node.IsAssignedInDuty)
                    _assignedCounter++;
                node.IsAssignedInDuty = true;
                if (!nodeBefore.IsAssignedInDuty)
                    _assignedCounter++;
                nodeBefore.IsAssignedInDuty = true;

                nodeBefore.LinkTripToTrip(node, 0, 0, _depots);
                return;
            }
            if (!node.IsStart && i != vdaDuty.Trips.Count - 1)
            {
                VDATrip tripNext= vdaDuty.Trips[i + 1];
                CBNNode nodeNext = GetNode(tripNext, true);

                if (!node.IsAssignedInDuty)
                    _assignedCounter++;
                node.IsAssignedInDuty = true;
                if (!nodeNext.IsAssignedInDuty)
                _assignedCounter++;
                nodeNext.IsAssignedInDuty = true;

                node.LinkTripToTrip(nodeNext, 0, 0, _depots);
            }
        }

        /// <summary>
        /// Linear search for the node of a trip; p selects the start node (true) or the end node
        /// (false). Returns null when no node matches.
        /// </summary>
        private CBNNode GetNode(VDATrip firstTrip, bool p)
        {
            return _nodes.Find(m => m.Trip == firstTrip && m.IsStart == p);
        }

        /// <summary>
        /// Each depot place enters both endpoint sets and gets two nodes plus one CBNDepot per
        /// vehicle type over those nodes. For example, 2 places and 3 types give 4 nodes and 6
        /// entries. The IsStart-true node is linked to the IsStart-false node of the same place.
        /// </summary>
        private void CreateDepotNodes(VDAData data)
        {
            foreach (VDANode node in data.Nodes)
            {
                if (node.IsDepot)
                {
                    _fromNodes.Add(node);
                    _toNodes.Add(node);
                    CBNNode nodeStart = new CBNNode(node, false);
                    CBNNode endStart = new CBNNode(node, true);
                    _nodes.Add(nodeStart);
                    _nodes.Add(endStart);
                    foreach (VDAVehicleType type in data.VehicleTypes)
                    {
                        _depots.Add(new CBNDepot(nodeStart, endStart, type));
                    }
                    endStart.LinkDepotNodes(nodeStart);
                }
            }
        }

        /// <summary>
        /// A trip's end place can begin an empty movement and its start place can finish one, which
        /// is why each goes to the opposite set.
        /// </summary>
        private void CreateTripNodes(VDAData data)
        {
            foreach (VDATrip trip in data.Trips)
            {
                _fromNodes.Add(trip.EndNode);
                _toNodes.Add(trip.StartNode);
                CBNNode tripStart = new CBNNode(trip, true, _depots);
                CBNNode tripEnd = new CBNNode(trip, false, _depots);

                _nodes.Add(tripStart);
                _nodes.Add(tripEnd);
                tripStart.LinkTripToEnd(tripEnd);
            }
        }

        /// <summary>
        /// Returns the travel time along the best chain between two places. With no chain, it
        /// returns Double.MaxValue for different places and 0 for the same place. From a trip node,
        /// each path is timed forward from the running departure time: for example, node at 1000,
        /// 200 for the first path and 300 for the second (departing 1200) give 500. From a depot
        /// node, it times backward from node2.Time.
        /// </summary>
        private double TimeToLinkToRest(CBNNode node1, CBNNode node2)
        {
            List<VDAPath> oPath = null;
            if (_bestPath.Keys.Contains(new KeyValuePair<VDANode, VDANode>(node1.Node, node2.Node)))
            {
                oPath = _bestPath[new KeyValuePair<VDANode, VDANode>(node1.Node, node2.Node)];
            }
            if (oPath == null)
            {
                if (node2.Node != node1.Node)
                { //Somente não existe caminho entre pois são depósitos ou terminais diferentes
                    return double.MaxValue;
                }
                else
                { //O tempo da trip será calculado na CBNLink
                    return 0;
                }
            }

            //Acha o melhor tempo calculado para a combinação atual da viagem
            double timeToLink = 0;
            if (!node1.IsDepot)
            {
                double time = node1.Time;
                foreach (VDAPath path in oPath) //Calcula o tempo de viagem da combinação de caminhos
                {
                    timeToLink += path.GetDuration(time);
                    time = node1.Time + timeToLink;
                }
            }
            else //Node é um depósito
            {
                double time = node2.Time;
                foreach (VDAPath path in oPath) //Calcula o tempo de viagem da combinação de caminhos
                {
                    timeToLink += path.GetDurationBackwards(time);
                    time = node2.Time - timeToLink; //Decrementa ao invés de acrescer o tempo
                }
            }
            return timeToLink;
        }

        /// <summary>
        /// Like TimeToLinkToRest, but it also rejects a target earlier than the source and rejects
        /// travel longer than the gap. Between two trip nodes it also rejects a gap longer than
        /// travel plus the summed MaxStopTime allowances of every place on the chain. With no chain
        /// and the same place, it allows the link only when a depot is involved or the gap is
        /// shorter than that place's MaxStopTime.
        /// </summary>
        private double TimeToLink(CBNNode node1, CBNNode node2)
        {
            if (node2.Time < node1.Time) return Double.MaxValue;
            List<VDAPath> oPath = null;
            if (_bestPath.Keys.Contains(new KeyValuePair<VDANode, VDANode>(node1.Node, node2.Node)))
            {
                oPath = _bestPath[new KeyValuePair<VDANode, VDANode>(node1.Node, node2.Node)];
            }

            if (oPath == null)
            {
                if (node2.Node == node1.Node)
                {
                    if (node1.IsDepot || node2.IsDepot || node2.Time - node1.Time < node1.Node.MaxStopTime)
                    {
                        return 0;
                    }
                    return Double.MaxValue;
                }
                return Double.MaxValue;
            }

            double timeToLink = 0;
            // Accumulates the MaxStopTime of the chain's first place and of each path's end place.
            // For example, allowances of 300 and 600 with travel of 600 total 1500, which rejects
            // a gap of 1800.
            double arrivalTime = oPath[0].StartNode.MaxStopTime;
            if (!node1.IsDepot)
            {
                double time = node1.Time;
                foreach (VDAPath path in oPath)
                {
                    timeToLink += path.GetDuration(time);
                    arrivalTime += path.EndNode.MaxStopTime;
                    time = node1.Time + timeToLink;
                }
            }
            else //Node é um depósito
            {
                double time = node2.Time;
                foreach (VDAPath path in oPath)
                {
                    timeToLink += path.GetDurationBackwards(time);
                    arrivalTime += path.EndNode.MaxStopTime;
                    time = node2.Time - timeToLink;
                }
            }

            if (timeToLink > node2.Time - node1.Time)
            {
                return Double.MaxValue;
            }

            if ((timeToLink+arrivalTime < node2.Time - node1.Time) && !node2.IsDepot && !node1.IsDepot)
            {
                return Double.MaxValue;
            }
           
            return timeToLink;
        }

        public VDAData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public List<CBNNode> Nodes
        {
            get { return _nodes; }
            set { _nodes = value; }
        }

        public double LinkAverage { get; set; }

        public double LinkDeviation { get; set; }

        /// <summary>
        ///     SOMENTE PARA TESTES!!!
        /// </summary>
        /// <returns></returns>
        internal List<CBNLink> BrutForceTest()
        {
            // Exhaustive search from the exit node of each depot entry that still has outgoing
            // links, keeping the cheapest full assignment. A null result costs Double.MaxValue, so
            // it is never chosen over a real one. Run time grows exponentially with the graph.
            List<CBNDepot> depots = GetDepots();
            List<CBNLink> best = new List<CBNLink>();
            double bestCost = Double.MaxValue;
            foreach (CBNDepot depot in depots)
            {
                List<CBNLink> assignment = new List<CBNLink>();
                List<CBNNode> neworder = new List<CBNNode>();
                neworder.Add(depot.ExitNode);
                List<CBNLink> result = BrutForceAssignment(neworder, assignment, depot);
                double cost = CalculateAssignmentCosts(result);
                if (cost < bestCost)
                {
                    best = result;
                    bestCost = cost;
                }
            }

            return best;
        }

        /// <summary>
        /// Depth-first search over the nodes visited so far. When the last node is an IsStart depot
        /// node and every node is covered, the cycle is closed back to the first node. Otherwise
        /// each outgoing link is tried: from an IsStart depot node any link, switching the depot to
        /// the link's depot; elsewhere only links in that depot's subnetwork. The cheapest
        /// completion is returned, or null when none exists.
        /// </summary>
        private List<CBNLink> BrutForceAssignment(List<CBNNode> nodes, List<CBNLink> assignment, CBNDepot depot)
        {
            double bestCost = Double.MaxValue;
            List<CBNLink> result = null;

            CBNNode last = nodes[nodes.Count - 1];
            // IsCompleteAssignment throws on a repeated non-depot node; the revisit check below
            // keeps such paths from being extended.
            if (last.IsDepot && last.IsStart && IsCompleteAssignment(nodes))
            {
                CBNNode first = nodes[0];
                foreach (CBNLink link in last.Links)
                    if (link.Direction == first)
                    {
                        result = new List<CBNLink>(assignment);
                        result.Add(link);
                        return result;
                    }
            }

            foreach (CBNLink link in last.Links)
            {
                if (
                    (last.IsDepot && last.IsStart)
                    || link.InSubNetwork(depot))
                {
                    var links = new List<CBNLink>(assignment);
                    links.Add(link);
                    var nodesNew = new List<CBNNode>(nodes);
                    nodesNew.Add(link.Direction);
                    if (last.IsDepot && last.IsStart)
                        depot = link.Depot;
                    else if (!link.Direction.IsDepot && nodes.Contains(link.Direction))
                    {
                        continue;
                    }
                    links = BrutForceAssignment(nodesNew, links, depot);

                    double cost = CalculateAssignmentCosts(links);
                    if (cost < bestCost)
                    {
                        result = links;
                        bestCost = cost;
                    }
                }
            }
            if (result == null)
            {
                Console.WriteLine("ERRO");
            }
            return result;
        }

        /// <summary>
        /// Links must arrive in duty order. Trips collected since the last closing link are written
        /// to a duty when a link leaves an IsStart depot node: the existing duty named by one of
        /// those trips if any, otherwise a new duty. Generated empty and rest trips get the current
        /// vehicle type as their only feasible type and are added to _data.Trips. Trips after the
        /// last closing link are not placed in any duty.
        /// </summary>
        internal void CreateDuties(List<CBNLink> solutionLinks)
        {
            VDAVehicleDuty duty = new VDAVehicleDuty();

            VDAVehicleType type = null;

            List<VDATrip> newTrips = new List<VDATrip>();
            string name = null;
            foreach (CBNLink link in solutionLinks)
            {
                //Duty primeiro nó tem nome salvo
                if (link.Parent.IsDepot && link.Parent.IsStart)
                {
                    if (name != null)
                    {
                        // Reusing a named duty clears its old trips, so only the trips collected
                        // in this group remain on it.
                        duty = _data.VehicleDuties.Find(m => m.Name == name);
                        duty.Trips.Clear();
                    }

                    foreach (VDATrip trip in newTrips)
                    {
                        // Each trip's duty reference is cleared before AddTrip attaches it to the
                        // chosen duty.
                        trip.VehicleDuty = null;
                        duty.AddTrip(trip);
                    }
                    newTrips.Clear();
                    name = null;
                    if (!_data.VehicleDuties.Contains(duty))
                        _data.VehicleDuties.Add(duty);
                    duty = new VDAVehicleDuty();
                }
                    // Segundo nó chegada no depot, primeiro nó do depot ganha atributo do tipo do veículo
                else if (link.Parent.IsDepot && !link.Parent.IsStart )
                {
                    // The vehicle type comes from the depot of the link leaving the depot, and it
                    // applies to every trip until the next such link.
                    type = link.Depot.VehicleType;
                    // The target must be a trip node here; an empty trip is created only when the
                    // depot place differs from that trip's start place.
                    if (link.Parent.Node != link.Direction.Trip.StartNode)
                    {
                        List<VDATrip> emptyTrips = _data.CreateConnectionTripTo(link.Parent.Node,
                            link.Direction.Trip.StartNode, link.Direction.Time);
                        foreach (VDATrip emptyTrip in emptyTrips)
                        {
                            emptyTrip.VehicleType = type;
                            List<VDAVehicleType> feasibleTypes = new List<VDAVehicleType>();
                            feasibleTypes.Add(type);
                            emptyTrip.FeasibleVehicleTypes = feasibleTypes;
                            newTrips.Add(emptyTrip);
                            _data.Trips.Add(emptyTrip);
                        }

                    }
                }
                    //Cria viagem de depot if link end same depot
                else if (link.Direction.IsDepot)
                {
                    // The parent must be a trip end node; the empty trip runs from its end place
                    // to the depot place, departing at the parent's time.
                    if (link.Parent.Trip.EndNode != link.Direction.Node)
                    {
                        List<VDATrip> emptyTrips = _data.CreateConnectionTrip(link.Parent.Trip.EndNode, link.Direction.Node, link.Parent.Time);
                        foreach (VDATrip emptyTrip in emptyTrips)
                        {
                            emptyTrip.VehicleType = type;
                            List<VDAVehicleType> feasibleTypes = new List<VDAVehicleType>();
                            feasibleTypes.Add(type);
                            emptyTrip.FeasibleVehicleTypes = feasibleTypes;
                            newTrips.Add(emptyTrip);
                            _data.Trips.Add(emptyTrip);
                        }
                    }
                }
                else if (!link.Parent.IsDepot && !link.Direction.IsDepot)
                {
                    // Both ends on the same Trip means this is the trip's own link, so the real
                    // trip joins the group.
                    if (link.Parent.Trip == link.Direction.Trip)
                    {
                        if (link.Parent.Trip.VehicleDuty != null)
                        {
                            // The group takes the last non-null existing duty name seen among its
                            // trips.
                            name = link.Parent.Trip.VehicleDuty.Name;
                        }
                        link.Parent.Trip.VehicleType = type;
                        newTrips.Add(link.Parent.Trip);
                    }
                    else
                    {
                        if (link.IsRestLink)
                        {
                            List<VDATrip> restTrips = _data.CreateRestTrips(link.Parent.Node, link.Direction.Node,
                                link.Depot.ArrivalNode.Node, link.Parent.Time, link.Direction.Time);
                            foreach (VDATrip restTrip in restTrips)
                            {
                                restTrip.VehicleType = type;
                                List<VDAVehicleType> feasibleTypes = new List<VDAVehicleType>();
                                feasibleTypes.Add(type);
                                restTrip.FeasibleVehicleTypes = feasibleTypes;
                                newTrips.Add(restTrip);
                                _data.Trips.Add(restTrip);
                            }
                            // Rest trips already cover the movement through the depot, so the
                            // empty-connection step is skipped.
                            continue;
                        }
                        if (link.Parent.Trip.EndNode != link.Direction.Trip.StartNode)
                        {
                            List<VDATrip> emptyTrips = _data.CreateConnectionTrip(link.Parent.Trip.EndNode, link.Direction.Trip.StartNode, link.Parent.Time);
                            foreach (VDATrip emptyTrip in emptyTrips)
                            {
                                emptyTrip.VehicleType = type;
                                List<VDAVehicleType> feasibleTypes = new List<VDAVehicleType>();
                                feasibleTypes.Add(type);
                                emptyTrip.FeasibleVehicleTypes = feasibleTypes;
                                newTrips.Add(emptyTrip);
                                _data.Trips.Add(emptyTrip);
                            }
                        }
                    }
                }
            }

            foreach (VDAVehicleDuty vDAVehicleDuty in _data.VehicleDuties)
            {
                List<VDAVehicleType> veicTypes = _data.VehicleTypes;
                foreach (VDATrip trip in vDAVehicleDuty.Trips)
                {
                    if (trip.IsEmpty) continue;
                    // The feasible types narrow trip by trip. For example, {A, B, C}, then a trip
                    // allowing {A, B}, then one allowing {B, C} leave {B}. Empty trips do not
                    // narrow the set, and a duty without other trips keeps every type.
                    veicTypes = veicTypes.FindAll(m => trip.FeasibleVehicleTypes.Contains(m));
                }
                vDAVehicleDuty.FeasibleTypes = veicTypes;
            }
        }

        /// <summary>
        /// Removes each visited node from a copy of all graph nodes; a non-depot node that cannot
        /// be removed raises a localized exception. The assignment is complete only when every
        /// graph node, depot nodes included, was visited, the last node is an IsStart depot node,
        /// and it links back to the first. Because visited[0] is removed before the loop, it must
        /// be a depot node or the loop throws on it.
        /// </summary>
        internal bool IsCompleteAssignment(List<CBNNode> visited)
        {
            List<CBNNode> visitedAuxiliar = new List<CBNNode>(_nodes);
            CBNNode first = visited[0];
            CBNNode last = null;

            visitedAuxiliar.Remove(first);
            
            foreach (CBNNode node in visited)
            {
                last = node;
                if (visitedAuxiliar.Remove(last) == false && !last.IsDepot) //Visita depósitos várias vezes
                {
                    ResourceDictionary resources = Utils.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
                    throw new Exception(resources["Algorithm_AntColony_RepeatedNodes"].ToString());
                }
            }

            if (visitedAuxiliar.Count == 0 && last.IsDepot && last.IsStart)
            {
                foreach (CBNLink link in last.Links)
                    if (link.Direction == first)
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// A null solution costs Double.MaxValue so that failed searches lose every comparison;
        /// otherwise it returns the sum of each link's cost.
        /// </summary>
        public double CalculateAssignmentCosts(List<CBNLink> tempSolution)
        {
            if (tempSolution == null) return Double.MaxValue;
            double cost = 0;
            foreach (CBNLink link in tempSolution)
                cost += link.CalculateCosts();
            return cost;
        }

        /// <summary>
        /// Returns only depot entries whose exit node still has outgoing links, matching the nodes
        /// RemoveUselessLinks kept.
        /// </summary>
        internal List<CBNDepot> GetDepots()
        {
            List<CBNDepot> usableDepots = new List<CBNDepot>();
            foreach (CBNDepot node in _depots)
            {
                if (node.ExitNode.Links.Count != 0) //Depot with possible tirps only
                    usableDepots.Add(node);
            }
            return usableDepots;
        }

        /// <summary>
        /// Creates a new node list and new available maps but shares the CBNNode objects, _depots,
        /// subToMajor and _data. Each node is given fresh copies of its available lists before
        /// ResetAvailable runs, so the original graph's nodes change too. The source graph must
        /// have passed through RemoveUselessLinks, or these lookups fail.
        /// </summary>
        internal CBNGraph Clone()
        {
            CBNGraph graphNew = new CBNGraph();
            graphNew.subToMajor = subToMajor;
            graphNew.Nodes = new List<CBNNode>(_nodes);
            graphNew._depots = _depots;
            graphNew.AvailableBackLinks = new Dictionary<CBNNode, List<CBNLink>>();
            graphNew.AvailableLinks = new Dictionary<CBNNode, List<CBNLink>>();
            graphNew.AvailableLinksPerDepot = new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>();
            graphNew.AvailableBackLinksPerDepot = new Dictionary<CBNNode, Dictionary<CBNDepot, List<CBNLink>>>();

            foreach (CBNNode node in _nodes)
            {
                // The graph map and the node receive two separate copies of each link list, while
                // the per-depot dictionaries below are shared between the clone and the node.
                graphNew.AvailableBackLinks.Add(node, new List<CBNLink>(_availableBackLinks[node]));
                node.AvailableBackLinks = new List<CBNLink>(_availableBackLinks[node]);
                graphNew.AvailableLinks.Add(node, new List<CBNLink>(_availableLinks[node]));
                node.AvailableLinks = new List<CBNLink>(_availableLinks[node]);
                Dictionary<CBNDepot, List<CBNLink>> dicBackAvailable = new Dictionary<CBNDepot, List<CBNLink>>();
                Dictionary<CBNDepot, List<CBNLink>> dicAvailable = new Dictionary<CBNDepot, List<CBNLink>>();
                foreach (CBNDepot dep in _depots)
                {
                    dicAvailable.Add(dep, new List<CBNLink>(_availableLinksPerDepot[node][dep]));
                    dicBackAvailable.Add(dep, new List<CBNLink>(_availableBackLinksPerDepot[node][dep]));
                }
                graphNew.AvailableLinksPerDepot.Add(node, dicAvailable);
                node.AvailableLinksPerDepot = dicAvailable;
                graphNew.AvailableBackLinksPerDepot.Add(node, dicBackAvailable);
                node.AvailableBackLinksPerDepot = dicBackAvailable;
            }

            foreach (CBNNode node in graphNew.Nodes)
            {
                node.ResetAvailable();
            }
            graphNew.Data = _data;
            return graphNew;
        }

        /// <summary>
        /// Counts distinct nodes among depot entries; since all entries for one place share a node
        /// pair, the result is two per remaining place. For example, 2 places with 3 types give 6
        /// entries and a count of 4.
        /// </summary>
        internal int GetDepotNodesNumber()
        {
            List<CBNNode> arrivalNodes = new List<CBNNode>();
            foreach (CBNDepot depot in _depots)
            {
                if (!arrivalNodes.Contains(depot.ArrivalNode))
                    arrivalNodes.Add(depot.ArrivalNode);
                if (!arrivalNodes.Contains(depot.ExitNode))
                    arrivalNodes.Add(depot.ExitNode);
            }
            return arrivalNodes.Count;
        }

        /// <summary>
        /// Probability = (1 - exploitation) * weight / total weight, plus exploitation for the best
        /// link only. For example, for the best link, exploitation 0.2, weight 3 and total 6 give
        /// 0.8 * 0.5 + 0.2 = 0.6. Every node must have at least one link.
        /// </summary>
        internal void CalculateProbabilityPick(double exploitation)
        {
            foreach (CBNNode node in Nodes)
            {
                double totalSum = 0;
                // Only a strictly greater ACSWeight replaces the current best, so on ties the
                // earliest link stays best.
                CBNLink best = node.Links[0];

                foreach (CBNLink link in node.Links)
                {
                    if (link.ACSWeight > best.ACSWeight)
                        best = link;
                    totalSum += link.ACSWeight;
                }

                foreach (CBNLink link in node.Links)
                {
                    // The probabilities of a node's links add up to 1: (1 − exploitation) spread
                    // by weight plus exploitation on one link.
                    link.Probability = (1 - exploitation) * link.ACSWeight/totalSum;
                    if (link == best)
                        link.Probability += exploitation;
                }
            }
        }
    }
}
