/*
 * Lets the user put a set of work blocks either into a new driver duty or into an existing one,
 * chosen from a combo box whose first entry means "create new" and whose later entries follow the
 * schedule's driver duty order. On OK, the blocks are added to the chosen duty, the graphic
 * elements and trips are refreshed, and the world's changes are confirmed or cancelled. The chosen
 * duty then becomes the main window's selection and its validation is refreshed before the window
 * closes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dradetro.FieldValues;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using System;
using System.Windows.Input;

namespace LanvoLor.GUI.Forms.DriverDuties
{
    /// <summary>
    /// Interaction logic for CreateDriverDutyWindow.xaml
    /// </summary>
    public partial class CreateDriverDutyWindow
    {
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// Work blocks supplied by the caller; every one is added to whichever duty the user picks.
        /// </summary>
        private readonly List<WorkBlock> _workBlockToAdd;
        private GlElements _glElements;

        /// <summary>
        /// Combo index 0 is the create-new entry, so index i for i ≥ 1 maps to the i-th driver duty
        /// in schedule enumeration order.
        /// </summary>
        public CreateDriverDutyWindow(MainWindow mainWindow, List<WorkBlock> workBlockToAdd)
        {
            _mainWindow = mainWindow;
            _workBlockToAdd = workBlockToAdd;
            // Required: for initialization
            InitializeComponent();

            //set variables
            _glElements = mainWindow._glElements;

            // Prepare window
            LanvoLor.Domain.Schedule.Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
            
            // Options : driver duties
            ComboBoxItem cbiCreateNew = new ComboBoxItem();
            cbiCreateNew.Content = Application.Current.Resources["driverDuty_CreateNewDriverDuty"].ToString();
            cbDuties.Items.Add(cbiCreateNew);
            foreach ( DriverDuty driverDuty in schedule.DriverDuties )
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = driverDuty.Name;
                cbDuties.Items.Add(cbi);
            }
            // Select first line
            cbDuties.SelectedIndex = 0;
            cbDuties.Focus();
        }

        /// <summary>
        /// Handles both branches and then always runs the shared selection and validation step and
        /// closes the window, even when the edit dialog was cancelled.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DriverDuty currentDriverDuty = null;

            int selectedOption = cbDuties.SelectedIndex;

            if (selectedOption == 0)
            {
                // # Create driver duty #
                try
                {
                    // The new duty is created through the edit dialog, not here, so this window
                    // only adds work blocks after that dialog returns true.
                    var driverDutyWindow = new EditDriverDutyWindow(_glElements, true, true, true)
                    {
                        Title = Application.Current.Resources["driverDuty_createDriverDutyWindowTitle"].ToString(),
                        Owner = this,
                        IsNew = true,
                        IsFirstLevelWindow = true
                    };
                    if (driverDutyWindow.ShowDialog() == true)
                    {
                        //execute logic
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;
                        GlDocument glDocument = _glElements.GlWorld.GlDocument;
                        // The schedule's last driver duty is treated as the one just created; if
                        // it is null, the pending world changes are cancelled.
                        currentDriverDuty = glDocument.Schedule.GetLastDriverDuty();
                        if (currentDriverDuty != null)
                        {
                            foreach (WorkBlock workBlock in _workBlockToAdd)
                            {
                                currentDriverDuty.AddWorkBlock(workBlock);
                            }

                            // The new duty is added to the graphic elements before its trips are
                            // refreshed, and changes are confirmed last.
                            _glElements.AddDriverDuty(currentDriverDuty);
                            RefreshDriverDutyTrips(currentDriverDuty);
                            _glElements.GlWorld.ConfirmChanges();
                        }
                        else
                        {
                            _glElements.GlWorld.CancelChanges();
                        }
                        Cursor = null; Mouse.OverrideCursor = null;
                    }
                    else
                    {
                        // Marks the dialog result as false, yet execution continues to the shared
                        // step below, which is skipped because no duty was set.
                        DialogResult = false;
                    }
                }
                catch (Exception ex)
                {
                    GistErrors.GenericError(this, ex);
                }
            }
            else
            {
                // Both the window cursor and the global mouse override are set to wait and are
                // always cleared together.
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                IEnumerator<DriverDuty> driverDutyList = _glElements.GlWorld.GlDocument.Schedule.DriverDuties.GetEnumerator();
                // Calls MoveNext once per combo index, so index 1 lands on the first duty, index 3
                // on the third.
                for (int i = 0; i < cbDuties.SelectedIndex; i++)
                {
                    driverDutyList.MoveNext();
                }
                currentDriverDuty = driverDutyList.Current;
                if (currentDriverDuty != null)
                {
                    foreach (WorkBlock workBlock in _workBlockToAdd)
                    {
                        currentDriverDuty.AddWorkBlock(workBlock);
                    }

                    WorkBlockAction workBlockAction = new WorkBlockAction();
                    // Overlap is checked only after the blocks have been added, on the duty's
                    // ordered blocks including the new ones.
                    bool overlapping = workBlockAction.WorkBlocksOverlapping(currentDriverDuty.OrderedWorkBlocks);
                    if (overlapping)
                    {
                        Cursor = null; Mouse.OverrideCursor = null;
                        Messages.ShowError(this, Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString(), Application.Current.Resources["workBlocks_DestinationDriverDutyOverlapping_WindowMessage"].ToString());
                        // With overlap the world's changes are cancelled instead of confirmed;
                        // currentDriverDuty stays set, so the shared step below still selects it.
                        _glElements.GlWorld.CancelChanges();
                    }
                    else
                    {
                        _glElements.RefreshDriverDuty(currentDriverDuty);
                        RefreshDriverDutyTrips(currentDriverDuty);
                        _glElements.RefreshVehicleDutiesWorkBlocks(true);
                        _glElements.GlWorld.ConfirmChanges();
                    }
                }
                Cursor = null; Mouse.OverrideCursor = null;
            }


            //validation and cleanning
            Mouse.OverrideCursor = Cursor = Cursors.Wait;
            // Makes the target duty the main window's selection, clears any vehicle duty
            // selection, and updates the validation popup only if one is open.
            if (currentDriverDuty != null)
            {
                _mainWindow.SelectedDriverDuty = currentDriverDuty;
                _mainWindow.SelectedVehicleDuty = null;
                _glElements.RefreshDriverDutyValidation(currentDriverDuty);

                if (_mainWindow._validationPopup != null)
                {
                    DutiesGuiEvents.SetValidationWindowContent(currentDriverDuty, _mainWindow._validationPopup);
                }
            }

            Cursor = null; Mouse.OverrideCursor = null;
            Close();
            
        }

        /// <summary>
        /// Does nothing for a duty without trips; otherwise refreshes each trip as an update with
        /// one shared visual validation object, then reconnects vehicle duty trips in the schedule
        /// control.
        /// </summary>
        private void RefreshDriverDutyTrips(DriverDuty driverDuty)
        {
            if (driverDuty.Trips.Count > 0)
            {
                DynamicVisualValidation dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, _glElements.GlWorld.GlDocument);
                foreach (Trip trip in driverDuty.Trips)
                {
                    _glElements.RefreshTrip(trip, Operations.Update, OperationScope.Trips, dynamicVisualValidation);
                }
                _glElements.ScheduleContainer.TripsScheduleControl.ConnectVehicleDutiesTrips();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a false result and adds no work blocks.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Previews the chosen duty by tinting the grid with its color, using the same
        /// index-to-enumerator walk as the OK handler; create-new or a null duty gives a
        /// transparent background.
        /// </summary>
        private void CbDuties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDuties.SelectedIndex == 0)
            {
                mainGrid.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                // Look for index
                IEnumerator<DriverDuty> driverDutyList = _glElements.GlWorld.GlDocument.Schedule.DriverDuties.GetEnumerator();
                for (int i = 0; i < cbDuties.SelectedIndex; i++)
                {
                    driverDutyList.MoveNext();
                }
                DriverDuty driverDuty = driverDutyList.Current;
                mainGrid.Background = driverDuty != null ? driverDuty.Color : new SolidColorBrush(Colors.Transparent);
            }
        }
    }
}
