/*
 * Represents a weighted link between CPNodes for the ant search, valid for a set of depots. Its
 * cost scales empty travel and waiting penalties by the average vehicle-type cost of those depots.
 * The penalties and the distance exponent are static, so all links share them. Setting Pheromone
 * recomputes ACSWeight from the current cost, so later changes to depots or penalties only take
 * effect at the next assignment.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    class CPLink
    {
        private double _pheromone;
        private CPNode _direction;
        private CPNode _parent;
        private double _tripTime;
        private double _waitTime;
        private double _dutyAvgCost;
        private double _inverseDistance;
        public double ACSWeight { get; set; }
        public List<CBNDepot> Depots { get; set; }

        public static double waitingTimePenalty;
        public static double emptyTravelPenalty;
        public static double dutyCost;

        public static double _pheromoneDistanceFactor;

        /// <summary>
        /// Averages the vehicle-type costs of the depots; for example, costs 100 and 200 give 150.
        /// An empty list gives 0 / 0, which is NaN in double arithmetic.
        /// </summary>
        public CPLink(CPNode parent, CPNode end, double tripTime, double waitTime, List<CBNDepot> depots)
        {
            this._parent = parent;
            this._direction = end;
            this._waitTime = waitTime;
            this._tripTime = tripTime;
            this.Depots = depots;
            _dutyAvgCost = 0;
            foreach (CBNDepot depot in this.Depots)
            {
                _dutyAvgCost += depot.VehicleType.Cost;
            }
            _dutyAvgCost /= this.Depots.Count;
        }

        public CPNode Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public CPNode Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }


        public double Pheromone
        {
            get { return _pheromone; }
            // ACSWeight = pheromone * inverseDistance ^ factor. For example, 0.001 * 0.02^2 =
            // 4E-7. An exact zero is raised to double.Epsilon so roulette sampling still has a
            // non-zero weight.
            set
            {
                _pheromone = value;
                double total = CalculateInverseDistance();
                ACSWeight = _pheromone * Math.Pow(total, _pheromoneDistanceFactor);
                if (ACSWeight == 0)
                {
                    ACSWeight = double.Epsilon;
                }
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
        /// A link into a depot also adds the cheapest cost among that depot's outgoing links. A
        /// total of 0 or less maps to 1; otherwise the result is 1 / cost, for example 50 gives
        /// 0.02.
        /// </summary>
        private double CalculateInverseDistance()
        {
            double RHSData = CalculateCosts();
            if (_direction.IsDepot)
            {
                double minimum = double.MaxValue;
                foreach (CPLink depotEntryLink in _direction.Links)
                {
                    double tmp = depotEntryLink.CalculateCosts();
                    if (tmp < minimum)
                    {
                        minimum = tmp;
                    }
                }
                RHSData += minimum;
            }
            if (RHSData <= 0)
            {
                RHSData = 1;
            }
            else
            {
                RHSData = 1 / RHSData;
            }
            return RHSData;
        }

        /// <summary>
        /// Waiting is ignored for links into a depot. For example, travel penalty 1, trip time 10,
        /// wait penalty 2, wait 5 and average cost 150 give (10 + 10) * 150 = 3000.
        /// </summary>
        internal double CalculateCosts()
        {
            if (_direction.IsDepot)
            {
                return emptyTravelPenalty * _tripTime * _dutyAvgCost;
            }
            return (emptyTravelPenalty * _tripTime + waitingTimePenalty * _waitTime) * _dutyAvgCost;
        }
        /// <summary>
        /// Recomputes the depot average but not ACSWeight; that value changes only when Pheromone
        /// is next set.
        /// </summary>
        internal void RemoveLinkDepot(CBNDepot depot)
        {
            this.Depots.Remove(depot);
            _dutyAvgCost = 0;
            foreach (CBNDepot d in this.Depots)
            {
                _dutyAvgCost += d.VehicleType.Cost;
            }
            _dutyAvgCost /= this.Depots.Count;
        }

        public override string ToString()
        {
            return (_parent.ToString() + " to " + _direction.ToString());
        }

    }
}
