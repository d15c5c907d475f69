/*
 * Dialog that assigns a set of work blocks to a vehicle duty, either a new one or one already in
 * the schedule. Combo item 0 means "create new", and items 1..n are the schedule's vehicle duties
 * in enumeration order. The OK handler and the selection handler both rely on that mapping. OK
 * either creates a duty through EditVehicleDutyWindow and adds the blocks, or adds the blocks to
 * the chosen duty and checks for overlap. It then confirms or cancels changes on GlWorld, selects
 * the duty in the main window, and refreshes its validation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.GuiEvents;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.VehicleDuties
{
    public partial class CreateVehicleDutyWindow
    {
        readonly GlElements _glElements;
        readonly MainWindow _mainWindow;
        /// <summary>
        /// Driver duty to its work blocks. In the existing-duty path it is filled in place, then
        /// passed to MoveWorkBlocksFromDriverDutyToVehicleDuty.
        /// </summary>
        readonly Dictionary<DriverDuty, List<WorkBlock>> _driverDutyWorkBlocks;
        /// <summary>
        /// Every work block being assigned, added to whichever vehicle duty is chosen.
        /// </summary>
        readonly List<WorkBlock> _allWorkBlocks;

        public CreateVehicleDutyWindow(MainWindow mainWindow, Dictionary<DriverDuty, List<WorkBlock>> driverDutyWorkBlocks,
                                            List<WorkBlock> allWorkBlocks)
        {
            _mainWindow = mainWindow;
            _glElements = mainWindow._glElements;
            _driverDutyWorkBlocks = driverDutyWorkBlocks;
            _allWorkBlocks = allWorkBlocks;
            InitializeComponent();

            Schedule schedule = _glElements.GlWorld.GlDocument.Schedule;
            // Item 0 is the "create new" entry, which pushes every real duty one place down, to
            // index i+1.
            var emptyComboBoxItem = new ComboBoxItem {Content = Application.Current.Resources["vehicleDuty_CreateNewVehicleDuty"].ToString()};
            cbDuties.Items.Add(emptyComboBoxItem);

            foreach (VehicleDuty vehicleDuty in schedule.VehicleDuties)
            {
                var comboBoxItem = new ComboBoxItem {Content = vehicleDuty.Name};
                cbDuties.Items.Add(comboBoxItem);
            }
            cbDuties.SelectedIndex = 0;
            cbDuties.Focus();
        }

        void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            VehicleDuty newOrSelectedVehicleDuty = null;
            int selecessItem = cbDuties.SelectedIndex;
            // Index 0 means create a new duty. Any other index means use an existing duty.
            if (selecessItem == 0)
            {
                try
                {
                    var editVehicleDutyWindow = new EditVehicleDutyWindow(_glElements, true, true, true)
                    {
                        Title =
                            Application.Current.Resources["vehicleDuty_createVehicleDutyWindowTitle"].
                            ToString(),
                        Owner = this,
                        IsNew = true,
                        IsFirstLevelWindow = true
                    };
                    if (editVehicleDutyWindow.ShowDialog() == true)
                    {
                        Mouse.OverrideCursor = Cursor = Cursors.Wait;

                        var glDocument = _glElements.GlWorld.GlDocument;
                        // The duty created by the edit window is taken as the schedule's last
                        // vehicle duty, so creation must append it at the end.
                        newOrSelectedVehicleDuty = glDocument.Schedule.GetLastVehicleDuty();
                        foreach (WorkBlock workBlock in _allWorkBlocks)
                        {
                            newOrSelectedVehicleDuty.AddWorkBlock(workBlock);
                        }
                        _glElements.AddVehicleDuty(newOrSelectedVehicleDuty);
                        RefreshVehicleDutyTrips(newOrSelectedVehicleDuty);
                        _glElements.GlWorld.ConfirmChanges();

                        Mouse.OverrideCursor = Cursor = null;
                    }
                    else
                    {
                        // If the edit dialog is not accepted, pending changes are rolled back
                        // through CancelChanges, and execution still falls through to Close below.
                        _glElements.GlWorld.CancelChanges();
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
                Mouse.OverrideCursor = Cursor = Cursors.Wait;
                // The enumerator is advanced SelectedIndex times. For example, index 3 gives three
                // MoveNext calls and lands on the third duty, which makes up for the extra "create
                // new" item.
                IEnumerator<VehicleDuty> vehicleDutyEnu = _glElements.GlWorld.GlDocument.Schedule.VehicleDuties.GetEnumerator();
                for (int i = 0; i < cbDuties.SelectedIndex; i++)
                {
                    vehicleDutyEnu.MoveNext();
                }
                newOrSelectedVehicleDuty = vehicleDutyEnu.Current;

                if (newOrSelectedVehicleDuty != null)
                {
                    foreach (WorkBlock workBlock in _allWorkBlocks)
                    {
                        newOrSelectedVehicleDuty.AddWorkBlock(workBlock);
                        // Records each block under each of its driver duties without duplicate
                        // entries. An unseen driver duty gets a new one-block list.
                        foreach (DriverDuty driverDuty in workBlock.DriverDuties)
                        {
                            if (!_driverDutyWorkBlocks.ContainsKey(driverDuty))
                            {
                                _driverDutyWorkBlocks.Add(driverDuty, new List<WorkBlock> {workBlock});
                            }
                            else if (!_driverDutyWorkBlocks[driverDuty].Contains(workBlock))
                            {
                                _driverDutyWorkBlocks[driverDuty].Add(workBlock);
                            }
                        }
                    }

                    var action = new WorkBlockAction();
                    // The blocks are already added when overlap is checked. On overlap the error
                    // is shown and CancelChanges is called instead of moving and confirming.
                    bool overlap = action.WorkBlocksOverlapping(newOrSelectedVehicleDuty.OrderedWorkBlocks);
                    if (overlap)
                    {
                        Mouse.OverrideCursor = Cursor = null;
                        Messages.ShowError(this, Application.Current.Resources["workBlocks_SelectionOverlapping_WindowTitle"].ToString(),
                                           Application.Current.Resources["workBlocks_DestinationDriverDutyOverlapping_WindowMessage"].ToString());
                        _glElements.GlWorld.CancelChanges();
                    }
                    else
                    {
                        _glElements.MoveWorkBlocksFromDriverDutyToVehicleDuty(_driverDutyWorkBlocks, newOrSelectedVehicleDuty, _allWorkBlocks, null, null);
                        _glElements.GlWorld.ConfirmChanges();
                    }
                }
                Mouse.OverrideCursor = Cursor = null;
            }

            // This runs whichever branch ran, including after a caught exception. The main window
            // is updated only when a duty was obtained.
            Mouse.OverrideCursor = Cursor = Cursors.Wait;

            if (newOrSelectedVehicleDuty != null)
            {
                // Clears the driver-duty selection so the main window shows the vehicle duty
                // alone.
                _mainWindow.SelectedDriverDuty = null;
                _mainWindow.SelectedVehicleDuty = newOrSelectedVehicleDuty;
                _glElements.RefreshVehicleDutyValidation(newOrSelectedVehicleDuty);
                // The validation popup is refreshed only if the main window currently has one.
                if (_mainWindow._validationPopup != null)
                {
                    DutiesGuiEvents.SetValidationWindowContent(newOrSelectedVehicleDuty, _mainWindow._validationPopup);
                }
            }
            
            Mouse.OverrideCursor = Cursor = null;
            Close();
        }

        /// <summary>
        /// With trips present, each is redrawn as created, and then the trips of the vehicle duties
        /// are reconnected. A duty with no trips is left untouched.
        /// </summary>
        void RefreshVehicleDutyTrips(VehicleDuty vehicleDuty)
        {
            if (vehicleDuty.Trips.Count > 0)
            {
                foreach (Trip trip in vehicleDuty.Trips)
                {
                    _glElements.RefreshTrip(trip, Operations.Create);
                }
                _glElements.ScheduleContainer.TripsScheduleControl.ConnectVehicleDutiesTrips();
            }
        }
        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Paints the grid with the chosen duty's colour, using the same index walk as BtnOk_Click.
        /// The "create new" entry gives a transparent background.
        /// </summary>
        void CbDuties_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDuties.SelectedIndex == 0)
            {
                mainGrid.Background = new SolidColorBrush(Colors.Transparent);
            }
            else
            {
                var vehicleDutyEnume = _glElements.GlWorld.GlDocument.Schedule.VehicleDuties.GetEnumerator();
                for (int i = 0; i < cbDuties.SelectedIndex; i++)
                {
                    vehicleDutyEnume.MoveNext();
                }
                var vehicleDuty = vehicleDutyEnume.Current;
                // Falls back to transparent if the walk yields no duty.
                mainGrid.Background = vehicleDuty != null ? vehicleDuty.Color : new SolidColorBrush(Colors.Transparent);
            }
        }
    }
}
