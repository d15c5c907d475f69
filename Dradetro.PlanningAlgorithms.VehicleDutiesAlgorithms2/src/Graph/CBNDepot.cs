/*
 * Pairs a depot's exit node and arrival node with one vehicle type. The constructor appends the
 * new depot to the FeasibleDepots list of both nodes, so creating a CBNDepot also marks those
 * nodes as usable by it. Links later read the vehicle type's Cost through it.
 */
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;

namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph
{
    /// <summary>
    /// DEPÓSITO. Representa una salida y llegada a un depósito.
    /// </summary>
    internal class CBNDepot
    {
        VDAVehicleType _vType;

        CBNNode _departure;

        CBNNode _arrival;

        public CBNNode ExitNode
        {
            get
            {
                return _departure;
            }
        }

        public CBNNode ArrivalNode
        {
            get
            {
                return _arrival;
            }
        }

        public VDAVehicleType VehicleType
        {
            get
            {
                return _vType;
            }
        }

        public CBNDepot(CBNNode exit, CBNNode arrival, VDAVehicleType vType)
        {
            _departure = exit;
            _arrival = arrival;
            _vType = vType;

            // Both nodes need a FeasibleDepots list before construction, or this registration
            // throws.
            _arrival.FeasibleDepots.Add(this);
            _departure.FeasibleDepots.Add(this);
        }

        public override string ToString()
        {
            return _arrival.Node.Name + " " + _vType.Name;
        }
    }
}
