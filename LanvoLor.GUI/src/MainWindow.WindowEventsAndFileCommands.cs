/*
 * Drives the main window's lifecycle and its document commands: startup restore and licensing, the
 * close prompt, change tracking, new/open/import/export/close, undo/redo, options and view
 * toggles. WorldChanged is attached to the current world's BeforeConfirm event and sets
 * _isChanged. The close paths read _isChanged to decide whether to ask the user to save. Every
 * place that replaces the world (new file, undo, redo) detaches the handler from the old world and
 * attaches it to the new one, so edits are only tracked on the live document. Handlers share state
 * through private fields such as _fileOpen, _isNewDoc, _undos/_redos and _validationPopup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Windows.Controls.Ribbon;
using Dradetro.WPF.UI.Controls;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic.IO;
using LanvoLor.GUI.Managers;

using LanvoLor.GUI.Forms;

namespace LanvoLor.GUI
{
    public partial class MainWindow
    {
        /// <summary>
        /// Asks whether to save before the window closes, but only if the document has unsaved
        /// changes. Plugins are shut down on every path except Cancel.
        /// </summary>
        private void MainWindow_Closing(Object sender, CancelEventArgs e)
        {
            if (_isChanged)
            {
                string documentTitle;
                // A document that has never been saved has no path, so the resource text for an
                // empty document name is shown instead.
                if (string.IsNullOrEmpty(CurrentFilePath))
                {
                    documentTitle = MyResources["MainWindow_EmptyDocumentFileName"].ToString();
                }
                else
                {
                    // If the path has no backslash, firstChar is -1 and the name starts at index
                    // 0.
                    int firstChar = CurrentFilePath.LastIndexOf("\\"),
                        lastChar = CurrentFilePath.LastIndexOf(".") > firstChar ? CurrentFilePath.LastIndexOf(".") - 1 : CurrentFilePath.Length - 1;
                    // Takes the text between the last backslash and the last dot. For
                    // "C:\Plans\Route 5.glx", firstChar is 8 and lastChar is 15, giving "Route 5".
                    // A file name without a dot is taken whole.
                    documentTitle = CurrentFilePath.Substring(firstChar + 1, lastChar - firstChar);
                }
                // The prompt returns a nullable bool: true means Yes, false means No, and no value
                // means Cancel.
                var result = Messages.ShowWindow(MessageType.YesNoCancelWarning, this,
                                                 MyResources["MainWindow_ConfirmClose_WindowTitle"].ToString(),
                                                 string.Format(MyResources["MainWindow_ConfirmClose_WindowMessage"].ToString(), documentTitle));

                if (!result.HasValue)
                {
                    // Setting Cancel keeps the window open. The code below still runs for a
                    // cancelled attempt.
                    e.Cancel = true;
                }
                else if (result == true)
                {
                    SaveFile(false);
                    ShutdownPlugins();
                }
                else
                {
                    ShutdownPlugins();
                }
            }
            else
            {
                ShutdownPlugins();
            }

            // Both of these run on every closing attempt: the window placement is stored under
            // "mainWindow" and the auto-recover temporary files are removed.
            GLWindowDefinitions.UpdateGLWindowDefinition("mainWindow", this);

            AutoRecover.ClearAllTemporaryFiles();
        }

        /// <summary>
        /// Runs once the window is loaded. It restores saved scroll positions, offers crash
        /// recovery, applies the stored window placement, closes the splash screen and checks the
        /// license.
        /// </summary>
        private void MainWindow_Loaded(Object sender, RoutedEventArgs e)
        {
            // Scroll positions are restored only when all four saved values are zero or more.
            if (_horizontalScroll > -1 && _tripsVerticalScroll > -1 && _vehicleDutyVerticalScroll > -1 && _driverDutyVerticalScroll > -1)
            {
                LoadScheduleControlsScrolls(_horizontalScroll, _tripsVerticalScroll, _driverDutyVerticalScroll, _vehicleDutyVerticalScroll);
            }

            // Show Auto Recover Window
            string path = Path.GetDirectoryName(Assembly.GetAssembly(typeof(MainWindow)).CodeBase);
            // Path.GetDirectoryName on a URI-form CodeBase keeps a "file:\" prefix, for example
            // "file:\C:\App". Dropping the first six characters leaves "C:\App", and the temporary
            // folder is then "C:\App\Temporary Files".
            path = path.Substring(6);
            path += "\\Temporary Files";
            string[] files = Directory.GetFiles(path);

            // Leftover temporary files mean an earlier session did not clean up. They are offered
            // for recovery only when ShowRecoveryWindow allows it, and the window's own DoNotShow
            // flag can still suppress the dialog.
            if (files.Length > 0 && ShowRecoveryWindow)
            {
                var recoveryWindow = new Forms.Options.RecoveryWindow(files) { Owner = this };
                if (!recoveryWindow.DoNotShow)
                {
                    recoveryWindow.ShowDialog();
                }
            }

            GLWindowDefinitions.ApplyGLWindowDefinition("mainWindow", this);

            SetGridViewsMargin();

            //Close the Splash Screen
            SplashScreen.Splash.Close();

            {
                var helper = LicenseHelper.Helper;
                // When the license check reports false, the window is hidden and the application
                // is asked to shut down.
                if (!helper.Required())
                {
                    Visibility = Visibility.Hidden;
                    Application.Current.Shutdown();
                }

                // With a new license, the plugins are restarted and the add-in UI is rebuilt so
                // that it reflects the license. Any exception here is ignored.
                if (_isNewLicense)
                {
                    try
                    {
                        ShutdownPlugins();
                        InitializePlugins();
                        CreateAddinUI();
                    }
                    catch { }
                }
                
                // Geographic and Zoom are combined with bitwise OR, so both schedule controls are
                // disabled together.
                ScheduleControlsZoomDisabled = Dradetro.GraphicElements.Controls.ScheduleControlsDisabled.Geographic | Dradetro.GraphicElements.Controls.ScheduleControlsDisabled.Zoom;
            }
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // This is a one-shot flag: the duties and trips view is opened the first time the
            // content renders and never again.
            if (_isStartNull)
            {
                _isStartNull = false;
                btnDutiesAndTripsView_Click(this, null);
            }
        }

        private void MainWindow_StateChanged(Object sender, EventArgs e)
        {
            // Grid margins depend on the window state, so they are recomputed whenever the window
            // is maximised, minimised or restored.
            SetGridViewsMargin();
        }

        private void MainWindowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Resets IsTripSelectedMousePressed flag, so the moons are not wrongly selected/deselected
            scheduleContainer.IsTripSelectedMousePressed = false;
        }

        /// <summary>
        /// Handler for the current world's BeforeConfirm event. It marks the document as changed
        /// and, when undo is enabled, pushes an undo snapshot.
        /// </summary>
        void WorldChanged(Object sender, ObjectEventArgs args)
        {
            try
            {
                // While _isSaving is set, a single change event is swallowed and the flag is
                // cleared, so the event raised while saving does not mark the document dirty
                // again.
                if (!_isSaving)
                {
                    if (args.Element is bool)
                    {
                        // An event whose element is the boolean false is ignored. Any other
                        // element, including true or a non-bool, counts as a change.
                        if (!(Boolean)args.Element)
                        {
                            return;
                        }
                    }

                    if (_isUndoRedoEnabled)
                        ribbonButtonQuickUndo.IsEnabled = true;
                    _fileOpen = true;
                    _isChanged = true;
                    _isNewDoc = false;
                    SetDocumentTitleChanged();
                    // A new snapshot follows each change. Redo is then disabled, because a fresh
                    // edit leaves nothing to redo.
                    if (_isUndoRedoEnabled)
                        MainWindowClass.SaveUndo(false, _undos, _redos, _glElements.GlWorld);
                    ribbonButtonQuickRedo.IsEnabled = false;

                }
                else
                {
                    _isSaving = false;
                }

            }
            catch
            {}
        }

        /// <summary>
        /// Runs when the validation popup closes. It stores the popup's placement under
        /// "DutyValidation", detaches this handler, unchecks both toggle buttons and drops the
        /// reference, so the next toggle creates a fresh popup.
        /// </summary>
        private void ValidationPopup_Closing(object sender, CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinition("DutyValidation", _validationPopup);
            _validationPopup.Closing -= ValidationPopup_Closing;
            toggleButtonShowValidationWindowVehicleDuties.IsChecked = false;
            toggleButtonShowValidationWindowDriverDuties.IsChecked = false;
            _validationPopup = null;
        }
        #region Document - Commands

        #region Auxiliary - Methods

        /// <summary>
        /// When a document is already open, a second instance of the application is started instead
        /// of replacing the current document. Otherwise a new empty world is built in this window.
        /// </summary>
        internal void BtnNewFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            if (_fileOpen)
            {
                Process p = new Process();
                p.StartInfo.FileName = Application.ResourceAssembly.Location;
                p.Start();
        }
            else
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                scheduleContainer.Visibility = System.Windows.Visibility.Visible;

                var world = new LanvoLor.Domain.GlWorld();
                _glElements = new GlElements(new LanvoLor.Domain.GlGlobalParameters(),
                                             world, scheduleContainer);
                // Change tracking is attached before the world is refreshed and its base
                // parameters are set.
                _glElements.GlWorld.BeforeConfirm += WorldChanged;

                _glElements.RefreshAll(true, gridDetailsStatusBar);

                RibbonTabsEnabled(true);
                SetDocumentTitle(true);

                Mouse.OverrideCursor = Cursor = null;

                MainWindowClass.SetBaseParameters(_glElements.GlWorld);
                _glAddinManager.ResetParameters();

                // After the new document is marked unchanged, the initial setup does not count as
                // an edit.
                SetNewFileUnchanged();
                btnDutiesAndTripsView_Click(this, null);

                UpdateLineList();
                UpdateVehicleDutyList();

                _fileOpen = true;
                _isNewDoc = true;

                // This first snapshot is the base state that undo returns to. ConfirmChanges is
                // called with false after it.
                if (_isUndoRedoEnabled)
                    MainWindowClass.SaveUndo(_undos, _redos, world);
                world.ConfirmChanges(false);
            }
        }

        /// <summary>
        /// Shows an open dialog for .glx files. If the user confirms, it stores the chosen path and
        /// opens it.
        /// </summary>
        internal void btnOpenFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            List<string> files = MostRecentUsedFiles.RecentFilesNames;

            var ofdFile = new Microsoft.Win32.OpenFileDialog()
                              {
                                  DefaultExt = ".glx",
                                  Filter = "GLX documents (.glx)|*.glx",
                                  InitialDirectory = (files.Count == 0) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\GISTLight" :
                                                             files[0].Substring(0, files[0].LastIndexOf("\\"))
                              };
            
            var dialogResult = ofdFile.ShowDialog();
            if (dialogResult == true)
            {
                // This runs before the new path is stored and OpenFile is called.
                CheckIsNewUnchangedoc();
                SelectedFilePath = ofdFile.FileName;

                OpenFile();
            }
        }


        private void BtnSaveAsFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            SaveFile(true);
        }

        /// <summary>
        /// Runs the import dialog, then gives every node added by the import a row height in the
        /// schedule view.
        /// </summary>
        private void BtnImportFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            // The node count is captured before the dialog opens. Nodes at or beyond this index
            // are treated as new, which relies on imported nodes being appended after existing
            // ones.
            int nodesCount = _glElements.GlWorld.GlDocument.Network.Nodes.Count;

            var selectionWin = new Forms.Import.ImportSelectorWindow(_glElements.GlWorld.GlDocument) { Owner = this };
            var result = selectionWin.ShowDialog();
            if (result == true)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                if (_glElements.GlWorld.GlDocument.Network.Nodes.Count > nodesCount)
                {
                    // Example: with 10 nodes before and 13 after, indices 10, 11 and 12 are
                    // checked. Each one gets a height only if it has none yet.
                    for (int i = nodesCount; i < _glElements.GlWorld.GlDocument.Network.Nodes.Count; i++)
                    {
                        LanvoLor.Domain.Network.Node node = _glElements.GlWorld.GlDocument.Network.Nodes.ElementAt(i);
                        if (!_glElements.ScheduleContainer.TripsNodesHeights.Contains(node.Id))
                        {
                            _glElements.ScheduleContainer.AddNodeHeight(node.Id);
                        }
                    }
                }

                // The imported data is confirmed here. Line and vehicle-duty trip filters are
                // cleared and the line list is rebuilt, so they include the imported lines.
                _glElements.GlWorld.ConfirmChanges();

                ClearTripsSplitFilterTripsByLine();
                ClearTripsSplitFilterTripsByVehicleDuty();

                UpdateLineList();
                _glElements.RefreshTripsControl(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            // The cursor is reset again here so the path where the dialog is cancelled also leaves
            // a normal cursor.
            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Mirrors the import handler's node-height step after the export dialog, but does not
        /// confirm changes or touch filters.
        /// </summary>
        private void BtnExportFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            int nodesCount = _glElements.GlWorld.GlDocument.Network.Nodes.Count;

            var selectionWin = new Forms.Export.ExportSelectorWindow(_glElements.GlWorld.GlDocument) { Owner = this };
            var result = selectionWin.ShowDialog();
            if (result == true)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                if (_glElements.GlWorld.GlDocument.Network.Nodes.Count > nodesCount)
                {
                    for (int i = nodesCount; i < _glElements.GlWorld.GlDocument.Network.Nodes.Count; i++)
                    {
                        LanvoLor.Domain.Network.Node node = _glElements.GlWorld.GlDocument.Network.Nodes.ElementAt(i);
                        if (!_glElements.ScheduleContainer.TripsNodesHeights.Contains(node.Id))
                        {
                            _glElements.ScheduleContainer.AddNodeHeight(node.Id);
                        }
                    }
                }

                _glElements.RefreshTripsControl(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Closes the current document. It asks to save when there are changes, deletes its
        /// auto-recover file and resets the window to its empty state.
        /// </summary>
        internal void btnCloseFile_Click(Object sender, ExecutedRoutedEventArgs e)
        {
            // Compared against the nullable prompt result, so only a Yes answer saves.
            const bool save = true;

            if (_glElements.GlWorld != null)
            {
                // Change tracking is detached before the filters and status are cleared.
                _glElements.GlWorld.BeforeConfirm -= WorldChanged;
            }
            ClearTripsSplitFilterTripsByLine();
            ClearTripsSplitFilterTripsByVehicleDuty();
            ApplyFilter(false);
            ClearGridDetailsStatus();

            if (_isChanged)
            {
                string documentTitle;
                if (string.IsNullOrEmpty(CurrentFilePath))
                {
                    documentTitle = MyResources["MainWindow_EmptyDocumentFileName"].ToString();
                }
                else
                {
                    int firstChar = CurrentFilePath.LastIndexOf("\\"),
                        lastChar = CurrentFilePath.LastIndexOf(".") > firstChar ? CurrentFilePath.LastIndexOf(".") - 1 : CurrentFilePath.Length - 1;
                    documentTitle = CurrentFilePath.Substring(firstChar + 1, lastChar - firstChar);
                }
                var result = Messages.ShowWindow(MessageType.YesNoCancelWarning, this,
                                                 MyResources["MainWindow_ConfirmClose_WindowTitle"].ToString(),
                                                 string.Format(MyResources["MainWindow_ConfirmClose_WindowMessage"].ToString(), documentTitle));

                // On Cancel, the handler is attached again and the method returns, so the document
                // stays open and tracked.
                if (!result.HasValue)
                {
                    if (_glElements.GlWorld != null)
                    {
                        _glElements.GlWorld.BeforeConfirm += WorldChanged;
                    }
                    return;
                }
                else if (result == save)
                {
                    SaveFile(false);
                }
                // After Yes or No, the document's temporary recovery file is deleted. Without
                // unsaved changes this block is skipped and the file is not deleted here.
                AutoRecover.DeleteTemporaryFile(_temporaryFilePath);
            }

            _fileOpen = false;
            if (CurrentFileStream != null)
            {
                CurrentFileStream.Close();
            }
            CurrentFilePath = null;
            SelectedFilePath = null;

            scheduleContainer.Visibility = Visibility.Hidden;
            scheduleContainer.ResetValues();

            // An empty GlElements replaces the old one, and the schedule container is hidden and
            // reset.
            _glElements = new GlElements();

            RibbonTabsEnabled(false);
            ribbonButtonQuickUndo.IsEnabled = false;

            // Pending cut and copy state is cleared so it cannot be pasted into another document.
            scheduleContainer.TripsScheduleControl.IsTripCopy = false;
            scheduleContainer.TripsScheduleControl.IsTripCut = false;
            _tripsCut.Clear();
            _tripsCopied.Clear();

            SetDocumentTitle();

            if (_validationPopup != null)
                GuiEvents.DutiesGuiEvents.ClearValidationWindowContent(_validationPopup);

            rmi_ViewTab_Trips_LineColorLines.IsChecked = false;
            rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
            rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;

            // The flag is cleared last, after every reset step above has run.
            _isChanged = false;
        }

        #endregion
        #region Application - Commands

        private void ExitApplicationCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            // Closing goes through MainWindow_Closing, so exiting gets the same save prompt as
            // closing the window.
            Close();
        }

        /// <summary>
        /// Opens the options dialog on the current global parameters. On OK it stores the returned
        /// parameters, reapplies the colour scheme and updates the add-in algorithm menu.
        /// </summary>
        private void ShowApplicationOptionsCommandExecuted(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RefreshGridetailsStatus();

                // The setting is read before the dialog opens so a change can be detected
                // afterwards. Duties are redrawn only when this flag actually changed.
                bool isEmptySpaceReliefPointsVisible = Properties.Settings.Default.IsEmptySpaceReliefPointsVisible;
                var optionsWindow = new Forms.Options.OptionsWindow(_glElements.GLGlobalParameters) { Owner = this };
                var result = optionsWindow.ShowDialog();
                if (result == true)
                {
                    _glElements.GLGlobalParameters = optionsWindow.GlGlobalParameters;
                    ApplyStyle();
                    RefreshGridetailsStatus();
                    _glAddinManager.UpdateAlgorithmContextMenu(RibbonAutomatedGenerationTab);

                    scheduleContainer.IsEmptySpaceReliefPointsVisible = Properties.Settings.Default.IsEmptySpaceReliefPointsVisible;
                    if (isEmptySpaceReliefPointsVisible != Properties.Settings.Default.IsEmptySpaceReliefPointsVisible)
                    {
                        _glElements.RefreshDuties(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog or from applying options is passed to the shared
                // error handler instead of propagating.
                BusinessLogic.Generic.GistErrors.GenericError(this, ex);
            }
        }

        #endregion
        #region View - Commands

        /// <summary>
        /// Switches the colour scheme by replacing the source of the first merged dictionary of the
        /// ribbon and of the window, so both depend on index 0 holding the scheme dictionary.
        /// </summary>
        private void ApplyStyle()
        {
            System.Windows.ResourceDictionary mainRibbonResourceDictionary = mainRibbon.Resources.MergedDictionaries[0];
            mainRibbonResourceDictionary.Source = Forms.Utils.GetRibbonResource(Properties.Settings.Default.ColorScheme);

            System.Windows.ResourceDictionary mainWindowResourceDictionary = MyResources.MergedDictionaries[0];
            mainWindowResourceDictionary.Source = Forms.Utils.GetSource(Properties.Settings.Default.ColorScheme);

            scheduleContainer.SetResource(Properties.Settings.Default.ColorScheme);

            if (sbFilterTripsByLine.Items.Count > 0)
            {
                // The first item of the line-filter menu is its "All" RibbonMenuItem. It is
                // recoloured here because it does not pick up the new dictionary on its own.
                RibbonMenuItem allLinesItem = (RibbonMenuItem)sbFilterTripsByLine.Items[0];
                allLinesItem.Background = (System.Windows.Media.Brush)MyResources["RibbonMenuItemBackground"];
                allLinesItem.Foreground = (System.Windows.Media.Brush)MyResources["RibbonMenuItemForeground"];
            }
            // Forces a layout pass so the new brushes appear at once.
            UpdateLayout();
        }



        internal void btnSaveClick(Object sender, ExecutedRoutedEventArgs e)
        {
            SaveFile(false);
        }

        /// <summary>
        /// Restores the previous world snapshot and rebuilds the UI around it. It does nothing when
        /// undo is disabled.
        /// </summary>
        internal void BtnUndoClick(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!_isUndoRedoEnabled)
                return;

            Cursor cursor = Cursors.Wait;

            // Set the Mouse Wait
            Mouse.OverrideCursor = cursor;
            Cursor = cursor;

            var gManager = new GraphicManager(this);
            // Creates a six-step progress bar and shows its first step before the world is
            // swapped.
            gManager.CreateProgressBar(6);
            gManager.UpdateProgressBar(true, 1, 1);

            ribbonButtonQuickRedo.IsEnabled = true;
            // A null result means there was nothing to undo, so the progress bar is removed and
            // undo is disabled.
            var world = MainWindowClass.Undo(_undos, _redos);
            if (world != null)
            {
                // The handler moves from the old world to the restored one, so later edits are
                // tracked on the world now shown.
                _glElements.GlWorld.BeforeConfirm -= WorldChanged;
                _glElements.GlWorld = world;
                _glElements.GlWorld.BeforeConfirm += WorldChanged;

                UndoRedoRefreshInterface(gManager);

                // Selected duties are looked up again by Id, because the restored world holds
                // different objects. The validation window is then refilled from the fresh ones.
                if (SelectedDriverDuty != null)
                {
                    SelectedDriverDuty = _glElements.GlWorld.GlDocument.Schedule.GetDriverDuty(SelectedDriverDuty.Id);
                    GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty, _validationPopup);
                }
                if (SelectedVehicleDuty != null)
                {
                    SelectedVehicleDuty = _glElements.GlWorld.GlDocument.Schedule.GetVehicleDuty(SelectedVehicleDuty.Id);
                    GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedVehicleDuty, _validationPopup);
                }

                // The base snapshot pushed when a new document is created stays on the stack, so
                // undo is disabled once one entry or fewer remain.
                if (_undos.Count <= 1)
                    ribbonButtonQuickUndo.IsEnabled = false;
                ribbonButtonQuickRedo.IsEnabled = true;
            }
            else
            {
                gManager.DisableProgressBar();
                ribbonButtonQuickUndo.IsEnabled = false;
            }

            // Set the Mouse Normal
            Mouse.OverrideCursor = Cursor = null;
        }

        /// <summary>
        /// Reapplies the next world from the redo stack, with the same handler swap and UI refresh
        /// as undo.
        /// </summary>
        internal void BtnRedoClick(Object sender, ExecutedRoutedEventArgs e)
        {
            if (!_isUndoRedoEnabled)
                return;

            Cursor cursor = Cursors.Wait;

            Mouse.OverrideCursor = cursor;
            Cursor = cursor;

            var gManager = new GraphicManager(this);
            gManager.CreateProgressBar(6);
            gManager.UpdateProgressBar(true, 1, 1);

            var world = MainWindowClass.Redo(_undos, _redos);
            if (world != null)
            {
                _glElements.GlWorld.BeforeConfirm -= WorldChanged;
                _glElements.GlWorld = world;
                _glElements.GlWorld.BeforeConfirm += WorldChanged;
                UndoRedoRefreshInterface(gManager);

                // Redo stays available while entries remain on the redo stack. Undo becomes
                // available again after a successful redo.
                ribbonButtonQuickRedo.IsEnabled = _redos.Count > 0;
                if (_isUndoRedoEnabled)
                    ribbonButtonQuickUndo.IsEnabled = true;
            }
            else
            {
                gManager.DisableProgressBar();
                ribbonButtonQuickRedo.IsEnabled = false;
            }

            Mouse.OverrideCursor = Cursor = null;
        }

        #endregion
        #region Keyboard Shortcut

        internal void ViewHoursZoomIn_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.IncreaseHoursZoom();

            // After each zoom step the zoom buttons are refreshed, for example when a zoom limit
            // has been reached.
            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer);
        }

        internal void ViewHoursZoomOut_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            scheduleContainer.DecreaseHoursZoom();

            MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer);
        }
        private void ViewTab_CbxResizeHoursPreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The preview flag is the negation of the checkbox's current value.
            scheduleContainer.SetResizePreview(!cbxHoursResize.IsChecked.Value);
        }
        internal void ToggleValidationWindowKeyboardCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips the vehicle-duty toggle, then runs its handler, which copies the state to the
            // driver-duty toggle and opens or closes the popup.
            toggleButtonShowValidationWindowVehicleDuties.IsChecked = (toggleButtonShowValidationWindowVehicleDuties.IsChecked == true) ? false : true;
            ViewTab_ToggleButtonViewTabShowValidationVehicleDuties_Executed(sender, e);
        }

        #endregion
        #region View Tab - Commands

        /// <summary>
        /// The vehicle and driver toggle buttons share a single validation popup and are kept
        /// equal. Checking creates the popup only if none exists, and unchecking closes it, which
        /// ends in ValidationPopup_Closing.
        /// </summary>
        private void ViewTab_ToggleButtonViewTabShowValidationVehicleDuties_Executed(object sender, ExecutedRoutedEventArgs eventArgs)
        {
            toggleButtonShowValidationWindowDriverDuties.IsChecked = toggleButtonShowValidationWindowVehicleDuties.IsChecked;
            if (toggleButtonShowValidationWindowVehicleDuties.IsChecked == true)
            {
                if (_validationPopup == null)
                {
                    _validationPopup = scheduleContainer.StartValidationPopup();
                    GLWindowDefinitions.ApplyGLWindowDefinition("DutyValidation", _validationPopup);
                    _validationPopup.Show();
                    _validationPopup.Closing += ValidationPopup_Closing;
                    // The popup is filled from the selected driver duty first, or else from the
                    // selected vehicle duty. Focus then returns to the main window.
                    if (SelectedDriverDuty != null)
                        GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty, _validationPopup);
                    else if (SelectedVehicleDuty != null)
                        GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedVehicleDuty, _validationPopup);
                    Focus();
                }
            }
            else
            {
                if (_validationPopup != null)
                    _validationPopup.Close();
            }
        }

        /// <summary>
        /// Same as the vehicle-duty handler, with the roles of the two toggle buttons swapped.
        /// </summary>
        private void ViewTab_ToggleButtonViewTabShowValidationDriverDuties_Executed(object sender, ExecutedRoutedEventArgs eventArgs)
        {
            toggleButtonShowValidationWindowVehicleDuties.IsChecked = toggleButtonShowValidationWindowDriverDuties.IsChecked;
            if (toggleButtonShowValidationWindowDriverDuties.IsChecked == true)
            {
                if (_validationPopup == null)
                {
                    _validationPopup = scheduleContainer.StartValidationPopup();
                    GLWindowDefinitions.ApplyGLWindowDefinition("DutyValidation", _validationPopup);
                    _validationPopup.Show();
                    _validationPopup.Closing += ValidationPopup_Closing;
                    if (SelectedDriverDuty != null)
                        GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedDriverDuty, _validationPopup);
                    else if (SelectedVehicleDuty != null)
                        GuiEvents.DutiesGuiEvents.SetValidationWindowContent(SelectedVehicleDuty, _validationPopup);
                    Focus();
                }
            }
            else
            {
                if (_validationPopup != null)
                    _validationPopup.Close();
            }
        }

        /// <summary>
        /// Straight and segmented line styles act as a radio pair. Choosing straight unchecks
        /// segmented and redraws.
        /// </summary>
        private void ViewTab_Trips_StraightLineStyleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineStyleStraight.IsChecked)
            {

                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineStyleSegmented.IsChecked = false;

                scheduleContainer.UpdateLineStyle(true);

                Mouse.OverrideCursor = Cursor = null;
            }
            else
            {
                // Clicking the already active item unchecks it, so it is checked again here to
                // keep one style always selected.
                rmi_ViewTab_Trips_LineStyleStraight.IsChecked = true;
            }
        }

        /// <summary>
        /// Mirror of the straight-style handler, passing false to UpdateLineStyle.
        /// </summary>
        private void ViewTab_Trips_SegmentedLineStyleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineStyleSegmented.IsChecked)
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineStyleStraight.IsChecked = false;

                scheduleContainer.UpdateLineStyle(false);

                Mouse.OverrideCursor = Cursor = null;
            }
            else
            {
                rmi_ViewTab_Trips_LineStyleSegmented.IsChecked = true;
            }
        }
        /// <summary>
        /// Keyboard version of choosing straight lines. It returns at once when straight is already
        /// active; otherwise it sets both checks itself and redraws.
        /// </summary>
        internal void ViewTab_Trips_StraightLineStyleFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineStyleStraight.IsChecked)
            {
                return;
            }
            else
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineStyleStraight.IsChecked = true;
                rmi_ViewTab_Trips_LineStyleSegmented.IsChecked = false;

                scheduleContainer.UpdateLineStyle(true);

                Mouse.OverrideCursor = Cursor = null;
            }
        }
        /// <summary>
        /// Keyboard version of choosing segmented lines, with the same early return when it is
        /// already active.
        /// </summary>
        internal void ViewTab_Trips_SegmentedLineStyleFunctionKeyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (rmi_ViewTab_Trips_LineStyleSegmented.IsChecked)
            {
                return;
            }
            else
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;

                rmi_ViewTab_Trips_LineStyleSegmented.IsChecked = true;
                rmi_ViewTab_Trips_LineStyleStraight.IsChecked = false;

                scheduleContainer.UpdateLineStyle(false);

                Mouse.OverrideCursor = Cursor = null;
            }
        }

        #endregion

        #endregion
    }
}
