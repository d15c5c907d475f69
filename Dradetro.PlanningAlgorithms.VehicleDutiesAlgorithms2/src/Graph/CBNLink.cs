/*
 * Models a directed arc between two CBNNodes: a trip connection, an empty or rest connection, or a
 * depot exit/entry arc. It turns the arc's times into a cost for pheromone-weighted selection.
 * CalculateCosts prices the arc from the static penalty factors and the depot's vehicle type cost.
 * CalculateInverseDistance adds depot-related terms and inverts the total into a heuristic, and
 * setting Pheromone combines that heuristic with the pheromone into ACSWeight.
 */
using System;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    /// <summary>
    /// Representa las conexiones entre nodos, estas son consideradas caminos
    /// aunque también pueden representar viajes.
    /// </summary>
    internal class CBNLink
    {
        /// <summary>
        /// Factor de penalidad de tiempo de espera de los conductores
        /// </summary>
        public static double waitingTimePenalty = 0;

        /// <summary>
        /// Factor de penalidad de viaje en vacío de conductores
        /// </summary>
        public static double emptyTravelPenalty = 0;

        /// <summary>
        /// Factor del costo de un conductor
        /// </summary>
        public static double dutyCost = 0;

        /// <summary>
        /// Factor de penalidad en el costo total dependiendo del cambio de linea
        /// de un nodo a otro.
        /// </summary>
        public static double lineChangePenalty = 0;

        double _pheromone;

        double _aCSWeight;

        /// <summary>
        /// Exponent applied to the inverse distance in ACSWeight; it is shared by all links, and a
        /// change reaches a link's weight only after its Pheromone is next set.
        /// </summary>
        public static double _pheromoneDistanceFactor;

        CBNNode _parent;

        bool _depotLink;

        CBNNode _direction;

        double _waitTime;

        double _tripTime;

        bool _isEmpty;

        /// <summary>
        /// Copy of lineChangePenalty, taken in the constructor when both ends carry trips on
        /// different lines and otherwise 0; later changes to the static value do not reach existing
        /// links.
        /// </summary>
        double thisLineChangePenalty;

        CBNDepot _depot;

        double _inverseDistance;

        bool _isRestLink;

        public CBNLink(CBNNode parent, CBNNode end, double tripTime, double waitTime, CBNDepot depot, bool isEmpty)
        {
            _parent = parent;
            // This constructor lets the caller mark the arc as empty and leaves IsRestLink false,
            // while the next one always builds an empty rest arc from the same inputs.
            if (parent.Trip != null && end.Trip != null && parent.Trip.Line != end.Trip.Line)
            {
                thisLineChangePenalty = lineChangePenalty;
            }
            _depotLink = false;
            _isEmpty = isEmpty;
            _direction = end;
            _waitTime = waitTime;
            _tripTime = tripTime;
            _depot = depot; // depende del vehicle type
            IsRestLink = false;
            CalculateInverseDistance();
        }

        public CBNLink(CBNNode parent, CBNNode end, double tripTime, double waitTime, CBNDepot depot)
        {
            if (parent.Trip != null && end.Trip != null && parent.Trip.Line != end.Trip.Line)
            {
                thisLineChangePenalty = lineChangePenalty;
            }
            _parent = parent;
            _depotLink = false;
            _isEmpty = true;
            _direction = end;
            _waitTime = waitTime;
            _tripTime = tripTime;
            _depot = depot; // depende del vehicle type
            IsRestLink = true;
            CalculateInverseDistance();
        }

        /// <summary>
        /// Constructor para los arcos de salida y entrada a los depósitos.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="end"></param>
        public CBNLink(CBNNode parent, CBNNode end, CBNDepot depot)
        {
            // Depot arcs carry no trip or wait time, so their cost comes only from dutyCost times
            // the vehicle cost plus any line change penalty.
            if (parent.Trip != null && end.Trip != null && parent.Trip.Line != end.Trip.Line)
            {
                thisLineChangePenalty = lineChangePenalty;
            }
            _parent = parent;
            _depotLink = true;
            _isEmpty = true;
            _direction = end;
            _waitTime = 0;
            _tripTime = 0;
            _depot = depot;
            IsRestLink = false;
            CalculateInverseDistance();
        }

        public double Probability
        {
            get;
            set;
        }

        internal bool IsRestLink
        {
            get
            {
                return _isRestLink;
            }
            set
            {
                _isRestLink = value;
            }
        }

        internal double TripTime
        {
            get
            {
                return _tripTime;
            }
        }

        internal double WaitTime
        {
            get
            {
                return _waitTime;
            }
        }

        public CBNDepot Depot
        {
            get
            {
                return _depot;
            }
        }

        public CBNNode Direction
        {
            get
            {
                return _direction;
            }
        }

        public CBNNode Parent
        {
            get
            {
                return _parent;
            }
        }

        public double Pheromone
        {
            get
            {
                return _pheromone;
            }
            set
            {
                _pheromone = value;
                // Setting Pheromone is the only place ACSWeight is refreshed, as pheromone ×
                // inverseDistance^factor; for example, pheromone 2, inverse distance 0.25 and
                // factor 2 give 2 × 0.0625 = 0.125.
                _inverseDistance = CalculateInverseDistance();
                _aCSWeight = _pheromone * Math.Pow(_inverseDistance, _pheromoneDistanceFactor);
                // A zero weight is raised to double.Epsilon, the smallest positive double, so the
                // arc keeps a non-zero weight.
                if (_aCSWeight == 0)
                {
                    _aCSWeight = Double.Epsilon;
                }
            }
        }

        public double ACSWeight
        {
            get
            {
                return _aCSWeight;
            }
        }

        public double DistanceWeight
        {
            get
            {
                _inverseDistance = CalculateInverseDistance();
                return _inverseDistance;
            }
        }

        /// <summary>
        /// Builds the heuristic as the inverse of the arc's cost, after adding an unscaled
        /// wait-time term when either end is a depot and the cheapest follow-on arc when the arc
        /// ends at a depot.
        /// </summary>
        private double CalculateInverseDistance()
        {
            double costs = CalculateCosts();

            // This wait term is not multiplied by the vehicle cost, unlike the wait terms inside
            // CalculateCosts.
            if (Parent.IsDepot || Direction.IsDepot)
            {
                costs = costs + waitingTimePenalty * WaitTime;
            }

            // Sumar el costo de escoger el arco con mejor heurística en el nodo direccion.
            // este costo se suma porque se va a tomar obligatoriamente. No hay otra opción de regreso a otro depósito.
            if (_direction.IsDepot)
            {
                // If the depot node has no links, bestCost stays double.MaxValue, so the total
                // becomes huge and the resulting heuristic is close to zero.
                double bestCost = double.MaxValue;
                double nCost;
                foreach(CBNLink link in _direction.Links)
                {
                    nCost = link.CalculateCosts();
                    // tomar la dirección con el costo más bajo posible
                    if(nCost < bestCost)
                    {
                        bestCost = nCost;
                    }
                }
                costs = costs + bestCost;
            }

            // Non-positive totals map to 1; otherwise the heuristic is 1/cost, so a cost of 4
            // gives 0.25.
            if (costs <= 0)
            {
                costs = 1;
            }
            else
            {
                costs = 1 / costs;
            }

            return costs;
        }

        /// <summary>
        /// Cost of the arc alone; every branch reads _depot.VehicleType.Cost, so the link needs a
        /// depot, and the line change penalty is added without scaling.
        /// </summary>
        internal double CalculateCosts()
        {
            if (_depotLink)
            {
                return dutyCost*_depot.VehicleType.Cost + thisLineChangePenalty;
            }

            if (_isEmpty)
            {
                // Empty arcs to or from a depot ignore waiting time here, and
                // CalculateInverseDistance adds it separately.
                if (_direction.IsDepot || _parent.IsDepot)
                {
                    return emptyTravelPenalty * _tripTime * _depot.VehicleType.Cost + thisLineChangePenalty;
                }
                else
                {
                    return (emptyTravelPenalty * _tripTime + waitingTimePenalty * _waitTime) * _depot.VehicleType.Cost + thisLineChangePenalty;
                }
            }
            else
            {
                // Trip arc example: trip time 10, wait 5, waitingTimePenalty 2 and vehicle cost 3
                // give (10 + 2 × 5) × 3 = 60, plus any line change penalty.
                return (_tripTime + waitingTimePenalty * _waitTime) * _depot.VehicleType.Cost + thisLineChangePenalty;
            }
        }

        public override string ToString()
        {
            return "Links: " + _parent + " to " + _direction + " " + _depot.ToString() + "";
        }

        internal bool InSubNetwork(CBNDepot firstDepot)
        {
            if (_depot == firstDepot)
            {
                return true;
            }
            return false;
        }
    }
}
