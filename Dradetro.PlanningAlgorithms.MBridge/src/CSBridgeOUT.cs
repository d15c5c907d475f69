/*
 * Shows each message passed to error_GenT in a modal Windows Forms error box, blocking the caller
 * until the user clicks OK.
 */
using System.Windows.Forms;

namespace Dradetro.PlanningAlgorithms.MBridge
{
  public class CSBridgeOUT : ICSBridgeOUT {
    #region --  Interface  --

    /// <summary>
    /// For native code to call 
    /// </summary>
    public void error_GenT(string err_msg) {
      MessageBox.Show(err_msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    #endregion  /// Interface

  }
}
