using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Security.Permissions;

using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Geodesy
{
  /// <summary>
  /// Defines the properties of a Projected Coordinate (2D).
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  [DefaultProperty("Name")]
  [Localizable(false)]
  public sealed class ProjectedCoordinateSystem
  {
    private int _EPSGNumber;
    /// <summary>
    /// This cache is filled by the first FromEPSGNumber call and never cleared, and it is shared by
    /// every caller.
    /// </summary>
    private static List<Type> _EPSGTypes;
    private string _Name;
    private Projection _Projection;
    private int _uomCode;

    static ProjectedCoordinateSystem()
    {
      // 512 only pre-sizes the list; it still grows if more types qualify.
      _EPSGTypes = new List<Type>(512);
    }

    private ProjectedCoordinateSystem()
    {
      // These are the defaults for systems built without an explicit EPSG number and unit code;
      // the public constructor never changes them.
      _EPSGNumber = 32767;
      _uomCode = 9001;
    }

    /// <summary>
    /// Created a new instance of the ProjectedCoordinateSystem class with the indicated name and projection.
    /// </summary>
    /// <param name="name">The name of the projected system.</param>
    /// <param name="projection">The projection of the projected system.</param>
    /// <exception cref="ArgumentException">The indicated <paramref name="projection"/> is invalid.</exception>
    public ProjectedCoordinateSystem(string name, Projection projection)
    {
      _EPSGNumber = 32767;
      _uomCode = 9001;
      _Name = name;
      _Projection = projection;

      this.SanityCheck();
    }

    /// <summary>
    /// Created a new instance of the ProjectedCoordinateSystem class with the indicated name and projection.
    /// </summary>
    /// <param name="epsgNumber">The EPSG number of this projection.</param>
    /// <param name="uomCode">The unit of measurement code of this projectio.</param>
    /// <param name="projection">The projection of this projection.</param>
    /// <param name="name">The name of the projected system.</param>
    /// <exception cref="ArgumentException">The indicated <paramref name="projection"/> is invalid.</exception>
    internal ProjectedCoordinateSystem(int epsgNumber, int uomCode, Projection projection, string name)
    {
      _EPSGNumber = 32767;
      _uomCode = 9001;
      _EPSGNumber = epsgNumber;
      _Name = name;
      _Projection = projection;
      _uomCode = uomCode;

      this.SanityCheck();
    }

    ///<summary>
    ///Returns a value indicating whether two different ProjectedCoordinateSystems are equal to each other.
    ///</summary>
    ///<param name="projectedCoordinateSystem">The ProjectedCoordinateSystem to compare this ProjectedCoordinateSystem with.</param>
    ///<returns>True if the two projected coordinate systems are equal to each other, and false if not.</returns>
    public bool Equals(ProjectedCoordinateSystem projectedCoordinateSystem)
    {
      // Only the projections are compared; name, EPSG number and unit code are ignored. A null
      // argument throws NullReferenceException.
      return this.Projection.Equals(projectedCoordinateSystem.Projection);
    }

    /// <summary>
    /// Gets the ProjectedCoordinateSystem with the indicated EPSG EPSGNumber.
    /// </summary>
    /// <param name="epsgNumber">The EPSG EPSGNumber the desired <see cref="ProjectedCoordinateSystem"/> instance has.</param>
    /// <permission cref="ReflectionPermission">Required to find <see cref="ProjectedCoordinateSystem"/>'s in the executing assembly.</permission>
    [ReflectionPermission(SecurityAction.LinkDemand)]
    public static ProjectedCoordinateSystem FromEPSGNumber(int epsgNumber)
    {
      // The scan runs whenever the cache is empty, so it repeats on every call if no type
      // qualifies.
      lock (_EPSGTypes)
      {
      if (_EPSGTypes.Count == 0)
      {
        foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
        {
          object[] customAttributes = t.GetCustomAttributes(typeof(IsEpsgTypeAttribute), false);
          // A type qualifies with exactly one IsEpsgTypeAttribute, whatever its IsEpsg value, and
          // at least one public field of this type.
          if (customAttributes.Length == 1 && customAttributes[0].GetType() == typeof(IsEpsgTypeAttribute))
          {
            // GetFields with no arguments returns only public fields, so non-public fields are
            // never found.
            foreach (FieldInfo f in t.GetFields())
            {
              if (f.FieldType == typeof(ProjectedCoordinateSystem))
              {
                _EPSGTypes.Add(t);
                break;
              }
            }
          }
        }
      }
      }

      foreach (Type t in _EPSGTypes)
      {
        foreach (FieldInfo f in t.GetFields())
        {
          if (f.FieldType == typeof(ProjectedCoordinateSystem))
          {
            object[] epsgNumbers = f.GetCustomAttributes(typeof(EPSGNumberAttribute), /* inherit */ false);
            // Fields without exactly one EPSGNumberAttribute are skipped.
            if (epsgNumbers.Length == 1 && epsgNumbers[0].GetType() == typeof(EPSGNumberAttribute))
            {
              EPSGNumberAttribute epsgNumberAttribute = (EPSGNumberAttribute)epsgNumbers[0];
              if (epsgNumberAttribute.EPSGNumber.Equals(epsgNumber))
              {
                // The first matching field is returned, so a duplicate number resolves by type and
                // field enumeration order.
                return (ProjectedCoordinateSystem)f.GetValue(null); // null, since it's a static
              }
            }
          }
        }
      }

      // An unknown number returns null rather than throwing.
      return null;
    }

    /// <summary>
    /// Check to ensure valid argument values have been indicated for use in this type.
    /// </summary>
    /// <exception cref="ArgumentException">The indicated projection is invalid.</exception>
    private void SanityCheck()
    {
      // Only a null projection is rejected; the name may be null or empty.
      if (_Projection == null)
      {
        throw new ArgumentException("ProjectedCoordinateSystem construction failed. Projection is null or invalid");
      }
    }// private void SanityCheck() {...

    /// <summary>
    /// Returns a <see cref="String"/> which that represents the the current object.
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0}: {1} Projection", _Name, this.Projection);
    }// public override string ToString() {...

    /// <summary>
    /// Gets the EPSG Number of the projection.
    /// </summary>
    public int EPSGNumber { get { return _EPSGNumber; } }

    /// <summary>
    /// Gets the name of the projection.
    /// </summary>
    public string Name { get { return _Name; } }

    /// <summary>
    /// Gets the eLinearMeasure unit of measure of the projection.
    /// </summary>
    public int ProjectedLinearMeasurementCode { get { return _uomCode; } }

    /// <summary>
    /// The projection of the projection.
    /// </summary>
    public Projection Projection { get { return _Projection; } }
  }// public sealed class ProjectedCoordinateSystem {...
}// namespace Dradetro.TorveLin.Geodesy {...
