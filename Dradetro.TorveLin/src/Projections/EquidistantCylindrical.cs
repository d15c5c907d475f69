/*
 * Maps longitude and latitude to a plane on a sphere by scaling longitude by the cosine of one
 * reference parallel and passing latitude through unchanged, which gives a grid of equally spaced
 * straight lines. The constructor computes that cosine once and attaches the two private mapping
 * methods to the base Project and Deproject delegates.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
    public sealed class EquidistantCylindrical : Projection
    {
        #region Public Constructors

        public EquidistantCylindrical()
                : this(Latitude.Empty)
        { }

        public EquidistantCylindrical(Latitude referrenceParallel) :
                base(referrenceParallel, Latitude.Empty, Latitude.Empty, Latitude.Empty, Longitude.Empty, Distance.Empty, Distance.Empty, 1, 0, Ellipsoid.NormalSphere)
        {
            // rc is the east-west scale. For a 60 degree parallel it is 0.5, so a longitude of 1
            // radian projects to x = 0.5. A parallel at or past a pole gives rc below EPS10 and is
            // rejected, which also keeps the division in DeprojectAll finite.
            this.rc = Math.Cos(referrenceParallel.ToRadians().Value);
            if (rc < EPS10)
                throw new LatitudeOutOfRangeException();

            Project = ProjectAll;
            Deproject = DeprojectAll;
            SetTitle("Equidistant Cylindrical");
        }

        #endregion

        #region Public Properties

        public override ProjectionBaseType BaseType
        {
            get { return ProjectionBaseType.Cylindrical; }
        }

        public override ProjectionConformity Conformity
        {
            get { return ProjectionConformity.Equidistant; }
        }

        public Latitude ReferenceParallel
        {
            get { return base.ReferenceParallel; }
        }

        public override ProjectionSuitability Suitability
        {
            get { return (ProjectionSuitability.ContinentOrOcean | ProjectionSuitability.HemisphereOrPolar | ProjectionSuitability.LargeArea | ProjectionSuitability.MediumArea | ProjectionSuitability.RegionOrSea | ProjectionSuitability.World); }
        }

        #endregion

        #region Private Members

        PointD DeprojectAll(PointD xy)
        {
            return new PointD(xy.X / rc, xy.Y);
        }

        PointD ProjectAll(PointD lp)
        {
            return new PointD(lp.Lam * rc, lp.Phi);
        }

        #endregion

        #region Private Fields

        private double rc;

        #endregion

        #region Public Static Fields

        public static readonly EquidistantCylindrical Default=new EquidistantCylindrical();

        #endregion
    }
}
