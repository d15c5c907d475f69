namespace Dradetro.PlanningAlgorithms.MBridge
{
  /// <summary>
  /// Common interface for C#-to-native code callbacks
  /// </summary>
  public interface ICSBridgeOUT {
    /// <summary>
    /// Native code reports engine failures through this.
    /// </summary>
    void error_GenT(string err_msg);
  }
}
