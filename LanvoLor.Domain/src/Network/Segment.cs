/*
 * One leg between two network nodes with an optional distance and duration. A null argument leaves
 * the matching property null.
 */
namespace LanvoLor.Domain.Network
{
    public class Segment
    {
        #region Public Constructors

        public Segment(Node startPathNode, Node endPathNode, int? distance, int? duration)
        {
            this.StartNode = startPathNode;
            this.EndNode = endPathNode;
            if (distance.HasValue)
                this.Distance = new int?(distance.Value);
            if (duration.HasValue)
                this.Duration = new int?(duration.Value);
        }

        #endregion

        #region Ohter

        public string Description
        {
            // Builds "[start][end]" from the node names, for example "[A][B]". It throws if either
            // node is null.
            get { return "[" + StartNode.Name + "][" + EndNode.Name + "]"; }
        }

        public int? Duration { get; set; }

        public int? Distance { get; set; }

        public Node StartNode { get; set; }

        public Node EndNode { get; set; }
        #endregion
    }
}
