/*
 * Keeps the document's network paths and their ordered path nodes in step with edited data, and
 * reports which trips and lines use a path. Edit sends an incoming path, by id, either to an
 * update of the existing path or to a newly created one. The two-argument Copy moves IsEmpty and
 * the nodes across, passing node copies to PathNodeAction. UpdatePathNodes rewrites a path's nodes
 * from an edited node list plus the segments between them, and CopyReverse builds a new network
 * path running the other way. Copies flagged IsCopy are detached from the network, and that flag
 * decides how nodes are transferred.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using LanvoLor.Domain.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using System.Collections;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.BusinessLogic.Network
{
    public class PathAction : IAction<Path>
    {
        public PathAction(GlDocument glDocument)
            : base(glDocument)
        {}

        public PathAction()
            : base(null)
        { }

        public override bool Edit(Path newPath)
        {
            ICollection<Path> paths = _glDocument.Network.Paths;
            // An id above the last issued "Path" id means a new path: the network creates it and
            // newPath's data is copied in. An id at or below that limit with no matching path
            // changes nothing, and true is still returned.
            if (newPath.Id > _glDocument.World.GetLastId("Path"))
            {
                Path pathToUpdate = _glDocument.Network.CreatePath();
                PathAction pathAction = new PathAction(_glDocument);
                pathAction.Copy(newPath, pathToUpdate);
            }
            else
            {
                foreach (Path path in paths)
                {
                    if (path.Id == newPath.Id)
                    {
                        Copy(newPath, path);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Each node after the first takes its duration and distance from the segment before it, so
        /// segments must hold at least pathNodes.Count - 1 entries. For nodes A, B, C with segments
        /// A→B and B→C, B gets the first segment's values and C gets the second's.
        /// </summary>
        public void UpdatePathNodes(Path path, ObservableCollection<PathNode> pathNodes, ObservableCollection<Segment> segments)
        {
            for (int i = 0; i < pathNodes.Count;i++)
            {
                Segment segment = null;

                if (i > 0)
                {
                    segment = segments[i - 1];
                }

                int? duration = new int?();
                int? distance = new int?();

                if ((segment != null) && (i != 0))
                {
                    duration = segment.Duration;
                    distance = segment.Distance;
                }
                // Positions the path already has are updated in place; the first node only has its
                // Node replaced and keeps its stored duration and distance.
                if (i < path.GetCount("PathNodes"))
                {
                    PathNode pathNode = (PathNode)path.GetElement("PathNodes", i); 

                    if (i == 0)
                    {
                        pathNode.Node = pathNodes[i].Node;
                    }
                    else
                    {
                        pathNode.Node = pathNodes[i].Node;
                        pathNode.Duration = duration;
                        pathNode.Distance = distance;
                    }
                
                }
                else
                {
                    // A path not attached to a world takes the given PathNode object itself; an
                    // attached path creates a new node through CreatePathNode.
                    if (path.World == null)
                    {
                        PathNode pathNode = pathNodes[i];
                        pathNode.Distance = distance;
                        pathNode.Duration = duration;
                        path.AddPathNode(pathNode);
                    }
                    else
                    {
                        path.CreatePathNode(pathNodes[i].Node, duration, distance);
                    }
                }
            }

            //Delete last keys if key set shrink
            if (pathNodes.Count < path.GetCount("PathNodes"))
            {
                // Removing from the last index downward keeps the lower indices valid while the
                // list shrinks.
                for (int i = path.GetCount("PathNodes") - 1; i >= pathNodes.Count; i--)
                {
                    path.RemoveElement("PathNodes", i);
                }
            }
        }

        public override object Delete(IEnumerable<Path> paths)
        {
            return Delete(paths, null);
        }

        public override object Delete(IEnumerable<Path> paths, object parent)
        {
            foreach (Path path in paths)
            {
                if (!_glDocument.Network.RemovePath(path))
                {
                    return path;
                }
            }

            // Returns null on success, the path the network refused to remove (paths removed
            // before it stay removed), or false when confirming the changes fails.
            if (!ConfirmChanges(true))
            {
                return false;
            }

            return null;
        }

        public override bool Equal(Path path1, Path path2)
        {
            if (path1.Id == path2.Id)
            {
                if (path1.IsEmpty == path2.IsEmpty)
                {
                    // PathNodes, StartNode and EndNode are compared with the == operator, not
                    // element by element.
                    if (path1.PathNodes == path2.PathNodes)
                    {
                        if (path1.StartNode == path2.StartNode)
                        {
                            if (path1.EndNode == path2.EndNode)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override Path Copy(Path path)
        {
            Path pathToReturn = new Path(path.Id)
            {
                IsEmpty = path.IsEmpty,
                IsCopy = true
            };
            PathNodeAction pathNodeAction = new PathNodeAction(_glDocument);
            foreach (PathNode pathNode in path.PathNodes)
            {
                pathToReturn.AddPathNode(pathNodeAction.Copy(pathNode));
            }

            return pathToReturn;
        }

        public Path CopyReverse(Path path)
        {
            // The reversed path is created in the network, unlike the detached result of the
            // single-argument Copy.
            Path returnPath = _glDocument.Network.CreatePath();
            returnPath.IsEmpty = path.IsEmpty;

            List<PathNode> pathNodes = new List<PathNode>();
            foreach (PathNode pathNode in path.PathNodes)
            {
                pathNodes.Add(pathNode);
            }

            // A node's duration and distance describe the hop from the previous node, so in the
            // reversed path each node takes the values of the node emitted just before it. -1
            // marks the first pass, whose node gets none. For A(null), B(5), C(7) the result is
            // C(null), B(7), A(5).
            int? duration = -1;
            int? distance = -1;

            for (int i = pathNodes.Count - 1; i > -1; i--)
            {
                PathNode pathNode = pathNodes[i];

                if (duration != -1)
                {

                    returnPath.CreatePathNode(pathNode.Node, duration, distance);
                }
                else
                {
                    returnPath.CreatePathNode(pathNode.Node, null, null);
                }
                duration = pathNode.Duration;
                distance = pathNode.Distance;
            }

            return returnPath;
        }

        public override void Copy(Path pathOriginal, Path pathToUpdate)
        {
            pathToUpdate.IsEmpty = pathOriginal.IsEmpty;
            pathToUpdate.ClearPathNodes();

            PathNodeAction pathNodeAction = new PathNodeAction(_glDocument);

            foreach (PathNode pathNode in pathOriginal.PathNodes)
            {
                // Nodes of a live path are recreated on the target; nodes of a detached copy are
                // copied and added.
                if (!((Path)pathNode.Parent).IsCopy)
                {
                    pathToUpdate.CreatePathNode(pathNode.Node, pathNode.Duration, pathNode.Distance);
                }
                else
                {
                    pathToUpdate.AddPathNode(pathNodeAction.Copy(pathNode));
                }
            }
        }

        public override bool IsUsed(Path path)
        {
            foreach (Trip trip in _glDocument.Schedule.Trips)
            {
                // Trips are checked first, then every line path of every line.
                if (trip.Path.Id == path.Id)
                {
                    return true;
                }
            }

            foreach (Line line in _glDocument.Network.Lines)
            {
                foreach (LinePath linePath in line.LinePathList)
                {
                    if (linePath.Path.Id == path.Id)
                    {
                        return true;
                    }
                }
            }


            return false;
        }

        public IList UsedByLines(Path path)
        {
            IList lines = new ArrayList();
            foreach (Line line in _glDocument.Network.Lines)
            {
                foreach (LinePath linePath in line.LinePathList)
                {
                    if (linePath.Path.Id == path.Id)
                    {
                        lines.Add(line);
                        // The break leaves only the inner loop, so each line is listed once
                        // however many of its line paths use the path.
                        break;
                    }
                }
            }

            return lines;
        }

        public IList UsedByTrips(Path path)
        {
            IList trips = new ArrayList();
            foreach (Trip trip in _glDocument.Schedule.Trips)
            {
                // Every matching trip is collected, not just the first.
                if (trip.Path.Id == path.Id)
                {
                    trips.Add(trip);
                }
            }

            return trips;
        }

        private Segment GetSegmentByEndNode(ObservableCollection<Segment> segments, Node node)
        {
            foreach (Segment segment in segments)
            {
                // Returns the first segment that ends at node, or null when none does.
                if (segment.EndNode == node)
                {
                    return segment;
                }
            }

            return null;
        }
    }
}
