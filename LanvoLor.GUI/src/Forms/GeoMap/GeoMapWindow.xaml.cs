/*
 * Runs a map window for editing the document's network: nodes, paths (shown as segments) and
 * lines. The constructor builds a GeoNetwork over the MapViewer control, and most handlers then
 * act through that object. A right-click menu is built from the current mouse position, the
 * selected nodes and the objects under the pointer. Its items and the side-panel buttons open
 * node, path and line editors as modal dialogs and redraw the map when those return true. Path
 * creation collects nodes into NewPathNodes until OK or Cancel. Map exceptions are reported once
 * until a repaint succeeds, and map layer visibility and element size are kept in user settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Dradetro.Collections;
using Dradetro.FieldValues.Changes;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Gis;
using Dradetro.TorveLin.Shapes;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Forms.Lines;
using LanvoLor.GUI.Forms.Nodes;
using LanvoLor.GUI.Forms.Paths;
using LanvoLor.GUI.Help;
using LanvoLor.GUI.Properties;
using Dradetro.WPF.UI.Controls;
using Point=System.Windows.Point;
using Color=System.Windows.Media.Color;
using Network = LanvoLor.Domain.Network.Network;
using Line = LanvoLor.Domain.Network.Line;

namespace LanvoLor.GUI.Forms.GeoMap
{
    /// <summary>
    /// Interaction logic for GeoMapWindow.xaml
    /// </summary>
    public partial class GeoMapWindow : Window
    {
        // Variables

        private Network _network;
        /// <summary>
        /// Map model for _network, built in LoadMap over MapViewer. Most handlers below read or
        /// drive the map through it, so it must exist before any of them run.
        /// </summary>
        private GeoNetwork _geoNetwork;
        /// <summary>
        /// Document that owns _network. Node moves are confirmed through its World, and the lines
        /// list is bound to its Network.Lines.
        /// </summary>
        private GlDocument _glDocument;
        /// <summary>
        /// Passed to every node, path and line editor opened here. After a new node is saved, it
        /// also updates the schedule container and the trips control.
        /// </summary>
        private GlElements _glElements;
        /// <summary>
        /// Stays false until Window_Loaded finishes. Until then, slider changes raised during
        /// start-up neither write the ElementsSize setting nor reload map elements.
        /// </summary>
        private bool _canSave;
        /// <summary>
        /// Set once FillContextMenu has opened a menu, and cleared by any mouse move over the
        /// window, the map container or the menu. While it is set, closing the menu rebuilds it and
        /// opens it again.
        /// </summary>
        private bool _contextMenuJustCreated;
        /// <summary>
        /// Gives callers the map model; the constructor reads its Tileset through this property.
        /// </summary>
        public GeoNetwork GeoNetwork { get { return _geoNetwork; } set { _geoNetwork = value; } }
        // Construtor

        public GeoMapWindow(GlElements glElements)
        {
            // The document and network are taken from the elements first, because LoadMap needs
            // _network to build the map model.
            _glElements = glElements;
            _glDocument = glElements.GlWorld.GlDocument;
            _network = _glDocument.Network;
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.GeoMap);
            // LoadMap must follow InitializeComponent, since it wraps the MapViewer control
            // created from the markup.
            LoadMap();
            // Tile grayscale follows the stored setting, and is applied only when the map model
            // has a tileset.
            if (GeoNetwork.Tileset != null)
            {
                GeoNetwork.Tileset.IsGrayScale = Settings.Default.GrayScaleTiles;
            }
            MapViewer.ExceptionOccurred += MapViewer_ExceptionOccurred;
            // Mouse moves on the window and on the map container both go to Window_MouseMove,
            // which lets the next menu close normally instead of reopening.
            MouseMove += Window_MouseMove;
            MapViewerContainer.MouseMove += Window_MouseMove;
            lbxLines.ItemsSource = _glDocument.Network.Lines;
            // In the preview stage, every key press first moves focus to the map.
            PreviewKeyDown += Window_PreviewKeyDown;
            SetCommandBindings();
        }

        /// <summary>
        /// Returns a new Image on each call, because a WPF element can have only one parent and
        /// each menu item needs its own. The source is looked up by key in the application
        /// resources.
        /// </summary>
        private Image GetImage(string resourceName)
        {
            return new Image {Source = (ImageSource) Application.Current.Resources[resourceName]};
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the path-node box keeps its layout space while it is
        /// not shown.
        /// </summary>
        private void PathNodesVisibity(bool visible)
        {
            gbxPathNodes.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Showing the lines box ends path creation: the create-paths button collapses and its row
        /// shrinks to zero height. Hiding the box brings back the button and a 35-unit row.
        /// </summary>
        private void LinesVisibity(bool visible)
        {
            if (visible)
            {
                gbxLines.Visibility = Visibility.Visible;
                btnCreatePaths.Visibility = Visibility.Collapsed;
                rowCreatePath.Height = new GridLength(0);
                // Called with null arguments, which btnCancel_Click does not read; it cancels any
                // path being built.
                btnCancel_Click(null, null);
            }
            else
            {
                gbxLines.Visibility = Visibility.Hidden;
                btnCreatePaths.Visibility = Visibility.Visible;
                rowCreatePath.Height = new GridLength(35);
            }
        }
        
        /// <summary>
        /// Builds a new separator style on each call, with the application's SolidBorderBrush as
        /// border at thickness 1.
        /// </summary>
        private System.Windows.Style GetStyleForSeparator()
        {
            System.Windows.Style separatorStyle = new System.Windows.Style { TargetType = typeof(Separator) };
            separatorStyle.Setters.Add(new Setter(Control.BorderBrushProperty, Application.Current.Resources["SolidBorderBrush"]));
            separatorStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(1)));

            return separatorStyle;
        }

        /// <summary>
        /// Inicia o mapa e carrega os desenhos neles existentes
        /// </summary>
        private void LoadMap()
        {
            // If creating the network fails, the error goes to the window's creator, which shows
            // it, so the constructor does not go on with a null network.
            _geoNetwork = new GeoNetwork(_network, MapViewer, this);
            // Entering the map gives it keyboard focus while the window is active, and a wheel
            // turn anywhere in the window does the same.
            MapViewer.MouseEnter += MapViewer_MouseEnter;
            Activated += Window_Activated;
            MouseWheel += MouseWheelMoved;
        }

        /// <summary>
        /// Called on mouse movement. Clearing the flag means the next menu close does not rebuild
        /// and reopen the menu.
        /// </summary>
        public void ContextMenuAllowed()
        {
           _contextMenuJustCreated = false; 
        }
        
        /// <summary>
        /// Each shortcut gets its own RoutedCommand bound at window level. Escape closes the
        /// window, Ctrl+C recentres the map, and Ctrl+L and Ctrl+N run the two view commands below.
        /// </summary>
        private void SetCommandBindings()
        {
            RoutedCommand escapeCommand = new RoutedCommand();
            KeyGesture escapeKeyGesture = new KeyGesture(Key.Escape);
            escapeCommand.InputGestures.Add(escapeKeyGesture);
            CommandBindings.Add(new CommandBinding(escapeCommand, EscapeCommandExecuted));

            RoutedCommand centralizeCommand = new RoutedCommand();
            KeyGesture centralizeKeyGesture = new KeyGesture(Key.C, ModifierKeys.Control);
            centralizeCommand.InputGestures.Add(centralizeKeyGesture);
            // The click handler is reused as is. Method-group conversion accepts it because
            // ExecutedRoutedEventArgs derives from RoutedEventArgs.
            CommandBindings.Add(new CommandBinding(centralizeCommand, btnCenterMap_Click));

            RoutedCommand viewLinesCommand = new RoutedCommand();
            KeyGesture viewLinesKeyGesture = new KeyGesture(Key.L, ModifierKeys.Control);
            viewLinesCommand.InputGestures.Add(viewLinesKeyGesture);
            CommandBindings.Add(new CommandBinding(viewLinesCommand, ViewLinesCommandExecuted));

            RoutedCommand viewSegmentsCommand = new RoutedCommand();
            KeyGesture viewSegmentsKeyGesture = new KeyGesture(Key.N, ModifierKeys.Control);
            viewSegmentsCommand.InputGestures.Add(viewSegmentsKeyGesture);
            CommandBindings.Add(new CommandBinding(viewSegmentsCommand, ViewSegmentsCommandExecuted));
        }

        /// <summary>
        /// Sets both segment flags on the map model, then hands over to SwitchView_Click. That
        /// handler calls ChangeSegmentFilter and sets the button label and side panels from its
        /// result.
        /// </summary>
        private void ViewLinesCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _geoNetwork.ShowSegments = true;
            _geoNetwork.ShowSegmentsLines = false;
            SwitchView_Click(sender, e);
        }

        /// <summary>
        /// Same as the lines command, with the two flags the other way round.
        /// </summary>
        private void ViewSegmentsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _geoNetwork.ShowSegments = false;
            _geoNetwork.ShowSegmentsLines = true;
            SwitchView_Click(sender, e);
        }
        
        /// <summary>
        /// Whether the next map exception should warn the user. It is cleared after a warning and
        /// set again after a repaint succeeds, so a run of failures shows one message.
        /// </summary>
        private bool _firstWarn = true;
        public bool FirstWarn { get { return _firstWarn; } set { _firstWarn = value; } }
        /// <summary>
        /// Escape closes the window with a false dialog result.
        /// </summary>
        private void EscapeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
                
        /// <summary>
        /// Public hook that focuses the map only while this window is active, so it does not take
        /// focus away from another window.
        /// </summary>
        public void ForceMapWheelFocus()
        {
            if (IsActive)
            {
                MapViewer.Focus();
            }
        }

        /// <summary>
        /// Moves focus to the map on any wheel turn in the window, so the wheel reaches the map.
        /// </summary>
        private void MouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            MapViewer.Focus();
        }

        /// <summary>
        /// When the mouse enters, the sender, used as a keyboard input sink, is told to take focus
        /// at its first element. A sender that does not implement IKeyboardInputSink makes the cast
        /// throw.
        /// </summary>
        private void MapViewerContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            ((IKeyboardInputSink)sender).TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Takes focus only while the window is active; the sender must be a Map.
        /// </summary>
        private void MapViewer_MouseEnter(object sender, EventArgs e)
        {
            if (IsActive)
            {
                ((Map)sender).Focus();
            }
        }
        
        /// <summary>
        /// Same focus hand-off as on mouse enter, done once the container has loaded.
        /// </summary>
        private void MapViewerContainer_Loaded(object sender, RoutedEventArgs e)
        {
            ((IKeyboardInputSink)sender).TabInto(new TraversalRequest(FocusNavigationDirection.First));
        }
        
        /// <summary>
        /// Rebuilds the context menu from scratch on each call. Left-button map actions are
        /// switched off while it is open and restored by ContextMenu_Closed. Groups are added in a
        /// fixed order: move selected nodes here, place unlocated nodes here, create a node, then
        /// nodes and segments under the mouse.
        /// </summary>
        public void FillContextMenu()
        {
            try
            {
                // constroi o objeto do menu
                myContextMenu = new ContextMenu();
                // myContextMenu and ContextMenu are the same object, so both Closed handlers run
                // on one close. One may rebuild the menu; the other restores the map's mouse
                // actions.
                ContextMenu = myContextMenu;
                ContextMenu.Style = (System.Windows.Style) Application.Current.Resources["ContextMenuStyle"];
                myContextMenu.Closed += MyContextMenu_Closed;
                ContextMenu.Closed += ContextMenu_Closed;
                ContextMenu.Items.Clear();
                // Mouse moves over the open menu also clear the rebuild flag.
                ContextMenu.MouseMove += Window_MouseMove;

                MapViewer.LeftMouseDragAction = MouseDragAction.None;
                MapViewer.LeftMouseClickAction = MouseClickAction.None;
                MapViewer.LeftMouseDoubleClickAction = MouseDoubleClickAction.None;

                FillContextMoveMenu();
                FillContextNodeLocationsMenu();
                FillContextNewMenu();
                FillContextNodeMenu();
                FillContextSegmentMenu();
                // FillContextNewMenu adds an item on every call, so at this point the menu has at
                // least one item.
                if(ContextMenu.Items.Count > 0)
                {
                    ContextMenu.IsOpen = true;
                }
                //a criação do menu será executada quando ele for fechado (para implementar a função crescente de rolagem do mouse)
                _contextMenuJustCreated = true;
                Focus();
            }
            //erros devem ser capturados nesse nível para que o cursor seja restaurado
            catch (Exception exception)
            {
                // The window cursor is reset before the error is reported.
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// If no mouse move has cleared the flag since the menu opened, the menu is rebuilt and
        /// reopened at once, using the current mouse position and selection.
        /// </summary>
        private void MyContextMenu_Closed(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_contextMenuJustCreated)
            {
                FillContextMenu();
            }
        }

        /// <summary>
        /// Adds one "move here" item for each selected node. The mouse position is read once, when
        /// the menu is built, so the node goes to where the menu was opened, not to where the
        /// pointer is when the item is clicked.
        /// </summary>
        private void FillContextMoveMenu()
        {
            Position mousePosition = _geoNetwork.MousePosition;
            ICommand cmdGeoNode = new RoutedCommand();
            // One binding serves every item in this group and is added to each item's own
            // CommandBindings, so the command is handled on the item that raised it.
            CommandBinding commandBinding = new CommandBinding {Command = cmdGeoNode};
            commandBinding.Executed += moveNodeCmd_Executed;
            //criar comandos para os itens existentes na coordenada clicada
            int count = 0;
            foreach (GeoNode geoNode in _geoNetwork.SelectedNodes)
            {
                count++;
                MenuItem item = (new MenuItem
                {
                    Style = (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                    Header =
                        string.Format(Application.Current.Resources["ContextMenu_MoveHere"].ToString(),
                                      geoNode.Node.Name.Replace("_", "__")),
                    Icon = GetImage("Image_Node16")
                });
                // Two-item list, node first and position second. moveNodeCmd_Executed reads it
                // back by these indexes.
                System.Collections.IList itemList = new System.Collections.ArrayList(2) { geoNode.Node, mousePosition };
                item.CommandParameter = itemList;
                item.Command = cmdGeoNode;
                item.CommandBindings.Add(commandBinding);
                ContextMenu.Items.Add(item);
            }
            // The separator follows the group only when at least one item was added.
            if (count > 0)
            {
                Separator newSeparator = new Separator { Style = GetStyleForSeparator() };
                ContextMenu.Items.Add(newSeparator);
            }
        }

        /// <summary>
        /// Preenche as opções de mover nó para coordenada cadastrada para ele, somente para os nós que não possuem localização cadastrada
        /// </summary>
        private void FillContextNodeLocationsMenu()
        {
            Position mousePosition = _geoNetwork.MousePosition;
            ICommand cmdGeoNode = new RoutedCommand();
            CommandBinding commandBinding = new CommandBinding {Command = cmdGeoNode};
            commandBinding.Executed += moveNodeCmd_Executed;

            int count = 0;
            //criar comandos para os itens cadastrados na base
            foreach (Node node in _glDocument.Network.Nodes)
            {
                if (node.Latitude == null && node.Longitude == null)
                {
                    count++;
                    MenuItem item = (new MenuItem
                    {
                        Style = (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                        Header =
                            string.Format(Application.Current.Resources["ContextMenu_LocateNodeHere"].ToString(),
                                          node.Name.Replace("_", "__")),
                        Icon = GetImage("Image_Node16"),
                        BorderThickness = new Thickness(2)
                    });
                    // Same node-then-position layout as the move items, so both groups share one
                    // handler.
                    System.Collections.IList itemList = new System.Collections.ArrayList(2) { node, mousePosition };
                    item.CommandParameter = itemList;
                    item.Command = cmdGeoNode;
                    item.CommandBindings.Add(commandBinding);
                    ContextMenu.Items.Add(item);    
                }
            }
            //se nenhum nó for inserido, o separador será desnecessário
            if (count > 0)
            {
                Separator newSeparator = new Separator { Style = GetStyleForSeparator() };
                ContextMenu.Items.Add(newSeparator);
            }
        }

        /// <summary>
        /// Adds one "create node" item. Its parameter is the mouse position read now, and
        /// newNodeCmd_Executed opens the node editor at that point.
        /// </summary>
        private void FillContextNewMenu()
        {
            Position mousePosition = _geoNetwork.MousePosition;
            ICommand cmdGeoNode = new RoutedCommand();
            CommandBinding commandBinding = new CommandBinding {Command = cmdGeoNode};
            commandBinding.Executed += newNodeCmd_Executed;
                // opção para criar novo node
            MenuItem item = (new MenuItem
                                 {
                                     Style = (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                                     Header = Application.Current.Resources["ContextMenu_CreateNode"].ToString(),
                                     CommandParameter = mousePosition,
                                     Command = cmdGeoNode,
                                     Icon = GetImage("Image_Node16")
                                 });
                item.CommandBindings.Add(commandBinding);
                ContextMenu.Items.Add(item);
        }

        /// <summary>
        /// For each node under the mouse, adds a submenu named after the node, with View and Edit
        /// items; a separator comes before the first node only. View and Edit share one
        /// RoutedCommand, but each item carries only its own binding, so that binding decides
        /// whether the read-only or the editable window opens.
        /// </summary>
        private void FillContextNodeMenu()
        {
            ICommand cmdGeoNode = new RoutedCommand();
            CommandBinding viewCommandBinding = new CommandBinding {Command = cmdGeoNode};
            viewCommandBinding.Executed += viewNodeCmd_Executed;

            CommandBinding editCommandBinding = new CommandBinding {Command = cmdGeoNode};
            editCommandBinding.Executed += editNodeCmd_Executed;
            int count = 0;
            foreach (GeographicObject geographicObject in _geoNetwork.MouseOverObjectList)
            {
                if (geographicObject is GeoNode)
                {
                    if (count == 0)
                    {
                        Separator newSeparator = new Separator { Style = GetStyleForSeparator() };
                        ContextMenu.Items.Add(newSeparator);
                    }
                    count++;
                    MenuItem menuItemNode = new MenuItem
                                                {
                                                    Style =
                                                        (System.Windows.Style)
                                                        Application.Current.Resources["MenuItemStyle"],
                                                    Header =
                                                        ((GeoNode) geographicObject).Node.Name.Replace("_",
                                                                                                               "__"),
                                                    Icon = GetImage("Image_Node16")
                                                };
                    MenuItem subItemView = new MenuItem
                                               {
                                                   Style =
                                                       (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                                                   Header = Application.Current.Resources["ContextMenu_View"].ToString(),
                                                   CommandParameter = ((GeoNode) geographicObject).Node,
                                                   Command = cmdGeoNode,
                                               };
                    subItemView.CommandBindings.Add(viewCommandBinding);
                    // placeholder para o ícone de visualizar
                    subItemView.Icon = GetImage("Image_AutoValidate16");
                    menuItemNode.Items.Add(subItemView);

                    MenuItem subItemEdit = new MenuItem
                    {
                        Style = (System.Windows.Style)Application.Current.Resources["MenuItemStyle"],
                        Header = Application.Current.Resources["ContextMenu_Edit"].ToString(),
                        CommandParameter = ((GeoNode)geographicObject).Node,
                        Command = cmdGeoNode
                    };
                    subItemEdit.CommandBindings.Add(editCommandBinding);
                    // placeholder para o ícone de editar
                    subItemEdit.Icon = GetImage("Image_AutoValidate16");
                    menuItemNode.Items.Add(subItemEdit);

                    ContextMenu.Items.Add(menuItemNode);
                }
            }
        }

        /// <summary>
        /// Same layout as the node menu, for segments under the mouse, passing the segment's Path.
        /// The header joins the start and end node names, so a segment from A to B shows as "A-B".
        /// </summary>
        private void FillContextSegmentMenu()
        {
            ICommand cmdGeoNode = new RoutedCommand();
            CommandBinding viewCommandBinding = new CommandBinding {Command = cmdGeoNode};
            viewCommandBinding.Executed += viewSegmentCmd_Executed;

            CommandBinding editCommandBinding = new CommandBinding {Command = cmdGeoNode};
            editCommandBinding.Executed += editSegmentCmd_Executed;
            int count = 0;
            foreach (GeographicObject geographicObject in _geoNetwork.MouseOverObjectList)
            {
                if (geographicObject is GeoSegment)
                {
                    if (count == 0)
                    {
                        Separator newSeparator = new Separator { Style = GetStyleForSeparator() };
                        ContextMenu.Items.Add(newSeparator);
                    }
                    count++;
                    MenuItem menuItemNode = new MenuItem
                    {
                        // placeholder para o ícone de percurso
                        Icon = GetImage("Image_Path16"),
                        Style = (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                        Header =
                            string.Format("{0}-{1}",
                                          ((GeoSegment) geographicObject).Path.StartNode.Name.Replace("_", "__"),
                                          ((GeoSegment) geographicObject).Path.EndNode.Name.Replace("_", "__")),
                    };

                    MenuItem subItemView = new MenuItem
                                               {
                                                   Style =
                                                       (System.Windows.Style) Application.Current.Resources["MenuItemStyle"],
                                                   Header = Application.Current.Resources["ContextMenu_View"].ToString(),
                                                   CommandParameter = ((GeoSegment) geographicObject).Path,
                                                   Command = cmdGeoNode,
                                                   // placeholder pro ícone de visualizar
                                                   Icon = GetImage("Image_AutoValidate16"),
                                               };
                    subItemView.CommandBindings.Add(viewCommandBinding);
                    menuItemNode.Items.Add(subItemView);

                    MenuItem subItemEdit = new MenuItem
                    {
                        Style = (System.Windows.Style)Application.Current.Resources["MenuItemStyle"],
                        Header = Application.Current.Resources["ContextMenu_Edit"].ToString(),
                        CommandParameter = ((GeoSegment)geographicObject).Path,
                        Command = cmdGeoNode,
                        // placeholder pro ícone de editar
                        Icon = GetImage("Image_AutoValidate16"),
                    };
                    subItemEdit.CommandBindings.Add(editCommandBinding);
                    menuItemNode.Items.Add(subItemEdit);

                    ContextMenu.Items.Add(menuItemNode);
                }
            }
        }

        /// <summary>
        /// Unpacks the node and position from the menu parameter and converts the map coordinates
        /// with DecimalLatitude and DecimalLongitude. It then confirms the change on the world,
        /// clears the selection and redraws everything. Any failure, including a parameter of the
        /// wrong shape, is reported through GistErrors.
        /// </summary>
        private void moveNodeCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                System.Collections.IList objectList = (System.Collections.ArrayList)e.Parameter;
                Node node = (Node) objectList[0];
                Position mousePosition = (Position) objectList[1];
                node.Latitude = _geoNetwork.DecimalLatitude(mousePosition.Latitude);
                node.Longitude = _geoNetwork.DecimalLongitude(mousePosition.Longitude);
                _glDocument.World.ConfirmChanges();
                _geoNetwork.DeselectAll();
                _geoNetwork.RefreshAll();
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the node editor as a new node, built with the clicked coordinates.
        /// </summary>
        private void newNodeCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                Position mousePosition = (Position)e.Parameter;

                decimal latitude = _geoNetwork.DecimalLatitude(mousePosition.Latitude);
                decimal longitude = _geoNetwork.DecimalLongitude(mousePosition.Longitude);
                EditNodeWindow editWindow = new EditNodeWindow(_glElements, latitude, longitude);
                editWindow.Title = Application.Current.Resources["node_editNodeWindowTitle"].ToString();
                editWindow.Owner = this;
                editWindow.IsFirstLevelWindow = true;
                editWindow.IsNew = true;
                // The Node is read before ShowDialog so that its Id can be used afterwards.
                Node node = editWindow.Node;
                if (editWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshNodes();
                    // Only after a true result are nodes redrawn, the new node's height added to
                    // the schedule container and the trips control refreshed.
                    _glElements.ScheduleContainer.AddNodeHeight(node.Id);
                    _glElements.RefreshTripsControl(true);
                }
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Shows the node in a read-only editor titled with its name. The dialog result is ignored
        /// and nothing is refreshed.
        /// </summary>
        private void viewNodeCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                Node node = (Node) e.Parameter;
                EditNodeWindow editWindow = new EditNodeWindow(_glElements, node)
                                                {
                                                    Title =
                                                        string.Format("{0} - {1}",
                                                                      Application.Current.Resources[
                                                                          "node_editNodeWindowTitle"], node.Name),
                                                    Owner = this,
                                                    IsReadOnly = true
                                                };
                editWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the node editor for changes and redraws the whole map only when the dialog returns
        /// true.
        /// </summary>
        private void editNodeCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                Node node = (Node)e.Parameter;
                EditNodeWindow editWindow = new EditNodeWindow(_glElements, node)
                {
                    Title =
                        string.Format("{0} - {1}",
                                      Application.Current.Resources[
                                          "node_editNodeWindowTitle"], node.Name),
                    Owner = this,
                    IsFirstLevelWindow = true,
                    IsNew = false
                };
                if (editWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshAll();
                }
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the path editor read-only; a true dialog result still redraws the map.
        /// </summary>
        private void viewSegmentCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                Path path = (Path) e.Parameter;
                EditPathWindow editWindow = new EditPathWindow(_glElements, path)
                                                {
                                                    Title = Application.Current.Resources["path_createPathWindowTitle"].ToString(),
                                                    Owner = this,
                                                    IsFirstLevelWindow = true,
                                                    IsNew = false,
                                                    IsReadOnly = true
                                                };
                if (editWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshAll();
                }
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Opens the path editor for changes and redraws the map when the dialog returns true.
        /// </summary>
        private void editSegmentCmd_Executed(object target, ExecutedRoutedEventArgs e)
        {
            try
            {
                Path path = (Path) e.Parameter;
                EditPathWindow editWindow = new EditPathWindow(_glElements, path)
                                                {
                                                    Title = Application.Current.Resources["path_createPathWindowTitle"].ToString(),
                                                    Owner = this,
                                                    IsFirstLevelWindow = true,
                                                    IsNew = false
                                                };
                if (editWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshAll();
                }
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Restores the map's mouse behaviour after a menu closes: left drag pans and left double
        /// click zooms in. Right-button drag, click and double click do nothing.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {

            MapViewer.LeftMouseDragAction = MouseDragAction.DynamicPan;
            MapViewer.LeftMouseClickAction = MouseClickAction.None;
            MapViewer.LeftMouseDoubleClickAction = MouseDoubleClickAction.InteractiveZoomIn;
            MapViewer.RightMouseDragAction = MouseDragAction.None;
            MapViewer.RightMouseClickAction = MouseClickAction.None;
            MapViewer.RightMouseDoubleClickAction = MouseDoubleClickAction.None;
        }

        /// <summary>
        /// Double-clicking a node in the path list removes it by position. The list is bound to
        /// NewPathNodes, so the selected index is also the collection index. AddPathNodesToList
        /// runs afterwards.
        /// </summary>
        private void lbxPathGeonodes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbxPathGeonodes.SelectedIndex > -1)
            {
                _geoNetwork.NewPathNodes.RemoveAt(lbxPathGeonodes.SelectedIndex);
                _geoNetwork.AddPathNodesToList();
            }
        }

        /// <summary>
        /// Needs exactly one selected line; otherwise an error is shown and no editor opens.
        /// </summary>
        private void lbxLines_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lbxLines.SelectedItem == null || lbxLines.SelectedItems.Count > 1)
                {
                    Messages.ShowError(this, Title, Application.Current.Resources["line_SelectOneLine"].ToString());
                    return;
                }
                Line line = (Line) lbxLines.SelectedItem;
                // The selection is cleared before the editor opens.
                lbxLines.SelectedIndex = -1;
                EditLineWindow editLineWindow = new EditLineWindow(_glElements, line)
                                                    {
                                                        Title =
                                                            string.Format("{0} - {1}",
                                                                          Application.Current.Resources[
                                                                              "line_editLineWindowTitle"], line.Name),
                                                        Owner = this,
                                                        IsNew = false,
                                                        IsFirstLevelWindow = true
                                                    };
                if (editLineWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshLines();
                }
                // The list is rebound whatever the dialog result, but map lines are redrawn only
                // on success.
                lbxLines.ItemsSource = _glDocument.Network.Lines;
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Runs when the map paints again after a failure. It removes itself from RepaintSuccessful
        /// so that it fires once.
        /// </summary>
        public void RepaintSuccessful(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        // Queued on the dispatcher. It sets FirstWarn back to true so the next
                        // failure warns again.
                        if (!FirstWarn)
                        {
                            FirstWarn = true;
                        }
                    })
                );
            MapViewer.RepaintSuccessful -= RepaintSuccessful;
        }

        /// <summary>
        /// On the first exception of a run, it subscribes RepaintSuccessful, clears cached tiles,
        /// queues the web error message and clears FirstWarn. Later exceptions do nothing until a
        /// repaint succeeds.
        /// </summary>
        public void MapViewer_ExceptionOccurred(object sender, Dradetro.TorveLin.ExceptionEventArgs e)
        {
            if (FirstWarn)
            {
                MapViewer.RepaintSuccessful += RepaintSuccessful;
                GeoNetwork.Tileset.ClearTileMemory();
                try
                {
                    // The message is queued with BeginInvoke rather than shown here, so this
                    // handler returns to the map control before the modal message box appears. A
                    // failure to queue is ignored.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                                                                                      () =>
                                                                                          {
                                                                                              Messages.
                                                                                                  ShowError(
                                                                                                      this,
                                                                                                      Title,
                                                                                                      Application.
                                                                                                          Current.
                                                                                                          Resources[
                                                                                                              "WebException"]
                                                                                                          .ToString
                                                                                                          ());
                                                                                          }
                                                                                  ));
                    
                }
                catch
                {
                }
                FirstWarn = false;
            }
        }

        /// <summary>
        /// Shows the wait cursor, on the window and as the global mouse override, while zooming,
        /// and clears both afterwards.
        /// </summary>
        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                _geoNetwork.MapZoomIn();
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Same cursor handling as zoom in.
        /// </summary>
        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                _geoNetwork.MapZoomOut();
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Also run by Ctrl+C, and once from Window_Loaded with null arguments, which it does not
        /// read.
        /// </summary>
        private void btnCenterMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                _geoNetwork.MapZoomCenter();
                Cursor = null;
                Mouse.OverrideCursor = null;
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// ChangeSegmentFilter switches the map view and returns which view is now active. On true,
        /// the label offers the network view and the lines box is hidden. On false, the label
        /// offers the line view and the lines box is shown, cancelling any path being built.
        /// </summary>
        private void SwitchView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_geoNetwork.ChangeSegmentFilter())
                {
                    btnSwitchView.LabelContent =
                        Application.Current.Resources["geoMap_SwitchViewForNetwork"].ToString();
                    LinesVisibity(false);
                }
                else
                {
                    btnSwitchView.LabelContent =
                        Application.Current.Resources["geoMap_SwitchViewForLine"].ToString();
                    LinesVisibity(true);
                }
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Starts path creation. The button stays disabled until OK or Cancel, the node list starts
        /// empty and is bound to NewPathNodes, and IsCreatingPath is set on the map model.
        /// </summary>
        private void CreatePath_Click(object sender, RoutedEventArgs e)
        {
            btnCreatePaths.IsEnabled = false;
            PathNodesVisibity(true);
            _geoNetwork.NewPathNodes.Clear();
            _geoNetwork.IsCreatingPath = true;
            lbxPathGeonodes.ItemsSource = _geoNetwork.NewPathNodes;
        }

        /// <summary>
        /// Opens the path editor only when at least one node was collected.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            btnCreatePaths.IsEnabled = true;
            if (_geoNetwork.NewPathNodes.Count > 0)
            {
                // The editor gets the picked nodes' Node objects, in the order they were picked.
                var nodeList = new List<Node>();
                foreach (GeoNode geoNode in _geoNetwork.NewPathNodes)
                {
                    nodeList.Add(geoNode.Node);
                }
                EditPathWindow editWindow = new EditPathWindow(_glElements, nodeList)
                {
                    Title = Application.Current.Resources["path_createPathWindowTitle"].ToString(),
                    Owner = this,
                    IsFirstLevelWindow = true,
                    IsNew = false
                };

                if (editWindow.ShowDialog() == true)
                {
                    _geoNetwork.RefreshAll();
                }
            }
            // Whatever the outcome, path creation ends here: the collected and selected nodes are
            // cleared and the panel is hidden.
            _geoNetwork.AddPathNodesToList();
            _geoNetwork.IsCreatingPath = false;
            _geoNetwork.NewPathNodes.Clear();
            _geoNetwork.SelectedNodes.Clear();
            PathNodesVisibity(false);
        }

        /// <summary>
        /// Leaves path creation without opening an editor. LinesVisibity also calls this, with null
        /// arguments.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _geoNetwork.IsCreatingPath = false;
            _geoNetwork.NewPathNodes.Clear();
            _geoNetwork.SelectedNodes.Clear();
            btnCreatePaths.IsEnabled = true;
            PathNodesVisibity(false);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens a blank line editor. On success, the list is rebound and map lines are redrawn.
        /// </summary>
        private void btnCreateLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditLineWindow editLineWindow = new EditLineWindow(_glElements)
                                                    {
                                                        Title =
                                                            Application.Current.Resources[
                                                                "line_createLineWindowTitle"].ToString(),
                                                        Owner = this,
                                                        IsNew = true,
                                                        IsFirstLevelWindow = true
                                                    };
                if (editLineWindow.ShowDialog() == true)
                {
                    lbxLines.ItemsSource = _glDocument.Network.Lines;
                    _geoNetwork.RefreshLines();
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// DeleteDialog receives the selected lines, the document, the property that supplies
        /// display names and the resource keys of its messages. When it reports a deletion, the
        /// list is rebound and map lines are redrawn.
        /// </summary>
        private void btnDeleteLine_Click(object sender, RoutedEventArgs e)
        {
            var deleteDialog = new DeleteDialog<LanvoLor.BusinessLogic.Network.LineAction, Line>();
            if (deleteDialog.Show(this, lbxLines.SelectedItems, _glDocument, null, Title, "Name",
                                  "line_SelectAnyLine", "line_CannotDeleteLine", "line_CannotDeleteLines",
                                  "line_QuestionDeleteOthersLines", "line_QuestionDeleteLine",
                                  "line_QuestionDeleteLines"))
            {
                lbxLines.ItemsSource = _glDocument.Network.Lines;
                _geoNetwork.RefreshLines();
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            ContextMenuAllowed();            
        }

        /// <summary>
        /// Order matters here: the panels start hidden, closing is hooked to save the layout,
        /// stored "map" window settings are applied, and the map is centred before the layer's
        /// visibility is set from the saved setting.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PathNodesVisibity(false);
            LinesVisibity(false);
            Closing += Window_Closing;
            GLWindowDefinitions.ApplyGLWindowDefinition("map", this);

            btnCenterMap_Click(null, null);
            if (Settings.Default.IsMapActive)
            {
                cbIsMapActive.IsChecked = true;
                _geoNetwork.GeographicLayer.Visible = true;
            }
            else
            {
                cbIsMapActive.IsChecked = false;
                _geoNetwork.GeographicLayer.Visible = false;
            }
            // _canSave is set just before the slider gets the stored size. If that assignment
            // changes the value, sliElementsSize_ValueChanged saves it and redraws.
            _canSave = true;
            sliElementsSize.Value = Settings.Default.ElementsSize;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                // Any failure to focus the map is reported rather than thrown.
                MapViewer.Focus();
            }
            catch (Exception exception)
            {
                Cursor = null;
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// Saves the window layout under "map" before disposing the map container.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GLWindowDefinitions.UpdateGLWindowDefinition("map", this);
            MapViewerContainer.Dispose();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MapViewer.Focus();
        }

        /// <summary>
        /// Stores the checkbox state in IsMapActive and shows or hides the geographic layer to
        /// match.
        /// </summary>
        private void cbIsMapActive_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (cbIsMapActive.IsChecked.Value)
            {
                Settings.Default.IsMapActive = true;
                _geoNetwork.GeographicLayer.Visible = true;
            }
            else
            {
                Settings.Default.IsMapActive = false;
                _geoNetwork.GeographicLayer.Visible = false;
            }
        }

        /// <summary>
        /// Does nothing until Window_Loaded sets _canSave.
        /// </summary>
        private void sliElementsSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_canSave)
            {
                // The size is saved as an int, so 12.7 is stored as 12.
                Settings.Default.ElementsSize = (int)e.NewValue;
                // Nodes, segments and segment lines are reloaded between SuspendPaint and
                // ResumePaint.
                _geoNetwork.MapViewer.SuspendPaint();
                _geoNetwork.LoadNodes(false);
                _geoNetwork.LoadSegments(false);
                _geoNetwork.LoadSegmentsLine(false);
                _geoNetwork.MapViewer.ResumePaint();

                // Items queued in ItemsToSelect are selected again after the reload, then the
                // queue is emptied.
                foreach (GeographicObject geographicObject in _geoNetwork.ItemsToSelect)
                {
                    geographicObject.Select();
                }
                _geoNetwork.ItemsToSelect.Clear();
            }
        }
    }
}
