using System;

namespace Dradetro.TorveLin.Geodesy
{
  /// <summary>
  /// Defines whether a type is an EPSG type or an internal static members type.
  /// </summary>
  public sealed class IsEpsgTypeAttribute : Attribute
  {
    /// <summary>
    /// No AttributeUsage is declared, so the defaults apply: any target, once per target,
    /// inherited. FromEPSGNumber reads it without inheritance.
    /// </summary>
    private bool _isEpsg;

    /// <summary>
    /// Creates a new instance of a IsEpsgTypeAttribute.
    /// </summary>
    /// <param name="isEpsg">The value indicating whether the attribute was set for an EPSG type.</param>
    public IsEpsgTypeAttribute(bool isEpsg)
    {
      _isEpsg = isEpsg;
    }

    /// <summary>
    /// Gets the value indicating whether the attribute was set for an EPSG type.
    /// </summary>
    public bool IsEpsg { get { return _isEpsg; } }
  }// public sealed class IsEpsgTypeAttribute : Attribute {...
}// namespace Dradetro.TorveLin.Geodesy {...
