/*
 * Pairs a node id with the highest list index it may be moved to.
 */
namespace LanvoLor.BusinessLogic.Network.SortNodes
{
    public class NodeOrder
    {
        public int NodeId { get; set; }
        public int LastPossiblePosition { get; set; }
    }
}
