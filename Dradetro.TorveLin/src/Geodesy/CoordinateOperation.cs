using System;

using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Geodesy
{
  /// <summary>
  /// Encapsulates an operation that converts coordinates between a left and a right coordinate system.
  /// </summary>
  public sealed class CoordinateOperation
  {
    /// <summary>
    /// The public constructors that take ProjectedCoordinateSystem read its Projection before
    /// chaining, so passing a null system throws NullReferenceException.
    /// </summary>
    private ProjectedCoordinateSystem _leftProjectedSystem;
    private Projection _leftProjection;
    private CoordinateSystemTransformation _leftTransformation;
    private ProjectedCoordinateSystem _rightProjectedSystem;
    private Projection _rightProjection;
    private CoordinateSystemTransformation _rightTransformation;
    /// <summary>
    /// The four delegates are chosen once in the constructor from which projections and
    /// transformations are present; the public overloads only dispatch to them.
    /// </summary>
    private LeftToRightPointD LTRPointD;
    private LeftToRightPosition LTRPosition;
    private RightToLeftPointD RTLPointD;
    private RightToLeftPosition RTLPosition;
    private delegate ProjectedCoordinate[] LeftToRightPointD(ProjectedCoordinate[] points);
    private delegate Position[] LeftToRightPosition(Position[] positions);
    private delegate ProjectedCoordinate[] RightToLeftPointD(ProjectedCoordinate[] points);
    private delegate Position[] RightToLeftPosition(Position[] positions);
    #region Constructors
    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated left and right RectangularCoordinateSystems.
    /// </summary>
    /// <param name="leftTransformation">The left coordinate system.</param>
    /// <param name="rightTransformation">The right coordinate system.</param>
    public CoordinateOperation(CoordinateSystemTransformation leftTransformation, CoordinateSystemTransformation rightTransformation)
      : this(null, default(ProjectedCoordinateSystem), leftTransformation, null, default(ProjectedCoordinateSystem), rightTransformation)
    {
    }// public CoordinateOperation(...) {...

    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated left and right ProjectedCoordinateSystems.
    /// </summary>
    /// <param name="leftProjectedSystem">The left coordinate system.</param>
    /// <param name="rightProjectedSystem">The right coordinate system.</param>
    public CoordinateOperation(ProjectedCoordinateSystem leftProjectedSystem, ProjectedCoordinateSystem rightProjectedSystem)
      : this(leftProjectedSystem.Projection, leftProjectedSystem, default(CoordinateSystemTransformation),
        rightProjectedSystem.Projection, rightProjectedSystem, default(CoordinateSystemTransformation))
    {
    }// public CoordinateOperation(ProjectedCoordinateSystem, ProjectedCoordinateSystem) {...

    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated left and right Projections.
    /// </summary>
    /// <param name="leftProjection">The left coordinate system.</param>
    /// <param name="rightProjection">The right coordinate system.</param>
    public CoordinateOperation(Projection leftProjection, Projection rightProjection)
      : this(leftProjection, default(ProjectedCoordinateSystem), default(CoordinateSystemTransformation),
      rightProjection, default(ProjectedCoordinateSystem), default(CoordinateSystemTransformation))
    {
    }// public CoordinateOperation(Projection, Projection) {...

    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated left and right ProjectedCoordinateSystems.
    /// </summary>
    /// <param name="leftProjectedSystem">The left coordinate system.</param>
    /// <param name="leftTransformation">The left coordinate transformation.</param>
    /// <param name="rightProjectedSystem">The right coordinate system.</param>
    /// <param name="rightTransformation">The right coordinate transformation.</param>
    public CoordinateOperation
    (
      ProjectedCoordinateSystem leftProjectedSystem,
      CoordinateSystemTransformation leftTransformation,
      ProjectedCoordinateSystem rightProjectedSystem,
      CoordinateSystemTransformation rightTransformation
    ) : this
    (
      leftProjectedSystem.Projection, leftProjectedSystem, leftTransformation,
      rightProjectedSystem.Projection, rightProjectedSystem, rightTransformation
    )
    {
    }// public CoordinateOperation(...) {...

    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated left and right Projections.
    /// </summary>
    /// <param name="leftProjection">The left coordinate system.</param>
    /// <param name="leftTransformation">The left coordinate transformation.</param>
    /// <param name="rightProjection">The right coordinate system.</param>
    /// <param name="rightTransformation">The right coordinate transformation.</param>
    public CoordinateOperation
    (
      Projection leftProjection,
      CoordinateSystemTransformation leftTransformation,
      Projection rightProjection,
      CoordinateSystemTransformation rightTransformation
    ) : this(leftProjection, null, leftTransformation, rightProjection, null, rightTransformation)
    {
    }// public CoordinateOperation(...) {...
    #endregion

    /// <summary>
    /// Creates a new instance of the CoordinateOperation class with the indicated values.
    /// </summary>
    /// <param name="leftProjection">The left projection.</param>
    /// <param name="leftProjectedSystem">The left projected system.</param>
    /// <param name="leftTransformation">The left transformation.</param>
    /// <param name="rightProjection">The right projection.</param>
    /// <param name="rightProjectedSystem">The right projected system.</param>
    /// <param name="rightTransformation">The right transformation.</param>
    private CoordinateOperation
    (
      Projection leftProjection,
      ProjectedCoordinateSystem leftProjectedSystem,
      CoordinateSystemTransformation leftTransformation,
      Projection rightProjection,
      ProjectedCoordinateSystem rightProjectedSystem,
      CoordinateSystemTransformation rightTransformation
    )
    {
      // A missing projection on one side is copied from the other; for example, left P and right
      // null make both sides P.
      _leftProjection = leftProjection == null ? rightProjection : leftProjection;
      // Only a projection passed for this side is wrapped in a "User Defined" system with default
      // numbers; a side whose projection was copied from the other keeps a null system.
      _leftProjectedSystem = leftProjectedSystem == null && leftProjection != null ? new ProjectedCoordinateSystem("User Defined", leftProjection) : leftProjectedSystem;
      _leftTransformation = leftTransformation;
      _rightProjection = rightProjection == null ? leftProjection : rightProjection;
      _rightProjectedSystem = rightProjectedSystem == null && rightProjection != null ? new ProjectedCoordinateSystem("User Defined", rightProjection) : rightProjectedSystem;
      _rightTransformation = rightTransformation;

      if (_leftProjection != null && _rightProjection != null && _leftTransformation != null && _rightTransformation != null)
      {
        // With both projections and both transformations, projected input is unprojected,
        // transformed from source to target, then projected again.
        LTRPointD = LeftToRightFull;
        RTLPointD = RightToLeftFull;
        LTRPosition = LeftToRightFull;
        RTLPosition = RightToLeftFull;
      }
      else if (_leftProjection == null && _rightProjection == null && _leftTransformation != null && _rightTransformation != null)
      {
        // With transformations but no projection on either side, positions are transformed and
        // projected coordinates pass through unchanged.
        LTRPointD = LeftToRightNull;
        RTLPointD = RightToLeftNull;
        LTRPosition = LeftToRightFull;
        RTLPosition = RightToLeftFull;
      }
      else if (_leftProjection != null && _rightProjection != null && _leftTransformation == null && _rightTransformation == null)
      {
        // With projections only, projected coordinates are reprojected through positions, and
        // positions pass through unchanged.
        LTRPointD = LeftToRightProjected;
        RTLPointD = RightToLeftProjected;
        LTRPosition = LeftToRightNull;
        RTLPosition = RightToLeftNull;
      }
      else if (_leftProjection != null && _rightProjection != null && _leftTransformation != null && _rightTransformation == null)
      {
        // With only the left transformation, the right side is treated as WGS84: left to right
        // applies ToWGS84 and right to left applies FromWGS84.
        LTRPointD = LeftToRightProjectedPartialLeft;
        RTLPointD = RightToLeftProjectedPartialLeft;
        LTRPosition = LeftToRightPartialLeft;
        RTLPosition = RightToLeftPartialLeft;
      }
      else if (_leftProjection != null && _rightProjection != null && _leftTransformation == null && _rightTransformation != null)
      {
        // With only the right transformation, the left side is treated as WGS84: left to right
        // applies FromWGS84 and right to left applies ToWGS84.
        LTRPointD = LeftToRightProjectedPartialRight;
        RTLPointD = RightToLeftProjectedPartialRight;
        LTRPosition = LeftToRightPartialRight;
        RTLPosition = RightToLeftPartialRight;
      }
      else
      {
        // Any other combination, such as a single transformation with no projection, makes every
        // call return its input unchanged.
        LTRPointD = LeftToRightNull;
        RTLPointD = RightToLeftNull;
        LTRPosition = LeftToRightNull;
        RTLPosition = RightToLeftNull;
      }
    }// private CoordinateOperation(...) {...

    /// <summary>
    /// Perform the coordinate operation from the left coordinate system to the right one.
    /// </summary>
    /// <param name="positions">The positions to be operated on.</param>
    /// <returns>The operated on positions.</returns>
    public Position[] LeftToRight(Position[] positions)
    {
      // The behaviour for a null or empty array is whatever the chosen delegate does; the
      // pass-through delegates return it as given.
      return LTRPosition(positions);
    }// public Position[] LeftToRight(Position[] positions) {...

    /// <summary>
    /// Perform the coordinate operation from the left coordinate system to the right one.
    /// </summary>
    /// <param name="points">The positions to be operated on.</param>
    /// <returns>The operated on positions.</returns>
    public ProjectedCoordinate[] LeftToRight(ProjectedCoordinate[] points)
    {
      return LTRPointD(points);
    }// public ProjectedCoordinate[] LeftToRight(ProjectedCoordinate[] points) {...

    /// <summary>
    /// Perform the coordinate operation from the left coordinate system to the right one.
    /// </summary>
    /// <param name="position">The position to be operated on.</param>
    /// <returns>The operated on position.</returns>
    public Position LeftToRight(Position position)
    {
      // The value is wrapped in a one-element array and element 0 is returned, so it follows the
      // same path as the array overload.
      return LeftToRight(new Position[] { position })[0];
    }// public Position LeftToRight(Position position) {...

    /// <summary>
    /// Perform the coordinate operation from the left coordinate system to the right one.
    /// </summary>
    /// <param name="position">The position to be operated on.</param>
    /// <returns>The operated on position.</returns>
    public ProjectedCoordinate LeftToRight(ProjectedCoordinate position)
    {
      return LeftToRight(new ProjectedCoordinate[] { position })[0];
    }// public ProjectedCoordinate LeftToRight(ProjectedCoordinate position) {...

    private Position[] LeftToRightFull(Position[] positions)
    {
      // The source transformation comes first; RightToLeftFull swaps the two, and that argument
      // order alone sets the direction.
      return CoordinateSystemTransformation.TransformPositions(_leftTransformation, _rightTransformation, positions);
    }

    private ProjectedCoordinate[] LeftToRightFull(ProjectedCoordinate[] positions)
    {
      // The calls run inside out: unproject with the left projection, transform, then project with
      // the right projection.
      return _rightProjection.ToProjectedCoordinate(CoordinateSystemTransformation.TransformPositions(_leftTransformation, _rightTransformation, _leftProjection.ToPosition(positions)));
    }

    private Position[] LeftToRightNull(Position[] positions)
    {
      // The same array instance is returned, not a copy.
      return positions;
    }

    private ProjectedCoordinate[] LeftToRightNull(ProjectedCoordinate[] positions)
    {
      return positions;
    }

    private Position[] LeftToRightPartialLeft(Position[] positions)
    {
      return _leftTransformation.ToWGS84(positions);
    }

    private Position[] LeftToRightPartialRight(Position[] positions)
    {
      return _rightTransformation.FromWGS84(positions);
    }

    private ProjectedCoordinate[] LeftToRightProjected(ProjectedCoordinate[] positions)
    {
      return _rightProjection.ToProjectedCoordinate(_leftProjection.ToPosition(positions));
    }

    private ProjectedCoordinate[] LeftToRightProjectedPartialLeft(ProjectedCoordinate[] positions)
    {
      return _rightProjection.ToProjectedCoordinate(_leftTransformation.ToWGS84(_leftProjection.ToPosition(positions)));
    }

    private ProjectedCoordinate[] LeftToRightProjectedPartialRight(ProjectedCoordinate[] positions)
    {
      return _rightProjection.ToProjectedCoordinate(_rightTransformation.FromWGS84(_leftProjection.ToPosition(positions)));
    }

    /// <summary>
    /// Perform the coordinate operation from the right coordinate system to the left one.
    /// </summary>
    /// <param name="position">The position to be operated on.</param>
    /// <returns>The operated on position.</returns>
    public Position RightToLeft(Position position)
    {
      return RightToLeft(new Position[] { position })[0];
    }// public Position RightToLeft(Position position) {...

    /// <summary>
    /// Perform the coordinate operation from the right coordinate system to the left one.
    /// </summary>
    /// <param name="position">The position to be operated on.</param>
    /// <returns>The operated on position.</returns>
    public ProjectedCoordinate RightToLeft(ProjectedCoordinate position)
    {
      return RightToLeft(new ProjectedCoordinate[] { position })[0];
    }// public ProjectedCoordinate RightToLeft(ProjectedCoordinate position) {...

    /// <summary>
    /// Perform the coordinate operation from the right coordinate system to the left one.
    /// </summary>
    /// <param name="positions">The positions to be operated on.</param>
    /// <returns>The operated on positions.</returns>
    public Position[] RightToLeft(Position[] positions)
    {
      return RTLPosition(positions);
    }// public Position[] RightToLeft(Position[] positions) {...

    /// <summary>
    /// Perform the coordinate operation from the right coordinate system to the left one.
    /// </summary>
    /// <param name="points">The points to be operated on.</param>
    /// <returns>The operated on positions.</returns>
    public ProjectedCoordinate[] RightToLeft(ProjectedCoordinate[] points)
    {
      return RTLPointD(points);
    }// public ProjectedCoordinate[] RightToLeft(ProjectedCoordinate[] points) {...

    private Position[] RightToLeftFull(Position[] positions)
    {
      return CoordinateSystemTransformation.TransformPositions(_rightTransformation, _leftTransformation, positions);
    }

    private ProjectedCoordinate[] RightToLeftFull(ProjectedCoordinate[] positions)
    {
      // The calls run inside out: unproject with the right projection, transform from right to
      // left, then project with the left projection.
      return _leftProjection.ToProjectedCoordinate(CoordinateSystemTransformation.TransformPositions(_rightTransformation, _leftTransformation, _rightProjection.ToPosition(positions)));
    }

    private Position[] RightToLeftNull(Position[] positions)
    {
      return positions;
    }

    private ProjectedCoordinate[] RightToLeftNull(ProjectedCoordinate[] positions)
    {
      return positions;
    }

    private Position[] RightToLeftPartialLeft(Position[] positions)
    {
      // The right side is treated as WGS84, so only the left datum step applies.
      return _leftTransformation.FromWGS84(positions);
    }

    private Position[] RightToLeftPartialRight(Position[] positions)
    {
      return _rightTransformation.ToWGS84(positions);
    }

    private ProjectedCoordinate[] RightToLeftProjected(ProjectedCoordinate[] positions)
    {
      return _leftProjection.ToProjectedCoordinate(_rightProjection.ToPosition(positions));
    }

    private ProjectedCoordinate[] RightToLeftProjectedPartialLeft(ProjectedCoordinate[] positions)
    {
      return _leftProjection.ToProjectedCoordinate(_leftTransformation.FromWGS84(_rightProjection.ToPosition(positions)));
    }

    private ProjectedCoordinate[] RightToLeftProjectedPartialRight(ProjectedCoordinate[] positions)
    {
      return _leftProjection.ToProjectedCoordinate(_rightTransformation.ToWGS84(_rightProjection.ToPosition(positions)));
    }

    /// <summary>
    /// Returns a <see cref="String"/> that represents the this instance.
    /// </summary>
    /// <returns>A <see cref="String"/> that represents the this instance.</returns>
    public override string ToString()
    {
      // Each later check overrides the earlier one, so the projected system wins over the
      // projection, which wins over the transformation; a side with none of them stays "Empty".
      string left = "Empty";
      string right = "Empty";

      if (_leftTransformation != null)
      {
        left = string.Format("Left: {0} ", _leftTransformation.GeographicCoordinateSystem.ToString());
      }//if (_leftTransformation != null) {...
      if (_leftProjection != null)
      {
        left = string.Format("Left: {0}", _leftProjection.ToString());
      }
      if (_leftProjectedSystem != null)
      {
        left = string.Format("Left: {0}", _leftProjectedSystem.ToString());
      }

      if (_rightTransformation != null)
      {
        right = string.Format("Right: {0}", _rightTransformation.GeographicCoordinateSystem.ToString());
      }//if (_rightTransformation != null) {...
      if (_rightProjection != null)
      {
        right = string.Format("Right: {0}", _rightProjection.ToString());
      }
      if (_rightProjectedSystem != null)
      {
        right = string.Format("Right: {0}", _rightProjectedSystem.ToString());
      }

      return string.Format("Coordinate Operation: {0} to {1}", left, right);
    }// public override string ToString() {...

    /// <summary>
    /// Gets the LeftCoordinateSystemTransformation of the coordinate operation.
    /// </summary>
    public CoordinateSystemTransformation LeftCoordinateSystemTransformation { get { return _leftTransformation; } }

    /// <summary>
    /// The Left Projected Coordinate System of the Coordinate Operation.
    /// </summary>
    public ProjectedCoordinateSystem LeftProjectedCoordinateSystem { get { return _leftProjectedSystem; } }

    /// <summary>
    /// Gets the RightCoordinateSystemTransformation of the coordinate operation.
    /// </summary>
    public CoordinateSystemTransformation RightCoordinateSystemTransformation { get { return _rightTransformation; } }

    /// <summary>
    /// The Right Projected Coordinate System of the Coordinate Operation.
    /// </summary>
    public ProjectedCoordinateSystem RightProjectedCoordinateSystem { get { return _rightProjectedSystem; } }
  }// public sealed class CoordinateOperation {...
}// namespace Dradetro.TorveLin.Geodesy {...
