/*
 * Keeps a cloned graph and a random generator, with a property that passes node-list reads and
 * writes through to that clone.
 */
using System;
using System.Collections.Generic;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    internal class RandomAssigner
    {
        CBNGraph _graph;
        int _depotCount;

        /// <summary>
        /// No list is cached here, so each access sees the graph's current Nodes.
        /// </summary>
        List<CBNNode> _nodes { get => _graph.Nodes; set => _graph.Nodes = value; }
        private Random _rnd = new Random();

        public RandomAssigner(CBNGraph graph)
        {
            _graph = graph.Clone();
        }
    }
}
