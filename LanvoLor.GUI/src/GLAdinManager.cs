/*
 * Builds and drives the ribbon UI for planning-algorithm and report add-ins on the main window.
 * The constructor looks for a report resource dictionary that matches the current UI culture.
 * InitializePlugins then creates the algorithm and report plugins, and CreateAddinUI fills two
 * ribbon tabs with buttons whose click handlers and context-menu commands call back into this
 * class. An algorithm run replaces the main window's GlWorld with the adapter's result and
 * refreshes the schedule and visuals. A report run passes the user's selection to the report and
 * keeps that report's last parameters as an XML string. Resources must be set, and
 * InitializePlugins called, before any UI is built or any parameters are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using Dradetro.FieldValues.Gui;
using LanvoLor.Domain;
using LanvoLor.GUI.Forms;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using Dradetro.Reports.Base;
using LanvoLor.Domain.Reports;
using System.IO;
using System.Reflection;
using System.Dynamic;
using System.Threading;
using System.Windows.Data;
using LanvoLor.GUI.Addins;
using ReportManagerPlugin = LanvoLor.GUI.Addins.ReportManagerPlugin;
using Dradetro.FieldValues.Changes;
using Dradetro.GraphicElements.Controls;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Owns both plugin instances and handles every ribbon button and context-menu command it
    /// creates, so those handlers reach the main window through _mainWindow.
    /// </summary>
    public class GLAdinManager
    {
        private AlgorithmPlugin _algorithmPlugin;
        private ReportManagerPlugin _reportManager;
        private MainWindow _mainWindow;
        /// <summary>
        /// Stays null when no resource file for the current UI culture is found, and is passed as
        /// is to the report plugin's configuration reader.
        /// </summary>
        private ResourceDictionary _reportResources;
        /// <summary>
        /// Working directory captured at construction; report images are later resolved against
        /// this path, not against the working directory at click time.
        /// </summary>
        private string directory;
        /// <summary>
        /// Maps a report name to the XML form of that report's last-used parameters; created lazily
        /// by UpdateReportParameters or assigned from outside through ReportsParameters.
        /// </summary>
        private Dictionary<string, string> _reportParameters;

        public GLAdinManager(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
            // An empty string comes back when no matching culture folder exists, and File.Exists
            // on an empty path is false, so _reportResources then stays null.
            string resourcيFileName = GetReportsResources();
            if (File.Exists(resourcيFileName))
            {
                _reportResources = LanvoLor.BusinessLogic.Generic.Utils.GetResources(resourcيFileName, UriKind.Absolute);
            }
            directory = Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Not set by the constructor, yet every ribbon and context-menu builder reads images,
        /// headers, styles and layouts from it, so it must be assigned before CreateAddinUI runs.
        /// </summary>
        public ResourceDictionary Resources
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the main window on each access, so a GlWorld replaced by an algorithm run is
        /// seen by every later report or algorithm call.
        /// </summary>
        public GlElements GlElements
        {
            get
            {
                return _mainWindow._glElements;
            }
        }

        public ReportManagerPlugin ReportManager
        {
            get
            {
                return _reportManager;
            }
            set
            {
                _reportManager = value;
            }
        }

        public ResourceDictionary ReportResources
        {
            get
            {
                return _reportResources;
            }
            set
            {
                _reportResources = value;
            }
        }

        /// <summary>
        /// Passes straight through to the algorithm plugin, so InitializePlugins must have run
        /// first; the setter pushes the dictionary into the plugin rather than storing it here.
        /// </summary>
        public Dictionary<string, string> AddinParameters
        {
            get
            {
                return _algorithmPlugin.GetParameters();
            }
            set
            {
                _algorithmPlugin.SyncParameters(value);
            }
        }

        /// <summary>
        /// Lets the caller persist and restore the per-report parameter XML kept by
        /// UpdateReportParameters; report_Click reads it back before it opens a report's selection
        /// dialog.
        /// </summary>
        public Dictionary<string, string> ReportsParameters
        {
            get
            {
                return _reportParameters;
            }
            set
            {
                _reportParameters = value;
            }
        }

        /// <summary>
        /// Must run before CreateAddinUI, the parameter members and ShutdownPlugins, since all of
        /// them use the plugin fields created here.
        /// </summary>
        public void InitializePlugins()
        {
            _algorithmPlugin = new AlgorithmPlugin();
            _reportManager = new ReportManagerPlugin();
            _algorithmPlugin.Initialize();
            _reportManager.Initialize();

            // Report configuration is read only when a Reports folder exists beside the main
            // assembly; _reportResources may still be null at this point.
            if (Directory.Exists(GetReportDirectory()))
            {
                _reportManager.ReadConfiguration(GetReportDirectory(), "\\reports.config", _reportResources);
            }
        }

        public void ShutdownPlugins()
        {
            _algorithmPlugin.Shutdown();
            _reportManager.Shutdown();
        }

        /// <summary>
        /// Fills the algorithm tab first, then the report tab, and returns the report groups in the
        /// order they were created.
        /// </summary>
        public List<RibbonGroup> CreateAddinUI(RibbonTab ribbonReportTab, RibbonTab ribbonAutomatedGenerationTab)
        {
            CreateAlgorithmsUI(ribbonAutomatedGenerationTab);
            return CreateReportsUI(ribbonReportTab);
        }

        public void SyncParametersForAlgorithm(Dictionary<string, string> addInParameters)
        {
            _algorithmPlugin.SyncParameters(addInParameters);
        }

        public void ResetParameters()
        {
            _algorithmPlugin.ResetParemeters();
        }

        private void CreateAlgorithmsUI(RibbonTab ribbonAutomatedGenerationTab)
        {
            // Keeps the first two items of the tab and removes the rest from the end, so the
            // indices still to be removed stay valid; with 5 items, indices 4, 3 and 2 are removed
            // and 0 and 1 remain. Later calls therefore rebuild the add-in groups instead of
            // stacking new ones on top.
            int countOfTabItems = ribbonAutomatedGenerationTab.Items.Count;
            if (countOfTabItems > 2)
            {
                for (int indexItem = (countOfTabItems - 1); indexItem > 1; indexItem--)
                {
                    ribbonAutomatedGenerationTab.Items.RemoveAt(indexItem);
                }
            }

            // Both groups are named "Addins", the name UpdateAlgorithmContextMenu looks for when
            // it rebuilds menus, and both take their size definitions from the "RibbonLayout"
            // resource.
            RibbonGroup ribbonGroupVehicle = new RibbonGroup()
            {
                Name = "Addins",
                SmallImageSource = (ImageSource)Resources["Image_Algorithms32"],
                Header = Resources["AlgorithmsTab_VDAlgorithmsTitle"].ToString(),
                GroupSizeDefinitions = (RibbonGroupSizeDefinitionBaseCollection)Resources["RibbonLayout"]
            };

            RibbonGroup ribbonGroupDriver = new RibbonGroup()
            {
                Name = "Addins",
                SmallImageSource = (ImageSource)Resources["Image_Algorithms32"],
                Header = Resources["AlgorithmsTab_DDAlgorithmsTitle"].ToString(),
                GroupSizeDefinitions = (RibbonGroupSizeDefinitionBaseCollection)Resources["RibbonLayout"]
            };

            // Only active algorithms get a button; each one is matched to its adapter by name, and
            // the adapter supplies the label and images.
            foreach (IPlanningAlgorithm algorithm in _algorithmPlugin.Algorithms)
            {
                if (algorithm.IsActive)
                {
                    IPlanningAlgorithmAdapter adapter = Forms.Utils.GetAdapterByAlgorithmName(_algorithmPlugin.Adapters, algorithm.Name);
                    ImageSource imageSourceSmall = adapter.GetImageSource(adapter.AlgorithmSmallImageSource);
                    ImageSource imageSourceLarge = adapter.GetImageSource(adapter.AlgorithmLargeImageSource);
                    // An adapter that gives no image falls back to the shared Image_Algorithms32
                    // and Image_Algorithms64 resources.
                    if (imageSourceSmall == null)
                    {
                        imageSourceSmall = (ImageSource)Resources["Image_Algorithms32"];
                    }
                    if (imageSourceLarge == null)
                    {
                        imageSourceLarge = (ImageSource)Resources["Image_Algorithms64"];
                    }

                    // Only "Vehicle" buttons get a context menu; an algorithm whose group is
                    // neither "Vehicle" nor "Driver" leaves button null and is skipped.
                    RibbonButton button = null;
                    if (algorithm.AlgorithmGroupName == "Vehicle")
                    {
                        button = new RibbonButton()
                        {
                            Tag = algorithm,
                            ContextMenu = GetAlgorithmContextMenu(algorithm.Name),
                            ToolTipTitle = string.Format("{0}: {1}", Resources["AlgorithmsTab_VDAlgorithmsTitle"], adapter.AlgorithmLabel)
                        };
                    }
                    if (algorithm.AlgorithmGroupName == "Driver")
                    {
                        button = new RibbonButton()
                        {
                            Tag = algorithm,
                            ToolTipTitle = string.Format("{0}: {1}", Resources["AlgorithmsTab_DDAlgorithmsTitle"], adapter.AlgorithmLabel)
                        };
                    }
                    if (button != null)
                    {
                        button.Click += new RoutedEventHandler(PlanningAlgorithm_Click);
                        button.SmallImageSource = imageSourceSmall;
                        button.LargeImageSource = imageSourceLarge;
                        button.ToolTipDescription = algorithm.Description;
                        button.ToolTipImageSource = imageSourceSmall;
                        button.Label = adapter.AlgorithmLabel;
                        // Each menu item's IsEnabled is bound two-way to the button's IsEnabled,
                        // so disabling the button disables its menu items too, including Remove,
                        // whose initial false value this binding replaces.
                        if (button.ContextMenu != null)
                        {
                            Binding bindIsEnabled = new Binding("IsEnabled")
                            {
                                Source = button,
                                Mode = BindingMode.TwoWay
                            };
                            foreach (RibbonMenuItem item in button.ContextMenu.Items)
                            {
                                item.SetBinding(RibbonButton.IsEnabledProperty, bindIsEnabled);
                            }
                        }
                        if (algorithm.AlgorithmGroupName == "Vehicle")
                        {
                            ribbonGroupVehicle.Items.Add(button);
                        }
                        else if (algorithm.AlgorithmGroupName == "Driver")
                        {
                            ribbonGroupDriver.Items.Add(button);
                        }
                    }
                }
            }
            // A group goes onto the tab only if at least one button landed in it.
            if (ribbonGroupVehicle.Items.Count != 0)
                ribbonAutomatedGenerationTab.Items.Add(ribbonGroupVehicle);
            if (ribbonGroupDriver.Items.Count != 0)
                ribbonAutomatedGenerationTab.Items.Add(ribbonGroupDriver);
        }

        /// <summary>
        /// Replaces the context menu of each button that has one with a newly built menu for the
        /// same algorithm; every item of the tab is cast to RibbonGroup, including the two items
        /// that CreateAlgorithmsUI keeps.
        /// </summary>
        public void UpdateAlgorithmContextMenu(RibbonTab ribbonAutomatedGenerationTab)
        {
            foreach(RibbonGroup ribbonGroup in ribbonAutomatedGenerationTab.Items)
            {
                // Each button's context-menu Tag holds the algorithm name the menu is rebuilt from.
                // "Driver" buttons are in an "Addins" group too but have no context menu.
                if (ribbonGroup.Name == "Addins")
                {
                    foreach(RibbonButton button in ribbonGroup.Items)
                    {
                        if (button.ContextMenu == null)
                            continue;
                        string typeOfAlgorithm = (string) button.ContextMenu.Tag;
                        button.ContextMenu = GetAlgorithmContextMenu(typeOfAlgorithm);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the menu for a Vehicle button with Generate, Config and Remove items. The
        /// algorithm name goes into the menu's Tag, which UpdateAlgorithmContextMenu reads back,
        /// and into each item's Tag, which the command handlers read from e.OriginalSource. Each
        /// item carries its own CommandBinding, so the routed command is handled on the item that
        /// raised it.
        /// </summary>
        private ContextMenu GetAlgorithmContextMenu(string algorithmName)
        {
            ContextMenu contetxMenu = new ContextMenu
            {
                Style = GetStyleForAlgorithmsContextMenu(),
                Tag = algorithmName
            };

            RibbonMenuItem menuItemGenerate = new RibbonMenuItem
            {
                Name = "menuItemGenerate",
                Style = GetStyleForRibbonMenuItem(),
                Command = GLCommands.AlgorithmGenerateCommand,
                ImageSource = (ImageSource)Resources["Image_Algorithms16"],
                Header = Resources["menuItem_Generate"].ToString(),
                IsEnabled = true,
                Tag = algorithmName
            };

            CommandBinding cmdBinding = new CommandBinding()
            {
                Command = GLCommands.AlgorithmGenerateCommand
            };
            cmdBinding.Executed += new ExecutedRoutedEventHandler(MenuItemGenerateCommandExecuted);
            menuItemGenerate.CommandBindings.Add(cmdBinding);
            contetxMenu.Items.Add(menuItemGenerate);

            CommandBinding configCommandBinding = new CommandBinding()
            {
                Command = GLCommands.AlgorithmConfigCommand
            };
            configCommandBinding.Executed += new ExecutedRoutedEventHandler(MenuItemConfigCommandExecuted);

            RibbonMenuItem menuItemConfig = new RibbonMenuItem
            {
                Name = "menuItemConfig",
                Style = GetStyleForRibbonMenuItem(),
                Command = GLCommands.AlgorithmConfigCommand,
                ImageSource = (ImageSource)Resources["Image_Algorithms16"],
                Header = Resources["menuItem_Configurate"].ToString(),
                IsEnabled = true,
                Tag = algorithmName
            };
            menuItemConfig.CommandBindings.Add(configCommandBinding);
            contetxMenu.Items.Add(menuItemConfig);

            CommandBinding removeCommandBinding = new CommandBinding()
            {
                Command = GLCommands.AlgorithmRemoveCommand
            };
            removeCommandBinding.Executed += new ExecutedRoutedEventHandler(MenuItemRemoveCommand_Executed);

            RibbonMenuItem menuItemRemove = new RibbonMenuItem
            {
                Name = "menuItemRemove",
                Style = GetStyleForRibbonMenuItem(),
                Command = GLCommands.AlgorithmRemoveCommand,
                ImageSource = (ImageSource)Resources["ImageDelete"],
                Header = "Remove",
                IsEnabled = false,
                Tag = algorithmName
            };
            menuItemRemove.CommandBindings.Add(removeCommandBinding);
            contetxMenu.Items.Add(menuItemRemove);
            return contetxMenu;
        }

        /// <summary>
        /// Returns a new style with no target type whose trigger turns the text black while the
        /// mouse is over the item; each menu item gets its own instance.
        /// </summary>
        private Style GetStyleForRibbonMenuItem()
        {
            Style newMenuItemStyle = new Style();
            Trigger ribbonMenuItemMouseOverTrigger = new Trigger() { Property = RibbonMenuItem.IsMouseOverProperty, Value = true };
            Setter foregroundSetter = new Setter() { Property = RibbonMenuItem.ForegroundProperty, Value = new SolidColorBrush(Colors.Black) };
            ribbonMenuItemMouseOverTrigger.Setters.Add(foregroundSetter);
            newMenuItemStyle.Triggers.Add(ribbonMenuItemMouseOverTrigger);
            return newMenuItemStyle;
        }

        /// <summary>
        /// Takes the background, foreground and border brushes from the NormalBrush,
        /// LabelForegroundBrush and SolidBorderBrush entries of Resources, with a fixed border
        /// thickness of 2.
        /// </summary>
        private Style GetStyleForAlgorithmsContextMenu()
        {
            Style newContextMenuMouseOverStyle = new Style() { TargetType = typeof(ContextMenu) };
            newContextMenuMouseOverStyle.Setters.Add(new Setter(ContextMenu.BackgroundProperty, Resources["NormalBrush"]));
            newContextMenuMouseOverStyle.Setters.Add(new Setter(ContextMenu.ForegroundProperty, Resources["LabelForegroundBrush"]));
            newContextMenuMouseOverStyle.Setters.Add(new Setter(ContextMenu.BorderBrushProperty, Resources["SolidBorderBrush"]));
            newContextMenuMouseOverStyle.Setters.Add(new Setter(ContextMenu.BorderThicknessProperty, new Thickness(2)));
            return newContextMenuMouseOverStyle;
        }

        /// <summary>
        /// Shows the adapter's generation window for the named algorithm; runAlgorithm is false
        /// from the ribbon button and true from the Generate menu item, and is handed to the
        /// adapter unchanged. When the adapter reports success, its result replaces the main
        /// window's GlWorld, the changes are confirmed and the visuals are redrawn; when it reports
        /// false, the world is left untouched. Any exception is shown through
        /// GistErrors.GenericError and not rethrown.
        /// </summary>
        private void GenerateAlgorithm(bool runAlgorithm, string selectedAlgorithm)
        {
            try
            {
                IPlanningAlgorithm planningAlgorithm = Forms.Utils.GetPlanningAlgorithm(_algorithmPlugin.Algorithms, selectedAlgorithm);
                // The missing name is formatted into the algorithms_NotFound resource text.
                if (planningAlgorithm == null)
                {
                    Dradetro.WPF.UI.Controls.Messages.ShowError(_mainWindow, _mainWindow.Title, string.Format(Application.Current.Resources["algorithms_NotFound"].ToString(), selectedAlgorithm));
                    return;
                }
                IPlanningAlgorithmAdapter adapter = Forms.Utils.GetAdapterByAlgorithmName(_algorithmPlugin.Adapters, planningAlgorithm.Name);
                bool resAlgorithm = adapter.ShowUIGeneration(_mainWindow, (System.Windows.Style)Application.Current.Resources["StyleToolWindow"], (System.Windows.Media.ImageSource)Application.Current.Resources["Image_GISTLightIcon32"], Application.Current.Resources, planningAlgorithm, GlElements.GlWorld, runAlgorithm, out object result);
                if (resAlgorithm)
                {
                    // The result object is cast to GlWorld, so an adapter that reports success
                    // must return one.
                    GlElements.GlWorld = (GlWorld)result;
                    GlElements.GlWorld.ConfirmChanges();
                    // Each node crossed by any trip's path gets a height entry in the schedule
                    // container once; nodes already listed are skipped, so a rerun adds only new
                    // nodes.
                    ScheduleContainer schedule = _mainWindow.scheduleContainer;
                    ICollection<Trip> trips = GlElements.GlWorld.GlDocument.Schedule.Trips;
                    foreach (Trip trip in trips)
                    {
                        foreach(IElement elem in trip.Path.PathNodes)
                        {
                            PathNode node = (PathNode) elem;
                            if (schedule.TripsNodesHeights.Contains(node.Node.Id) == false)
                            {
                                schedule.AddNodeHeight(node.Node.Id);
                            }
                        }
                    }
                    _mainWindow.RefreshAllVisuals(GlElements);
                }
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(_mainWindow, exc);
            }
        }

        /// <summary>
        /// Resolves to a Reports folder beside the assembly that holds MainWindow, whatever the
        /// working directory is; for an assembly at C:\App\Main.exe this gives C:\App\Reports.
        /// </summary>
        private string GetReportDirectory()
        {
            string locationOfNaviGis = Assembly.GetAssembly(typeof(MainWindow)).Location;
            string startup = System.IO.Path.GetDirectoryName(locationOfNaviGis);
            return startup + "\\" + "Reports";
        }

        /// <summary>
        /// Picks the Resources.xaml in the Reports\Resources subfolder whose name equals the
        /// current UI culture name exactly, with a case-sensitive comparison; for culture de-DE and
        /// a folder ...\Resources\de-DE it returns ...\Resources\de-DE\Resources.xaml. A missing
        /// Reports or Resources folder, or no matching subfolder, yields an empty string, and there
        /// is no fallback to a neutral culture such as de.
        /// </summary>
        private string GetReportsResources()
        {
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            string baseReportsDirectory = GetReportDirectory();
            if (!Directory.Exists(baseReportsDirectory))
            {
                return string.Empty;
            }
            string resourceFolder = baseReportsDirectory + "\\Resources\\";
            if (!Directory.Exists(resourceFolder))
            {
                return string.Empty;
            }
            string[] subdired = Directory.GetDirectories(resourceFolder);

            foreach (string subdir in subdired)
            {
                // Directory.GetDirectories returns paths that begin with the folder it was given,
                // so cutting off that folder's length leaves only the subfolder name.
                string cultureOfSubdir = subdir.Substring(resourceFolder.Length);
                if (uiCulture.Name == cultureOfSubdir)
                {
                    return subdir + "\\Resources.xaml";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates one ribbon group for each report group name among the active reports, in order
        /// of first appearance, and adds one button per report whose Tag holds the ReportItem that
        /// report_Click reads.
        /// </summary>
        private List<RibbonGroup> CreateReportsUI(RibbonTab ribbonReportTab)
        {
            List<RibbonGroup> groups = new List<RibbonGroup>();

            foreach(ReportItem report in _reportManager.ReportItems)
            {
                if (report.Report.IsActive)
                {
                    RibbonGroup existingRibbonGroup = GetGroup(groups, report.Report.ReportGroupName);
                    if (existingRibbonGroup == null)
                    {
                        existingRibbonGroup = CreateGroup(groups, report.ReportGroupName, report.ReportGroupNameLabel);
                    }
                    RibbonGroupSizeDefinitionBaseCollection colection;
                    RibbonGroupSizeDefinition defaultRibbonGroupSizeDefinition;
                    // Each button gets a matching small-image, label-visible control size
                    // definition in the group's first size definition; groups built by CreateGroup
                    // already hold one, and the else branch creates it for a group that has none.
                    if (existingRibbonGroup.GroupSizeDefinitions != null && existingRibbonGroup.GroupSizeDefinitions.Count > 0)
                    {
                        colection = existingRibbonGroup.GroupSizeDefinitions;
                        defaultRibbonGroupSizeDefinition = (RibbonGroupSizeDefinition) colection[0];
                    }
                    else
                    {
                        colection = new RibbonGroupSizeDefinitionBaseCollection();
                        existingRibbonGroup.GroupSizeDefinitions = colection;
                        defaultRibbonGroupSizeDefinition = new RibbonGroupSizeDefinition();
                        colection.Add(defaultRibbonGroupSizeDefinition);
                    }
                    var controlSizeDefinition = new RibbonControlSizeDefinition();
                    controlSizeDefinition.ImageSize = RibbonImageSize.Small;
                    controlSizeDefinition.IsLabelVisible = true;
                    defaultRibbonGroupSizeDefinition.ControlSizeDefinitions.Add(controlSizeDefinition);
                    var reportButton = new RibbonButton
                    {
                        Tag = report,
                        SmallImageSource = (ImageSource)Resources["Image_Report"],
                        LargeImageSource = (ImageSource)Resources["Image_Report"],
                        Label = report.ReportLabel,
                        ToolTipTitle = report.ReportToolTipTitle,
                        ToolTipDescription = report.ReportToolTipDescription,
                        ToolTipImageSource = (ImageSource)Resources["Image_Report"]
                    };
                    reportButton.Click += new RoutedEventHandler(report_Click);
                    existingRibbonGroup.Items.Add(reportButton);
                }
            }
            
            // Groups are added to the tab only after all buttons exist; a group is created only
            // just before a button is put into it, so none is empty.
            if (groups.Count != 0)
            {
                foreach (RibbonGroup orderedGroup in groups)
                {
                    if (orderedGroup.Items.Count > 0)
                    {
                        ribbonReportTab.Items.Add(orderedGroup);
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// The returned group is also appended to groups, so later GetGroup calls on the same list
        /// find it.
        /// </summary>
        private RibbonGroup CreateGroup(List<RibbonGroup> groups, string groupName, string groupNameLabel)
        {
            RibbonGroup tabGroup;
            var reportGroup = new RibbonGroup
            {
                Name = groupName,
                Header = groupNameLabel,
                GroupSizeDefinitions = new RibbonGroupSizeDefinitionBaseCollection()
                {
                        new RibbonGroupSizeDefinition()
                },
            };
            tabGroup = reportGroup;
            groups.Add(tabGroup);
            return tabGroup;
        }

        /// <summary>
        /// Searches the list in order by group Name and returns the first match, or null when there
        /// is none.
        /// </summary>
        public RibbonGroup GetGroup(List<RibbonGroup> groups, string groupName)
        {
            foreach (var group in groups)
            {
                if (group.Name == groupName)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Serializes the parameters to an XML string and stores it under the report name,
        /// overwriting any earlier value, so only the last run of each report is kept.
        /// </summary>
        private void UpdateReportParameters(string reportName, Dictionary<string, object> parameters)
        {
            if (_reportParameters == null)
            {
                _reportParameters = new Dictionary<string, string>();
            }
            ReportParameters paramsToSave = new ReportParameters()
            {
                Parameters = parameters
            };
            string stringToSave = ObjectXMLSerializer<ReportParameters>.SaveToString(paramsToSave);
            if (_reportParameters.ContainsKey(reportName))
            {
                _reportParameters[reportName] = stringToSave;
            }
            else
            {
                _reportParameters.Add(reportName, stringToSave);
            }
        }

        /// <summary>
        /// Saves any moved duty-level heights before the report reads the world, restores the
        /// report's last parameters into its selector, and shows the selector dialog. With at least
        /// one selected item, the report takes the selector's config, gets its image path and
        /// title, generates, and has its parameters stored, after which the world's pending changes
        /// are cancelled. An empty selection generates nothing.
        /// </summary>
        private void report_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_mainWindow.scheduleContainer.IsVehicleDutyLevelMoved)
                {
                    _mainWindow.StoreVehicleDutiesLevelsHeightsInformation(_mainWindow._glElements.GlWorld);
                }
                if (_mainWindow.scheduleContainer.IsDriverDutyLevelMoved)
                {
                    _mainWindow.StoreDriverDutiesLevelsHeightsInformation(_mainWindow._glElements.GlWorld);
                }
                RibbonButton button = (RibbonButton)sender;
                var currentReportItem = (ReportItem)button.Tag;

                if (currentReportItem != null && currentReportItem.ReportSelector != null)
                {
                    if (_reportParameters != null && _reportParameters.ContainsKey(currentReportItem.Report.Name))
                    {
                        string reportString = _reportParameters[currentReportItem.Report.Name];
                        var configRead = ObjectXMLSerializer<ReportParameters>.LoadFromString(reportString);
                        currentReportItem.ReportSelector.Config.Parameters = configRead.Parameters;
                    }
                    IList selectedItems = currentReportItem.ReportSelector.Select(GlElements.GlWorld, currentReportItem.ReportLabel + Resources["report_SelectionTitle"], _mainWindow, (Style)Resources["StyleWindow"], (ImageSource)Resources["Image_GISTLightIcon32"]);
                    if (selectedItems.Count > 0)
                    {
                        currentReportItem.Report.Config = currentReportItem.ReportSelector.Config;
                        // Builds an absolute image path from the working directory captured at
                        // construction and the Image_ReportImage resource, with forward slashes
                        // turned into backslashes; for C:\App and images/report.png the result is
                        // C:\App\images\report.png.
                        currentReportItem.Report.Config.ReportImage = directory + "\\" + Application.Current.Resources["Image_ReportImage"].ToString().Replace("/", "\\");
                        var reportTitle = Resources["report_ReportTitle"];
                        string reportTitleStr = $"{currentReportItem.ReportLabel}{reportTitle}";
                        currentReportItem.Report.GenerateReport(selectedItems, currentReportItem.ReportLayout, reportTitleStr, _mainWindow);
                        if (currentReportItem.Report.Config.Parameters != null)
                        {
                            UpdateReportParameters(currentReportItem.Report.Name, currentReportItem.Report.Config.Parameters);
                        }
                        // Discards any changes made to the world while the report ran; the catch
                        // block does the same after an error.
                        GlElements.GlWorld.CancelChanges();
                    }
                }
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(_mainWindow, exc);
                GlElements.GlWorld.CancelChanges();
            }
        }

        /// <summary>
        /// Runs generation with runAlgorithm false and then refreshes the vehicle duty list, which
        /// happens even when the dialog was cancelled, because GenerateAlgorithm handles its own
        /// errors.
        /// </summary>
        private void PlanningAlgorithm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RibbonButton button = (RibbonButton)sender;

                GenerateAlgorithm(false, ((IPlanningAlgorithm)button.Tag).Name);
                _mainWindow.UpdateVehicleDutyList();
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(_mainWindow, exc);
            }
        }

        /// <summary>
        /// Reads the algorithm name from the Tag of the menu item that raised the command and runs
        /// generation with runAlgorithm true; errors are handled inside GenerateAlgorithm.
        /// </summary>
        internal void MenuItemGenerateCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string typeOfAlgorith = ((RibbonMenuItem)e.OriginalSource).Tag.ToString();
            GenerateAlgorithm(true, typeOfAlgorith);
        }

        /// <summary>
        /// Opens the adapter's configuration window for the algorithm named in the menu item's Tag;
        /// an empty name shows an info message instead.
        /// </summary>
        internal void MenuItemConfigCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string typeOfAlgorithm = ((RibbonMenuItem)e.OriginalSource).Tag.ToString();
                if (string.IsNullOrEmpty(typeOfAlgorithm))
                {
                    Dradetro.WPF.UI.Controls.Messages.ShowInfo(_mainWindow, _mainWindow.Title, "Select any element.");
                    return;
                }
                IPlanningAlgorithmAdapter adapter = Forms.Utils.GetAdapterByAlgorithmName(_algorithmPlugin.Adapters, typeOfAlgorithm);
                adapter.StartConfigurationUI(_mainWindow, (System.Windows.Style)Application.Current.Resources["StyleToolWindow"], (System.Windows.Media.ImageSource)Application.Current.Resources["Image_GISTLightIcon32"], GlElements.GlWorld);
            }
            catch (Exception exc)
            {
                GistErrors.GenericError(_mainWindow, exc);
            }
        }

        internal void MenuItemRemoveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

    }
}
