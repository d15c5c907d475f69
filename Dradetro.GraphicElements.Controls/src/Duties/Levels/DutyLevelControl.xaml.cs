/*
 * Shows one duty as a coloured rectangle plus a traffic-light state circle, and turns context-menu
 * commands and double-clicks into events that carry the duty id. Load fills the display from a
 * Duty and sets DutyId, which every command handler then passes on, so Load should run before the
 * menu is used. The context menu is built once in the constructor, and its items depend on the
 * schedule control type given there. Most properties pass straight through to the dutyRectangle
 * and dutyCircle parts and to a TrafficLight resource defined in the XAML.
 */
namespace Dradetro.GraphicElements.Controls.Duties.Levels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Model;
    using Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight;
    using Dradetro.GraphicElements.Controls.Trips.Model;

    /// <summary>
    /// Interaction logic for DutyLevelControl.xaml
    /// </summary>
    public partial class DutyLevelControl : UserControl, IComponentConnector
    {
        #region Fields

        /// <summary>
        /// Set only by the constructor shown, from a non-nullable argument. SetContextMenu reads it
        /// to choose the menu items and resource keys.
        /// </summary>
        private readonly ScheduleControlTypes? _scheduleControlType;

        #endregion




        #region Constructors

        public DutyLevelControl(ScheduleControlTypes scheduleControlType)
        {
            _scheduleControlType = scheduleControlType;

            // Must run first, because myGrid, dutyRectangle and the control's own resources, such
            // as the "MenuItemStyleTop" style read in SetContextMenu, come from the markup.
            InitializeComponent();
            GraphicsUtils graphicsUtils = new GraphicsUtils();
            // Double-clicks on myGrid are handed to MyStackPanelElementsMouseDoubleClick through
            // the helper.
            graphicsUtils.AttachDoubleClick(myGrid, MyStackPanelElementsMouseDoubleClick);

            this.SetContextMenu();
            
        }

        #endregion
            
        #region Properties

        public string CirclePopUpMessage
        {
            set { this.dutyCircle.PopUpMessage = value; }
        }

        /// <summary>
        /// Reads and writes the State of the TrafficLight held under "myTrafficLight" in this
        /// control's resources, rather than a field. The cast throws if that resource is of another
        /// type.
        /// </summary>
        public TrafficLight.TrafficLight.States CircleState
        {
            get
            {
                return ((TrafficLight.TrafficLight)this.Resources["myTrafficLight"]).State;
            }
            set
            {
                ((TrafficLight.TrafficLight)this.Resources["myTrafficLight"]).State = value;
            }
        }

        /// <summary>
        /// Stays at 0 until Load sets it, so commands used before Load report duty id 0.
        /// </summary>
        internal int DutyId { get; set; }

        //group Name will be a contact between DutyType:DutyId
        internal string GroupName { get; set; }

        /// <summary>
        /// Gets and sets the list of other used colours on the rectangle's colour popup.
        /// </summary>
        public List<Color> RectangleColorPopupList
        {
            get { return this.dutyRectangle.colorPopup.OtherUsedColors; }
            set { this.dutyRectangle.colorPopup.OtherUsedColors = value; }
        }


        public SolidColorBrush RectangleColor
        {
            get { return this.dutyRectangle.FillColor; }
            set { this.dutyRectangle.FillColor = value; }
        }

        public Style RectangleStyle
        {
            set { this.dutyRectangle.BorderStyle = value; }
        }

        /// <summary>
        /// Exposes the rectangle's inner Border itself, so callers can change it directly.
        /// </summary>
        public Border RectangleBorder
        {
            get { return this.dutyRectangle.rectColor; }
        }

        public string RectangleText
        {
            get { return this.dutyRectangle.TextContent; }
            set { this.dutyRectangle.TextContent = value; }
        }

        /// <summary>
        /// Read-only view of the rectangle's popup state; ClosePopUp is the way to close it from
        /// outside.
        /// </summary>
        public bool IsColorPopupOpen
        {
            get { return this.dutyRectangle.IsColorPopupOpen; }
        }

        public bool IsClicked
        {
            get { return this.dutyRectangle.IsClicked; }
        }

        /// <summary>
        /// Write-only; the rectangle also takes the text shown while locked through LockedText.
        /// </summary>
        public bool IsLocked
        {
            set { this.dutyRectangle.IsLocked = value; }
        }

        public string LockedText
        {
            set { this.dutyRectangle.LockedText = value; }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// delegate for editing duty by asking to retrieve data from controller
        /// </summary>
        public delegate void EditDutyDelegate(object sender, int dutyId);

        /// <summary>
        /// used to delete  duty from current selection
        /// </summary>
        /// <param name="sender"></param>
        /// 
        /// <param name="dutyId"></param>
        public delegate void DeleteDutyDelegate(object sender, int dutyId);

        public delegate void ActivateDutyWorkBlocksDelegate(object sender, int dutyId);

        public delegate void DeactivateDutyWorkBlocksDelegate(object sender, int dutyId);

        public delegate void GenerateNewColorCmdExecutedDelegate(int dutyId);

        public delegate void GenerateCrewTravelTimesDelegate(int dutyId);

        public delegate void BreakDutyWorkblocksDelegate(int dutyId);

        public delegate void JoinDutyWorkblocksDelegate(int dutyId);

        public delegate void MyMouseDoubleClickDelegate(object sender);

        public delegate void FillColorChangedDelegate(int DutyId,SolidColorBrush newColor);

        #endregion

        #region Events

        public event EditDutyDelegate OnEditDutyDelegate;

      
        public event DeleteDutyDelegate OnDeleteDutyDelegate;

        public event ActivateDutyWorkBlocksDelegate OnActivateDutyWorkBlocksDelegate;

        public event DeactivateDutyWorkBlocksDelegate OnDeactivateDutyWorkBlocksDelegate;

        public event GenerateNewColorCmdExecutedDelegate OnGenerateNewColorDelegate;

        public event GenerateCrewTravelTimesDelegate OnGenerateCrewTravelTimesDelegate;

        public event BreakDutyWorkblocksDelegate OnBreakDutyWorkblocksDelegate;

        public event JoinDutyWorkblocksDelegate OnJoinDutyWorkblocksDelegate;

        public event MyMouseDoubleClickDelegate OnMyStackPanelMouseDoubleClick;

        public event FillColorChangedDelegate FillColorChanged;

        #endregion


        /// <summary>
        /// Relays a new fill colour to FillColorChanged, adding the current DutyId. Nothing happens
        /// when there are no subscribers.
        /// </summary>
        public void DutyRectangleFillColorChanged(SolidColorBrush newColor)
        {
            if (FillColorChanged != null)
            {
                this.FillColorChanged(DutyId, newColor);
            }
        }

        /// <summary>
        /// For a duty with Id 42, GroupName becomes the DutyType text followed by ":42", and DutyId
        /// becomes 42. The state and its pop-up text go to the circle, and the name and colour go
        /// to the rectangle.
        /// </summary>
        public void Load(Duty duty)
        {
            GroupName = string.Format("{0}:{1}", duty.DutyType, duty.Id);
            DutyId = duty.Id;
            RectangleText = duty.Name;
            RectangleColor = duty.Color;
            CircleState = duty.State;
            CirclePopUpMessage = duty.StateContent;

        }

        #region Event handling

        /// <summary>
        /// Handles EDIT Duty
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditDutyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each command handler follows this pattern: it checks for subscribers first, because
            // raising an event with none would throw, and it sends only DutyId, not the command
            // arguments.
            if (OnEditDutyDelegate != null)
            {
                OnEditDutyDelegate(sender, DutyId);
            }
        }

        /// <summary>
        /// handles DELETE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteDutyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnDeleteDutyDelegate != null)
            {
                OnDeleteDutyDelegate(sender, DutyId);
            }
        }

        /// <summary>
        /// Reachable only from the vehicle-duties menu, like the Deactivate and Break handlers.
        /// </summary>
        private void ActivateDutyWorkblocksCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnActivateDutyWorkBlocksDelegate != null)
            {
                OnActivateDutyWorkBlocksDelegate(sender, DutyId);
            }
        }

        private void DeactivateDutyWorkblocksCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnDeactivateDutyWorkBlocksDelegate != null)
            {
                OnDeactivateDutyWorkBlocksDelegate(sender, DutyId);
            }
        }

        /// <summary>
        /// This group of methods handles the event "delegates".
        /// More specifically interacts/delegates the desired action to the communication object
        /// </summary>
        private void GenerateNewColorCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnGenerateNewColorDelegate != null)
            {
                this.OnGenerateNewColorDelegate(DutyId);
            }
        }

        /// <summary>
        /// Its menu item is added only in the branch for a type that is neither null nor
        /// VehicleDuties.
        /// </summary>
        private void GenerateCrewTravelTimesDriverDutyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if(OnGenerateCrewTravelTimesDelegate != null)
            {
                OnGenerateCrewTravelTimesDelegate(DutyId);
            }
        }

        private void BreakDutyWorkblocksCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnBreakDutyWorkblocksDelegate != null)
            {
                this.OnBreakDutyWorkblocksDelegate(DutyId);
            }
        }

        private void JoinDutyWorkblocksCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnJoinDutyWorkblocksDelegate != null)
            {
                this.OnJoinDutyWorkblocksDelegate(DutyId);
            }
        }

        /// <summary>
        /// Passes the control itself to subscribers, not the grid that raised the double-click.
        /// </summary>
        private void MyStackPanelElementsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (OnMyStackPanelMouseDoubleClick != null)
            {
                OnMyStackPanelMouseDoubleClick(this);
            }

        }



        #endregion


        /// <summary>
        /// Builds the menu from a single RoutedCommand object shared by every item, each item
        /// having its own handler. The resulting item order is: Join, Edit, New colour, Delete when
        /// the type is null; Break, Join, Activate, Deactivate, Edit, New colour, Delete for
        /// VehicleDuties; and Crew travel times, Join, Edit, New colour, Delete for any other type.
        /// </summary>
        private void SetContextMenu()
        {
            ICommand command = new RoutedCommand();
            ContextMenu dutyMenu = new ContextMenu
            {
                Style = (Style)(Application.Current.Resources["ContextMenuStyle"])
            };

            ScheduleControlVisualLayer scheduleControlVisual = new ScheduleControlVisualLayer();
            string deleteMenuResourceKey;
            string editMenuResourceKey;
            // The delete and edit captions depend on the type: plain duty wording for null,
            // vehicle wording for VehicleDuties, and driver wording otherwise.
            if (_scheduleControlType == null)
            {
                deleteMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_DeleteDuty";
                editMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_EditDuty";
            }
            else if (_scheduleControlType == ScheduleControlTypes.VehicleDuties)
            {
                deleteMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_DeleteVehicleDuty";
                editMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_EditVehicleDuty";
            }
            else
            {
                deleteMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_DeleteDriverDuty";
                editMenuResourceKey = "DutyControl_ContextMenu_DutyLevel_EditDriverDuty";

                // For driver-type menus this item comes first and takes the top style through the
                // style argument.
                dutyMenu.Items.Add(scheduleControlVisual.GetMenuItem("DutyControl_ContextMenu_DutyLevel_GenerateCrewTravelTimes",
                                                                 "DutyControl_ContextMenu_DutyLevel_GenerateCrewTravelTimes_Icon",
                                                                 "MenuItemStyleTop",
                                                                 null,
                                                                 command,
                                                                 new ExecutedRoutedEventHandler(GenerateCrewTravelTimesDriverDutyCmdExecuted)));
            }

            if (_scheduleControlType != null && _scheduleControlType == ScheduleControlTypes.VehicleDuties)
            {
                // For vehicle duties Break is the first item. It gets the top style afterwards,
                // taken from this control's resources rather than through a style argument.
                MenuItem temp = scheduleControlVisual.GetMenuItem("DutyWorkBlocksBreak",
                  "DutyWorkBlocksBreak_Icon",
                  null,
                  command,
                  new ExecutedRoutedEventHandler(BreakDutyWorkblocksCmdExecuted));
                temp.Style = (Style)(this.Resources["MenuItemStyleTop"]);
                dutyMenu.Items.Add(temp);
            }

            // Join is created and added for every schedule type.
            MenuItem joinDutyWorkBlocksMenu = scheduleControlVisual.GetMenuItem("DutyWorkBlocksJoin",
                  "DutyWorkBlocksJoin_Icon",
                  null,
                  command,
                  new ExecutedRoutedEventHandler(JoinDutyWorkblocksCmdExecuted));
            
            MenuItem editDutyMenu = scheduleControlVisual.GetMenuItem(editMenuResourceKey,
                  "ImgSrcEdit16",
                  null,
                  command,
                  new ExecutedRoutedEventHandler(EditDutyCmdExecuted));

            MenuItem generateNewColorMenu = scheduleControlVisual.GetMenuItem("DutyControl_ContextMenu_DutyLevel_GenerateNewColor",
                                                 "DutyControl_ContextMenu_DutyLevel_GenerateNewColor_Icon",
                                                 null,
                                                 command,
                                                 new ExecutedRoutedEventHandler(GenerateNewColorCmdExecuted));

            // Delete is always the last item and is given the bottom style.
            MenuItem deleteMenu = scheduleControlVisual.GetMenuItem(deleteMenuResourceKey,
                                                                    "DutyControl_ContextMenu_Delete_Icon",
                                                                    "MenuItemStyleBottom",
                                                                    null,
                                                                    command,
                                                                    new ExecutedRoutedEventHandler(DeleteDutyCmdExecuted));

            dutyMenu.Items.Add(joinDutyWorkBlocksMenu);
            // Activate and Deactivate are added for vehicle duties only, between Join and Edit.
            if (_scheduleControlType != null && _scheduleControlType == ScheduleControlTypes.VehicleDuties)
            {
                MenuItem dutyWorkBlocksActivateMenu = scheduleControlVisual.GetMenuItem("DutyWorkBlocksActivate",
                                                                                    "DutyControl_ContextMenu_ActivateWorkBlock_Icon",
                                                                                    null,
                                                                                    command,
                                                                                    new ExecutedRoutedEventHandler(
                                                                                        ActivateDutyWorkblocksCmdExecuted));
                dutyMenu.Items.Add(dutyWorkBlocksActivateMenu);

                MenuItem dutyWorkBlocksDeactivateMenu = scheduleControlVisual.GetMenuItem("DutyWorkBlocksDeactivate",
                                                                                       "DutyControl_ContextMenu_DeactivateWorkBlock_Icon",
                                                                                       null,
                                                                                       command,
                                                                                       new ExecutedRoutedEventHandler(
                                                                                           DeactivateDutyWorkblocksCmdExecuted));
                dutyMenu.Items.Add(dutyWorkBlocksDeactivateMenu);
            }
            dutyMenu.Items.Add(editDutyMenu);
            dutyMenu.Items.Add(generateNewColorMenu);
            dutyMenu.Items.Add(deleteMenu);


            // Replaces any menu set in the markup.
            this.ContextMenu = dutyMenu;
        }

        /// <summary>
        /// Closes the rectangle's colour popup directly, whatever state it is in.
        /// </summary>
        internal void ClosePopUp()
        {
            dutyRectangle.colorPopup.IsOpen = false;
        }
    }
}
