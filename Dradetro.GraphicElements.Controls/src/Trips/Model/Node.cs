using System.Collections.Generic;

namespace Dradetro.GraphicElements.Controls.Trips.Model
{
	/// <summary>
	/// Represents a node like a station or a relief point.
	/// </summary>
	public class Node
	{
		#region Properties

		/// <summary>
		/// Backing list stays null until InformationPoints is first read, so Copy can skip nodes
		/// that never had any points.
		/// </summary>
		List<NodeTimeInfo> _informationPoints;

		/// <summary>
		/// Identifies the node.
		/// </summary>
		public int Id { get; set; }
		/// <summary>
		/// Name of the station. May be the same as ShortName.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Shortname of the station. May be the same as Name.
		/// </summary>
		public string ShortName { get; set; }
		/// <summary>
		/// List of information points like the platform number.
		/// Every information point has a time where the information is valid to.
		/// </summary>
		public List<NodeTimeInfo> InformationPoints
		{
			get
			{
				// Creating the list on first read means callers always get a usable list and never
				// null.
				if(_informationPoints == null)
				{
					_informationPoints = new List<NodeTimeInfo>();
				}

				return _informationPoints;
			}
		}
		/// <summary>
		/// States if the node is a relief point.
		/// </summary>
		public bool IsReliefPoint { get; set; }
		/// <summary>
		/// Some settings of the nodes have changed.
		/// </summary>
		public bool IsChanged { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// Copies all proeprties of another node.
		/// </summary>
		/// <param name="node">Node to copy from.</param>
		public void Copy(Node node)
		{
			Id = node.Id;
			Name = node.Name;
			ShortName = node.ShortName;
			IsReliefPoint = node.IsReliefPoint;

			// Reads the other node's field so copying never creates an empty list on it; entries
			// are appended to any points this node already holds, and IsChanged is not copied.
			if (node._informationPoints != null)
			{
				foreach (NodeTimeInfo info in node._informationPoints)
				{
					InformationPoints.Add(info);
				}
			}
		}
		#endregion
	}
}
