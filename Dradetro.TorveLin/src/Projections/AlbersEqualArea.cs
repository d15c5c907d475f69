namespace Dradetro.TorveLin.Projections {
	/// <summary>
	/// Uses the EqualAreaConic math unchanged. Only the title differs.
	/// </summary>
	public sealed class AlbersEqualArea : EqualAreaConic {

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea()
			: this(Latitude.Empty, Longitude.Empty, Latitude.Empty, Latitude.FromRadians(1e-7), Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Latitude firstStandardParallel, Latitude secondStandardParallel)
			: this(Latitude.Empty, Longitude.Empty, firstStandardParallel, secondStandardParallel, Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Latitude centerLatitude, Longitude centerLongitude)
			: this(centerLatitude, centerLongitude, Latitude.Empty, Latitude.FromRadians(1e-7), Distance.Empty, Distance.Empty, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Latitude firstStandardParallel, Latitude secondStandardParallel, Ellipsoid ellipsoid)
			: this(Latitude.Empty, Longitude.Empty, firstStandardParallel, secondStandardParallel, Distance.Empty, Distance.Empty, ellipsoid) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Longitude centerLongitude, Latitude standardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
			: this(Latitude.Empty, centerLongitude, standardParallel, standardParallel, falseEasting, falseNorthing, ellipsoid) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Latitude centerLatitude, Longitude centerLongitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Distance falseEasting, Distance falseNorthing)
			: this(centerLatitude, centerLongitude, firstStandardParallel, secondStandardParallel, falseEasting, falseNorthing, Ellipsoid.Wgs1984) {
		}

		/// <summary>
		/// Constructor for a <see cref="AlbersEqualArea"/> object.
		/// </summary>
		public AlbersEqualArea(Latitude centerLatitude, Longitude centerLongitude, Latitude firstStandardParallel, Latitude secondStandardParallel, Distance falseEasting, Distance falseNorthing, Ellipsoid ellipsoid)
			: base(centerLatitude, centerLongitude, firstStandardParallel, secondStandardParallel, falseEasting, falseNorthing, ellipsoid) {
		}

		/// <summary>
		/// base.Initialize sets the "Equal Area Conic" title, so this SetTitle must come after it
		/// to take effect.
		/// </summary>
		protected override void Initialize() {
			base.Initialize ();
			SetTitle("Albers Equal Area");
		}
		
		#region IProjector Members

		/// <summary>
		/// Default 2SP AlbersEqualArea
		/// </summary>
		public static readonly AlbersEqualArea Default = new AlbersEqualArea();
		#endregion
	}

}
