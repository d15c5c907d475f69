namespace Dradetro.GraphicElements.Controls.Trips.Model
{
	/// <summary>
	/// Pair of NodeId and arrivalTime.
	/// </summary>
	public class NodeIdTime
	{
		#region Properties

		/// <summary>
		/// ID of the node.
		/// </summary>
		public int NodeId { get; set; }
		/// <summary>
		/// Arrival time of the visit.
		/// </summary>
		public int Time { get; set; }
		#endregion
	}
}
