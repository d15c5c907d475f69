/*
 * Builds a reduced constraint graph over the trip endpoints of a CBNGraph that cannot reach, or be
 * reached from, every feasible depot directly, and searches it for a set of trip-to-trip links.
 * The constructor clones the graph, classifies end nodes by their depot links out and start nodes
 * by their depot links in, then creates a CPNode per endpoint involved, with CPLinks to
 * neighbouring endpoints and a map back to the original CBNLinks. SolveMandatoryLinks sorts the
 * unlinked nodes with the comparer chosen at construction and runs a depth-first search over a
 * stack of CPStateTransition objects, pruned by IsImpossible and unwound by GoBack. The chosen
 * CPLinks are translated back to CBNLinks, and a run that exceeds the backtrack limit throws,
 * naming the trips that failed most often. Pheromone values on the links can also be initialized
 * and updated from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    /// <summary>
    /// Every call to Solver replaces the per-run fields (_remaining, _solution, the stacks and
    /// _tripFails), so the next run overwrites the results of the previous one.
    /// </summary>
    internal class UnlinkedGraph
    {
        /// <summary>
        /// Picks one link from a candidate list; the delegate set through LinkSelector is handed to
        /// every CPStateTransition the search creates.
        /// </summary>
        public delegate T Selector<T>(List<T> t);
        /// <summary>
        /// Ordering used to sort the unlinked nodes and also given to each CPStateTransition; a
        /// negative result puts a before b.
        /// </summary>
        public delegate int Comparer(CPNode a, CPNode b);
        /// <summary>
        /// One generator serves both the random tie-breaks in CompareByLinkedDepot and RandomPick.
        /// </summary>
        private Random _rnd = new Random();
        /// <summary>
        /// Counts, per trip, how often IsImpossible found that trip unserviceable in the current
        /// run; it is rebuilt at each Solver start and used to name trips in the error message.
        /// </summary>
        private Dictionary<VDATrip, int> _tripFails;
        /// <summary>
        /// Every CPNode created by CreateNodes, including neighbours that can link to depots
        /// directly; the pheromone methods walk the forward links of these nodes.
        /// </summary>
        private List<CPNode> _nodes;
        /// <summary>
        /// Original end nodes lacking a depot link out, followed by original start nodes lacking a
        /// depot link in; _notLinked keeps the same order.
        /// </summary>
        private List<CBNNode> _notLinkedOld;
        /// <summary>
        /// CPNode counterparts of _notLinkedOld, the nodes the search must resolve.
        /// </summary>
        private List<CPNode> _notLinked;
        /// <summary>
        /// These four maps give, per node, the feasible depots it cannot (notLinked) or can
        /// (linked) reach directly. The To maps hold end nodes and the From maps hold start nodes,
        /// and only created nodes have entries.
        /// </summary>
        private Dictionary<CPNode, List<CBNDepot>> _notLinkedToDepots;
        private Dictionary<CPNode, List<CBNDepot>> _notLinkedFromDepots;
        private Dictionary<CPNode, List<CBNDepot>> _linkedToDepots;
        private Dictionary<CPNode, List<CBNDepot>> _linkedFromDepots;
        /// <summary>
        /// The same four classifications keyed by original CBNNode, filled for every non-depot end
        /// node (To) or start node (From) of the clone, so a lookup for any such node finds an
        /// entry.
        /// </summary>
        private Dictionary<CBNNode, List<CBNDepot>> _notLinkedToDepotsOld;
        private Dictionary<CBNNode, List<CBNDepot>> _notLinkedFromDepotsOld;
        private Dictionary<CBNNode, List<CBNDepot>> _linkedToDepotsOld;
        private Dictionary<CBNNode, List<CBNDepot>> _linkedFromDepotsOld;
        /// <summary>
        /// Clone of the input graph; the CPNodes wrap its nodes and _linksMap points at its links.
        /// </summary>
        private CBNGraph _graph;
        /// <summary>
        /// Maps each CPLink to one original CBNLink between the same two endpoints. When several
        /// depots keep the link, the depot processed last decides which CBNLink is stored.
        /// </summary>
        private Dictionary<CPLink, CBNLink> _linksMap;
        /// <summary>
        /// Depot restrictions per trip, consulted by IsImpossible; cleared at the start of every
        /// run.
        /// </summary>
        private Dictionary<VDATrip, List<CBNDepot>> _tripDepot;
        private Selector<CPLink> _selector;
        private Comparer _comparer;
        public double _exploitationProbability;
        /// <summary>
        /// Backtrack limit for Solver: iterations only grow on backtracking, and the run throws
        /// once the count exceeds this value. Because the field is static, all instances share it.
        /// </summary>
        public static int maxIterations = 10000;
        /// <summary>
        /// Working list of nodes still to resolve. The same list instance goes to each new
        /// CPStateTransition, and Solver loops until it is empty.
        /// </summary>
        private List<CPNode> _remaining;
        private List<CPLink> _solution;
        private Stack<Dictionary<CPLink, List<CBNDepot>>> _removedLinks;
        /// <summary>
        /// One entry per pushed state: a copy of the candidate links of the node that state starts
        /// from.
        /// </summary>
        private Stack<List<CPLink>> _nodeLinks;
        private Stack<CPNode> _assigned;
        private TimeSpan RemoveTime = TimeSpan.Zero;

        /// <summary>
        /// The kind string selects the node ordering: exactly "FirstFail" uses CompareNotLinked,
        /// and any other value, null included, uses CompareByLinkedDepot.
        /// </summary>
        public UnlinkedGraph(CBNGraph graph, string kind)
        {
            if (kind == "FirstFail")
            {
                _comparer = this.CompareNotLinked;
            }
            else
            {
                _comparer = this.CompareByLinkedDepot;
            }
            // All later reads and link changes go through this clone rather than the argument.
            _graph = graph.Clone();
            _notLinkedToDepots = new Dictionary<CPNode, List<CBNDepot>>();
            _notLinkedFromDepots = new Dictionary<CPNode, List<CBNDepot>>();
            _linkedToDepots = new Dictionary<CPNode, List<CBNDepot>>();
            _linkedFromDepots = new Dictionary<CPNode, List<CBNDepot>>();

            _notLinkedToDepotsOld = new Dictionary<CBNNode, List<CBNDepot>>();
            _notLinkedFromDepotsOld = new Dictionary<CBNNode, List<CBNDepot>>();
            _linkedToDepotsOld = new Dictionary<CBNNode, List<CBNDepot>>();
            _linkedFromDepotsOld = new Dictionary<CBNNode, List<CBNDepot>>();

            // These two scans fill the four CBNNode-keyed depot maps that CreateNodes and its
            // passes read, so they must run before it.
            List<CBNNode> notToDepots = this.GetNodesWithoutLinkToDepot();
            List<CBNNode> notFromDepots = this.GetNodesWithoutLinkFromDepot();

            // An end node can appear only in the first list and a start node only in the second,
            // so the concatenation holds no duplicates.
            _notLinkedOld = new List<CBNNode>(notToDepots);
            _notLinkedOld.AddRange(new List<CBNNode>(notFromDepots));

            _linksMap = new Dictionary<CPLink, CBNLink>();

            // A fresh dictionary collects the CBNNode-to-CPNode mapping shared by both creation
            // passes.
            this.CreateNodes(notToDepots, notFromDepots, new Dictionary<CBNNode, CPNode>());

            _tripDepot = new Dictionary<VDATrip, List<CBNDepot>>();
        }

        /// <summary>
        /// Runs the start-node pass before the end-node pass over one shared created map, so an
        /// endpoint reached by both passes gets a single CPNode. Then, for each node, it records
        /// the candidate links usable with each depot of the graph and the depots the node reaches
        /// directly, and swaps the four depot maps over to CPNode keys.
        /// </summary>
        private void CreateNodes(List<CBNNode> noLinkToDepot, List<CBNNode> noLinkFromDepot, Dictionary<CBNNode, CPNode> created)
        {
            this.CreateFromDepotNodes(noLinkToDepot, noLinkFromDepot, created);
            this.CreateToDepotNodes(noLinkToDepot, noLinkFromDepot, created);
            _nodes = new List<CPNode>();
            _nodes.AddRange(created.Values);
            List<CPNode> list = new List<CPNode>();

            Dictionary<CPNode, List<CBNDepot>> notLinkedToDepots = new Dictionary<CPNode, List<CBNDepot>>();
            Dictionary<CPNode, List<CBNDepot>> notLinkedFromDepots = new Dictionary<CPNode, List<CBNDepot>>();
            Dictionary<CPNode, List<CBNDepot>> linkedToDepots = new Dictionary<CPNode, List<CBNDepot>>();
            Dictionary<CPNode, List<CBNDepot>> linkedFromDepots = new Dictionary<CPNode, List<CBNDepot>>();

            foreach (CBNNode old in created.Keys)
            {
                Dictionary<CBNDepot, List<CPLink>> availableLinksPerDepot = new Dictionary<CBNDepot, List<CPLink>>();
                // Every depot of the graph gets an entry, possibly an empty list, so per-depot
                // lookups on the node never miss. For example, links carrying depots {D1} and
                // {D1,D2} give D1 two links and D2 one.
                foreach (CBNDepot depot in _graph.GetDepots())
                {
                    List<CPLink> links = new List<CPLink>();
                    if (old.IsStart)
                    {
                        List<CPLink> all = created[old].BackLinks;
                        links = all.FindAll(m => m.Depots.Contains(depot));
                    }
                    else
                    {
                        List<CPLink> all = created[old].Links;
                        links = all.FindAll(m => m.Depots.Contains(depot));
                    }
                    availableLinksPerDepot.Add(depot, links);
                }
                if (old.IsStart)
                {
                    created[old].AvailableBackLinksPerDepot = availableLinksPerDepot;
                    // LinkedDepots receives the same list object stored in the old map, not a
                    // copy.
                    created[old].LinkedDepots = _linkedFromDepotsOld[old];
                }
                else
                {
                    created[old].AvailableLinksPerDepot = availableLinksPerDepot;
                    created[old].LinkedDepots = _linkedToDepotsOld[old];
                }
                // Each map only has keys of one endpoint kind, so exactly two of these four tests
                // succeed: the pair matching the node's kind.
                if (_notLinkedToDepotsOld.Keys.Contains(old))
                {
                    notLinkedToDepots.Add(created[old], _notLinkedToDepotsOld[old]);
                }
                if (_notLinkedFromDepotsOld.Keys.Contains(old))
                {
                    notLinkedFromDepots.Add(created[old], _notLinkedFromDepotsOld[old]);
                }
                if (_linkedFromDepotsOld.Keys.Contains(old))
                {
                    linkedFromDepots.Add(created[old], _linkedFromDepotsOld[old]);
                }
                if (_linkedToDepotsOld.Keys.Contains(old))
                {
                    linkedToDepots.Add(created[old], _linkedToDepotsOld[old]);
                }
            }
            _notLinkedFromDepots = notLinkedFromDepots;
            _notLinkedToDepots = notLinkedToDepots;
            _linkedFromDepots = linkedFromDepots;
            _linkedToDepots = linkedToDepots;
            // Rebuilt in the order of _notLinkedOld, end nodes first and then start nodes;
            // SolveMandatoryLinks re-sorts it anyway.
            foreach (CBNNode old in _notLinkedOld)
            {
                list.Add(created[old]);
            }
            _notLinked = list;
        }

        /// <summary>
        /// For each end node with no depot link out for some feasible depot, ensures a CPNode
        /// exists and links it to every distinct non-depot start node it can precede. Each new link
        /// keeps only the depots for which the clone has a link between those two nodes for that
        /// depot.
        /// </summary>
        private void CreateToDepotNodes(List<CBNNode> noLinkToDepot, List<CBNNode> noLinkFromDepot, Dictionary<CBNNode, CPNode> created)
        {
            foreach (CBNNode toDepot in noLinkToDepot)
            {
                CPNode parent = null;
                if (created.ContainsKey(toDepot))
                {
                    parent = created[toDepot];
                }
                else
                {
                    parent = new CPNode(toDepot);
                    Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableLinksPerDepot[toDepot];
                    foreach (CBNDepot depot in toDepot.FeasibleDepots)
                    {
                        // A feasible depot is dropped only when the node both lacks a direct depot
                        // link for it and has no forward links at all for it. For example,
                        // feasible {D1,D2} with D2 unlinked and its list empty leaves {D1}.
                        if (_notLinkedToDepotsOld[toDepot].Contains(depot) && (oldDepots[depot].Count == 0))
                        {
                            parent.FeasibleDepots.Remove(depot);
                        }
                    }
                    // Pairs the node, through OtherNode on both sides, with the parent of its
                    // first available back link, provided that node has already been created.
                    if (toDepot.AvailableBackLinks != null && toDepot.AvailableBackLinks.Count != 0 && created.ContainsKey(toDepot.AvailableBackLinks[0].Parent))
                    {
                        parent.OtherNode = created[toDepot.AvailableBackLinks[0].Parent];
                        created[toDepot.AvailableBackLinks[0].Parent].OtherNode = parent;
                    }
                    created.Add(toDepot, parent);
                }
                // Depot neighbours are skipped, and each neighbour is kept once even when several
                // links lead to it.
                List<CBNNode> nexts = new List<CBNNode>();
                foreach (CBNLink link in toDepot.AvailableLinks)
                {
                    if (link.Direction.IsDepot == false && !nexts.Contains(link.Direction))
                        nexts.Add(link.Direction);
                }
                foreach (CBNNode next in nexts)
                {
                    // Trip and wait times are taken from the first link to that neighbour.
                    CBNLink firstLink = toDepot.GetLinksTo(next)[0];
                    CPNode child = null;
                    if (created.ContainsKey(next))
                    {
                        child = created[next];
                    }
                    else
                    {
                        child = new CPNode(next);
                        // The neighbour is a start node, so its feasible depots are trimmed
                        // against its back links and the From classification.
                        Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableBackLinksPerDepot[next];
                        foreach (CBNDepot depot in next.FeasibleDepots)
                        {
                            if (_notLinkedFromDepotsOld[next].Contains(depot) && (oldDepots[depot].Count == 0))
                            {
                                child.FeasibleDepots.Remove(depot);
                            }
                        }
                        if (next.AvailableLinks != null && next.AvailableLinks.Count != 0 && created.ContainsKey(next.AvailableLinks[0].Direction))
                        {
                            child.OtherNode = created[next.AvailableLinks[0].Direction];
                            created[next.AvailableLinks[0].Direction].OtherNode = child;
                        }
                        created.Add(next, child);
                    }
                    // The start-node pass may already have linked this pair; this check prevents a
                    // second CPLink between them.
                    if (!parent.IsLinkedTo(child))
                    {
                        parent.LinkToTrip(child, firstLink.TripTime, firstLink.WaitTime, child.FeasibleDepots);

                        List<CBNDepot> depots = new List<CBNDepot>(parent.GetDepotLinksTo(child));
                        CPLink link = parent.GetLinkTo(child);
                        foreach (var depot in depots)
                        {
                            // Depots without a matching original link for this pair are stripped
                            // from both ends of the CPLink. For the remaining depots the map entry
                            // is rewritten each time.
                            if (toDepot.GetLinkTo(next, depot) == null)
                            {
                                parent.RemoveLinkDepot(child, depot);
                                child.RemoveBackLinkDepot(parent, depot);
                            }
                            else if (_linksMap.ContainsKey(link))
                            {
                                _linksMap[link] = toDepot.GetLinkTo(firstLink.Direction, depot);
                            }
                            else
                            {
                                _linksMap.Add(link, toDepot.GetLinkTo(firstLink.Direction, depot));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of CreateToDepotNodes for start nodes lacking a depot link in: each gets a CPNode
        /// and a link from every distinct non-depot end node that can precede it.
        /// </summary>
        private void CreateFromDepotNodes(List<CBNNode> noLinkToDepot, List<CBNNode> noLinkFromDepot, Dictionary<CBNNode, CPNode> created)
        {
            foreach (CBNNode fromDepot in noLinkFromDepot)
            {
                CPNode parent = null;
                if (created.ContainsKey(fromDepot))
                {
                    parent = created[fromDepot];
                }
                else
                {
                    parent = new CPNode(fromDepot);
                    // Trimming here uses back links, since a start node is entered from its
                    // predecessors.
                    Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableBackLinksPerDepot[fromDepot];
                    foreach (CBNDepot depot in fromDepot.FeasibleDepots)
                    {
                        if (_notLinkedFromDepotsOld[fromDepot].Contains(depot) && (oldDepots[depot].Count == 0))
                        {
                            parent.FeasibleDepots.Remove(depot);
                        }
                    }
                    if (fromDepot.AvailableLinks != null && fromDepot.AvailableLinks.Count != 0 && created.ContainsKey(fromDepot.AvailableLinks[0].Direction))
                    {
                        parent.OtherNode = created[fromDepot.AvailableLinks[0].Direction];
                        created[fromDepot.AvailableLinks[0].Direction].OtherNode = parent;
                    }
                    created.Add(fromDepot, parent);
                }
                List<CBNNode> previous = new List<CBNNode>();
                foreach (CBNLink link in fromDepot.AvailableBackLinks)
                {
                    if (link.Parent.IsDepot == false && !previous.Contains(link.Parent))
                        previous.Add(link.Parent);
                }
                foreach (CBNNode prev in previous)
                {
                    CBNLink firstTrip = prev.GetLinksTo(fromDepot)[0];
                    CPNode child = null;
                    if (created.ContainsKey(prev))
                    {
                        child = created[prev];
                    }
                    else
                    {
                        child = new CPNode(prev);
                        // Only predecessors already known to lack a depot link out are trimmed; a
                        // predecessor that reaches every feasible depot directly keeps its full
                        // set.
                        if (noLinkToDepot.Contains(prev))
                        {
                            Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableLinksPerDepot[prev];
                            foreach (CBNDepot depot in prev.FeasibleDepots)
                            {
                                if (_notLinkedToDepotsOld[prev].Contains(depot) && (oldDepots[depot].Count == 0))
                                {
                                    child.FeasibleDepots.Remove(depot);
                                }
                            }
                        }
                        if (prev.AvailableBackLinks != null && prev.AvailableBackLinks.Count != 0 && created.ContainsKey(prev.AvailableBackLinks[0].Parent))
                        {
                            child.OtherNode = created[prev.AvailableBackLinks[0].Parent];
                            created[prev.AvailableBackLinks[0].Parent].OtherNode = child;
                        }
                        created.Add(prev, child);
                    }
                    // The link runs from the predecessor to this start node and carries the start
                    // node's feasible depots before the per-depot stripping below.
                    child.LinkToTrip(parent, firstTrip.TripTime, firstTrip.WaitTime, parent.FeasibleDepots);

                    List<CBNDepot> depots = new List<CBNDepot>(child.GetDepotLinksTo(parent));
                    CPLink link = child.GetLinkTo(parent);
                    foreach (var depot in depots)
                    {
                        if (prev.GetLinkTo(fromDepot, depot) == null)
                        {
                            child.RemoveLinkDepot(parent, depot);
                            parent.RemoveBackLinkDepot(child, depot);
                        }
                        else if (_linksMap.ContainsKey(link))
                        {
                            _linksMap[link] = prev.GetLinkTo(fromDepot, depot);
                        }
                        else
                        {
                            _linksMap.Add(link, prev.GetLinkTo(fromDepot, depot));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Classifies every non-depot end node of the clone: a feasible depot counts as linked when
        /// the node's forward links for that depot include one whose target is a depot. Both lists
        /// are stored for every such node, but only nodes with at least one unlinked depot are
        /// returned.
        /// </summary>
        private List<CBNNode> GetNodesWithoutLinkToDepot()
        {
            List<CBNNode> list = new List<CBNNode>();
            foreach (CBNNode old in _graph.Nodes)
            {
                // The condition reduces to: not a start node and not a depot.
                if ((old.IsStart == false || old.IsDepot) && old.IsDepot == false)
                {
                    bool allLinked = true;
                    Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableLinksPerDepot[old];
                    List<CBNDepot> notLinkedDepots = new List<CBNDepot>();
                    List<CBNDepot> linkedDepots = new List<CBNDepot>();
                    foreach (CBNDepot depot in old.FeasibleDepots)
                    {
                        // For example, feasible {D1,D2} where only D1's list contains a link into
                        // a depot gives linked {D1} and not linked {D2}, and the node is returned.
                        if (oldDepots[depot].Find(m => m.Direction.IsDepot) == null)
                        {
                            allLinked = false;
                            notLinkedDepots.Add(depot);
                        }
                        else
                        {
                            linkedDepots.Add(depot);
                        }
                    }
                    _notLinkedToDepotsOld.Add(old, notLinkedDepots);
                    _linkedToDepotsOld.Add(old, linkedDepots);
                    if (!allLinked)
                    {
                        list.Add(old);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Same classification for non-depot start nodes, looking for a back link whose source is a
        /// depot.
        /// </summary>
        private List<CBNNode> GetNodesWithoutLinkFromDepot()
        {
            List<CBNNode> list = new List<CBNNode>();
            foreach (CBNNode old in _graph.Nodes)
            {
                // The condition reduces to: a start node that is not a depot.
                if ((old.IsDepot || old.IsStart) && old.IsDepot == false)
                {
                    bool allLinked = true;
                    Dictionary<CBNDepot, List<CBNLink>> oldDepots = _graph.AvailableBackLinksPerDepot[old];
                    List<CBNDepot> notLinkedDepots = new List<CBNDepot>();
                    List<CBNDepot> linkedDepots = new List<CBNDepot>();
                    foreach (CBNDepot depot in old.FeasibleDepots)
                    {
                        if (oldDepots[depot].Find(m => m.Parent.IsDepot) == null)
                        {
                            notLinkedDepots.Add(depot);
                            allLinked = false;
                        }
                        else
                        {
                            linkedDepots.Add(depot);
                        }
                    }
                    _notLinkedFromDepotsOld.Add(old, notLinkedDepots);
                    _linkedFromDepotsOld.Add(old, linkedDepots);

                    if (!allLinked)
                    {
                        list.Add(old);
                    }
                }
            }
            return list;
        }

        public int UnlinkedNodesCount { get { return _notLinked.Count; } }

        /// <summary>
        /// The product and the division are integer operations, and the result is widened only
        /// afterwards. For example, 7 unlinked of 40 nodes gives 700 / 40 = 17. The denominator
        /// counts every node of the clone, depots included.
        /// </summary>
        public double UnlinkedNodesPercentage { get { return _notLinked.Count *100 / _graph.Nodes.Count; } }

        /// <summary>
        /// Each CPStateTransition receives the value current when Solver creates it.
        /// </summary>
        public Selector<CPLink> LinkSelector { get { return _selector; } set { _selector = value; } }

        /// <summary>
        /// Holds the list from the most recent Solver run; it is null before any run.
        /// </summary>
        public List<CPLink> Solution { get { return _solution; } }
        

        /// <summary>
        /// Sorts a copy of the unlinked nodes, runs the search, and returns, for each chosen
        /// CPLink, the CBNLink recorded for it in _linksMap. A CPLink that appears twice in the
        /// solution yields its CBNLink twice.
        /// </summary>
        internal List<CBNLink> SolveMandatoryLinks()
        {
            List<CPNode> remaining = new List<CPNode>(_notLinked);
            // Both comparers put nodes without candidate links last.
            remaining.Sort(new Comparison<CPNode>(_comparer));
            this.RemoveTime = TimeSpan.Zero;
            List<CPLink> solution = this.Solver(remaining);
            List<CBNLink> links = new List<CBNLink>();
            foreach (CPLink link in solution)
            {
                links.Add(_linksMap[link]);
            }
            return links;
        }

        /// <summary>
        /// Depth-first search: each pushed CPStateTransition starts from the first remaining node,
        /// SolveAuxiliar is then called on the top state, IsImpossible checks the shared remaining
        /// list on every pass, and GoBack unwinds states on a dead end. The loop ends when the
        /// remaining list empties or a terminal state appears, and throws after too many
        /// backtracks.
        /// </summary>
        private List<CPLink> Solver(List<CPNode> remaining)
        {
            this._tripDepot.Clear();
            this._tripFails = new Dictionary<VDATrip, int>();

            Stack<CPStateTransition> states = new Stack<CPStateTransition>();
            _remaining = new List<CPNode>(remaining);
            _solution = new List<CPLink>();
            Stack<CPNode> pilhaLinks = new Stack<CPNode>();
            _assigned = new Stack<CPNode>();
            _nodeLinks = new Stack<List<CPLink>>();
            _removedLinks = new Stack<Dictionary<CPLink, List<CBNDepot>>>();
            int iterations = 0;
            while (_remaining.Count != 0)
            {
                // Only backtracking increments the counter, so forward steps are never limited by
                // it.
                if (iterations > UnlinkedGraph.maxIterations)
                {
                    List<VDATrip> tList;
                    // With more than five failing trips, only the five counted most often are
                    // reported; otherwise all of them are, possibly none.
                    if (this._tripFails.Keys.Count > 5)
                    {
                        tList = this.GetMostTripFails();
                    }
                    else
                    {
                        tList = this._tripFails.Keys.ToList();
                    }

                    this.ThrowErrorString(tList);
                }
                // A dead end sends the search back. If GoBack emptied the stack there is no state
                // to continue, so the next pass starts over from the current remaining list.
                if (this.IsImpossible(this._remaining))
                {
                    this.GoBack(states);
                    iterations++;
                    if (states.Count == 0)
                        continue;
                }
                else
                {
                    // A terminal top state ends the search before any new state is pushed.
                    if (states.Count != 0 && states.Peek().IsTerminal())
                        break;
                    // The state receives the shared remaining list itself, not a copy, together
                    // with the current selector and comparer.
                    CPStateTransition newState = new CPStateTransition(this._remaining, this._selector, this._comparer);
                    states.Push(newState);
                    // The node for this state is the head of the remaining list; its back links
                    // (start node) or forward links (end node) are saved as its candidates.
                    CPNode node = this._remaining[0];
                    
                    if (node.IsStart)
                    {
                        this._nodeLinks.Push(new List<CPLink>(node.BackLinks));
                    }
                    else
                    {
                        this._nodeLinks.Push(new List<CPLink>(node.Links));
                    }
                    if (states.Peek().IsTerminal())
                        break;
                }
                this.SolveAuxiliar(states);
            }
            // Popping collects each state's contribution, newest state first, and RollBack(true)
            // is called on each state after its solution has been read.
            _solution = new List<CPLink>();
            while (states.Count != 0)
            {
                CPStateTransition state = states.Pop();
                _solution.AddRange(state.GetSolution());
                state.RollBack(true);
            }
            return _solution;
        }

        /// <summary>
        /// Always throws GenerationException, listing each trip as start node name and time, then
        /// end node name and time, one trip per line.
        /// </summary>
        private void ThrowErrorString(List<VDATrip> tList)
        {
            string str = "Não foi possivel encadear as seguintes viagens do planeamento: ";
            var resources = Utils.GetResources(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            foreach (VDATrip trip in tList)
            {
                // Times are in seconds: 30600 gives hour 30600 / 3600 = 8 and minute (30600 %
                // 3600) / 60.0 = 30, shown as 8:30.
                string sTime = String.Format("{0:##}:{1:00}", (Int32)(trip.StartTime / 3600), (trip.StartTime % 3600) / 60.0);
                string eTime = String.Format("{0:##}:{1:00}", (Int32)(trip.EndTime / 3600), (trip.EndTime % 3600) / 60.0);

                string toAdd = String.Format("{0} {1} -> {2} {3}", trip.StartNode.Name, sTime, trip.EndNode.Name, eTime);
                str += toAdd + "\n";
            }
            throw new Dradetro.PlanningAlgorithmIntegration.Base.GenerationException(str);
        }
        
        /// <summary>
        /// Returns the five trips with the highest failure counts. Because it reads five entries,
        /// Solver calls it only when more than five trips have failed.
        /// </summary>
        private List<VDATrip> GetMostTripFails()
        {
            List<KeyValuePair<VDATrip, int>> list = new List<KeyValuePair<VDATrip,int>>();
            foreach (var tFail in this._tripFails.Keys)
            {
                list.Add(new KeyValuePair<VDATrip,int>(tFail,this._tripFails[tFail]));
            }
            // Comparing the second value to the first sorts counts in descending order; ties keep
            // no guaranteed order.
            list.Sort((firstPair, nextPair) =>
            {
                return nextPair.Value.CompareTo(firstPair.Value);
            }
         );
            List<VDATrip> tripList = new List<VDATrip>();

            for (int i = 0; i != 5; i++)  
            {
                tripList.Add(list[i].Key);
            }

            return tripList;
        }


        /// <summary>
        /// Writes a text dump of the given nodes to a fixed file path, one block per node pair: the
        /// start node with its back links and direct depots, then the end node with its forward
        /// links and direct depots.
        /// </summary>
        private void PrintToFile(List<CPNode> _remaining)
        {
            String file = @"H:/Documents and Settings/jsmith/Desktop/Grafo.txt";
            String text = "";
            List<CPNode> printing = new List<CPNode>(_remaining);
            printing.Sort((a,b)=>a.ToString().CompareTo(b.ToString()));
            // Removing each node's partner keeps one node per pair; the partner is reached again
            // below through OtherNode.
            for (int i = 0; i < printing.Count;i++)
            {
                CPNode node = printing[i];
                if (node.OtherNode != null)
                    printing.Remove(node.OtherNode);
            }
            foreach (CPNode process in printing)
            {
                CPNode start = null, end = null;
                if (process.IsStart)
                {
                    start = process;
                    end = process.OtherNode;
                }
                else
                {
                    start = process.OtherNode;
                    end = process;
                }
                if (start != null)
                {
                    text += "Node: " + start.ToString() + "\n";
                    text += "\t Backlinks: \n";
                    foreach (CPLink link in start.BackLinks)
                    {
                        text += "\t" + link.ToString() + "\n";
                    }
                    text += "\t LinkedFromDepots: \n";
                    foreach (CBNDepot link in _linkedFromDepots[start])
                    {
                        text += "\t" + link.ToString() + "\n";
                    }
                }
                if (end != null)
                {
                    text += "Node: " + end.ToString() + "\n";
                    text += "\t Links: \n";
                    foreach (CPLink link in end.Links)
                    {
                        text += "\t" + link.ToString() + "\n";
                    }
                    text += "\t LinkedFromDepots: \n";
                    foreach (CBNDepot link in _linkedToDepots[end])
                    {
                        text += "\t" + link.ToString() + "\n";
                    }
                }
            }
            System.IO.File.WriteAllText(file, text);
        }

        /// <summary>
        /// Undoes the top state. If it still has untried links, the search resumes there. Otherwise
        /// the state is popped and the next one down is tried. When the last state is popped and
        /// its node can still use a depot directly, every candidate link of that node (back links
        /// for a start, forward links for an end) is removed for all depots, and the search
        /// restarts without the option that failed.
        /// </summary>
        private void GoBack(Stack<CPStateTransition> _states)
        {
            while (_states.Count != 0)
            {
                CPStateTransition transition = null;
                // RollBack(false) undoes the top state's last choice. A state that still has
                // options keeps its place, and the caller continues with it.
                _states.Peek().RollBack(false);
                if (_states.Peek().HasOptions)
                    return;
                transition = _states.Pop();
                // Only the bottom state triggers link removal. A bottom node with no direct depot
                // is popped without changes, leaving the stack empty.
                if (_states.Count == 0)
                {
                    CPNode node = transition.GetNode();
                    if (node.LinkedDepots.Count != 0)
                    {
                        List<CPLink> edges = new List<CPLink>(node.IsStart ? node.BackLinks : node.Links);
                        foreach (CPLink link in edges)
                        {
                            // Iterating a copy of the depot list keeps the loop unaffected if
                            // RemoveLink changes link.Depots.
                            foreach (CBNDepot depot in new List<CBNDepot>(link.Depots))
                            {
                                transition.RemoveLink(link, depot);
                            }
                        }
                        // Returning with an empty stack makes Solver skip SolveAuxiliar and build
                        // a new state from the remaining list on its next pass.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the next step to the top state; Solver calls this only while the stack holds at
        /// least one state.
        /// </summary>
        private void SolveAuxiliar(Stack<CPStateTransition> _states)
        {
            _states.Peek().SolveAuxiliar();
        }

        /// <summary>
        /// First-fail ordering: nodes with fewer candidate links come first, nodes with none go
        /// last, and equal counts put the node with fewer direct depots first. As a side effect, it
        /// stores each node's candidate count in tempIndex.
        /// </summary>
        private int CompareNotLinked(CPNode a, CPNode b)
        {
            if (a.Equals(b))
            {
                return 0;
            }
            // Candidates are back links for start nodes and forward links for end nodes. For
            // example, 2 links against 5 returns -3, so the first node sorts earlier.
            int alinks = a.IsStart ? a.BackLinks.Count : a.Links.Count;
            int blinks = b.IsStart ? b.BackLinks.Count : b.Links.Count;
            a.tempIndex = alinks;
            b.tempIndex = blinks;
            if (alinks == 0 && blinks == 0)
            {
                return 0;
            }
            if (alinks == 0 && blinks != 0)
            {
                return 1;
            }
            if (alinks != 0 && blinks == 0)
            {
                return -1;
            }
            if (alinks == blinks)
            {
                // For example, 3 links each, with 1 and 2 direct depots, returns -1.
                return a.LinkedDepots.Count - b.LinkedDepots.Count;
            }
            return (alinks - blinks);
        }

        /// <summary>
        /// Same link-count ordering as CompareNotLinked. Ties in link count count as equal when
        /// both nodes have the same number of direct depots; otherwise a random key per node breaks
        /// the tie.
        /// </summary>
        private int CompareByLinkedDepot(CPNode a, CPNode b)
        {
            int alinks = a.IsStart ? a.BackLinks.Count : a.Links.Count;
            int blinks = b.IsStart ? b.BackLinks.Count : b.Links.Count;
            if (alinks == 0 && blinks == 0)
            {
                return 0;
            }
            else
            {
                if (alinks == 0 && blinks != 0)
                {
                    return 1;
                }
                if (alinks != 0 && blinks == 0)
                {
                    return -1;
                }
                if (alinks == blinks)
                {
                    if (a.LinkedDepots.Count == b.LinkedDepots.Count)
                        return 0;
                    // A value of -100 marks a node without a key. The key drawn here is kept in
                    // tempIndex, so later comparisons involving the same node use the same key.
                    if (a.tempIndex == -100)
                    {
                        a.tempIndex = _rnd.Next();
                    }
                    if (b.tempIndex == -100)
                    {
                        b.tempIndex = _rnd.Next();
                    }
                    return a.tempIndex - b.tempIndex;
                }
                return alinks - blinks;
            }
        }

        /// <summary>
        /// Returns true when the remaining nodes cannot all be served. The first pass checks each
        /// node alone and returns at the first failure, after counting it in _tripFails. Nodes that
        /// need a trip-to-trip link then go to a second, counting check.
        /// </summary>
        private bool IsImpossible(List<CPNode> remaining)
        {
            List<CPNode> _remaining= new List<CPNode>(remaining);
            Dictionary<CPNode, List<CPNode>> nodesConnected = new Dictionary<CPNode, List<CPNode>>();
            List<CPNode> impossibilities = new List<CPNode>();
            foreach (CPNode node in _remaining)
            {
                if (node.IsStart)
                {
                    // A start node whose trip has no recorded depots and that has a partner needs
                    // some depot usable at both ends; GetDepotsAvailable merges the depots of
                    // remaining links with the direct ones. For example, {D1} here and {D2} at the
                    // partner share nothing, so the check fails.
                    if (!this._tripDepot.ContainsKey(node.Trip) && node.OtherNode!=null)
                    {
                        List<CBNDepot> depotsA = this.GetDepotsAvailable(node);
                        List<CBNDepot> depotsB = this.GetDepotsAvailable(node.OtherNode);
                        bool found = false;
                        foreach (CBNDepot depot in depotsA)
                        {
                            if (depotsB.Contains(depot))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (this._tripFails.Keys.Contains(node.Trip))
                            {
                                this._tripFails[node.Trip] = this._tripFails[node.Trip]+1;
                            }
                            else
                            {
                                this._tripFails.Add(node.Trip, 1);
                            }
                            return true;
                        }
                    }
                    // With links left, the node is deferred to the counting check below without
                    // testing its direct depots.
                    if (node.BackLinks.Count != 0)
                    {
                        nodesConnected.Add(node, this.GetConnectionNodes(node));
                        impossibilities.Add(node);
                        continue;
                    }
                    else if (this._tripDepot.ContainsKey(node.Trip))
                    {
                        bool found = false;
                        foreach (CBNDepot depot in this._tripDepot[node.Trip])
                        {
                            if (this._linkedFromDepots[node].Contains(depot))
                            {
                                found = true;
                            }
                        }
                        if (found)
                            continue;
                        if (this._tripFails.Keys.Contains(node.Trip))
                        {
                            this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                        }
                        else
                        {
                            this._tripFails.Add(node.Trip, 1);
                        }
                        return true;
                    }
                    else if (this._linkedFromDepots[node].Count != 0)
                    {
                        continue;
                    }
                    else
                    {
                        if (this._tripFails.Keys.Contains(node.Trip))
                        {
                            this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                        }
                        else
                        {
                            this._tripFails.Add(node.Trip, 1);
                        }
                        return true;
                    }
                }
                else
                {
                    // End nodes run the partner check whether or not their trip has recorded
                    // depots.
                    if (node.OtherNode != null)
                    {
                        List<CBNDepot> depotsA = this.GetDepotsAvailable(node);
                        List<CBNDepot> depotsB = this.GetDepotsAvailable(node.OtherNode);
                        bool found = false;
                        foreach (CBNDepot depot in depotsA)
                        {
                            if (depotsB.Contains(depot))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            if (this._tripFails.Keys.Contains(node.Trip))
                            {
                                this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                            }
                            else
                            {
                                this._tripFails.Add(node.Trip, 1);
                            }
                            return true;
                        }
                    }
                    if (node.Links.Count != 0)
                    {
                        // A trip with recorded depots needs a remaining forward link for one of
                        // them; if it has one, the node joins the counting check.
                        if (this._tripDepot.ContainsKey(node.Trip))
                        {
                            bool found = false;
                            foreach (CBNDepot depot in this._tripDepot[node.Trip])
                            {
                                if (node.AvailableLinksPerDepot[depot].Count != 0)
                                {
                                    found = true;
                                }
                            }
                            if (!found)
                            {
                                if (this._tripFails.Keys.Contains(node.Trip))
                                {
                                    this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                                }
                                else
                                {
                                    this._tripFails.Add(node.Trip, 1);
                                }
                                return true;
                            }
                        }
                        nodesConnected.Add(node, this.GetConnectionNodes(node));
                        impossibilities.Add(node);
                    }
                    else
                    {
                        if (this._tripDepot.ContainsKey(node.Trip))
                        {
                            bool found = false;
                            foreach (CBNDepot depot in this._tripDepot[node.Trip])
                            {
                                if (this._linkedToDepots[node].Contains(depot))
                                {
                                    found = true;
                                }
                            }
                            if (found)
                                continue;
                            if (this._tripFails.Keys.Contains(node.Trip))
                            {
                                this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                            }
                            else
                            {
                                this._tripFails.Add(node.Trip, 1);
                            }
                            return true;
                        }
                        else
                        {
                            if (this._linkedToDepots[node].Count == 0)
                            {
                                if (this._tripFails.Keys.Contains(node.Trip))
                                {
                                    this._tripFails[node.Trip] = this._tripFails[node.Trip] + 1;
                                }
                                else
                                {
                                    this._tripFails.Add(node.Trip, 1);
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            // These filters keep only nodes that have candidates and cannot fall back on a direct
            // depot allowed for their trip, so each of them must take a link to another remaining
            // node.
            impossibilities.RemoveAll((m => nodesConnected[m].Count == 0));
            impossibilities.RemoveAll((m => m.IsStart && _tripDepot.ContainsKey(m.Trip) && _linkedFromDepots[m].Intersect(_tripDepot[m.Trip]).ToList<CBNDepot>().Count != 0));
            impossibilities.RemoveAll((m => !m.IsStart && _tripDepot.ContainsKey(m.Trip) && _linkedToDepots[m].Intersect(_tripDepot[m.Trip]).ToList<CBNDepot>().Count != 0));
            impossibilities.RemoveAll((m => m.IsStart && !_tripDepot.ContainsKey(m.Trip) && _linkedFromDepots[m].Count != 0 ));
            impossibilities.RemoveAll((m => !m.IsStart && !_tripDepot.ContainsKey(m.Trip) && _linkedToDepots[m].Count != 0 ));


            // Counting check: a node and all nodes whose candidate sets lie within its set each
            // need a different partner from that set. For example, three end nodes whose only
            // candidates are the same two start nodes give size 2 and a toRemove count of 3, so
            // the search state is impossible.
            List<CPNode> almost = new List<CPNode>();
            int size = 0;
            // Nodes are taken smallest set first. almost gathers every node whose set is no larger
            // than the current size, and it grows whenever size changes.
            impossibilities.Sort((a, b) => nodesConnected[a].Count - nodesConnected[b].Count);
            while (impossibilities.Count != 0)
            {
                if (size != nodesConnected[impossibilities[0]].Count)
                {
                    size = nodesConnected[impossibilities[0]].Count;
                    almost.AddRange(impossibilities.FindAll(m => nodesConnected[m].Count <= size));
                }
                List<CPNode> testing = nodesConnected[impossibilities[0]];
                List<CPNode> toRemove = new List<CPNode>();
                toRemove.Add(impossibilities[0]);
                foreach (CPNode node in almost)
                {
                    if (!object.ReferenceEquals(node,impossibilities[0]) && this.ListIsContained(testing, nodesConnected[node]))
                    {
                        toRemove.Add(node);
                    }
                }
                // More claimants than partners in the set proves a dead end; otherwise the group
                // is dropped and the next smallest set is tested.
                if (toRemove.Count > size)
                {
                    return true;
                }
                foreach (CPNode node in toRemove)
                {
                    impossibilities.Remove(node);
                }
            }
            return false;
        }

        /// <summary>
        /// Lists the node at the far end of each candidate link: sources of back links for a start
        /// node, targets of forward links for an end node. There is one entry per link, so two
        /// links to the same node list it twice.
        /// </summary>
        private List<CPNode> GetConnectionNodes(CPNode node)
        {
            List<CPNode> nodes = new List<CPNode>();
            List<CPLink> links = node.IsStart ? node.BackLinks : node.Links;
            if (node.IsStart)
            {
                foreach (CPLink link in links)
                {
                    nodes.Add(link.Parent);
                }
            }
            else
            {
                foreach (CPLink link in links)
                {
                    nodes.Add(link.Direction);
                }
            }
            return nodes;
        }

        /// <summary>
        /// Returns the union, without duplicates, of the depots that still have at least one
        /// candidate link at this node and the depots the node reaches directly. Start nodes take
        /// their direct depots from LinkedDepots, end nodes from _linkedToDepots.
        /// </summary>
        private List<CBNDepot> GetDepotsAvailable(CPNode node)
        {
            List<CBNDepot> depots = new List<CBNDepot>();
            if (node.IsStart)
            {
                // The per-depot lists are consulted only while the node has any links at all.
                if (node.BackLinks.Count != 0)
                {
                    foreach (CBNDepot depot in node.AvailableBackLinksPerDepot.Keys)
                    {
                        if (node.AvailableBackLinksPerDepot[depot].Count != 0)
                        {
                            if(!depots.Contains(depot))
                                depots.Add(depot);
                        }
                    }
                }
                foreach (CBNDepot depot in node.LinkedDepots)
                {
                    if (!depots.Contains(depot))
                        depots.Add(depot);
                }
            }
            else
            {
                if (node.Links.Count != 0)
                {
                    foreach (CBNDepot depot in node.AvailableLinksPerDepot.Keys)
                    {
                        if (node.AvailableLinksPerDepot[depot].Count != 0)
                        {
                            if(!depots.Contains(depot))
                                depots.Add(depot);
                        }
                    }
                }
                foreach (CBNDepot depot in this._linkedToDepots[node])
                {
                    if (!depots.Contains(depot))
                        depots.Add(depot);
                }
            }
            return depots;
        }

        /// <summary>
        /// Reinstates each listed depot on its link: on both endpoints and in both per-depot
        /// availability lists. The lists are appended to without a check, so a depot should be
        /// given only for a link it was actually removed from.
        /// </summary>
        private void ReplaceLinks(Dictionary<CPLink, List<CBNDepot>> RemovedLinks)
        {
            foreach (var link in RemovedLinks.Keys)
            {
                foreach (var depot in RemovedLinks[link])
                {
                    link.Parent.AddLinkDepot(link, depot);
                    link.Direction.AddBackLinkDepot(link, depot);
                    link.Direction.AvailableBackLinksPerDepot[depot].Add(link);
                    link.Parent.AvailableLinksPerDepot[depot].Add(link);
                }
            }
        }

        /// <summary>
        /// True when every node of testing is in original, compared by Equals; an empty testing
        /// list gives true.
        /// </summary>
        private bool ListIsContained(List<CPNode> original, List<CPNode> testing)
        {
            foreach (CPNode node in testing)
            {
                if (!original.Contains(node))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Evaporation, then deposit: every forward link loses the fraction globalDecay, and each
        /// link in solution gains globalDecay / tourCosts once per occurrence. For example, decay
        /// 0.1, pheromone 1 and cost 50 give 0.9 + 0.002 = 0.902 for a chosen link.
        /// </summary>
        public void UpdatePheromones(List<CPLink> solution,double globalDecay,double tourCosts)
        {
            foreach (CPNode node in this._nodes)
            {
                foreach (CPLink link in node.Links)
                {
                    link.Pheromone = (1-globalDecay) * link.Pheromone;
                }
            }
            // tourCosts is a double, so a zero cost gives an infinite deposit rather than an
            // exception.
            foreach (CPLink link in solution)
            {
                link.Pheromone += globalDecay *(1/(tourCosts));
            }
        }

        /// <summary>
        /// Sets the same starting value on every forward link of every created node.
        /// </summary>
        internal void InitializePheromones(double _initialPheromone)
        {
            foreach (CPNode node in _nodes)
            {
                for (int i = 0; i < node.Links.Count; i++)
                {
                    node.Links[i].Pheromone = _initialPheromone;
                }
            }
        }

        /// <summary>
        /// Returns a random element of the list; an empty list makes the modulo divide by zero,
        /// which throws.
        /// </summary>
        T RandomPick<T>(List<T> list)
        {
            return list[_rnd.Next() % list.Count];
        }
    }
}
