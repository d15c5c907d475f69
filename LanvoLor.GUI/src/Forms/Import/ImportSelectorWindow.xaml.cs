/*
 * Lets the user pick an import type from a list and opens the matching import dialog for the
 * current document. When the window loads, add-ins that implement IImporter are collected into
 * _importers and their names are appended to the list view, after five fixed entries. The position
 * of the selection decides what happens. Indices 0 to 4 map to built-in import windows, and higher
 * indices map to _importers at index minus five. Both the description text and the Next button's
 * action rely on this same offset of five, so the two switches must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Dradetro.AddinFramework;
using LanvoLor.Domain;
using LanvoLor.ImportExport.Interfaces;

namespace LanvoLor.GUI.Forms.Import
{
    public partial class ImportSelectorWindow
    {       
        /// <summary>
        /// The document passed to every import window or add-in importer this selector opens.
        /// </summary>
        readonly GlDocument _glDocument;
        /// <summary>
        /// Built on Loaded, in the same order as the add-in names appended to lvImportSelector, so
        /// list index minus five gives the importer.
        /// </summary>
        List<IImporter> _importers;

        public ImportSelectorWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the importer list on each call, but appends names to the list view without
        /// clearing it.
        /// </summary>
        void LoadImporters()
        {
            _importers = new List<IImporter>();
            foreach (Addin addin in AddinManager.GetAll<Addin>(typeof(IImporter)))
            {
                // Stays true unless an add-in with the same Id is already in _importers, so
                // duplicate Ids are listed only once, first one wins.
                bool found = true;
                foreach (IImporter importer in _importers)
                {
                    // Each stored importer is cast back to Addin to compare Ids, so every entry
                    // must be an Addin as well as an IImporter.
                    var addinInList = (Addin)importer;
                    if (addinInList.Id.Equals(addin.Id))
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    _importers.Add((IImporter)addin);
                    lvImportSelector.Items.Add(addin.Name);
                }
            }
        }
        void ImportSelectorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadImporters();
        }
        void btnNextClick(object sender, RoutedEventArgs e)
        {
            // A chosen dialog that returns true closes this selector with a true result; otherwise
            // the selector stays open so another choice can be made.
            switch (lvImportSelector.SelectedIndex)
            {
                case 0: // import to line file
                    var importLineWindow = new ImportLineWindow(_glDocument) {Owner = this};
                    if (importLineWindow.ShowDialog() == true)
                    {
                        DialogResult = true;
                        Close();
                    }
                    break;
                case 1: // import empty paths file
                    var importEmptyPathsWindow = new ImportEmptyPathsWindow(_glDocument) { Owner = this };
					if (importEmptyPathsWindow.ShowDialog() == true)
					{
						DialogResult = true;
						Close();
					}
                    break; 
				case 2: // import nodes file
					var importNodesWindow = new ImportNodesWindow(_glDocument) { Owner = this };
					if (importNodesWindow.ShowDialog() == true)
					{
						DialogResult = true;
						Close();
					}
					break;
				case 3: // import dynamic parameters file
					var importDynamicParametersWindow = new ImportDynamicParametersWindow(_glDocument) { Owner = this };
					if (importDynamicParametersWindow.ShowDialog() == true)
					{
						DialogResult = true;
						Close();
					}
					break;
                case 4: // import schedule file
                    var importScheduleWindow = new ImportScheduleWindow(_glDocument) { Owner = this };
                    if (importScheduleWindow.ShowDialog() == true)
                    {
                        DialogResult = true;
                        Close();
                    }
                    break;
                default:
                    // Index 5 or higher is an add-in. For example, SelectedIndex 6 calls
                    // _importers[1].ImportData. An index of -1 (nothing selected) falls into the
                    // else branch.
                    if (lvImportSelector.SelectedIndex-5 > -1)
                    {
                        if (_importers[lvImportSelector.SelectedIndex - 5].ImportData(this, _glDocument))
                        {
                            DialogResult = true;
                            Close();
                        }
                    }
                    else
                    {
                        DialogResult = false;
                    }
                    break;
            }
        }
        void btnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Shows the selected item's description and enables Next only while a valid item is
        /// selected.
        /// </summary>
        void lvImportSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (lvImportSelector.SelectedIndex)
            {
                case 0:
                    // Built-in descriptions come from application resources, so these keys must
                    // exist or the indexer yields null and ToString throws.
                    lblDescription.Text = Application.Current.Resources["ImportSelector_ImportToLine_ItemDescription"].ToString();
                    btnNext.IsEnabled = true;
                    break;
                case 1:
                    lblDescription.Text = Application.Current.Resources["ImportSelector_ImportEmptyPaths_ItemDescription"].ToString();
                    btnNext.IsEnabled = true;
                    break;
				case 2:
					lblDescription.Text = Application.Current.Resources["ImportSelector_ImportNodes_ItemDescription"].ToString();
					btnNext.IsEnabled = true;
					break;
				case 3:
					lblDescription.Text = Application.Current.Resources["ImportSelector_ImportDynamicParameters_ItemDescription"].ToString();
					btnNext.IsEnabled = true;
					break;
                case 4:
                    lblDescription.Text = Application.Current.Resources["ImportSelector_ImportSchedule_ItemDescription"].ToString();
                    btnNext.IsEnabled = true;
                    break;
                default:
                    if (lvImportSelector.SelectedIndex - 5 > -1)
                    {
                        // Add-in entries show the add-in's own Description, using the same offset
                        // of five as btnNextClick.
                        lblDescription.Text = ((Addin)(object)_importers[lvImportSelector.SelectedIndex - 5]).Description;
                        btnNext.IsEnabled = true;
                    }
                    else
                    {
                        // Reached when the selection is cleared (index -1), so Next cannot act on
                        // no choice.
                        lblDescription.Text = string.Empty;
                        btnNext.IsEnabled = false;
                    }
                    break;
            }
        }
    }
}
