/*
 * Keeps the nodes of a document's network consistent with everything that refers to them, through
 * an action object bound to one document. Edit either creates a network node or updates the one
 * with the same Id, and both routes go through the two-argument Copy. Delete first strips each
 * node out of other nodes' crew travel times, trip passing times, path nodes and work block ends,
 * and only then removes it from the network and confirms the changes. The IsUsed, UsedBy… and
 * IsTerminus methods scan the same structures, and UpdateAllPassingTimes pushes a node's relief
 * flag into every passing time at that node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Network
{
    public class NodeAction : IAction<Node>
    {
        public NodeAction(GlDocument glDocument)
            : base(glDocument)
        {
        }

        public NodeAction()
            : base(null)
        {
        }
        #region IAction<Node> Members

        /// <summary>
        /// An Id above the document's last issued node Id marks a node not yet in the network: with
        /// a last Id of 40, a node with Id 41 gets a fresh network node, while Id 12 updates the
        /// existing node 12. If no node has the Id, nothing changes and the result is still true.
        /// </summary>
        public override bool Edit(Node newNode)
        {
            ICollection<Node> nodes = _glDocument.Network.Nodes;
            if (newNode.Id > _glDocument.World.GetLastId("Node"))
            {
                Node node = _glDocument.Network.CreateNode();

                NodeAction nodeAction = new NodeAction(_glDocument);
                nodeAction.Copy(newNode, node);
            }
            else
            {
                foreach (Node node in nodes)
                {
                    if (node.Id == newNode.Id)
                    {
                        this.Copy(newNode, node);
                        break;
                    }
                }
            }
            return true;
        }

        public override object Delete(IEnumerable<Node> nodes)
        {
            return Delete(nodes, null);
        }

        /// <summary>
        /// Returns null once every node is removed and the changes are confirmed. If any removal
        /// step reports false, it returns that node at once, so later nodes stay and ConfirmChanges
        /// is never called. If confirming fails, it returns false.
        /// </summary>
        public override object Delete(IEnumerable<Node> nodes, object parent)
        {
            foreach (Node node in nodes)
            {
                bool result = true;

                // remove from Crew travel times
                int nodeId = node.Id;
                // Each origin node loses at most one travel time to the deleted node, because the
                // loop breaks after the first match.
                foreach (Node originNode in _glDocument.Network.Nodes)
                {
                    foreach (CrewTravelTime crewWalkingTime in originNode.CrewTravelTimes)
                    {
                        if (crewWalkingTime.Node.Id == node.Id)
                        {
                            result &= originNode.RemoveCrewTravelTime(crewWalkingTime);
                            break;
                        }
                    }
                }

                // remove from PassingTimes
                IEnumerable<PassingTime> passingTimes;
                foreach (Domain.Schedule.Trip trip in _glDocument.Schedule.Trips)
                {
                    IList<PassingTime> passingTimes2 = trip.PassingTimes;
                    // Matches by Id rather than by reference, so passing times holding another
                    // instance with the same Id are removed too.
                    passingTimes = from passingTime in passingTimes2
                                   where passingTime.Node.Id == nodeId
                                   select passingTime;
                    foreach (PassingTime tripPassingTime in passingTimes)
                    {
                        result &= trip.RemovePassingTime(tripPassingTime);
                    }
                }

                // remove from Routepaths
                IEnumerable<IElement> pathNodes;
                foreach (Path path in _glDocument.Network.Paths)
                {
                    pathNodes = from pathNode in path.PathNodes
                                where ((PathNode)pathNode).Node.Id == nodeId
                                select pathNode;
                    foreach (PathNode pathNode in pathNodes)
                    {
                        result &= path.RemovePathNode(pathNode);
                    }
                }

                // remove from Work blocks
                foreach (Domain.Schedule.WorkBlock block in _glDocument.Schedule.WorkBlocks)
                {
                    // Work blocks are kept and only lose the reference, unlike passing times and
                    // path nodes, which are removed.
                    if (block.StartNode != null && block.StartNode.Id == nodeId)
                        block.StartNode = null;

                    if (block.EndNode != null && block.EndNode.Id == nodeId)
                        block.EndNode = null;
                }
                
                // The node leaves the network only after all references to it are gone, so the
                // steps above must come first.
                result &= _glDocument.Network.RemoveNode(node);

                if(!result)
                {
                    return node;
                }
                
            }
            if (!this.ConfirmChanges(true))
                return false;
            
            return null;
        }

        /// <summary>
        /// Crew travel times are not compared, and the information point collections are compared
        /// with == rather than item by item.
        /// </summary>
        public override bool Equal(Node node1, Node node2)
        {
            return ((node1.Id == node2.Id) && 
                (node1.Name == node2.Name) && 
                (node1.Latitude == node2.Latitude) && 
                (node1.Longitude == node2.Longitude) &&
                (node1.ShortName == node2.ShortName) && 
                (node1.IsDepot == node2.IsDepot) &&
                (node1.IsReliefPoint == node2.IsReliefPoint) && (node1.InformationPoints == node2.InformationPoints));
        }

        public override Node Copy(Node node)
        {
            // Keeps the Id and sets IsCopy, which the two-argument Copy reads on the parent of
            // each information point and travel time to choose between recreating the item and
            // reusing it.
            Node nodeCopy = new Node(node.Id)
            {
                Name = node.Name,
                Latitude = node.Latitude,
                Longitude = node.Longitude,
                ShortName = node.ShortName,
                IsDepot = node.IsDepot,
                IsReliefPoint = node.IsReliefPoint,
                IsCopy = true
            };
            InformationPointAction informationPointAction = new InformationPointAction(_glDocument);
            foreach (InformationPoint infoPoint in node.InformationPoints)
            {
                nodeCopy.AddInformationPoint(informationPointAction.Copy(infoPoint));
            }
            CrewTravelTimeAction crewWalkingTimeAction = new CrewTravelTimeAction(_glDocument);
            foreach (CrewTravelTime crewWalkingTime in node.CrewTravelTimes)
            {
                nodeCopy.AddCrewTravelTime(crewWalkingTimeAction.Copy(crewWalkingTime));
            }
            return nodeCopy;
        }

        /// <summary>
        /// Id and IsCopy are not transferred, so the target keeps its own identity. Both child
        /// lists are cleared and rebuilt.
        /// </summary>
        public override void Copy(Node nodeOriginal, Node nodeToUpdate)
        {
            nodeToUpdate.Name = nodeOriginal.Name;
            nodeToUpdate.Latitude = nodeOriginal.Latitude;
            nodeToUpdate.Longitude = nodeOriginal.Longitude;
            nodeToUpdate.ShortName = nodeOriginal.ShortName;
            nodeToUpdate.IsDepot = nodeOriginal.IsDepot;
            nodeToUpdate.IsReliefPoint = nodeOriginal.IsReliefPoint;

            nodeToUpdate.ClearInformationPoints();
            foreach (InformationPoint informationPoint in nodeOriginal.InformationPoints)
            {
                // A point whose parent is a real node is recreated from its time and description,
                // so the original node keeps its own instance. A point from a copy made by
                // Copy(Node) is added as it is.
                if (!((Node)informationPoint.Parent).IsCopy)
                {
                    nodeToUpdate.CreateInformationPoint(informationPoint.Time, informationPoint.Description);
                }
                else
                {
                    nodeToUpdate.AddInformationPoint(informationPoint);
                }
            }
            nodeToUpdate.ClearCrewTravelTimes();
            foreach (CrewTravelTime crewWalkingTime in nodeOriginal.CrewTravelTimes)
            {
                if (!((Node)crewWalkingTime.Parent).IsCopy)
                {
                    // Recreated with the same target node and duration. An entry from a copy is
                    // reused, as with information points.
                    nodeToUpdate.CreateCrewTravelTime(crewWalkingTime.Node, crewWalkingTime.Duration);
                }
                else
                {
                    nodeToUpdate.AddCrewTravelTime(crewWalkingTime);
                }
            }
        }

        public override bool IsUsed(Node node)
        {
            return IsUsed(node.Id);
        }

        /// <summary>
        /// Looks only at path nodes and work block ends, and a null node on either is skipped.
        /// Passing times and trips are checked separately by UsedByPassingTime and IsTerminus.
        /// </summary>
        public bool IsUsed(int nodeId)
        {
            foreach (Path path in _glDocument.Network.Paths)
            {
                foreach (PathNode pathNode in path.PathNodes)
                {
                    if (pathNode.Node != null && pathNode.Node.Id == nodeId)
                        return true;
                }
            }

            foreach (Domain.Schedule.WorkBlock block in _glDocument.Schedule.WorkBlocks)
            {
                if ((block.StartNode != null && block.StartNode.Id == nodeId) ||
                   (block.EndNode != null && block.EndNode.Id == nodeId))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check if node is used by any passing time
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public IList UsedByPassingTime(Node node)
        {
            IList usedBy = new ArrayList();

            // check used by GNetTrip
            foreach (Domain.Schedule.Trip gnetTrip in _glDocument.Schedule.Trips)
                foreach (PassingTime gnetPassingTime in gnetTrip.PassingTimes)
                    if (gnetPassingTime.Node.Id == node.Id)
                    {
                        usedBy.Add(gnetPassingTime);
                    }

            return usedBy;
        }

        /// <summary>
        /// Check if node is used by RoutePath
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public IList UsedByPaths(Domain.Network.Node node)
        {
            IList usedBy = new ArrayList();

            // check used by Routepaths
            foreach (Domain.Network.Path path in _glDocument.Network.Paths)
                foreach (Domain.Network.PathNode pathNode in path.PathNodes)
                    if (pathNode.Node.Id == node.Id)
                    {
                        // The break lists each path at most once, even if it passes the node
                        // several times.
                        usedBy.Add(path);
                        break;
                    }

            return usedBy;
        }

        /// <summary>
        /// Check if node is used by Work blocks
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public IList UsedByWorkBlocks(Domain.Network.Node node)
        {
            IList usedBy = new ArrayList();

            // check used by Work blocks
            foreach (Domain.Schedule.WorkBlock block in _glDocument.Schedule.WorkBlocks)
            {
                if (block.StartNode != null && block.StartNode.Id == node.Id)
                    usedBy.Add(block);

                // A block is listed twice when both ends match as different objects, and once when
                // start and end are the same object.
                if (block.EndNode != null && block.EndNode != block.StartNode && block.EndNode.Id == node.Id)
                    usedBy.Add(block);
            }

            return usedBy;
        }

        /// <summary>
        /// Lists the travel times stored on this node, not those of other nodes that point to it;
        /// Delete removes the latter.
        /// </summary>
        public IList UsedByCrewWalkingTimes(Node node)
        {
            IList usedBy = new ArrayList();
            foreach (CrewTravelTime crewWalkingTime in node.CrewTravelTimes)
            {
                usedBy.Add(crewWalkingTime);
            }
            return usedBy;
        }

        public bool IsTerminus(Node node)
        {
            int nodeId = node.Id;
            // Only the first and last node of each trip count; a node used only partway along a
            // trip is not a terminus.
            foreach (Domain.Schedule.Trip gnetTrip in _glDocument.Schedule.Trips)
                if (gnetTrip.StartNode.Id == nodeId || gnetTrip.EndNode.Id == nodeId)
                    return true;
            return false;
        }

        public void UpdateAllPassingTimes(Node node)
        {
            // update the node's relief point flag in all passing times
            int nodeId = node.Id;
            // A depot counts as a relief point: a node with IsDepot true and IsReliefPoint false
            // gives true to every passing time at it.
            bool isReliefPoint = node.IsReliefPoint || node.IsDepot;
            ICollection<LanvoLor.Domain.Schedule.Trip> trips = _glDocument.Schedule.Trips;
            foreach (Domain.Schedule.Trip trip in trips)
                foreach (PassingTime passingTime in trip.PassingTimes)
                    if (passingTime.Node.Id == nodeId)
                        passingTime.IsReliefPoint = isReliefPoint;
        }
        #endregion
    }
}
