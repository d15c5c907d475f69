using System;
using System.Collections.Generic;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Network
{
    [Serializable]
    public class Network : GLElement
    {
        public Network(int id)
            : base(Model.NetworkType, id)
        { }
        public Network(IDomainWorld world)
            : base(world, Model.NetworkType)
        { }

        /// <summary>
        /// Lines in the network ordered by Id
        /// </summary>
        /// <value>ICollection[Line]</value>
        public ICollection<Line> Lines
        {
            get
            {
                // Each read builds a new sorted list, so callers may change or sort the result
                // without touching the network, and repeated reads cost a full copy and sort.
                List<Line> Lista = new List<Line>();
                foreach (IElement Elemento in GetElements("Lines"))
                {
                    Lista.Add((Line)Elemento);
                }
                Lista.Sort(
                delegate(Line elem1, Line elem2)
                {
                    // Subtracting ids orders ascending; it would overflow only for ids far apart
                    // near the int limits, for example int.MinValue and 1.
                    return elem1.Id - elem2.Id;
                });
                return Lista;
            }
        }

        /// <summary>
        /// Nodes in the network ordered by Id
        /// </summary>
        /// <value>ICollection[Node]</value>
        public ICollection<Node> Nodes
        {
            get
            {
                List<Node> Lista = new List<Node>();
                // Unlike Lines and Paths, nodes come from GetCollection and are cast in the
                // foreach, so a non-Node entry would throw here.
                foreach (Node Elemento in GetCollection("Nodes"))
                {
                    Lista.Add(Elemento);
                }
                Lista.Sort(
                delegate(Node elem1, Node elem2)
                {
                    return elem1.Id - elem2.Id;
                });
                return Lista;
            }
        }

        /// <summary>
        /// Nodos que son puntos de relevo en la red
        /// </summary>
        /// <value></value>
        public ICollection<Node> ReliefPointsNodes
        {
            get
            {
                List<Node> Lista = new List<Node>();
                foreach (Node Elemento in GetCollection("Nodes"))
                {
                    // Depots count as relief points too, so a depot appears here even when
                    // IsReliefPoint is false.
                    if (Elemento.IsReliefPoint || Elemento.IsDepot)
                        Lista.Add(Elemento);
                }
                Lista.Sort(
                delegate(Node elem1, Node elem2)
                {
                    return elem1.Id - elem2.Id;
                });
                return Lista;
            }
        }

        /// <summary>
        /// Paths in the network ordered by Id
        /// </summary>
        /// <value>ICollection[Path]</value>
        public ICollection<Path> Paths
        {
            get
            {
                List<Path> Lista = new List<Path>();
                foreach (IElement Elemento in GetElements("Paths"))
                {
                    Lista.Add((Path)Elemento);
                }
                Lista.Sort(
                delegate(Path elem1, Path elem2)
                {
                    return elem1.Id - elem2.Id;
                });
                return Lista;
            }
        }

        /// <summary>
        /// VehicleType in the network ordered by Id
        /// </summary>
        /// <value>ICollection[VehicleType]</value>
        public ICollection<VehicleType> VehicleTypes
        {
            get
            {
                List<VehicleType> Lista = new List<VehicleType>();
                foreach (IElement Elemento in GetElements("VehicleTypes"))
                {
                    Lista.Add((VehicleType)Elemento);
                }
                Lista.Sort(
                    delegate(VehicleType elem1, VehicleType elem2)
                    {
                        return elem1.Id - elem2.Id;
                    });
                return Lista;
            }
        }

        /// <summary> 
        /// Add a given line to the network.
        /// </summary>
        /// <param name="line"></param>
        public void AddLine(Line line)
        {
            AddElement("Lines", line);
        }

        /// <summary> 
        /// Add a given node to the network.
        /// </summary>
        /// <param name="node"></param>
        public void AddNode(Node node)
        {
            AddElement("Nodes", node);
        }

        /// <summary> 
        /// Add a given path to the network.
        /// </summary>
        /// <param name="path"></param>
        public void AddPath(Path path)
        {
            AddElement("Paths", path);
        }

        /// <summary> 
        /// Add a given vehicleType to the network.
        /// </summary>
        /// <param name="vehicleType"></param>
        public void AddVehicleType(VehicleType vehicleType)
        {
            AddElement("VehicleTypes", vehicleType);
        }

        /// <summary> 
        /// Create a new line and add it to the network.
        /// </summary>
        /// <returns></returns>
        public Line CreateLine()
        {
            return (Line)CreateElement("Lines");
        }

        /// <summary> 
        /// Create a new node and add it to the network.
        /// </summary>
        /// <returns></returns>
        public Node CreateNode()
        {
            return (Node)CreateElement("Nodes");
        }

        /// <summary> 
        /// Create a new node and add it to the network.
        /// </summary>
        /// <returns></returns>
        public Node CreateNode(decimal latitude, decimal longitude)
        {
            // The node is created and added before its coordinates are set, so any observer of the
            // add sees it without position.
            Node Elm = (Node)CreateElement("Nodes");
            Elm.Latitude = latitude;
            Elm.Longitude = longitude;
            return Elm;
        }

        /// <summary> 
        /// Create a new path and add it to the network.
        /// </summary>
        /// <returns></returns>
        public Path CreatePath()
        {
            return (Path)CreateElement("Paths");
        }

        /// <summary> 
        /// Create a new vehicleType and add it to the network.
        /// </summary>
        /// <returns></returns>
        public VehicleType CreateVehicleType()
        {
            return (VehicleType)CreateElement("VehicleTypes");
        }

        /// <summary> 
        /// Returns the line with the given index. Please note that the index
        /// does not depend on the position of the line in the network. 
        /// Therefore, GetLine(0) does not 
        /// necessarily return the first line in the network.
        /// </summary>
        /// <param name="listIndex">the index from 0 to (lines-1)</param>
        /// <returns>Line</returns>
        public Line GetLine(int listIndex)
        {
            // The index is the storage position in the "Lines" collection, not the order of the
            // sorted Lines property.
            return (Line)GetElement("Lines", listIndex);
        }

        /// <summary>
        /// Metodo requerido para la carga de documentos gl antiguos
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Line GetLine(string key)
        {
            return (Line)GetElement("Lines", key);
        }

        /// <summary> 
        /// Returns the node with the given id.
        /// </summary>
        /// <param name="nodeId">the id of the node</param>
        /// <returns>Node</returns>
        public Node GetNode(int nodeId)
        {
            // Nodes are keyed as "<NODE_ELEMENT_NAME>:<id>"; for example id 7 gives the key built
            // from that name followed by ":7".
            return (Node)GetElement("Nodes", string.Format("{0}:{1}",Model.NODE_ELEMENT_NAME, nodeId));
        }

        /// <summary>
        /// Metodo requerido para la carga de documentos gl antiguos
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Node GetNode(string key)
        {
            return (Node)GetElement("Nodes", key);
        }

        /// <summary> 
        /// Returns the path with the given index. Please note that the index
        /// does not depend on the position of the path in the network. 
        /// Therefore, GetPath(0) does not 
        /// necessarily return the first path in the network.
        /// </summary>
        /// <param name="listIndex">the index from 0 to (paths-1)</param>
        /// <returns>Path</returns>
        public Path GetPath(int listIndex)
        {
            return (Path)GetElement("Paths", listIndex);
        }

        /// <summary>
        /// Metodo requerido para la carga de documentos gl antiguos
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Path GetPath(string key)
        {
            return (Path)GetElement("Paths", key);
        }

        /// <summary>
        /// Gets the path by path id.
        /// </summary>
        /// <param name="pathId">The path id.</param>
        /// <returns></returns>
        public Path GetPathById(int pathId)
        {
            // Same key scheme as GetNode, using PATH_ELEMENT_NAME, so this finds a path by id
            // without scanning.
            return (Path)GetElement("Paths", string.Format("{0}:{1}", Model.PATH_ELEMENT_NAME, pathId));
        }

        /// <summary> 
        /// Returns the vehicleType with the given index. Please note that the index
        /// does not depend on the position of the vehicleType in the network. 
        /// Therefore, GetVehicleType(0) does not 
        /// necessarily return the first vehicleType in the network.
        /// </summary>
        /// <param name="listIndex">the index from 0 to (vehicleTypes-1)</param>
        /// <returns>VehicleType</returns>
        public VehicleType GetVehicleType(int listIndex)
        {
            return (VehicleType)GetElement("VehicleTypes", listIndex);
        }

       /// <summary>
        /// Metodo requerido para la carga de documentos gl antiguos
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public VehicleType GetVehicleType(string key)
        {
            return (VehicleType)GetElement("VehicleTypes", key);
        }

       

        /// <summary> 
        /// Remove a given line from the network. The method returns true if
        /// the line exists.
        /// This triggers validation.
        /// </summary>
        /// <param name="line"></param>
        /// <returns>bool</returns>
        public bool RemoveLine(Line line)
        {
            return RemoveElement("Lines", line);
        }

        /// <summary> 
        /// Remove a given node from the network. The method returns true if
        /// the node exists.
        /// This triggers validation.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>bool</returns>
        public bool RemoveNode(Node node)
        {

            ((GlDocument)Parent).Graphic.RemoveTripsNodeHeight(node);
            return RemoveElement("Nodes", node);
        }

        /// <summary> 
        /// Remove a given path from the network. The method returns true if
        /// the path exists.
        /// This triggers validation.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>bool</returns>
        public bool RemovePath(Path path)
        {
            return RemoveElement("Paths", path);
        }

        /// <summary> 
        /// Remove a given vehicleType from the network. The method returns true if
        /// the vehicleType exists.
        /// This triggers validation.
        /// </summary>
        /// <param name="vehicleType"></param>
        /// <returns>bool</returns>
        public bool RemoveVehicleType(VehicleType vehicleType)
        {
            return RemoveElement("VehicleTypes", vehicleType);
        }

        /// <summary>
        /// Gets the last node with the biggest id.
        /// </summary>
        /// <returns></returns>
        public Node GetLastNode()
        {
            // Returns null when there are no nodes; ids below zero are never picked since the
            // search starts above -1.
            Node lastNode = null;

            int lastValue = -1;

            // Nodes is already sorted by id, so this ends on the last element; the loop only keeps
            // that result independent of the order.
            foreach (Node node in Nodes)
            {
                if (node.Id > lastValue)
                {
                    lastValue = node.Id;
                    lastNode = node;
                }
            }
            return lastNode;
        }

        /// <summary>
        /// Gets the last vehicle type.
        /// </summary>
        /// <returns></returns>
        public VehicleType GetLastVehicleType()
        {
            // Same rule as GetLastNode: null for an empty set or when every id is negative.
            int lastValue = -1;
            VehicleType lastVehicleType = null;
            foreach (VehicleType vehicle in VehicleTypes)
            {
                if (vehicle.Id > lastValue)
                {
                    lastVehicleType = vehicle;
                    lastValue = vehicle.Id;
                }
            }

            return lastVehicleType;
        }

        /// <summary>
        /// Finds the path for two given list of nodes. There should be one path that has exactly these two nodes in a consecutive order
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="endNode">The end node.</param>
        /// <returns></returns>
        public Path FindPath(Node startNode, Node endNode)
        {
            // Paths are checked in id order and the first match wins.
            foreach (Path path in Paths)
            {
                var enumerator = path.PathNodes.GetEnumerator();
                var startNodeFound = false;
                while (enumerator.MoveNext())
                {
                    var pathNode = (PathNode)enumerator.Current;
                    // Nodes are compared by Name, not identity, so different nodes sharing a name
                    // match. The end node must come right after the start node.
                    if (startNodeFound && pathNode.Node.Name == endNode.Name) return path;
                    startNodeFound = pathNode.Node.Name == startNode.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the path for two given list of nodes. There should be one path that has exactly these two nodes in a consecutive order
        /// </summary>
        /// <param name="nodes">The nodes.</param>
        /// <returns></returns>
        public Path FindPath(List<Node> nodes)
        {
            foreach (Path path in Paths)
            {
                var count = 0;
                var enumerator = path.PathNodes.GetEnumerator();
                // Matches the given nodes as consecutive stops by Name; no stop may come between
                // them. For nodes A,C a path A,B,C does not match.
                while (enumerator.MoveNext() && count < nodes.Count)
                {
                    var pathNode = (PathNode)enumerator.Current;
                    if (pathNode.Node.Name == nodes[count].Name) count++;
                    else count = pathNode.Node.Name == nodes[0].Name ? 1 : 0;
                }

                // An empty list gives count 0 >= 0, so the first path by id is returned; null only
                // when no path matches or there are none.
                if (count >= nodes.Count) return path;
            }

            return null;
        }
    }
}
