namespace Dradetro.TorveLin
{
  /// <summary>
  /// Describes the run-time platform the library is built for.
  /// </summary>
  public static class Platform
  {
    /// <summary>
    /// Both values are fixed here and nothing in this class changes them, so the properties always
    /// report the desktop .NET Framework 3.0 build.
    /// </summary>
    private static DotNetFrameworkID _DotNetFrameworkID = DotNetFrameworkID.DesktopFramework30;
    private static HostPlatformID _HostPlatformID = HostPlatformID.Desktop;

    /// <summary>
    /// Gets the .NET framework the library targets.
    /// </summary>
    public static DotNetFrameworkID DotNetFrameworkID { get { return _DotNetFrameworkID; } }

    /// <summary>
    /// Gets the host platform the library targets.
    /// </summary>
    public static HostPlatformID HostPlatformID { get { return _HostPlatformID; } }
  }
}
