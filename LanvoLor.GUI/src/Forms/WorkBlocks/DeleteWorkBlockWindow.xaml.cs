/*
 * Dialog that asks how a work block should be deleted. Each button stores its choice in the
 * DeleteWorkBlock property, sets DialogResult and closes, so the caller reads the property after
 * ShowDialog returns.
 */
using System;
using LanvoLor.Domain;
using LanvoLor.GUI.Help;

namespace LanvoLor.GUI.Forms.WorkBlocks {
  public partial class DeleteWorkBlockWindow {
    public DeleteWorkBlockWindow() {
      InitializeComponent();
      
      GLHelp.SetGLHelp(this, GLHelp.PageType.WorkBlocks);

      // The label's resource text holds literal backslash-n pairs. Replacing them with real
      // newlines lets the message span several lines.
      lblMessage.Content = lblMessage.Content.ToString().Replace("\\n", Environment.NewLine);
    }
    public DeleteWorkBlock DeleteWorkBlock { get; set; }

    private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e) {
      // Cancel still sets an explicit None, so a caller that reads the property without checking
      // DialogResult sees no action.
      DeleteWorkBlock = DeleteWorkBlock.None;
      DialogResult = false;
      Close();
    }

    private void btnDeleteWorkBlockBtnRemoveRelatedWorkBlocks_Click(object sender, System.Windows.RoutedEventArgs e) {
      DeleteWorkBlock = DeleteWorkBlock.RemoveRelatedWorkBlocks;
      DialogResult = true;
      Close();
    }

    private void btnDeleteWorkBlockBtnRemoveTrips_Click(object sender, System.Windows.RoutedEventArgs e) {
      DeleteWorkBlock = DeleteWorkBlock.RemoveTrips;
      DialogResult = true;
      Close();
    }
  }
}
