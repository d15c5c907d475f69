/*
 * Lists the schedule's driver duties and lets the user create, edit, delete, filter and
 * bulk-rename them. After a dialog confirms a change, the handlers reload the list through
 * LoadListViewItemsSource, which keeps the current sort and filter, and set _isToRefresh. On
 * closing, that flag makes GlElements refresh duties and, unless _isToRefreshOnlyDuties is set,
 * trips. Filtering goes through FVFilterWindow with one shared MultiFilter, and
 * CollectionViewCollectionChanged keeps cbxView and the status bar in step with the view. When the
 * duty shown in the main window's validation popup is edited or deleted, that popup is updated or
 * cleared.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.DriverDuties
{
	/// <summary>
	/// Interaction logic for DriverDutiesWindow.xaml
	/// </summary>
	public partial class DriverDutiesWindow : Window
	{
		/// <summary>
		/// Combo box entry for a custom filter, present in cbxView only while the shared
		/// MultiFilter holds filters.
		/// </summary>
		private ComboBoxItem _cbxItem;
		/// <summary>
		/// Index the custom entry gets when appended, read as the item count at load before the
		/// entry is ever added.
		/// </summary>
		private int _cbxItemCustomFilterPosition;
		/// <summary>
		/// Last external predicate seen on the view, reapplied when cbxView index 1 is chosen.
		/// </summary>
		private Predicate<object> _customFilter;
		/// <summary>
		/// One MultiFilter is handed to every FVFilterWindow this window opens, so filters built
		/// earlier are still there the next time.
		/// </summary>
		private readonly MultiFilter _filter;
		/// <summary>
		/// Guards the one-time setup in WindowLoaded.
		/// </summary>
		private bool _isCreated;
		private readonly GlDocument _glDocument;
		private readonly GlElements _glElements;
		private readonly bool _isAutoAdjustVehicleDuties;
		private readonly bool _isAutoAdjustDriverDuties;
		private readonly MainWindow _mainWindow;
		/// <summary>
		/// Set by confirmed edits, creates, deletes and renames, and read in Window_Closing to
		/// refresh duties in GlElements.
		/// </summary>
		private bool _isToRefresh;
		/// <summary>
		/// When this is false on close, trips are refreshed after the duties as well.
		/// </summary>
		private bool _isToRefreshOnlyDuties;
		/// <summary>
		/// Only forwarded to the create dialog; editing does not pass it.
		/// </summary>
		public bool AutoAdjust { get; set; }

		public DriverDutiesWindow(GlElements glElements, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties, MainWindow mainWindow)
		{
			InitializeComponent();

			GLHelp.SetGLHelp(this, GLHelp.PageType.DriverDuties);

			_filter = new MultiFilter();
			_isCreated = false;

			_glElements = glElements;
			_isAutoAdjustVehicleDuties = isAutoAdjustVehicleDuties;
			_isAutoAdjustDriverDuties = isAutoAdjustDriverDuties;
			_mainWindow = mainWindow;
			// The document whose schedule supplies the list is taken from glElements rather than
			// passed in.
			_glDocument = glElements.GlWorld.GlDocument;


			// Alternating row style, where AlternationCount 2 makes rows alternate between two
			// looks.
			fvListView.ItemContainerStyle = Application.Current.Resources["alternatingListViewItemStyle"] as Style;
			fvListView.AlternationCount = 2;
		}

		/// <summary>
		/// Select driverDuty
		/// </summary>
		/// <param name="driverDuty"></param>
		private void SelectElement(DriverDuty driverDuty)
		{
			fvListView.SelectElement(driverDuty);
		}

		/// <summary>
		/// FilterCanRemoveDriverDuties
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		private bool FilterCanRemoveDriverDuties(object param)
		{
			return false;
		}

		/// <summary>
		/// WinSelectItem
		/// </summary>
		/// <param name="element"></param>
		private void WinSelectItem(IFieldValues element)
		{
			// Handler for the filter window's SelectItem event, adding an element to the current
			// selection, which btnFilter clears first.
			fvListView.SelectedItems.Add(element);
		}

		/// <summary>
		/// Edit Driver Duty
		/// </summary>
		/// <param name="showError"></param>
		public void EditDriverDuties(bool showError)
		{
			try
			{
				// Exactly one selected duty is required. showError is false for double-clicks, so
				// those fail silently.
				if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
				{
					if (showError)
						Messages.ShowError(GetWindow(this), Title, Application.Current.Resources["driverDuty_SelectOneDriverDuty"].ToString());
					return;
				}

				//Selected item
				var selectedDriverDuty = (DriverDuty) fvListView.SelectedItem;

				var editWin = new EditDriverDutyWindow(_glElements, selectedDriverDuty, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties)
				{
					Title = Application.Current.Resources["driverDuty_editDriverDutyWindowTitle"].ToString(),
					Owner = this,
					IsNew = false,
					ShowTrips = true,
					IsFirstLevelWindow = true
				};


				if (editWin.ShowDialog() == true)
				{
					SelectElement(selectedDriverDuty);
					// If the edited duty is the one the main window's validation popup shows,
					// matched by Id, the popup content is rebuilt from it.
					if (_mainWindow.SelectedDriverDuty != null && _mainWindow.SelectedDriverDuty.Id == selectedDriverDuty.Id)
					{
						LanvoLor.GUI.GuiEvents.DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, _mainWindow._validationPopup);
					}
					_isToRefresh = true;
					_isToRefreshOnlyDuties = false;
				}
				// Runs even when the dialog was cancelled, so the list reflects the schedule after
				// the editor closes.
				LoadListViewItemsSource();
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// Load ListViewItemsSource
		/// </summary>
		private void LoadListViewItemsSource()
		{
			// Sort and filter live on the default view of the old source, so they are captured
			// first to keep the user's sorting and filter across the reload.
			SortDescriptionCollection sortDescriptionCollection = null;
			Predicate<object> predicate = null;

			if (fvListView.ItemsSource != null)
			{
				var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				sortDescriptionCollection = collectionView.SortDescriptions;
				predicate = collectionView.Filter;
			}

			//---
			fvListView.ItemsSource = _glDocument.Schedule.DriverDuties;

			var currentCollectionView =
				CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
			if (sortDescriptionCollection != null)
			{
				// GetDefaultView returns the same view for the same collection, so the old and new
				// SortDescriptions can be one object. Copying them into an array before Clear
				// keeps the entries from being wiped.
				var sortDescriptions = new SortDescription[sortDescriptionCollection.Count];
				sortDescriptionCollection.CopyTo(sortDescriptions, 0);
				currentCollectionView.SortDescriptions.Clear();
				foreach (var sortDescription in sortDescriptions)
					currentCollectionView.SortDescriptions.Add(sortDescription);
			}

			// A null predicate leaves whatever filter the new view already has.
			if (predicate != null)
				currentCollectionView.Filter = predicate;
		}

		/// <summary>
		/// window loaded
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void WindowLoaded(object sender, RoutedEventArgs e)
		{
			if (_isCreated == false)
			{
				fvListView.CreateColumns(DriverDuty.EntityType, "viewNameForList");
				LoadListViewItemsSource();

				fvListView.Focus();
				fvListView.SelectedItem = 0;
				fvListView.ScrollIntoView(fvListView.SelectedItem);

				// The column sorting by Color is changed to sort by Name; only the first such
				// column is changed.
				var gridViewColumns = ((GridView)fvListView.View).Columns;
				for (var i = 0; i < gridViewColumns.Count; i++)
				{
					var column = gridViewColumns[i];
					if (((SortableGridViewColumn)column).SortPropertyName == "Color")
					{
						var sortableGridViewColumn = (SortableGridViewColumn)column;
						sortableGridViewColumn.SortPropertyName = "Name";
						break;
					}
				}

					// Starts unfiltered and watches the view so cbxView and the status bar follow
					// filters applied from elsewhere.
					var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
					collectionView.Filter = null;
					collectionView.CollectionChanged += CollectionViewCollectionChanged;

				//Combobox
					_cbxItem = new ComboBoxItem {Content = Application.Current.Resources["customFilter"].ToString()};
					// Taken before the custom entry is added, so it equals the index Items.Add
					// will give that entry.
					_cbxItemCustomFilterPosition = cbxView.Items.Count;

					//StatusBar
					statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

				_isCreated = true;

				// Window settings keyed by driverDuty are applied once the columns exist, and
				// Window_Closing calls UpdateGLWindowDefinitions under the same key.
				GLWindowDefinitions.ApplyGLWindowDefinitions("driverDuty", this, fvListView);
			}
		}

		/// <summary>
		/// Window_ContentRendered
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// CollectionView CollectionChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var predicate = ((CollectionView)sender).Filter;
			// A predicate whose delegate target is another object, such as one built by the filter
			// window, counts as a custom filter. A null predicate or one bound to this window
			// falls to the else branch.
			if (predicate != null && predicate.Target != this)
			{
				// An empty MultiFilter means the filters were cleared, so the combo box falls back
				// to index 0 and the custom entry is dropped. Otherwise the predicate is
				// remembered, and the custom entry is added once and selected.
				if (_filter.Filters.Count == 0)
				{
					if (cbxView.SelectedIndex != 0)
						cbxView.SelectedIndex = 0;

					cbxView.Items.Remove(_cbxItem);
				}
				else
				{ 
					_customFilter = predicate;
					if (cbxView.Items.Contains(_cbxItem) == false)
						cbxView.Items.Add(_cbxItem);

					if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
						cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
				}
				//--- status bar
				statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
			}
			else
			{
				// Without filters the custom entry is removed, and a cleared predicate also resets
				// the combo box to index 0.
				if (_filter.Filters.Count == 0)
					cbxView.Items.Remove(_cbxItem);

				if (predicate == null && cbxView.SelectedIndex != 0)
					cbxView.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// gridButtons Size Changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Sums the declared numbers of the button rows, which for pixel rows are their
			// heights. The total becomes the minimum height of both the button grid and the list
			// row.
			double totalHeight = 0;
			foreach (RowDefinition row in gridButtons.RowDefinitions)
				totalHeight += row.Height.Value;

			gridButtons.MinHeight = totalHeight;
			rowFvListView.MinHeight = totalHeight;
		}

		/// <summary>
		/// FVListView Selection changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			//--- status bar
			statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
		}

		/// <summary>
		/// cbxView Selection Changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (fvListView.ItemsSource != null)
			{
				var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				// Index 0 removes filtering and index 1 reapplies the remembered custom filter;
				// other indexes leave the filter as it is.
				switch (cbxView.SelectedIndex)
				{
					case 0:
						collectionView.Filter = null;
						break;
					case 1:
						collectionView.Filter = _customFilter;
						break;
				}
				//--- status bar
				statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
			}
		}

		/// <summary>
		///  Create click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnCreate_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var editWin = new EditDriverDutyWindow(_glElements, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties)
				{
					Title = Application.Current.Resources["driverDuty_createDriverDutyWindowTitle"].ToString(),
					Owner = this,
					AutoAdjust = AutoAdjust,
					IsNew = true,
					IsFirstLevelWindow = true
				};

				if (editWin.ShowDialog() == true)
				{
					// The list is reloaded and a duty selected only when the schedule holds duties
					// after the dialog, and the selected duty is whatever GetLastDriverDuty
					// returns.
					if (_glDocument.Schedule.GetCount("DriverDuties") > 0)
					{
						LoadListViewItemsSource();

						var driverDuty = _glDocument.Schedule.GetLastDriverDuty();
						SelectElement(driverDuty);
						//Force refresh Trips
						_isToRefresh = true;
						_isToRefreshOnlyDuties = false;
					}
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// Edit click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			EditDriverDuties(true);
		}

		/// <summary>
		/// fvListView PreviewMouseDoubleClick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void fvListView_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Double-clicks on a column header do not open the editor.
			if (!fvListView.IsHeaderClick)
				EditDriverDuties(false);
		}

		/// <summary>
		/// Delete click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			//Get selected duty id
			var selId = 0;
			// The Id is read before deletion because deleted duties leave the list. Only the
			// focused SelectedItem, not every selected one, is later compared with the main
			// window.
			if (fvListView.SelectedItem != null)
				selId = ((DriverDuty)fvListView.SelectedItem).Id;

			var dlg = new DeleteDialog<DriverDutyAction, DriverDuty>();
			// Parent is null, so DriverDutyAction's one-argument Delete runs; the string arguments
			// are resource keys, not texts.
			if (dlg.Show(this, fvListView, _glDocument, null, Title, "Name", "driverDuty_SelectAnyDriverDuty",
				"driverDuty_CannotDeleteDriverDuty", "driverDuty_CannotDeleteDriverDuties",
				"driverDuty_QuestionDeleteOthersDriverDuties", "driverDuty_QuestionDeleteDriverDuty",
				"driverDuty_QuestionDeleteDriverDuties"))
			{
				//---
				LoadListViewItemsSource();
				//Force refresh Trips
				_isToRefresh = true;
				_isToRefreshOnlyDuties = false;

				//Check si le selected est le selected de la valitation panel
				if (_mainWindow.SelectedDriverDuty != null && _mainWindow.SelectedDriverDuty.Id == selId)
				{
					// When the focused duty has the Id of the main window's selected duty, that
					// selection and the validation popup are cleared.
					_mainWindow.SelectedDriverDuty = null;

					LanvoLor.GUI.GuiEvents.DutiesGuiEvents.ClearValidationWindowContent(_mainWindow._validationPopup);
				}
			}
		}

		/// <summary>
		/// BtnUsedByClick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void BtnUsedByClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
				{
					Messages.ShowError(GetWindow(this), Title, Application.Current.Resources["driverDuty_SelectOneDriverDuty"].ToString());
					return;
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// Filter click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnFilter_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Selection is cleared first, and the filter window can add elements back through
				// WinSelectItem.
				if (fvListView.SelectedItems.Count > 0)
					fvListView.SelectedItems.Clear();

				var filterWin = new FVFilterWindow
				{
					Owner = this,
					EntityType = DriverDuty.EntityType
				};
				filterWin.SelectItem += WinSelectItem;
				var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				collectionView.CollectionChanged += CollectionViewCollectionChanged;
				// The filter window gets the live view and the shared MultiFilter, so the filters
				// it applies act directly on this list.
				filterWin.CollectionView = collectionView;
				filterWin.Filter = _filter;
				filterWin.Style = Style;
				filterWin.Icon = Icon;
				filterWin.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());
				filterWin.ShowDialog();
				//Put the focus in list view
				fvListView.Focus();
			}
			catch (Exception ex)
			{   
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// rename all
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRenameAll_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// FVRenameAllWindows gets the schedule's duty collection, its count and the
				// property to rename, Name.
				var listToRename = _glDocument.Schedule.DriverDuties;
				var numberOnList = _glDocument.Schedule.GetCount("DriverDuties");
				//Rename            
				var fvRenameAllWindow = new FVRenameAllWindows(listToRename, "Name", numberOnList)
				{
					Style = Application.Current.Resources["StyleToolWindow"] as Style,
					Icon = Application.Current.Resources["Image_GISTLightIcon32"] as System.Windows.Media.ImageSource,
					Title = Application.Current.Resources["FVRenameAll_WindowTitle"].ToString(),
					Owner = this
				};
				if (fvRenameAllWindow.ShowDialog() == true)
				{
					LoadListViewItemsSource();
					//Force refresh Trips
					_isToRefresh = true;
					_isToRefreshOnlyDuties = _isToRefreshOnlyDuties;
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// Close click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = null;
			Close();
		}

		/// <summary>
		/// window closed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Pairs with ApplyGLWindowDefinitions under the same key in WindowLoaded.
			GLWindowDefinitions.UpdateGLWindowDefinitions("driverDuty", this, fvListView);

			//Force a refresh
			if (_isToRefresh)
			{
			    // Both the global override and the window cursor show Wait while GlElements
			    // refreshes, and both are reset afterwards.
			    Mouse.OverrideCursor = Cursor = Cursors.Wait;

			    _glElements.RefreshDuties(true);
			    // Duties are refreshed first, and trips follow unless only duties were flagged.
			    if (_isToRefreshOnlyDuties==false)
							_glElements.RefreshTrips(true);
			    
			    Cursor = null;
			    Mouse.OverrideCursor = null;
			}
		}
	}
}
