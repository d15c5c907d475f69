/*
 * Edits, copies, compares and removes the nodes of a path. Each node refers to a network Node and
 * carries the duration and distance of the hop into it. Edit either updates a node the parent path
 * already holds or appends it: through the path when the path belongs to a world, or by adding the
 * object itself otherwise. Deletion works on the parent path's "PathNodes" list by node id. Copies
 * are detached and flagged IsCopy, and PathAction uses them when copying whole paths.
 */
using System.Collections.Generic;
using System.Linq;

using LanvoLor.Domain.Network;
using LanvoLor.Domain;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Network
{
    public class PathNodeAction : IAction<PathNode>
    {
        public PathNodeAction(GlDocument glDocument)
            : base(glDocument)
        {}

        public PathNodeAction()
            : base(null)
        { }

        public override bool Edit(PathNode newPathNode)
        {
            // With no parent path nothing changes; the result is true unless the node has no Node.
            return Edit(newPathNode, null);
        }

        public bool Edit(PathNode newPathNode, Path parentPath)
        {
            if (newPathNode.Node == null)
            {
                return false;
            }

            if (parentPath != null)
            {
                IEnumerable<IElement> pathNodes = parentPath.PathNodes;
                // Membership is tested with Contains; the matching entry is then found by Id and
                // overwritten with the new values.
                if (pathNodes.Contains(newPathNode))
                {
                    foreach (PathNode pathNode in pathNodes)
                    {
                        if (pathNode.Id == newPathNode.Id)
                        {
                            Copy(newPathNode, pathNode);
                            break;
                        }
                    }
                }
                else
                {
                    if (parentPath.World != null)
                    {
                        parentPath.CreatePathNode(newPathNode.Node, newPathNode.Duration, newPathNode.Distance);
                    }
                    else
                    {
                        parentPath.AddPathNode(newPathNode);
                    }
                }
            }
            
            return true;
        }

        public override object Delete(IEnumerable<PathNode> pathNodes)
        {
            // Without a parent path nothing is removed and false is returned.
            return false;
        }

        public override object Delete(IEnumerable<PathNode> pathNodes, object parent)
        {
            bool isRemoved = true;

            foreach (PathNode pathNode in pathNodes)
            {
                // parent must be the Path that owns the nodes. For each node, the first entry with
                // the same id is removed from the path's list; a missing id makes the result
                // false, but the remaining nodes are still processed.
                Path parentPath = ((Path)parent);
                int id = pathNode.Id;
                bool temporaryBool = false;
                IList<IElement> pathNodeList = parentPath.GetList("PathNodes");

                for (int i = 0; i < pathNodeList.Count; i++)
                {
                    IElement temp = pathNodeList[i];
                    if (((PathNode)temp).Id == id)
                    {
                        pathNodeList.RemoveAt(i);
                        temporaryBool = true;
                        break;
                    }
                }

                isRemoved &= temporaryBool;
            }

            // Returns false if any node was not found, otherwise null, including for an empty
            // sequence.
            if (!isRemoved)
            {
                return isRemoved;
            }

            return null;
        }

        public override bool Equal(PathNode pathNode1, PathNode pathNode2)
        {
            // Nodes are equal when they refer to the same Node id with the same duration and
            // distance; their own ids are not compared.
            if (pathNode1.Node.Id == pathNode2.Node.Id)
            {
                if (pathNode1.Duration == pathNode2.Duration)
                {
                    if (pathNode1.Distance == pathNode2.Distance)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override PathNode Copy(PathNode pathNode)
        {
            // The copy keeps the id and shares the same Node reference.
            PathNode pathNodeToReturn = new PathNode(pathNode.Id)
            {
                Duration = pathNode.Duration,
                Node = pathNode.Node,
                Distance = pathNode.Distance,
                IsCopy = true
            };

            return pathNodeToReturn;
        }

        public override void Copy(PathNode pathNodeOriginal, PathNode pathNodeToUpdate)
        {
            // Only the values are copied; the target keeps its own id.
            pathNodeToUpdate.Distance = pathNodeOriginal.Distance;
            pathNodeToUpdate.Duration = pathNodeOriginal.Duration;
            pathNodeToUpdate.Node = pathNodeOriginal.Node;
        }

        public override bool IsUsed(PathNode pathNode)
        {
            // Path nodes are never reported as in use.
            return false;
        }
    }
}
