/*
 * Derives one combined node order from the paths of a set of trips. Sort counts how many trips use
 * each distinct path, then ranks the paths by that count and then by node count. It seeds Nodes
 * with the top path's nodes and merges each remaining path in rank order. Unseen nodes are
 * inserted next to their path neighbours, and known nodes move forward only within their
 * LastPossiblePosition bound. Both constructors run Sort at once, and Nodes is its only output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.BusinessLogic.Network.SortNodes
{
    /// <summary>
    /// One entry per distinct path id: how many of the given trips use it and how many nodes it
    /// has, the two keys the paths are ranked by.
    /// </summary>
    class PathOccurrences
    {
        public PathOccurrences(int pathId, int numberOccurrences, int numberNodes)
        {
            this.PathId = pathId;
            this.NumberOccurrences = numberOccurrences;
            this.NumberNodes = numberNodes;
        }
        public int NumberNodes { get; set; }
        public int NumberOccurrences { get; set; }
        public int PathId { get; set; }
    }

    public class NodesAutomaticSort
    {
        public NodesAutomaticSort(IEnumerable<Trip> trips, ICollection<int> tripsIds)
        {
            // Keeps only trips whose Id is in tripsIds, in their original order; ids with no
            // matching trip have no effect.
            ICollection<Trip> tripsFiltered = new List<Trip>();
            foreach (var t in trips)
            {
                if (tripsIds.Contains(t.Id))
                {
                    tripsFiltered.Add(t);
                }
            }

            Sort(tripsFiltered);
        }

        public NodesAutomaticSort(IEnumerable<Trip> trips)
        {
            Sort(trips);
        }

        /// <summary>
        /// The merged order, rebuilt by Sort; empty when no trips are given, and just the top
        /// path's nodes when every trip shares one path.
        /// </summary>
        public List<NodeOrder> Nodes { get; private set; }

        private void Sort(IEnumerable<Trip> trips)
        {
            this.Nodes = new List<NodeOrder>();

            // Load paths
            List<Domain.Network.Path> paths = new List<Domain.Network.Path>();
            // One entry per trip, so a path used by three trips appears three times; the counts
            // below measure that repetition.
            foreach (var t in trips)
            {
                paths.Add(t.Path);
            }

            // Calculate number of path occurrences
            Dictionary<int, int> paths2 = new Dictionary<int, int>();
            foreach (var p in paths)
            {
                if (paths2.ContainsKey(p.Id))
                {
                    paths2[p.Id]++;
                }
                else
                {
                    paths2.Add(p.Id, 1);
                }
            }

            // Sort paths by number of occurrences and nodes
            List<PathOccurrences> sortedPaths = new List<PathOccurrences>();
            foreach (KeyValuePair<int, int> dicPath in paths2)
            {
                sortedPaths.Add(new PathOccurrences(dicPath.Key, dicPath.Value, paths.Find(o => o.Id == dicPath.Key).PathNodesCount));
            }
            // Descending by trip count, then by node count: paths used by 5, 3 and 3 trips with 4,
            // 2 and 6 nodes end up ordered 5/4, 3/6, 3/2.
            sortedPaths.Sort((pathOccurrences1, pathOccurrences2) =>
            {
                int compare = pathOccurrences1.NumberOccurrences.CompareTo(pathOccurrences2.NumberOccurrences);
                if (compare != 0)
                    return -compare;
                else
                {
                    int compareNodes = pathOccurrences1.NumberNodes.CompareTo(pathOccurrences2.NumberNodes);
                    if (compareNodes == 0)
                        return 1;
                    else
                        return -compareNodes;
                }
            });

            if (sortedPaths.Count == 0)
                return;

            // Get higher occurence path
            Domain.Network.Path higherOccurencePath = paths.Find(o => o.Id == sortedPaths[0].PathId);

            if (higherOccurencePath == null)
                return;

            // Initialize list with the first path
            int position = 0;
            // Seeds the order with the top path as it is; each node's bound is its own index, so
            // path A-B-C gives A:0, B:1, C:2.
            foreach (PathNode p in higherOccurencePath.PathNodes)
            {
                NodeOrder item = new NodeOrder();
                item.NodeId = p.Node.Id;
                item.LastPossiblePosition = position++;
                Nodes.Add(item);
            }

            sortedPaths.RemoveAt(0);

            // Add each path into the list
            foreach (PathOccurrences nextPathOccurence in sortedPaths)
            {
                Domain.Network.Path nextPath = paths.Find(o => o.Id == nextPathOccurence.PathId);
                // A path sharing no node with the current order is appended at the end in its own
                // order, with no bound adjustments.
                bool pathIntersects = false;
                // Cursor: the list index of the last node of this path handled so far, -1 before
                // the first; by default a new node goes right after it.
                int currentNodeCurrentPositionIndex = -1;

                List<PathNode> pathNodes = new List<PathNode>();
                foreach (PathNode currentPathNode in nextPath.PathNodes)
                {
                    pathNodes.Add(currentPathNode);
                    if (Nodes.Find(o => o.NodeId == currentPathNode.Node.Id) != null)
                    {
                        pathIntersects = true;
                    }
                }

                for (int nodeIndex = 0; nodeIndex < pathNodes.Count; nodeIndex++)
                {
                    PathNode currentPathNode = pathNodes[nodeIndex];
                    PathNode nextPathNode = null;
                    if (pathNodes.Count > nodeIndex + 1) { nextPathNode = pathNodes[nodeIndex + 1]; }

                    PathNode beforePreviousPathNode = null;
                    PathNode previousPathNode = null;
                    if (nodeIndex > 1)
                    {
                        beforePreviousPathNode = pathNodes[nodeIndex - 2];
                        previousPathNode = pathNodes[nodeIndex - 1];
                    }

                    NodeOrder currentNode = Nodes.Find(o => o.NodeId == currentPathNode.Node.Id);
                    int intendedPosition = currentNodeCurrentPositionIndex + 1;
                    bool preferPrevious = true;

                    // From the third node on, if the two previous path nodes sit in the list in
                    // reverse order, the new node targets the previous node's index instead of the
                    // slot after the cursor, and preferPrevious is cleared.
                    if (beforePreviousPathNode != null)
                    {
                        int beforePreviousNodeIndex = Nodes.IndexOf(Nodes.Find(o => o.NodeId == beforePreviousPathNode.Node.Id));
                        int previousNodeIndex = Nodes.IndexOf(Nodes.Find(o => o.NodeId == previousPathNode.Node.Id));
                        // inverted note order?
                        if (beforePreviousNodeIndex >= previousNodeIndex)
                        {
                            intendedPosition = previousNodeIndex;
                            preferPrevious = false;
                        }
                    }
                    else if (nextPathNode != null && nodeIndex > 0)
                    {
                        // Reached only for the second node of a path that has a next node: if the
                        // next node stands before the previous one in the list, the same
                        // redirection applies; a next node not yet listed has index -1 and so also
                        // triggers it.
                        previousPathNode = pathNodes[nodeIndex - 1];
                        int previousNodeIndex = Nodes.IndexOf(Nodes.Find(o => o.NodeId == previousPathNode.Node.Id));
                        int nextNodeIndex = Nodes.IndexOf(Nodes.Find(o => o.NodeId == nextPathNode.Node.Id));

                        // inverted note order?
                        if (nextNodeIndex < previousNodeIndex)
                        {
                            intendedPosition = previousNodeIndex;
                            preferPrevious = false;
                        }
                    }

                    // Insert new node
                    if (currentNode == null)
                    {
                        // A new node's bound is the current index of its path successor, or the
                        // slot after the cursor if the successor is not yet listed, or -1 when it
                        // ends the path.
                        int nextPathNodeIndex = -1;
                        if (nextPathNode != null)
                        {
                            NodeOrder findedNodeOrder = Nodes.Find(o => o.NodeId == nextPathNode.Node.Id);
                            if (findedNodeOrder != null)
                            {
                                nextPathNodeIndex = Nodes.IndexOf(findedNodeOrder);
                            }
                            else
                            {
                                nextPathNodeIndex = currentNodeCurrentPositionIndex + 1;
                            }
                        }
                        NodeOrder newNodeOrder = new NodeOrder()
                        {
                            NodeId = currentPathNode.Node.Id,
                            LastPossiblePosition = nextPathNodeIndex
                        };
                        if (!pathIntersects)
                        {
                            Nodes.Add(newNodeOrder);
                        }
                        else
                        {
                            // Inserting shifts every later entry up by one; the loops below raise
                            // earlier entries' bounds that reach the slot, and later entries'
                            // bounds whatever their value.
                            Nodes.Insert(intendedPosition, newNodeOrder);
                            // Ajustar posição máxima possivel para os nós anteriores
                            for (int i = 0; i < intendedPosition; i++)
                            {
                                if (Nodes[i].LastPossiblePosition >= intendedPosition)
                                {
                                    Nodes[i].LastPossiblePosition += 1;
                                }
                            }
                            // Ajustar posição máxima possivel para os nós seguintes
                            int startingIndex = intendedPosition + 2;
                            if (!preferPrevious) { startingIndex = intendedPosition + 1; }
                            for (int i = startingIndex; i < Nodes.Count; i++)
                            {
                                Nodes[i].LastPossiblePosition += 1;
                            }
                        }
                        // Advances the cursor by one slot after each insertion or append.
                        currentNodeCurrentPositionIndex++;
                    }
                    else
                    {
                        // Move node
                        if (currentNodeCurrentPositionIndex >= Nodes.IndexOf(currentNode) && currentNodeCurrentPositionIndex < currentNode.LastPossiblePosition)
                        {
                            // A listed node moves only when it lies before the cursor, the cursor
                            // is still below the node's bound, and no reversal redirected this
                            // step; its target is the cursor plus one.
                            if (preferPrevious && currentNodeCurrentPositionIndex > Nodes.IndexOf(currentNode))
                            {
                                int oldIndex = Nodes.IndexOf(currentNode);
                                int intendedIndex = currentNodeCurrentPositionIndex + 1;
                                // Removal happens before insertion, so the entries between shift
                                // down first: a node at 1 with the cursor at 3 is reinserted at 4.
                                Nodes.RemoveAt(oldIndex);
                                Nodes.Insert(intendedIndex, currentNode);
                                for (int i = 0; i < intendedIndex; i++)
                                {
                                    int tempLastPossiblePosition = Nodes[i].LastPossiblePosition;
                                    // Earlier bounds are rewritten: one equal to the old index
                                    // becomes the new index minus one, and ones from the old index
                                    // plus one up to the new index drop by one; with old 1 and new
                                    // 4, bound 1 becomes 3 and bounds 2, 3, 4 become 1, 2, 3.
                                    if (tempLastPossiblePosition == oldIndex)
                                    {
                                        Nodes[i].LastPossiblePosition = intendedIndex - 1;
                                    }
                                    else if (tempLastPossiblePosition > oldIndex - 1 && tempLastPossiblePosition < intendedIndex + 1)
                                    {
                                        Nodes[i].LastPossiblePosition -= 1;
                                    }
                                }
                            }
                        }
                        // The cursor jumps to the node's current index, which can lie before its
                        // previous value when the node was not moved.
                        currentNodeCurrentPositionIndex = Nodes.IndexOf(currentNode);
                    }
                }
            }
        }
    }
}
