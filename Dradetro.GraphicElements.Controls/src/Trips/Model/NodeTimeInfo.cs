namespace Dradetro.GraphicElements.Controls.Trips.Model
{
    /// <summary>
    /// Represents the (time)information of the INodeControl.
    /// </summary>
    public class NodeTimeInfo
    {
        /// <summary>
        /// Gets or sets the node id.
        /// </summary>
        /// <value>
        /// The node id.
        /// </value>
        public int NodeId { get; set; }

        /// <summary>
        /// Gets or sets the hour.
        /// </summary>
        /// <value>
        /// The hour.
        /// </value>
        public int Hour { get; set; }

        /// <summary>
        /// Gets or sets the minute.
        /// </summary>
        /// <value>
        /// The minute.
        /// </value>
        public int Min { get; set; }

        /// <summary>
        /// Gets or sets the informations.
        /// </summary>
        /// <value>
        /// The informations.
        /// </value>
        public string Informations { get; set; }

        /// <summary>
        /// Gets or sets the domain id.
        /// </summary>
        /// <value>
        /// The domain id.
        /// </value>
        public object DomainId { get; set; }
    }
}
