using System;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
	/// <summary>
	/// Describes a regular polygon
	/// </summary>
	public class RegularPolygon : Polygon
	{
		// Basic members
		private Position _center;
		private int _numberOfSides;
		private Distance _radius;

		#region Events
		public event EventHandler RadiusChanged;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="RegularPolygon"/> class.
		/// </summary>
		/// <param name="centerLocation">The center of this polygon.</param>
		/// <param name="numberOfSides">The number of sides (at least three, no more than 360).</param>
		/// <param name="radius">The radius.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">The number of sides must be between three (to create a triangle) and 360.</exception>
		public RegularPolygon(Position centerLocation, int numberOfSides, Distance radius)
		{
			if (numberOfSides < 3 || numberOfSides > 360)
				throw new ArgumentOutOfRangeException("numberOfSides", "The number of sides of a regular polygon must be between 3 (triangle) and 360 (circle).");

			_center = centerLocation;
			_numberOfSides = numberOfSides;
			// Goes through the setter so the radius check applies. The setter also rebuilds the
			// points, and the constructor rebuilds them again right after.
			Radius = radius;
			OnRecalculatePolygon();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Called when radius changed.
		/// </summary>
		protected void OnRadiusChanged()
		{
			if (RadiusChanged != null)
				RadiusChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called when recalculate polygon.
		/// </summary>
		protected void OnRecalculatePolygon()
		{
			Clear();
			// The angular step between vertices in degrees; for example, 6 sides gives 60, so the
			// vertices fall at bearings 0, 60, ..., 300.
			double n = 360d / Convert.ToDouble(_numberOfSides);
			for (int i = 0; i < _numberOfSides; i++)
			{
				// Each vertex sits at the radius from the centre along its bearing, so the first
				// one always points north.
				Add(_center.TranslateTo(i * n, _radius));
			}

			IsProjectedExtentNeeded = true;
			IsGraphicsPathNeeded = true;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the radius of this nperhagon.
		/// </summary>
		/// <value>The radius.</value>
		public Distance Radius
		{
			get
			{ return _radius; }

			set
			{
				// Zero or negative radii are rejected before anything changes, so the shape and
				// events stay untouched.
				if (value.IsLessThanOrEqualTo(Distance.Empty))
					throw new ArgumentOutOfRangeException("Radius", "The radius of a regular polygon must be greater than zero.");

				_radius = value;
				// The event fires before the points are rebuilt, so handlers still see the old
				// vertices.
				OnRadiusChanged();
				OnRecalculatePolygon();
			}
		}
		#endregion
	}
}
