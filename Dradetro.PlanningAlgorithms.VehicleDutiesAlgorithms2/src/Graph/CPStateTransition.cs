using System;
using System.Collections.Generic;
using System.Linq;


namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    /// <summary>
    /// Va explorando el grafo de pathing, y mantiene el estado de exploración.
    /// </summary>
    internal class CPStateTransition
    {
        /// <summary>
        /// The selector picks one link from the current option list; the comparer orders the
        /// remaining nodes so the node at index 0 is the one expanded next.
        /// </summary>
        UnlinkedGraph.Selector<CPLink> _selector;
        UnlinkedGraph.Comparer _comparer;

        bool _hasOptions;

        bool _isTerminal;

        /// <summary>
        /// One option list per expanded node, kept in step with _assigningNodes; the top list
        /// shrinks as links are tried, and RollBack pops it once it is empty or the search is
        /// ending.
        /// </summary>
        Stack<List<CPLink>> _possibleLinks;

        Stack<CPLink> _assignedLinks;

        Stack<CPNode> _assignedNodes;

        Stack<CPNode> _assigningNodes;

        List<CPNode> _remaining;

        CPNode _node;

        /// <summary>
        /// One entry per SolveAuxiliar step, holding every link and depot pair cut by that step, so
        /// RollBack can put exactly those pairs back in reverse order.
        /// </summary>
        Stack<Dictionary<CPLink, List<CBNDepot>>> _removedLinkDepots;

        public CPStateTransition(List<CPNode> remaining, UnlinkedGraph.Selector<CPLink> selector, UnlinkedGraph.Comparer comparer)
        {
            _selector = selector;
            _remaining = remaining;
            _comparer = comparer;

            foreach (CPNode node in _remaining)
            {
                // Every remaining node is reset to the same marker before the first sort.
                node.tempIndex = -100;
            }
            _remaining.Sort(new Comparison<CPNode>(_comparer));

            _assignedLinks = new Stack<CPLink>();
            _assignedNodes = new Stack<CPNode>();
            _assigningNodes = new Stack<CPNode>();

            _possibleLinks = new Stack<List<CPLink>>();
            _removedLinkDepots = new Stack<Dictionary<CPLink, List<CBNDepot>>>();

            _isTerminal = false;
            _hasOptions = false;

            List<CPLink> links = null;

            // With no nodes to assign, the state starts terminal and every stack stays empty.
            if (_remaining.Count == 0)
            {
                _isTerminal = true;
                return;
            }
            // las ligas del estado inicial pueden ser los arcos de un nodo en particular
            // si es un nodo de inicio de un viaje o un arco de entrada a ese nodo.
            if (_remaining[0].IsStart)
            {
                // Para este caso particular las ligas son las ligas  que entran a ese nodo
                links = new List<CPLink>(_remaining[0].BackLinks);
            }
            else
            {
                links = new List<CPLink>(_remaining[0].Links); // se busca todos los arcos
            }

            // Options exist only when the first node has more than one candidate link; with none
            // the state is terminal from the start, but the empty list is still pushed.
            if (links.Count > 1)
            {
                _hasOptions = true;
            }
            if (links.Count == 0)
            {
                _isTerminal = true;
            }

            _possibleLinks.Push(links);
            _assigningNodes.Push(_remaining[0]);
        }

        internal bool IsTerminal()
        {
            return _isTerminal;
        }

        internal bool HasOptions
        {
            get
            {
                return _hasOptions;
            }
        }

        /// <summary>
        /// Takes one step: picks a link for the node on top, marks its ends as assigned, prunes the
        /// links this choice makes impossible and records them for undo. Steps with exactly one
        /// candidate and no linked depots recurse straight away, so one call can push several
        /// levels.
        /// </summary>
        internal void SolveAuxiliar()
        {
            // pop the current node, assign a link, delete the link, push the node to the possible links
            // if there are more nodes to check it calls its self.
            // otherwise it sets the state to final and returns.

            List<CPLink> prevLinks = _possibleLinks.Pop();
            // The chosen link is removed from its option list before the list goes back on the
            // stack, so a later RollBack to this level cannot choose it again.
            CPLink link = _selector(prevLinks);
            prevLinks.Remove(link);
            _possibleLinks.Push(prevLinks);

            _assignedLinks.Push(link);
            
            // el parent se asigna ya que el arco está asignado
            if (_remaining.Contains(link.Parent))
            {
                link.Parent.Assigned = true;
                _assignedNodes.Push(link.Parent);
                _remaining.Remove(link.Parent);
            }
            // la dirección se asgina, ya que el arco está asignado
            if (_remaining.Contains(link.Direction))
            {
                link.Direction.Assigned = true;
                _assignedNodes.Push(link.Direction);
                _remaining.Remove(link.Direction);
            }

            Dictionary<CPLink, List<CBNDepot>> deletedLinks = new Dictionary<CPLink, List<CBNDepot>>();
            deletedLinks = AssignLink(link);

            // Pushed even when nothing was removed, so _removedLinkDepots and _assignedLinks
            // always have the same depth.
            _removedLinkDepots.Push(deletedLinks);

            if (_remaining.Count == 0)
            {
                _isTerminal = true;
                return;
            }

            // ordenar ascendentemente los nodos restantes
            _remaining.Sort(new Comparison<CPNode>(_comparer));

            // las opciones del siguiente estado son los arcos restantes
            List<CPLink> links;

            if (_remaining[0].IsStart)
            {
                links = new List<CPLink>(_remaining[0].BackLinks);
            }
            else
            {
                links = new List<CPLink>(_remaining[0].Links);
            }

            // A forced step with one link and no linked depots is taken at once. When several
            // links remain, nothing is pushed here and the state is neither terminal nor expanded,
            // so the caller is expected to take the next step.
            if (links.Count == 1 && _remaining[0].LinkedDepots.Count == 0)
            {
                _possibleLinks.Push(links);
                _assigningNodes.Push(_remaining[0]);
                SolveAuxiliar();
            }
            else if (links.Count == 0)
            {
                _isTerminal = true;
            }
        }

        /// <summary>
        /// Returns every link and depot pair pruned because the given link was chosen, for later
        /// undo by ReplaceLinks.
        /// </summary>
        private Dictionary<CPLink, List<CBNDepot>> AssignLink(CPLink link)
        {
            Dictionary<CPLink, List<CBNDepot>> deleted = new Dictionary<CPLink, List<CBNDepot>>();

            // Borra todos los otros arcos que salen del 
            // nodo que acaba de ser seleccionado (su origen)
            CPNode origin = link.Parent;
            CPNode direction = link.Direction;

            // origin and direction are read but not used; all the work is in RemoveAllOtherLinks.
            deleted = RemoveAllOtherLinks(link);

            return deleted;
        }

        /// <summary>
        /// REmover arcos el nodo asignado (tanto de entrada como de salida) que no han sido escogidos.
        /// La asignación del nodo se hace al seleccionar un arco que incluye a este nodo.
        /// Remueve también si uno de estos es el último arco de regreso a depósito
        /// </summary>
        /// <param name="link"></param>
        private Dictionary<CPLink, List<CBNDepot>> RemoveAllOtherLinks(CPLink link)
        {
            Dictionary<CPLink, List<CBNDepot>> removedLinks = new Dictionary<CPLink, List<CBNDepot>>();

            // Remueve todos los demás arcos que salen del nodo
            List<CPLink> otherLinks = new List<CPLink>(link.Parent.Links);
            // A copy is iterated because RemoveLink drops links from the node's live lists.
            foreach (CPLink otherLink in otherLinks)
            {
                // Links that have already lost all their depots have nothing left to remove.
                if (otherLink != link && otherLink.Depots.Count != 0)
                {
                    List<CBNDepot> depots = new List<CBNDepot>(otherLink.Depots);
                    removedLinks.Add(otherLink, depots);
                    foreach (CBNDepot depot in depots)
                    {
                        Dictionary<CPLink, List<CBNDepot>> newRemoved = RemoveLink(otherLink, depot);
                        foreach (CPLink nLink in newRemoved.Keys)
                        {
                            if (removedLinks.ContainsKey(nLink))
                            {
                                removedLinks[nLink].AddRange(newRemoved[nLink]);
                            }
                            else
                            {
                                removedLinks.Add(nLink, newRemoved[nLink]);
                            }
                        }
                    }
                }
            }

            CPNode otherNode = link.Parent.OtherNode;
            if (otherNode != null)
            {
                Dictionary<CBNDepot, List<CPLink>> depotBackLinks = otherNode.AvailableBackLinksPerDepot;
                foreach (CBNDepot depot in depotBackLinks.Keys)
                {
                    // The paired node can only continue with depots the chosen link serves; its
                    // back links for any other depot are cut.
                    if (!link.Depots.Contains(depot) && depotBackLinks[depot].Count != 0)
                    {
                        otherLinks = new List<CPLink>(depotBackLinks[depot]);

                        foreach (CPLink bLink in otherLinks)
                        {
                            if (bLink != link)
                            {
                                if (!removedLinks.ContainsKey(bLink))
                                {
                                    List<CBNDepot> removedDepots = new List<CBNDepot>();
                                    removedDepots.Add(depot);
                                    removedLinks.Add(bLink, removedDepots);
                                }
                                else
                                {
                                    removedLinks[bLink].Add(depot);
                                }
                                Dictionary<CPLink, List<CBNDepot>> newRemoved = RemoveLink(bLink, depot);

                                foreach (CPLink nLink in newRemoved.Keys)
                                {
                                    if (!removedLinks.ContainsKey(nLink))
                                    {
                                        removedLinks.Add(nLink, newRemoved[nLink]);
                                    }
                                    else
                                    {
                                        removedLinks[nLink].Add(depot);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            otherLinks = new List<CPLink>(link.Direction.BackLinks);
            foreach (CPLink bLink in otherLinks)
            {
                if (bLink != link)
                {
                    // Only depots not yet recorded for this link are removed, so a pair reached by
                    // an earlier pass is not removed or recorded twice.
                    List<CBNDepot> diff = null;
                    if (!removedLinks.ContainsKey(bLink))
                    {
                        diff = new List<CBNDepot>(bLink.Depots);
                        removedLinks.Add(bLink, diff);
                    }
                    else
                    {
                        diff = new List<CBNDepot>();

                        foreach (CBNDepot bDepot in bLink.Depots)
                        {
                            if (!removedLinks[bLink].Contains(bDepot))
                            {
                                diff.Add(bDepot);
                            }
                        }

                        removedLinks[bLink].AddRange(diff);
                    }
                    foreach (CBNDepot depot in diff)
                    {
                        Dictionary<CPLink, List<CBNDepot>> newRemoved = RemoveLink(bLink, depot);

                        foreach (CPLink nLink in newRemoved.Keys)
                        {
                            if (removedLinks.ContainsKey(nLink))
                            {
                                removedLinks[nLink].AddRange(newRemoved[nLink]);
                            }
                            else
                            {
                                removedLinks.Add(nLink, newRemoved[nLink]);
                            }
                        }
                    }
                }
            }

            
            otherNode = link.Direction.OtherNode;
            if (otherNode != null)
            {
                Dictionary<CBNDepot, List<CPLink>> depotLinks = otherNode.AvailableLinksPerDepot;
                foreach (CBNDepot depot in depotLinks.Keys)
                {
                    if (!link.Depots.Contains(depot) && depotLinks[depot].Count != 0)
                    {
                        otherLinks = new List<CPLink>(depotLinks[depot]);

                        foreach (CPLink dLink in otherLinks)
                        {
                            if (dLink != link)
                            {
                                if (!removedLinks.ContainsKey(dLink))
                                {
                                    List<CBNDepot> removedDepots = new List<CBNDepot>();
                                    removedDepots.Add(depot);
                                    removedLinks.Add(dLink, removedDepots);
                                }
                                else
                                {
                                    removedLinks[dLink].Add(depot);
                                }
                                Dictionary<CPLink, List<CBNDepot>> newRemoved = RemoveLink(dLink, depot);

                                foreach (CPLink nLink in newRemoved.Keys)
                                {
                                    if (!removedLinks.ContainsKey(nLink))
                                    {
                                        removedLinks.Add(nLink, newRemoved[nLink]);
                                    }
                                    else
                                    {
                                        removedLinks[nLink].Add(depot);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return removedLinks;
        }

        /// <summary>
        /// Remueve un specific link de un depósito en específico.
        /// </summary>
        /// <param name="link"></param>
        /// <param name="dep"></param>
        /// <returns></returns>
        internal Dictionary<CPLink, List<CBNDepot>> RemoveLink(CPLink link, CBNDepot dep)
        {
            // Este arco se quita de la lista de arcos disponibles en este nodo y el nodo de regreso también

            link.Parent.RemoveLinkDepot(link.Direction, dep);
            link.Direction.RemoveBackLinkDepot(link.Parent, dep);

            link.Parent.AvailableLinksPerDepot[dep].Remove(link);
            link.Direction.AvailableBackLinksPerDepot[dep].Remove(link);

            Dictionary<CPLink, List<CBNDepot>> removedLinks = new Dictionary<CPLink, List<CBNDepot>>();

            // ATENCIÓN! que a cada nodo nada más se le puede entrar por un vehículo por depósito
            // eso es válido que lo hacemos en este algoritmo,
            // no es válido si lo quieren aplicar a planeación de rutas de vehículos que hacen múltiples viajes entre depósitos.

            if (link.Direction.OtherNode != null)
            {
                // This reads as (not linked to dep and not assigned) or assigned: the cascade is
                // skipped only for an unassigned node that is linked to dep.
                if (!link.Direction.LinkedDepots.Contains(dep) && !link.Direction.Assigned || link.Direction.Assigned)
                {
                    if (link.Direction.AvailableBackLinksPerDepot[dep].Count == 0)
                    {
                        List<CPLink> backLinks = link.Direction.OtherNode.AvailableLinksPerDepot[dep];
                        foreach (CPLink bLink in backLinks)
                        {
                            if (!removedLinks.ContainsKey(bLink))
                            {
                                List<CBNDepot> removedDepots = new List<CBNDepot>();
                                removedDepots.Add(dep);
                                removedLinks.Add(bLink, removedDepots);
                            }
                            else
                            {
                                removedLinks[bLink].Add(dep);
                            }
                        }
                    }
                }
            }

            if (link.Parent.OtherNode != null)
            {
                if (!link.Parent.LinkedDepots.Contains(dep) && !link.Parent.Assigned || link.Parent.Assigned)
                {
                    if (link.Parent.AvailableLinksPerDepot[dep].Count == 0)
                    {
                        List<CPLink> backLinks = link.Parent.OtherNode.AvailableBackLinksPerDepot[dep];
                        foreach (CPLink bLink in backLinks)
                        {
                            if (!removedLinks.ContainsKey(bLink))
                            {
                                List<CBNDepot> removedDepots = new List<CBNDepot>();
                                removedDepots.Add(dep);
                                removedLinks.Add(bLink, removedDepots);
                            }
                            else
                            {
                                removedLinks[bLink].Add(dep);
                            }
                        }
                    }
                }
            }

            // Keys are copied because the recursive calls below add entries to removedLinks while
            // it is being walked.
            List<CPLink> keys = new List<CPLink>(removedLinks.Keys);

            foreach (CPLink removedLink in keys)
            {
                List<CBNDepot> removableDepots = new List<CBNDepot>(removedLinks[removedLink]);

                foreach (CBNDepot removableDepot in removableDepots)
                {
                    Dictionary<CPLink, List<CBNDepot>> newRemoved = RemoveLink(removedLink, removableDepot);
                    foreach (CPLink nLink in newRemoved.Keys)
                    {
                        if (removedLinks.ContainsKey(nLink))
                        {
                            foreach (CBNDepot depot in newRemoved[nLink])
                            {
                                removedLinks[nLink].Add(depot);
                            }
                        }
                        else
                        {
                            removedLinks.Add(nLink, newRemoved[nLink]);
                        }
                    }
                }
            }

            return removedLinks;
        }

        /// <summary>
        /// For a start node, depots with incoming links still available; otherwise depots with
        /// outgoing links still available, plus the node's linked depots in both cases, with no
        /// duplicates.
        /// </summary>
        private List<CBNDepot> GetDepotsAvailable(CPNode node)
        {
            List<CBNDepot> depots = new List<CBNDepot>();

            if (node.IsStart)
            {
                if (node.BackLinks.Count != 0)
                {
                    foreach (CBNDepot depot in node.AvailableBackLinksPerDepot.Keys)
                    {
                        if (node.AvailableBackLinksPerDepot[depot].Count != 0 && !depots.Contains(depot))
                        {
                            depots.Add(depot);
                        }
                    }
                }
                foreach (CBNDepot depot in node.LinkedDepots)
                {
                    if (!depots.Contains(depot))
                    {
                        depots.Add(depot);
                    }
                }
            }
            else
            {
                if (node.Links.Count != 0)
                {
                    foreach (CBNDepot depot in node.AvailableLinksPerDepot.Keys)
                    {
                        if (node.AvailableLinksPerDepot[depot].Count != 0 && !depots.Contains(depot))
                        {
                            depots.Add(depot);
                        }
                    }
                }
                foreach (CBNDepot depot in node.LinkedDepots)
                {
                    if (!depots.Contains(depot))
                    {
                        depots.Add(depot);
                    }
                }
            }

            return depots;
        }

        /// <summary>
        /// Devuelve la solución una vez que el método Solve se ha ejecutado
        /// </summary>
        /// <returns></returns>
        public List<CPLink> GetSolution()
        {
            return _assignedLinks.ToList();
        }

        /// <summary>
        /// Este método renueva los links removidos dejando al estado  como estaba en el momento antes del routeo
        /// </summary>
        public void RollBack(bool isEnd)
        {
            // a diferencia de la especificación formal,
            // el iterador guarda el estado del algoritmo si ya acabó.
            // Sólo es necesario en las versiones "1" del algoritmo,
            // en las versiones "2", para evitar redundancias lógicas,
            // el iterador no se devuelve si ya acabó el algoritmo.
            if (_removedLinkDepots.Count == 0)
            {
                return;
            }
            Dictionary<CPLink, List<CBNDepot>> removedLinks = _removedLinkDepots.Pop();
            ReplaceLinks(removedLinks);
            CPLink assignedLink = _assignedLinks.Pop();

            // Solo uno de los nodos fue asignado al asignar el arco, aquí lo quitamos
            // comprobar cual fue el nodo asignado cuando se hizo el arco que se quitó
            CPNode assignedNode = _assignedNodes.Peek();
            assignedNode.Assigned = false;

            if (assignedNode == assignedLink.Direction || assignedNode == assignedLink.Parent)
            {
                _remaining.Add(_assignedNodes.Pop());
            }
            // solo uno de estos dos nodos fue asignado, si la pila no está vacia es debido a que aún se está mirando en el mismo nodo.
            if (_assignedNodes.Count != 0)
            {
                assignedNode = _assignedNodes.Peek();
                if (assignedNode == assignedLink.Direction || assignedNode == assignedLink.Parent)
                {
                    assignedNode.Assigned = false;
                    _remaining.Add(_assignedNodes.Pop());
                }
            }

            List<CPLink> links = _possibleLinks.Peek();
            if (!isEnd && links.Count != 0)
            {
                return;
            }
            else
            {
                // The node whose options ran out is kept for GetNode.
                _node = _assigningNodes.Pop();

                _possibleLinks.Pop();

                if (_possibleLinks.Count != 0 && _assignedLinks.Count != 0)
                {
                    RollBack(isEnd);
                }


                // si las pilas de links está vacía ya no hay más operaciones posibles para
                // hacer rollback
                if (_possibleLinks.Count == 0)
                {
                    _hasOptions = false;
                    return;
                }
                if (_possibleLinks.Peek().Count > 1)
                {
                    _hasOptions = true;
                }
            }
        }

        /// <summary>
        /// Adds each recorded depot back at both ends of its link; restoring only the parent side
        /// would leave the link missing from the direction's back links.
        /// </summary>
        private void ReplaceLinks(Dictionary<CPLink, List<CBNDepot>> RemovedLinks)
        {
            foreach (CPLink link in RemovedLinks.Keys)
            {
                foreach (CBNDepot depot in RemovedLinks[link])
                {
                    link.Parent.AddLinkDepot(link, depot);
                    // acá también hay que agregar el arco de regreso, de otro modo el arco se elimina
                    // de todos los arcos de regreso disponibles.
                    link.Direction.AddBackLinkDepot(link, depot);
                }
            }
        }

        internal CPNode GetNode()
        {
            return _node;
        }
    }
}
