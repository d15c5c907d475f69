/*
 * Part of the main window that opens a schedule document, restores its saved view state into the
 * schedule container and keeps the recent-files gallery and recovery paths up to date, together
 * with helpers used while editing. OpenFile drives the load: it updates the recent-files list,
 * reads the file through FilesPersisting, builds _glElements from the loaded world and then copies
 * scrolls, expander states, hour count, line visibility and add-in parameters into the controls
 * before clearing the changed flag. The _fileOpen, _isNewDoc and _isChanged flags,
 * SelectedFilePath, CurrentFilePath and _glElements are the state shared by these methods, and
 * most helpers read the loaded world through _glElements. The remaining helpers fill node and duty
 * height dictionaries, build a new trip from passing times drawn on the trips graph by searching
 * the network for matching paths and lines, edit information points and switch the information
 * point insert mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.IO;
using LanvoLor.Domain.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Managers;
using LanvoLor.GUI.IO;
using LanvoLor.GUI.Properties;
using LanvoLor.GUI.Forms.Nodes;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.GUI.Forms.Trips;
using Dradetro.WPF.UI.Controls;
using LanvoLor.GUI.Forms;
using Microsoft.Windows.Controls.Ribbon;
using System.ComponentModel;
using Path = LanvoLor.Domain.Network.Path;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues;
using LanvoLor.GraphicElementsDomainConverters;
using WpfWindow = System.Windows.Window;
using WinForms = System.Windows.Forms;
using System.Windows.Input;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Trip = LanvoLor.Domain.Schedule.Trip;
using Node = LanvoLor.Domain.Network.Node;
using PassingTime = LanvoLor.Domain.Network.PassingTime;
using LanvoLor.Domain.Graphic;
using System.IO.Compression;
using System.Xml.Serialization;

namespace LanvoLor.GUI
{
    /// <summary>Interaction logic for MainWindow.xaml</summary>
    public partial class MainWindow : RibbonWindow
    {
        #region Methods

        /// <summary>Opens the selected file.</summary>
        /// <param name="isToUpdateRecentUsedFiles">  (optional)True if is to update recent used files.</param>
        public void OpenFile(bool isToUpdateRecentUsedFiles = true)
        {
            // The wait cursor is set both on the window and globally through Mouse.OverrideCursor;
            // both are cleared in the catch block and again in finally, so the cursor is restored
            // whether the load succeeds or fails.
            Cursor = Cursors.Wait;

            Mouse.OverrideCursor = Cursors.Wait;

            // Declared outside the try block so the catch block can close the progress bar; it
            // stays null when the failure happens before the bar is created, and in the branches
            // that do not load a file.
            GraphicManager graphicManager = null;

            try
            {
                // The recent-files list is updated before anything is loaded, so the selected path
                // is inserted even when the load later fails; the file-not-found handling below
                // can then offer to remove it again.
                UpdateMostRecentUsedFiles(isToUpdateRecentUsedFiles);
                // Only one document is loaded per window: when none is open the file is loaded
                // here, otherwise an existing file is opened in a new process and a missing one
                // leads to the offer to remove it from the recent list.
                if (!_fileOpen)
                {
                    // CurrentFilePath is set before loading; FileRecoverPathsUpdate, called at the
                    // end, can still replace it with the path of the original document.
                    CurrentFilePath = SelectedFilePath;
                    scheduleContainer.ScrollToTop();
                    // The container is hidden for the whole load and shown again only after the
                    // last progress step, just before the progress bar is disabled.
                    scheduleContainer.Visibility = Visibility.Hidden;

                    //configurando a barra de progresso
                    graphicManager = new GraphicManager(this);
                    // The count of 6 is the total number of steps for this bar. Each
                    // UpdateProgressBar(true, ...) call here advances it one step, and the file loader
                    // receives the manager so it can advance it too.
                    graphicManager.CreateProgressBar(6);
                    graphicManager.UpdateProgressBar(true, 1, 1);

                    FileStream fileStream;
                    // LoadFileData returns the document information and hands back an opened
                    // FileStream through the out parameter, which the window keeps in
                    // CurrentFileStream; WorldChanged is passed as the change handler and the
                    // progress bar manager is passed so the loader can report its own steps.
                    GlDocumentInfo glDocumentInfo = FilesPersisting.LoadFileData(SelectedFilePath, WorldChanged, out fileStream, graphicManager);
                    CurrentFileStream = fileStream;
                    // UpdateProgressBar(true, 1, 1) is called three times in this method: before
                    // the read, after it and after the view state has been applied.
                    graphicManager.UpdateProgressBar(true, 1, 1);
                    SetDocumentTitle();
                    // The open and new-document flags are set only after LoadFileData has
                    // returned, so a failing read never marks a file as open.
                    _fileOpen = true;
                    _isNewDoc = false;
                    RibbonTabsEnabled(true);
                    
                    // _glElements must be assigned before the license check, LoadWorld and the
                    // later steps, since they read the world, global parameters and container from
                    // it.
                    _glElements = new GlElements(glDocumentInfo.GlGlobalParameters, glDocumentInfo.GlWorld, scheduleContainer);
                    // The dynamic parameters check against the loaded elements only runs when
                    // dynamic parameters are not already available.
                    if (!_isDynamicParametersAvailable)
                        Managers.LicenseManager.CheckVersionExistingDynamicParameters(_glElements);

                    GraphicManager.LoadWorld(this, graphicManager, glDocumentInfo.GlWorld, glDocumentInfo);
                    
                    //Hour lines
                    SetTripsLineVisibility(glDocumentInfo.GlGraphicDocument.TripsHourLinesVisible, glDocumentInfo.GlGraphicDocument.TripsLevelsLinesVisible);
                    //Scrolls
                    LoadScheduleControlsScrolls(glDocumentInfo.GlGraphicDocument);
                    //Expanders
                    LoadExpandersInformation(glDocumentInfo);
                    
                    // When the document stores no hour count, 32 is used; the container is
                    // refreshed only when its count differs, for example a file storing 24 hours
                    // with a container showing 32 refreshes the container to 24.
                    int numberOfHours = glDocumentInfo.GlWorld.GlDocument.Graphic.NumberHours ?? 32;
                    if (scheduleContainer.NumberHours != numberOfHours)
                        scheduleContainer.RefreshHours(numberOfHours);

                    // The overlap used by DutiesValidationEngine is changed only when global
                    // parameters exist and carry an OverlapTime; otherwise it keeps whatever value
                    // it already had.
                    if (_glElements.GLGlobalParameters != null)
                    {
                        if (_glElements.GLGlobalParameters.OverlapTime.HasValue)
                            DutiesValidationEngine.Overlap = _glElements.GLGlobalParameters.OverlapTime.Value;
                    }

                    // The changed flag is cleared only after every load step has run, so a freshly
                    // opened file starts as unchanged with the quick undo button disabled.
                    SetUnchanged();
                    // Add-in and report parameters are applied only when the file contains them;
                    // otherwise the add-in manager keeps its current values.
                    if (glDocumentInfo.AddInParameters != null)
                        _glAddinManager.SyncParametersForAlgorithm(glDocumentInfo.AddInParameters);
                    if (glDocumentInfo.ReportsParameters != null)
                        _glAddinManager.ReportsParameters = glDocumentInfo.ReportsParameters;

                    // Zoom button status and state are recomputed only after the hour count and
                    // scrolls have been applied to the container.
                    MainWindowClass.SetAllZoomButtonsStatus(this, scheduleContainer);
                    MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer);
                    graphicManager.UpdateProgressBar(true, 1, 1);
                    scheduleContainer.Visibility = Visibility.Visible;
                    graphicManager.DisableProgressBar();

                    // With undo/redo enabled, the loaded world is saved as the first undo
                    // snapshot, giving a starting point to return to.
                    if(_isUndoRedoEnabled)
                        MainWindowClass.SaveUndo(_undos, _redos, glDocumentInfo.GlWorld);
                }
                else if (File.Exists(SelectedFilePath))
                {
                    // The path is wrapped in double quotes so a path containing spaces reaches the
                    // new process as a single argument; the new process runs the same executable
                    // as this window.
                    Process.Start(new ProcessStartInfo { FileName = Application.ResourceAssembly.Location, Arguments = string.Format("\"{0}\"", SelectedFilePath) });
                }
                else
                {
                    // Reached when a document is already open and the selected file no longer
                    // exists on disk.
                    AskToRemoveFromMRU();
                }

                // Runs after each of the three branches, but is skipped when an exception is
                // thrown in the try block.
                FileRecoverPathsUpdate();
            }
            catch (Exception ex)
            {
                // The cursor is reset here, before the message boxes below are shown, so they do
                // not appear with the wait cursor; finally resets it again.
                Cursor = null;

                Mouse.OverrideCursor = null;

                if (graphicManager != null)
                    graphicManager.DisableProgressBar();
                // A missing file or directory only offers removal from the recent list and leaves
                // the window as it is; any other error closes the document, shows a generic
                // message and logs the exception.
                if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                    AskToRemoveFromMRU();
                else
                {
                    // The close button handler is reused with null sender and arguments to tear
                    // down whatever part of the document was already loaded.
                    this.btnCloseFile_Click(null, null);
                    Messages.ShowError(this, MyResources["MainWindow_FileIO_WindowTitle"].ToString(), MyResources["MainWindow_ErrorInFile_WindowMessage"].ToString());
                    GistErrors.LogError(ex);
                }
            }
            finally
            {
                Cursor = null;
                Mouse.OverrideCursor = null;
            }

            // Runs after the try, catch and finally blocks, so the container gets focus whatever
            // the outcome.
            scheduleContainer.Focus();
        }

        /// <summary>Messages the asking to remove the file path from the MRU.</summary>
        private void AskToRemoveFromMRU()
        {
            // The file path is placed in the message through string.Format, and literal
            // backslash-n sequences in the resource text are turned into real line breaks; on Yes
            // the path is removed and the gallery reloaded so it disappears from the list at once.
            if (Messages.ShowYesNo(this, MyResources["MainWindow_FileIO_WindowTitle"].ToString(), string.Format(MyResources["MainWindow_FileNotFound_WindowMessage"].ToString(), SelectedFilePath).Replace("\\n", Environment.NewLine)))
            {
                MostRecentUsedFiles.RemoveFile(SelectedFilePath);
                LoadMruList();
            }
        }

        /// <summary> Makes all nodes in trips visible.</summary>
        /// <param name="orderedDictionary">   The ordered dictionary.</param>
        internal void MakeAllNodesVisible(OrderedDictionary orderedDictionary)
        {
            // Every network node missing from the dictionary is added with a height of 30 at the
            // end, while existing entries keep their heights and order; for example a dictionary
            // holding node 3 at 50 with network nodes 1 and 3 becomes node 3 at 50 followed by
            // node 1 at 30.
            foreach (Node node in _glElements.GlWorld.GlDocument.Network.Nodes)
            {
                if (!orderedDictionary.Contains(node.Id))
                {
                    orderedDictionary.Add(node.Id, 30d);
                }
            }

            // The filled dictionary is then assigned to TripsNodesHeights.
            TripsNodesHeights = orderedDictionary;
        }

        /// <summary> Makes all vehicle duties visible.</summary>
        /// <param name="orderedDictionary">   The ordered dictionary.</param>
        internal void MakeAllVehicleDutiesVisible(OrderedDictionary orderedDictionary)
        {
            // Works like the node version for vehicle duty ids with a height of 30, but only fills
            // the caller's dictionary in place; nothing is assigned here.
            foreach (VehicleDuty vehicleDuty in _glElements.GlWorld.GlDocument.Schedule.VehicleDuties)
            {
                if (!orderedDictionary.Contains(vehicleDuty.Id))
                {
                    orderedDictionary.Add(vehicleDuty.Id, 30d);
                }
            }
        }

        /// <summary> Makes all driver duties visible.</summary>
        /// <param name="orderedDictionary">   The ordered dictionary.</param>
        internal void MakeAllDriverDutiesVisible(OrderedDictionary orderedDictionary)
        {
            // Same filling rule for driver duty ids: existing entries are kept and each missing id
            // is appended with a height of 30, in place.
            foreach (DriverDuty driverDuty in _glElements.GlWorld.GlDocument.Schedule.DriverDuties)
            {
                if (!orderedDictionary.Contains(driverDuty.Id))
                {
                    orderedDictionary.Add(driverDuty.Id, 30d);
                }
            }
        }

        /// <summary>
        /// Updates recover file Path
        /// </summary>
        private void FileRecoverPathsUpdate()
        {            
            // When AutoRecover returns a path other than string.Empty, the opened file is treated
            // as a recovery copy of that original document.
            this._originalFilePath = AutoRecover.GetOriginalFilePath(this.CurrentFilePath);

            if (this._originalFilePath != string.Empty)
            {
                if(!this.ShowRecoveryWindow)
                {
                    // Without the recovery window, the opened recovery file is deleted from disk;
                    // this must happen before CurrentFilePath is switched, because afterwards it
                    // no longer points at the recovery copy.
                    File.Delete(this.CurrentFilePath);
                }
                // From here on the window works with the original document path and the title is
                // refreshed to show it.
                this.CurrentFilePath = this._originalFilePath;
                SetDocumentTitle();
            }
        }

        /// <summary>
        /// Sets the document to unchanged state
        /// by setting <c>_isChanged</c> to false,
        /// updating the title and disabling the undo button
        /// </summary>
        private void SetUnchanged()
        {
            _isChanged = false;
            SetDocumentTitleChanged();
            ribbonButtonQuickUndo.IsEnabled = false;
        }

        /// <summary>Check is new unchanged document.</summary>
        private void CheckIsNewUnchangedoc()
        {
            // Only the _fileOpen and _isNewDoc flags are checked; after the close handler runs,
            // _isNewDoc is cleared so the same document is not closed twice.
            if (_fileOpen && _isNewDoc)
            {
                btnCloseFile_Click(null, null);
                _isNewDoc = false;
            }
        }

        /// <summary>This method loads the expander information in the 3 expanders.</summary>
        /// <param name="glDocumentInfo">  Information describing the global document.</param>
        private void LoadExpandersInformation(GlDocumentInfo glDocumentInfo)
        {
            // For each of the trips, vehicle duty and driver duty panels the expanded state and
            // height stored in the document are copied to the container, and the two duty panels
            // also get their work block edge visibility; SetButtonView is called only after all
            // these values are applied.
            LanvoLor.Domain.Graphic.Graphic graphicDomain = glDocumentInfo.GlWorld.GlDocument.Graphic;

            scheduleContainer.IsTripsControlExpanded = graphicDomain.IsTripsControlExpanded;
            scheduleContainer.TripsControlHeight = graphicDomain.TripsControlHeight;

            scheduleContainer.IsVehicleDutyControlExpanded = graphicDomain.IsVehicleDutyControlExpanded;
            scheduleContainer.VehicleDutyControlHeight = graphicDomain.VehicleDutyControlHeight;
            scheduleContainer.ShowHideVehicleDutyWorkBlockEdges(graphicDomain.IsVehicleDutyWorkBlockEdgesVisible);

            scheduleContainer.IsDriverDutyControlExpanded = graphicDomain.IsDriverDutyControlExpanded;
            scheduleContainer.DriverDutyControlHeight = graphicDomain.DriverDutyControlHeight;
            scheduleContainer.ShowHideDriverDutyWorkBlockEdges(graphicDomain.IsDriverDutyWorkBlockEdgesVisible);
            SetButtonView();
        }
        
        /// <summary>This method loads all the trip levels that the trip uses (only when creating empty trips</summary>
        /// <param name="glWorld">  The world.</param>
        internal void LoadNecessaryInvisibleNodes(GlWorld glWorld)
        {
            // nodeHeightsList is the container's current dictionary, and its count is taken before
            // any node is added so additions can be detected at the end.
            OrderedDictionary nodeHeightsList = scheduleContainer.TripsNodesHeights;
            // The comparison at the end only detects additions if AddNodeHeight adds to the same
            // dictionary that TripsNodesHeights returned.
            int count = nodeHeightsList.Count;
            bool exists;

            foreach (VehicleDuty vehicleDuty in glWorld.GlDocument.Schedule.VehicleDuties)
            {
                foreach (Trip trip in vehicleDuty.Trips)
                {
                    foreach (PassingTime passingTime in trip.PassingTimes)
                    {
                        // Only passing times marked as used are considered; nodes a trip passes
                        // without using never get a level.
                        if (passingTime.IsUsed)
                        {
                            exists = false;

                            // Each used passing time scans all dictionary entries, whose keys are
                            // cast to int and must be node ids; once a node is added it is found
                            // by later passing times, so a node used by several trips is added
                            // only once.
                            foreach (DictionaryEntry item in nodeHeightsList)
                            {
                                if (passingTime.Node.Id == (int)item.Key)
                                {
                                    exists = true;
                                }
                            }

                            if (!exists)
                            {
                                scheduleContainer.AddNodeHeight(passingTime.Node.Id);
                            }
                        }
                    }
                }
            }

            /*used because when the GraphicManager.LoadWorld is called the level that the node has is not loaded -
             * this determines a level to be displayed in the current level location*/
            if (count != nodeHeightsList.Count)
            {
                // The trips graphic is reloaded only when at least one node level was added, so
                // opening a file whose used nodes all have levels costs nothing extra.
                _glElements.LoadTripsDomainIntoGraphic();
            }
        }

        /// <summary>Updates the most recent used files described by isToUpdateRecentUsedFiles.</summary>
        public void UpdateMostRecentUsedFiles()
        {
            // The parameterless overload always inserts the selected path before reloading the
            // gallery.
            UpdateMostRecentUsedFiles(true);
        }

        /// <summary>Updates the most recent used files.</summary>
        /// <param name="isToUpdateRecentUsedFiles">  True if is to update recent used files.</param>
        public void UpdateMostRecentUsedFiles(bool isToUpdateRecentUsedFiles)
        {
            // With false the stored list is not touched and only the gallery is reloaded.
            if (isToUpdateRecentUsedFiles)
                MostRecentUsedFiles.InsertFile(SelectedFilePath);

            LoadMruList();
        }

        /// <summary>Loads the file Most Recently Used list.</summary>
        public void LoadMruList()
        {
            // The gallery source is replaced by a fresh list from MostRecentUsedFiles on every
            // call, so earlier insertions or removals appear at once.
            RibbonGalleryCategoryForRecentItem.ItemsSource = MostRecentUsedFiles.GetRecentFiles();
        }
        
        /// <summary>Ribbon tabs enabled.</summary>
        /// <param name="enabled">  True to enable, false to disable.</param>
        private void RibbonTabsEnabled(bool enabled)
        {
            // Only RibbonGroup children of RibbonTab items are enabled or disabled; the tabs
            // themselves stay enabled and any other item types are skipped.
            foreach (var item in mainRibbonControl.Items)
            {
                if (item is RibbonTab) // Important to do not break things in debug mode in VStudio!!
                {
                    foreach (object rrg in ((RibbonTab)item).Items)
                    {
                        if (rrg is RibbonGroup)
                            (rrg as RibbonGroup).IsEnabled = enabled;
                    }
                }
            }

            //save changes the image depending if is enabled or not
            RibbonApplicationMenuItemSave.ImageSource = enabled ? (ImageSource)MyResources["Image_SaveFile32"] : (ImageSource)MyResources["Image_SaveFile32Disabled"];
            // Each application menu item has a separate disabled image, so the image is swapped
            // together with the enabled state.
            RibbonApplicationMenuItemSaveAs.ImageSource = enabled ? (ImageSource)MyResources["Image_SaveAsFile32"] : (ImageSource)MyResources["Image_SaveAsFile32Disabled"];
            RibbonApplicationMenuItemImport.ImageSource = enabled ? (ImageSource)MyResources["Image_ImportFile32"] : (ImageSource)MyResources["Image_ImportFile32Disabled"];
            RibbonApplicationMenuItemExport.ImageSource = enabled ? (ImageSource)MyResources["Image_ExportFile32"] : (ImageSource)MyResources["Image_ExportFile32Disabled"];
            RibbonApplicationMenuItemClose.ImageSource = enabled ? (ImageSource)MyResources["Image_CloseFile32"] : (ImageSource)MyResources["Image_CloseFile32Disabled"];


            // The same five application menu items are enabled or disabled, plus the quick save
            // button, which gets no image swap here.
            RibbonApplicationMenuItemSave.IsEnabled = enabled;
            RibbonApplicationMenuItemSaveAs.IsEnabled = enabled;
            RibbonApplicationMenuItemImport.IsEnabled = enabled;
            RibbonApplicationMenuItemExport.IsEnabled = enabled;
            RibbonApplicationMenuItemClose.IsEnabled = enabled;
            ribbonButtonQuickSave.IsEnabled = enabled;
        }

        /// <summary>Loads the schedule controls scrolls.</summary>
        /// <param name="tripHorizontalScroll">      The trip horizontal scroll.</param>
        /// <param name="tripVerticalScroll">        The trip vertical scroll.</param>
        /// <param name="driverDutyVerticalScroll">  The driver duty vertical scroll.</param>
        /// <param name="vehicleDutyVerticalScroll"> The vehicle duty vertical scroll.</param>
        private void LoadScheduleControlsScrolls(double tripHorizontalScroll, double tripVerticalScroll, double driverDutyVerticalScroll, double vehicleDutyVerticalScroll)
        {
            // The three panels each get their own vertical position, while a single horizontal
            // position is applied to the whole container.
            scheduleContainer.SetTripsVerticalScroll(tripVerticalScroll);
            scheduleContainer.SetDriverDutyVerticalScroll(driverDutyVerticalScroll);
            scheduleContainer.SetVehicleDutyVerticalScroll(vehicleDutyVerticalScroll);
            scheduleContainer.SetHorizontalScroll(tripHorizontalScroll);
        }

        /// <summary>This method loads the scheduleControl scroll positions depending on the GlGraphicDocument.</summary>
        /// <param name="glGraphicDocument">  the glGraphicDocument.</param>
        private void LoadScheduleControlsScrolls(GlGraphicDocument glGraphicDocument)
        {
            // The stored trip horizontal value is the only horizontal scroll kept in the document,
            // and it drives the shared horizontal position.
            LoadScheduleControlsScrolls(glGraphicDocument.TripHorizontalScroll,
                                                                        glGraphicDocument.TripVerticalScroll,
                                                                        glGraphicDocument.DriverDutyVerticalScroll,
                                                                        glGraphicDocument.VehicleDutyVerticalScroll);
        }

        /// <summary>Sets trips levels height, checks witch levels require to be heights.</summary>
        /// <param name="glDocumentInfoNodeHeights">  The glDocumentInfo nodes heights.</param>
        internal void SetTripsLevelsHeight(OrderedDictionary glDocumentInfoNodeHeights)
        {
            // The node height dictionary is passed straight to the trips schedule control, which
            // sets the level visuals from it.
            scheduleContainer.TripsScheduleControl.SetLevelsVisuals(glDocumentInfoNodeHeights);
        }

        /// <summary>Sets recently loaded trips line style.</summary>
        /// <param name="isTripLineStyleNormal">  True to is normal line style.</param>
        internal void SetTripsLineStyle(bool isTripLineStyleNormal)
        {
            // The two menu items are kept mutually exclusive: true checks the straight style and
            // false checks the segmented style, and the container uses the same flag.
            this.rmi_ViewTab_Trips_LineStyleStraight.IsChecked = isTripLineStyleNormal;
            this.rmi_ViewTab_Trips_LineStyleSegmented.IsChecked = !isTripLineStyleNormal;
            scheduleContainer.TripsLineStyleNormal = isTripLineStyleNormal;
        }

        /// <summary>Sets the trips line colors of the trips graph - TripsLineColors converted from Domain.UIOptions.TripsLineColors.</summary>
        /// <param name="colors">  The colors.</param>
        internal void SetTripsLineColors(LanvoLor.Domain.TripsColors colors)
        {
            // For each of the three named colour modes exactly one of the three menu items ends up
            // checked.
            switch (colors)
            {
                case LanvoLor.Domain.TripsColors.VehicleDuty:
                    this.rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = true;
                    this.rmi_ViewTab_Trips_LineColorLines.IsChecked = false;
                    break;
                case LanvoLor.Domain.TripsColors.DriverDuty:
                    this.rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = true;
                    this.rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorLines.IsChecked = false;
                    break;
                case LanvoLor.Domain.TripsColors.Lines:
                    this.rmi_ViewTab_Trips_LineColorDriverDuty.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorLines.IsChecked = true;
                    break;
                default:
                    this.rmi_ViewTab_Trips_LineColorLines.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                    this.rmi_ViewTab_Trips_LineColorVehicleDuty.IsChecked = false;
                    break;
            }

            // The converted value is passed to the container in every case, including the default
            // branch.
            scheduleContainer.TripsLineColors = TripsLineColorsConverter.Convert(colors);
        }

        /// <summary>This method sets the checkers for the show or hide trip lines</summary>
        /// <param name="hoursLinesVisible">   The hours lines visible.</param>
        /// <param name="levelsLinesVisible">  The levels lines visible.</param>
        private void SetTripsLineVisibility(bool hoursLinesVisible, bool levelsLinesVisible)
        {
            // Each checkbox is set first and its IsChecked value is then passed to the container,
            // so the checkbox and the drawn lines always match.
            this.cbxShowHideTripsHoursLines.IsChecked = hoursLinesVisible;
            scheduleContainer.ShowHideTripHoursLines(this.cbxShowHideTripsHoursLines.IsChecked);

            this.cbxShowHideTripsLevelsLines.IsChecked = levelsLinesVisible;
            scheduleContainer.ShowHideTripLevelsLines(this.cbxShowHideTripsLevelsLines.IsChecked);
        }

        /// <summary>Sets recently loaded trips hour width.</summary>
        /// <param name="glDocumentInfoHoursWidth">  Width of the glDocumentInfo hours.</param>
        internal void SetHoursWidth(List<double> glDocumentInfoHoursWidth)
        {
            scheduleContainer.SetHoursWidth(glDocumentInfoHoursWidth);
        }

        /// <summary>Edit information point.</summary>
        /// <param name="nodeId">                 Identifier for the node.</param>
        /// <param name="informationPointId">     Identifier for the information point.</param>
        /// <param name="time">                   (optional)the time.</param>
        private void EditInformationPoint(int nodeId, int informationPointId, int? time = null)
        {
            // When no node has the given id, the method does nothing and no window opens.
            Node node = _glElements.GlWorld.GlDocument.Network.GetNode(nodeId);

            if (node != null)
            {
                try
                {
                    // Every information point of the node is scanned; the one whose id matches
                    // opens the edit window.
                    foreach (InformationPoint informationPoint in node.InformationPoints)
                    {
                        if (informationPoint.Id == informationPointId)
                        {
                            // A given time is written into the information point before the window
                            // opens, so the window shows it; the assignment stays in place
                            // whatever the dialog result.
                            if (time.HasValue)
                                informationPoint.Time = time;

                            EditInformationPointWindow editInformationPointWindow = new EditInformationPointWindow(_glElements, informationPoint, node)
                            {
                                Title = MyResources["nodes_editInformationPointWindowTitle"] as string,
                                Owner = this,
                                IsNew = false,
                                IsFirstLevelWindow = true
                            };
                            // The dialog result is not checked: trips are refreshed after both
                            // confirm and cancel.
                            bool dialogResult = editInformationPointWindow.ShowDialog() == true;
                            // The chained assignment sets both the window cursor and the global
                            // override cursor to the wait cursor during the refresh.
                            Mouse.OverrideCursor = Cursor = Cursors.Wait;
                            _glElements.RefreshTrips(true);
                            Cursor = null;
                            Mouse.OverrideCursor = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    //mostra a janela de erro
                    GistErrors.GenericError(this, ex);
                }
            }
        }
        
        /// <summary>Creates a trip from graphic control.</summary>
        /// <param name="tripPassingTimeList">  List of trip passing times.</param>
        /// <param name="isEmpty">              true if this object is empty.</param>
        private void CreateTripFromGraphicControl(IEnumerable<NodeIdTime> tripPassingTimeList, bool isEmpty)
        {
            // The first listed passing time whose node exists becomes the start, and each later
            // match overwrites the end, so for nodes 4, 7 and 9 the trip runs from 4 to 9 and node
            // 7 is ignored; with a single match the end node stays null.
            Node startNode = null;
            Node endNode = null;
            int? startTime = null;
            int? endTime = null;

            foreach (NodeIdTime nodeIdTime in tripPassingTimeList)
            {
                int nodeId = nodeIdTime.NodeId;
                int time = nodeIdTime.Time;

                foreach (Node node in _glElements.GlWorld.GlDocument.Network.Nodes)
                {
                    if (node.Id == nodeId)
                    {
                        if (startNode == null)
                        {
                            startNode = node;
                            startTime = time;
                            break;
                        }

                        endNode = node;
                        endTime = time;
                        break;
                    }
                }
            }

            // Candidate paths come from two scans: paths whose own start and end nodes match, and
            // paths that pass the start node and later the end node; pathsIds collects ids from
            // the second scan only.
            List<Path> pathsBetweenNodes = new List<Path>();
            List<int> pathsIds = new List<int>();

            //scan the network in order to find all paths between the two passing times
            foreach (Path path in _glElements.GlWorld.GlDocument.Network.Paths)
            {
                // Both scans keep only paths whose IsEmpty flag equals the requested trip kind, so
                // empty trips only use empty paths and normal trips only normal ones.
                if (path.StartNode == startNode && path.EndNode == endNode && path.IsEmpty == isEmpty)
                    pathsBetweenNodes.Add(path);
            }

            foreach (Path path in _glElements.GlWorld.GlDocument.Network.Paths)
            {
                // The flag turns on at the first occurrence of the start node; any later
                // occurrence of the end node adds the path once, so a path A, B, C matches start A
                // and end C but a path C, B, A does not.
                bool foundFirstNode = false;
                foreach (PathNode iPathNode in path.PathNodes)
                {
                    PathNode pathNode = iPathNode;
                    if (!foundFirstNode)
                    {
                        if (pathNode.Node == startNode)
                            foundFirstNode = true;
                    }
                    else
                    {
                        if (pathNode.Node == endNode && !pathsBetweenNodes.Contains(path) && path.IsEmpty == isEmpty)
                        {
                            pathsBetweenNodes.Add(path);
                            pathsIds.Add(path.Id);
                        }
                    }
                }
            }
            
            // A line is added once for every LinePath that refers to a candidate path, so the same
            // line can appear more than once in the list.
            List<Line> linesBetweenPathsList = new List<Line>();

            foreach (Line item in _glElements.GlWorld.GlDocument.Network.Lines)
            {
                foreach (Path pathsBetweenNode in pathsBetweenNodes)
                {
                    foreach (LinePath itemPath in item.LinePathList)
                    {
                        if (itemPath.Path == pathsBetweenNode)
                            linesBetweenPathsList.Add(item);
                    }
                }
            }

            // Creation stops when no path was found, and for normal trips also when no line uses
            // any candidate path; empty trips may continue without lines. The error message is
            // shown only when the setting allows it.
            if (pathsBetweenNodes.Count == 0 || (linesBetweenPathsList.Count == 0 && !isEmpty))
            {
                if (Settings.Default.IsMessageErrorAddTripNoPaths)
                    Messages.ShowError(this, (string)MyResources["Trips_Create_NoPathsFound_WindowTitle"], (string)MyResources["Trips_Create_NoPathsFound_WindowMessage"]);
                return;
            }

            try
            {
                // The window receives the candidate lines, paths and ids together with the start
                // and end nodes and times found above, and is marked as creating a new trip.
                EditTripWindow editTripWindow = new EditTripWindow(_glElements, linesBetweenPathsList, pathsBetweenNodes,
                                                                       pathsIds, isEmpty, startNode, startTime, endNode, endTime)
                {
                    Title = MyResources["trip_createTripWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = true,
                    IsFirstLevelWindow = true
                };
                bool dialogResult = editTripWindow.ShowDialog() == true;

                if (dialogResult)//only sees the editTripWindow dialog
                {
                    //search the added trip
                    List<Trip> triplist = _glElements.GlWorld.GlDocument.Schedule.Trips as List<Trip>;
                    Trip trip = triplist[triplist.Count - 1];
                    Cursor = Cursors.Wait;
                    Mouse.OverrideCursor = Cursors.Wait;

                    // RefreshTrip reports which end nodes of the new trip had to be added to the
                    // graphic; for Start, End or Both the cursor is reset before the matching
                    // message, and any other value shows no message.
                    AddedNodes added = _glElements.RefreshTrip(trip, Operations.Create);

                    switch (added)
                    {
                        case AddedNodes.Start:
                            Mouse.OverrideCursor = Cursor = null;
                            Messages.ShowOnlyMessage(this, MyResources["trips_createTripAdNodeWindowTitle"].ToString(), MyResources["trips_createTripAdNodeWindowMessageStartNode"].ToString());
                            break;
                        case AddedNodes.End:
                            Mouse.OverrideCursor = Cursor = null;
                            Messages.ShowOnlyMessage(this, MyResources["trips_createTripAdNodeWindowTitle"].ToString(), MyResources["trips_createTripAdNodeWindowMessageEndNode"].ToString());
                            break;
                        case AddedNodes.Both:
                            Mouse.OverrideCursor = Cursor = null;
                            Messages.ShowOnlyMessage(this, MyResources["trips_createTripAdNodesWindowTitle"].ToString(), MyResources["trips_createTripAdNodeWindowMessageStartEndNode"].ToString());
                            break;
                    }
                    
                    //If user is filtering the trips, update the trips schedule with the new added trip
                    if (scheduleContainer.TripsScheduleControl.IsFilteringTrips)
                    {
                        // While the trips are filtered, the filter is applied again so the new
                        // trip is taken into the filtered view; for empty trips an extra
                        // information message follows.
                        ApplyFilter(true);
                        if (isEmpty)
                        {
                            Messages.ShowInfo(this, (string)MyResources["Trips_Create_EmptyTrip_Filtering_WindowTitle"], (string)MyResources["Trips_Create_EmptyTrip_Filtering_WindowMessage"]);
                        }
                    }
                    // The cursor is reset after every confirmed creation; when the dialog is
                    // cancelled it was never changed.
                    Mouse.OverrideCursor = Cursor = null;
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        /// <summary>Shows the work block has errors.</summary>
        /// <param name="errors">            The errors.</param>
        /// <param name="fieldsWithErrors">  The fields with errors.</param>
        internal void ShowWorkBlockHasErrors(string errors, List<string> fieldsWithErrors)
        {
            // A single field uses the singular message resource and any other count the plural
            // one, both filled with the same field list and with the raw errors as details.
            if (fieldsWithErrors.Count == 1)
                Dradetro.WPF.UI.Controls.Messages.ShowInfoWithDetails(this, MyResources["GenericDomainError"].ToString(), string.Format(MyResources["workBlock_editWorkBlockHasError"].ToString(), Forms.Utils.GetFieldsErrorMessage(fieldsWithErrors)), errors);
            else
                Dradetro.WPF.UI.Controls.Messages.ShowInfoWithDetails(this, MyResources["GenericDomainError"].ToString(), string.Format(MyResources["workBlock_editWorkBlockHasErrors"].ToString(), Forms.Utils.GetFieldsErrorMessage(fieldsWithErrors)), errors);

            // After the message, CancelChanges is called on the world, discarding its pending
            // changes.
            _glElements.GlWorld.CancelChanges();
        }

        /// <summary>This method gets all workblocks in trips in use in duties.</summary>
        /// <param name="trip">  The trip.</param>
        /// <returns>all workblocks in trips in use in duties.</returns>
        private List<WorkBlock> GetTripWorkBlocksInDuties(Trip trip)
        {
            // Collects each work block of the trip that belongs to at least one vehicle or driver
            // duty; the Contains check drops repeated work blocks and keeps their first order.
            List<WorkBlock> tripWorkBlocks = new List<WorkBlock>();
            foreach (WorkBlock workBlock in trip.WorkBlocks)
            {
                if (!tripWorkBlocks.Contains(workBlock))
                {
                    if (workBlock.VehicleDuties.Count > 0 || workBlock.DriverDuties.Count > 0)
                    {
                        tripWorkBlocks.Add(workBlock);
                    }
                }
            }
            return tripWorkBlocks;
        }

        /// <summary>Gets a trip vehicle duty work blocks.</summary>
        /// <param name="trip">  The trip.</param>
        /// <returns>The trip vehicle duty work blocks.</returns>
        internal List<WorkBlock> GetTripVehicleDutyWorkBlocks(Trip trip)
        {
            // Returns the ordered work blocks of the first vehicle duty found on the first work
            // block that has any vehicle duty; work blocks without one are skipped.
            List<WorkBlock> tripWorkBlocks = new List<WorkBlock>();
            foreach (WorkBlock workBlock in trip.WorkBlocks)
            {
                if (workBlock.VehicleDuties.Count > 0)
                {
                    var workblockEnumator = workBlock.VehicleDuties.GetEnumerator();

                    if(workblockEnumator.MoveNext())
                    {
                        VehicleDuty firstWorkBlockVehicleDuty = workblockEnumator.Current;

                        // A null first duty makes the loop go on to the next work block; when no
                        // work block yields a duty, the local list, which is never filled, is
                        // returned empty.
                        if(firstWorkBlockVehicleDuty != null)
                            return firstWorkBlockVehicleDuty.OrderedWorkBlocks;
                    }
                }
            }
            return tripWorkBlocks;
        }

        /// <summary>This method disable other buttons inserting information point.</summary>
        private void DisableOtherButtonsInsertingInformationPoint()
        {
            // The toggle state of the insert information point button decides the mode, and both
            // trip-drawing buttons are unchecked whatever that state is.
            bool isInsertingInformation = this.btnInsertNewInformationPoint.IsChecked.Value;

            this.btnInsertNewTrip.IsChecked = false;
            this.btnInsertNewEmptyTrip.IsChecked = false;

            scheduleContainer.TripsScheduleControl.IsInsertingInformationPoint = isInsertingInformation;
            scheduleContainer.TripsScheduleControl.IsDrawingTrip = false;
            scheduleContainer.TripsScheduleControl.IsDrawingEmptyTrip = false;
            // Any normal or empty trip being drawn is ended with false, and the drawing flags are
            // cleared before that, so insert mode and trip drawing are never active together.
            scheduleContainer.TripsScheduleControl.EndDrawingNormalTrip(false);
            scheduleContainer.TripsScheduleControl.EndDrawingEmptyTrip(false);

            // While inserting information points, zoom is switched off for the trips control;
            // leaving the mode switches it on and recomputes the zoom button state for trips.
            if (isInsertingInformation)
            {
                ZoomDisabled = true;
                MainWindowClass.disableZoomButtonsStatus(this, scheduleContainer, Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.Trips);
            }
            else
            {
                ZoomDisabled = false;
                MainWindowClass.UpdateZoomButtonsState(this, scheduleContainer, Dradetro.GraphicElements.Controls.Duties.ScheduleControlTypes.Trips);
            }
        }
        

        #endregion
    }
}
