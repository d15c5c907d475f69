/*
 * Starts the native GenT library by forwarding to a P/Invoke import and returning its integer
 * result unchanged.
 */
namespace Dradetro.PlanningAlgorithms.MBridge
{
  public static class CSBridgeIN
  {
    #region --  Public backend interface methods  --

    /// <summary>
    /// Start using GenT.
    /// </summary>
    static public int start_GenT() {
      return CSBridgeIN.UnsafeNativeMethods.start_GenT_();
    }

    #endregion  /// Public backend interface methods

    #region Native methods
    internal static class UnsafeNativeMethods {
      /// <summary>
      /// This is a relative path, so the DLL is located and loaded on the first call, and that call
      /// throws if the file is missing.
      /// </summary>
      const string _dllLocation = @"tmpDLLs\Dradetro.PlanningAlgorithms.GenT.dll";

      [System.Runtime.InteropServices.DllImport(_dllLocation)]
      public static extern int start_GenT_();
    }
    #endregion
  }
}
