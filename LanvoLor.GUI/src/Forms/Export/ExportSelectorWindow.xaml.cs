/*
 * Lets the user pick an export and runs it. The first list entry is the built-in
 * dynamic-parameters export, handled separately. When the window loads, IExporter add-ins from
 * AddinManager are appended after it, so list position i maps to _exporters[i - 1]. Picking an
 * entry shows its description and enables Next. Next either opens the dynamic-parameters dialog or
 * calls the add-in's ExportData, and closes this window with DialogResult true only when that step
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dradetro.AddinFramework;
using LanvoLor.Domain;
using LanvoLor.ImportExport.Interfaces;

namespace LanvoLor.GUI.Forms.Export
{
    /// <summary>
    /// Interaction logic for ExportSelectorWindow.xaml
    /// </summary>
    public partial class ExportSelectorWindow : Window
    {

        #region Attributes

        /// <summary>
        /// Document handed to every export; the dynamic-parameters branch reads its Config and
        /// Schedule collections.
        /// </summary>
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Null until the window's Loaded event runs LoadExporters; its order matches the list
        /// entries after the first.
        /// </summary>
        private List<IExporter> _exporters;
        #endregion

        #region Constructor

        public ExportSelectorWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;
            InitializeComponent();
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the exporter list fresh, keeping only the first add-in seen for each Id. For
        /// example, two add-ins sharing one Id yield a single list entry.
        /// </summary>
        private void LoadExporters()
        {
            _exporters = new List<IExporter>();

            foreach (var addin in AddinManager.GetAll<Addin>(typeof(IExporter)))
            {
                var add = true;
                foreach (var exporter in _exporters)
                {
                    // This cast holds because every element of _exporters was added from an Addin
                    // instance.
                    var ad = (Addin)(exporter);
                    if (ad.Id.Equals(addin.Id))
                    {
                        add = false;
                        break;
                    }
                }

                if (add)
                {
                    _exporters.Add((IExporter)(addin));
                    // Added in step with _exporters, which keeps the one-position offset that the
                    // click and selection handlers rely on.
                    lvExportSelector.Items.Add(addin.Name);
                }
            }
        }

        #endregion

        #region Window

        private void ExportSelectorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadExporters();
        }

        #endregion

        #region (Buttons) BtnClick

        private void btnNextClick(object sender, RoutedEventArgs e)
        {
            // Index 0 is the built-in export, and -1 means nothing is selected.
            switch (lvExportSelector.SelectedIndex)
            {
                // Dynamic Parameters Export
                case 0:
                    // The collections are copied into lists with ToList, so the child dialog gets
                    // its own list objects.
                    var exportDynamicParameters = new ExportDynamicParametersWindow
                    {
                        Owner = this,
                        ParametersList = _glDocument.Config.Parameters.ToList(),
                        DriverDutyTypesList = _glDocument.Schedule.DriverDutyTypes.ToList(),
                        GlobalParameters = _glDocument.Schedule.ParametersValues.ToList()
                    };
                    // A false or null result from the child dialog leaves this selector open for
                    // another choice.
                    if (exportDynamicParameters.ShowDialog() == true)
                    {
                        DialogResult = true;

                        Close();
                    }
                    break;
                
                default:
                    // Only -1 or values of at least 1 reach here. For example, index 2 calls
                    // _exporters[1], while -1 gives -2 and takes the else branch.
                    if (lvExportSelector.SelectedIndex - 1 > -1)
                    {
                        // If ExportData returns false, the selector stays open.
                        if (_exporters[lvExportSelector.SelectedIndex - 1].ExportData(this, _glDocument))
                        {
                            DialogResult = true;
                            Close();
                        }
                    }
                    else
                    {
                        // In WPF, setting DialogResult on a modal window also closes it.
                        DialogResult = false;
                    }
                    break;
            }
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Keeps the description text and the Next button's enabled state in line with the selected
        /// entry.
        /// </summary>
        private void lvExportSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (lvExportSelector.SelectedIndex)
            {
                case 0:
                    lblDescription.Text = Application.Current
                        .Resources["ExportSelector_ExportDynamicParameters_ItemDescription"].ToString();
                    btnNext.IsEnabled = true;
                    break;

                default:
                    if (lvExportSelector.SelectedIndex - 1 > -1)
                    {
                        // Add-in entries take their description from the Addin object at the same
                        // offset used by btnNextClick.
                        lblDescription.Text = ((Addin)_exporters[lvExportSelector.SelectedIndex - 1]).Description;
                        btnNext.IsEnabled = true;
                        break;
                    }
                    // No selection clears the description and disables Next.
                    lblDescription.Text = String.Empty;
                    btnNext.IsEnabled = false;
                    break;
            }
        }

        #endregion
    }
}
