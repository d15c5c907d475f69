/*
 * Interface helpers for the main window: a refresh after undo or redo that reloads the graphic
 * world under a wait cursor, a grid margin that follows the window state, opening a file picked
 * from the recent-files gallery, and resetting a document to unchanged.
 */
#region

using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using LanvoLor.Domain;
using LanvoLor.GUI.Managers;
using Microsoft.Win32;
using LanvoLor.GUI.RecentFiles;
using LanvoLor.GUI.Reports;
using LanvoLor.GraphicElementsDomainConverters;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;

#endregion
namespace LanvoLor.GUI {
    public partial class MainWindow : RibbonWindow {
        #region

        private void UndoRedoRefreshInterface(GraphicManager gm) {
            // The wait cursor is set both app-wide and on the window, and both are cleared to null
            // once the reload ends.
            System.Windows.Input.Mouse.OverrideCursor = Cursor = System.Windows.Input.Cursors.Wait;
            GraphicManager.LoadWorld(this, gm, _glElements.GlWorld);
            // Passes 1 of 1 to the progress bar before disabling it.
            gm.UpdateProgressBar(true, 1, 1);
            gm.DisableProgressBar();
            System.Windows.Input.Mouse.OverrideCursor = Cursor = null;
        }

        private void SetGridViewsMargin() {
            // A maximized window gets no margin; otherwise the grid keeps 10 units on its right.
            gridForView.Margin = WindowState == WindowState.Maximized ? new Thickness(0) : new Thickness(0, 0, 10, 0);
        }

        private void RibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // Called before SelectedFilePath is overwritten and OpenFile runs.
            CheckIsNewUnchangedoc();
            var selectedRecentFile = (RecentFile) e.NewValue;
            SelectedFilePath = selectedRecentFile.Filepath;
            OpenFile();
        }
        private void SetNewFileUnchanged() {
            _isChanged = false;
            SetDocumentTitleChanged();
            // Quick undo is disabled along with the cleared changed flag.
            ribbonButtonQuickUndo.IsEnabled = false;
        }
        #endregion  
    }
}
