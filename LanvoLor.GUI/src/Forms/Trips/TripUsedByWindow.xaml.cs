/*
 * Shows three given lists (work blocks, driver duties and vehicle duties), each in its own tab. On
 * the first load, a tab whose list is empty is disabled and greyed out, the other lists get
 * columns and are bound, and the first enabled tab is selected. After rendering, the tab column is
 * widened if the window ended up wider than its set Width. Double-clicking a single row opens that
 * item in a modal, read-only editor owned by this window, and any error from that path is reported
 * through GistErrors instead of escaping the handler.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.DriverDuties;
using LanvoLor.GUI.Forms.VehicleDuties;
using LanvoLor.GUI.Forms.WorkBlocks;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.Trips {
    public partial class TripUsedByWindow : Window {

        #region Variaveis

        /// <summary>
        /// Set at the end of the first Window_Loaded run so that the tab setup and column creation
        /// happen only once, because WPF can raise Loaded more than once for the same window.
        /// </summary>
        private bool _isCreated;

        /// <summary>
        /// Kept only to be handed to the read-only editor windows opened by the double-click
        /// handlers.
        /// </summary>
        private readonly GlElements _glElements;

        /// <summary>
        /// The three lists are bound as given, without being copied or filtered; a count of zero is
        /// what disables the matching tab.
        /// </summary>
        private IList _driverDuties;
        private IList _vehicleDuties;
        private IList _workBlocks;

        private GlDocument _glDocument;

        #endregion

        #region Construtor

        /// <summary>
        /// glElements must not be null, because its GlWorld.GlDocument is dereferenced here, and
        /// the three lists must not be null, because Window_Loaded reads their Count.
        /// </summary>
        public TripUsedByWindow(GlElements glElements, IList driverDuties, IList vehicleDuties, IList workBlocks) {
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.UsedBy);

            _glDocument = glElements.GlWorld.GlDocument;

            _glElements = glElements;
            _driverDuties = driverDuties;
            _vehicleDuties = vehicleDuties;
            _workBlocks = workBlocks;
        }

        #endregion

        #region Metodos

        #region Eventos

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (!_isCreated) {
                // Each of the three blocks follows the same pattern: an empty list disables the
                // tab and paints it with the application's disabled-tab brushes, and otherwise
                // columns are built from the entity type before the list is set as ItemsSource.
                if (_workBlocks.Count == 0) {
                    tabItemWorkBlocks.IsEnabled = false;
                    tabItemWorkBlocks.Background = (Brush)Application.Current.Resources["tabControlDisableBackground"];
                    tabItemWorkBlocks.Foreground = (Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else {
                    fvListViewWorkBlocks.CreateColumns(WorkBlock.EntityType);
                    fvListViewWorkBlocks.ItemsSource = _workBlocks;
                }

                if (_driverDuties.Count == 0) {
                    tabItemDriverDuties.IsEnabled = false;
                    tabItemDriverDuties.Background = (Brush)Application.Current.Resources["tabControlDisableBackground"];
                    tabItemDriverDuties.Foreground = (Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else {
                    fvListViewDriverDuties.CreateColumns(DriverDuty.EntityType);
                    fvListViewDriverDuties.ItemsSource = _driverDuties;
                }

                if (_vehicleDuties.Count == 0) {
                    tabItemVehicleDuties.IsEnabled = false;
                    tabItemVehicleDuties.Background = (Brush)Application.Current.Resources["tabControlDisableBackground"];
                    tabItemVehicleDuties.Foreground = (Brush)Application.Current.Resources["tabControlDisableForeground"];
                }
                else {
                    fvListViewVehicleDuties.CreateColumns(VehicleDuty.EntityType);
                    fvListViewVehicleDuties.ItemsSource = _vehicleDuties;
                }

                // The first enabled tab in tabControl.Items order becomes selected. If all three
                // lists are empty, no tab is enabled and the selection is left as it was.
                foreach (TabItem item in tabControl.Items) {
                    if (item.IsEnabled) {
                        tabControl.SelectedItem = item;
                        break;
                    }
                }

                _isCreated = true;
            }
        }

        /// <summary>
        /// If layout made the window wider than the requested Width, the extra space plus 10 is
        /// added to the tab column. For example, with Width 600 and ActualWidth 650 the column
        /// grows by 60.
        /// </summary>
        void Window_ContentRendered(object sender, EventArgs e) {
            if (this.ActualWidth > Width) {
                double spaceSize = this.ActualWidth - Width + 10;//10 is the size of the scrool bar;
                columnTabControl.Width = new GridLength(columnTabControl.Width.Value + spaceSize);
            }
        }

        private void fvListViewWorkBlocks_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                // The editor opens only when exactly one row is selected; a double-click with
                // nothing selected or with several rows selected is ignored.
                if (fvListViewWorkBlocks.SelectedItem == null || fvListViewWorkBlocks.SelectedItems.Count > 1) {
                    return;
                }

                WorkBlock workBlock = (WorkBlock)fvListViewWorkBlocks.SelectedItem;

                // The work-block editor gets null for its last two arguments and is marked as not
                // first-level, while both duty editors below are marked first-level; all three are
                // read-only and not new.
                EditWorkBlockWindow editWorkBlockWindow = new EditWorkBlockWindow(_glElements, workBlock, null, null) {
                    Title = string.Format("{0} - {1}", Application.Current.Resources["workBlock_viewWorkBlockWindowTitle"], workBlock.Name),
                    Owner = this,
                    IsNew = false,
                    IsReadOnly = true,
                    IsFirstLevelWindow = false
                };

                editWorkBlockWindow.ShowDialog();
            }
            catch (Exception ex) {
                GistErrors.GenericError(this, ex);
            }
        }

        private void fvListViewVehicleDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                if (fvListViewVehicleDuties.SelectedItem == null || fvListViewVehicleDuties.SelectedItems.Count > 1) {
                    return;
                }

                VehicleDuty vehicleDuty = (VehicleDuty)fvListViewVehicleDuties.SelectedItem;

                // The title is the localized view title followed by the duty's name, as for work
                // blocks; the driver-duty title below uses the resource text alone.
                EditVehicleDutyWindow editVehicleDutyWindow = new EditVehicleDutyWindow(this._glElements, vehicleDuty, false, false) {
                    Title = string.Format("{0} - {1}", Application.Current.Resources["vehicleDuty_viewVehicleDutyWindowTitle"], vehicleDuty.Name),
                    Owner = this,
                    IsNew = false,
                    IsReadOnly = true,
                    IsFirstLevelWindow = true
                };

                editVehicleDutyWindow.ShowDialog();
            }
            catch (Exception ex) {
                GistErrors.GenericError(this, ex);
            }
        }

        private void fvListViewDriverDuties_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            try {
                if (fvListViewDriverDuties.SelectedItem == null || fvListViewDriverDuties.SelectedItems.Count > 1) {
                    return;
                }

                DriverDuty driverDuty = (DriverDuty)fvListViewDriverDuties.SelectedItem;

                EditDriverDutyWindow editDriverDutyWindow = new EditDriverDutyWindow(_glElements, driverDuty, false, false) {
                    Title = Application.Current.Resources["driverDuty_viewDriverDutyWindowTitle"].ToString(),
                    Owner = this,
                    IsNew = false,
                    IsReadOnly = true,
                    IsFirstLevelWindow = true
                };

                editDriverDutyWindow.ShowDialog();
            }
            catch (Exception ex) {
                GistErrors.GenericError(this, ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        #endregion

        #endregion
    }
}
