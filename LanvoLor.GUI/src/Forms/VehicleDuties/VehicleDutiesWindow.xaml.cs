/*
 * Shows the schedule's vehicle duties in a list view and lets the user create, edit, delete,
 * filter and rename them from one window. WindowLoaded must run first: it builds the columns,
 * fills the list, hooks the view's CollectionChanged and registers the Closing handler. Each
 * change made through a dialog reloads the list with LoadListViewItemsSource, which keeps the
 * current sort and filter, and sets refresh flags. Window_Closing reads those flags once to
 * refresh duties and possibly trips through the shared GlElements. The view combo box and the
 * filter window both set the default collection view's filter, and CollectionViewCollectionChanged
 * keeps the combo box in step with whichever filter is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.FieldValues.Base;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.Domain;
using VehicleDuty = LanvoLor.Domain.Schedule.VehicleDuty;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.VehicleDuties
{
	public partial class VehicleDutiesWindow
	{
		/// <summary>
		/// Combo box entry for a filter set from outside this window; it is added to and removed
		/// from cbxView as such filters appear and vanish.
		/// </summary>
		private ComboBoxItem _cbxItem;
		/// <summary>
		/// Index the custom entry takes when appended; it is captured in WindowLoaded before the
		/// entry is ever added, so it equals the item count at load time.
		/// </summary>
		private int          _cbxItemCustomFilterPosition;
		/// <summary>
		/// Last outside filter seen on the view; CbxViewSelectionChanged puts it back when index 2
		/// is chosen.
		/// </summary>
		private Predicate<object> _customFilter;
		/// <summary>
		/// Shared with the filter window; when its Filters list is empty, the custom combo entry is
		/// dropped.
		/// </summary>
		private readonly MultiFilter _filter;
		/// <summary>
		/// Guards the one-time setup in WindowLoaded, since Loaded can be raised again.
		/// </summary>
		private bool _isCreated;
		private readonly GlDocument _glDocument;
		private readonly GlElements _glElements;
		private readonly bool _isAutoAdjustVehicleDuties;
		private readonly bool _isAutoAdjustDriverDuties;
		private readonly MainWindow _mainWindow;
		/// <summary>
		/// Read only in Window_Closing: when set, duties are refreshed, and trips too unless
		/// _isToRefreshOnlyDuties is true.
		/// </summary>
		private bool _isToRefresh;
		private bool _isToRefreshOnlyDuties;

		/// <summary>
		/// Passed on only to the create dialog in btnCreate_Click; the edit dialog does not receive
		/// it.
		/// </summary>
		public bool AutoAdjust { get; set; }
		
		/// <summary>
		/// Only stores settings and styles the list here; columns and items are set up later in
		/// WindowLoaded.
		/// </summary>
		public VehicleDutiesWindow(GlElements glElements, bool isAutoAdjustVehicleDuties, bool isAutoAdjustDriverDuties, MainWindow mainWindow )
		{
			InitializeComponent();
			GLHelp.SetGLHelp(this, GLHelp.PageType.VehicleDuties);
			_filter = new MultiFilter();
			_isCreated = false;
			_glElements = glElements;
			_isAutoAdjustVehicleDuties = isAutoAdjustVehicleDuties;
			_isAutoAdjustDriverDuties = isAutoAdjustDriverDuties;
			_mainWindow = mainWindow;

			_glDocument = glElements.GlWorld.GlDocument;

			fvListView.ItemContainerStyle = (Style) Application.Current.Resources["alternatingListViewItemStyle"];
			// Two alternation indices let the alternating style give every other row a different
			// look.
			fvListView.AlternationCount = 2;
		}

		private void SelectElement(VehicleDuty vehicleDuty) {
			fvListView.SelectElement(vehicleDuty);
		}

		private bool FilterCanRemoveVehicleDuties(object param)
		{
			return false;
		}

		/// <summary>
		/// Handler for the filter window's SelectItem; items are added to the selection, so several
		/// picks build up a multi-selection, which btnFilter_Click clears before opening.
		/// </summary>
		private void WinSelectItem(Dradetro.FieldValues.IFieldValues element)
		{
			fvListView.SelectedItems.Add(element);
		}

		/// <summary>
		/// showError is false for double-clicks, so a double-click with no selection or several
		/// selected items returns silently instead of showing a message.
		/// </summary>
		public void EditVehicleDuties(bool showError)
		{
			try
			{
				// Make sure an Vehicle Duty is selected and not more...
				if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
				{
					if(showError) Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["vehicleDuty_SelectOneVehicleDuty"].ToString());
					return;
				}

				var vehicleDuty = (VehicleDuty) fvListView.SelectedItem;
				var window = new EditVehicleDutyWindow(_glElements, vehicleDuty, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties)
				             	{
				             		Title = string.Format("{0} - {1}", Application.Current.Resources["vehicleDuty_editVehicleDutyWindowTitle"], vehicleDuty.Name),
				             		Owner = this,
				             		IsNew = false,
				             		ShowTrips = true,
				             		IsFirstLevelWindow = true
				             	};
				
				// Only a true dialog result reloads the list and reselects the edited duty; the
				// validation popup is refreshed only when the main window has the same duty
				// selected, matched by Id.
				if (window.ShowDialog() == true)
				{
					// Reload listview
					LoadListViewItemsSource();
					// Select Vehicle Duty
					SelectElement(vehicleDuty);
					// If validator is the same as selected Vehicle Duty, update it
					if ((_mainWindow.SelectedVehicleDuty != null) && _mainWindow.SelectedVehicleDuty.Id == vehicleDuty.Id)
						DutiesGuiEvents.SetValidationWindowContent(vehicleDuty,_mainWindow._validationPopup);

					// Set flag
					_isToRefresh = true;
					_isToRefreshOnlyDuties = false;
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		/// <summary>
		/// Copies the sort descriptions and filter of the current default view before ItemsSource
		/// is reassigned, then puts them back, so a list sorted by Name with a custom filter keeps
		/// both after a reload. On the first load ItemsSource is null and nothing is restored.
		/// </summary>
		private void LoadListViewItemsSource()
		{
			List<SortDescription> sortDescription = null;
			Predicate<object> filter = null;

			if (fvListView.ItemsSource != null)
			{
				ICollectionView currentView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				// The ToList copy is needed because the same collection yields the same default
				// view, and clearing its SortDescriptions below would otherwise empty the list
				// being copied back.
				sortDescription = currentView.SortDescriptions.ToList();
				filter = currentView.Filter;
			}

			fvListView.ItemsSource = _glDocument.Schedule.VehicleDuties;

			ICollectionView collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
			if (sortDescription != null)
			{
				collectionView.SortDescriptions.Clear();
				foreach (SortDescription sd in sortDescription)
					collectionView.SortDescriptions.Add(sd);
			}
			if (filter != null)
				collectionView.Filter = filter;
		}

		private void WindowLoaded(object sender, RoutedEventArgs e)
		{
			if (!_isCreated)
			{
				fvListView.CreateColumns(VehicleDuty.EntityType, "viewNameForList");
				LoadListViewItemsSource();
				
				fvListView.Focus();
				fvListView.SelectedItem = 0;
				fvListView.ScrollIntoView(fvListView.SelectedItem);

				ICollectionView collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				// The filter is cleared before CollectionChanged is hooked, so the window starts
				// unfiltered and later filter changes reach CollectionViewCollectionChanged.
				collectionView.Filter = null;
				collectionView.CollectionChanged += CollectionViewCollectionChanged;

				// Create Custom filter ComboBox item
				_cbxItem = new ComboBoxItem();
				_cbxItem.Content = Application.Current.Resources["customFilter"].ToString();
				_cbxItemCustomFilterPosition = cbxView.Items.Count;

				// Status text is built from the visible item count and the selected count; it is
				// refreshed the same way after every selection or filter change.
				statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);

				_isCreated = true;

				// Must be here to be on on close event because ContentRendered not run if Window is not show
				Closing += Window_Closing;

				GLWindowDefinitions.ApplyGLWindowDefinitions("vehicleDuty", this, fvListView);
			}
		}

		private void Window_ContentRendered(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// A filter delegate whose Target is not this window came from outside, such as the filter
		/// window. If the shared MultiFilter then holds no filters, the combo box goes back to
		/// index 0 and the custom entry is removed. Otherwise the predicate is stored and the
		/// custom entry is added if needed and selected.
		/// </summary>
		private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Predicate<object> filter = ((CollectionView)sender).Filter;

			if (filter != null && filter.Target != this)
			{
				if (_filter.Filters.Count == 0)
				{
					if (cbxView.SelectedIndex != 0)
						cbxView.SelectedIndex = 0;

					cbxView.Items.Remove (_cbxItem);
				}
				else
				{
					_customFilter = filter;
					if (!cbxView.Items.Contains(_cbxItem))
						cbxView.Items.Add(_cbxItem);

					if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
						cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
				}

				statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
			}
			
			else 
			{
				// The filter is this window's own or null: the custom entry goes once no shared
				// filters remain, and a null filter resets the combo box to its first entry.
				if (_filter.Filters.Count == 0)
					cbxView.Items.Remove(_cbxItem);

				if (filter == null && cbxView.SelectedIndex != 0)
					cbxView.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Adds up the row heights of the button grid and uses the sum as the minimum height of
		/// both the grid and the list row. Height.Value is a pixel size only for absolute rows.
		/// </summary>
		private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
		{
			double minHeight = 0;
			foreach (RowDefinition rd in gridButtons.RowDefinitions)
				minHeight += rd.Height.Value;

			gridButtons.MinHeight = minHeight;
			rowFvListView.MinHeight = minHeight;
		}

		private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
		}

		private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (fvListView.ItemsSource != null)
			{
				ICollectionView collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				// Index 0 shows all duties, 1 applies this window's own predicate, and 2 reapplies
				// the stored outside filter.
				switch (cbxView.SelectedIndex)
				{
					case 0:
						collectionView.Filter = null;
						break;
					case 1:
						collectionView.Filter = FilterCanRemoveVehicleDuties;
						break;
					case 2:
						collectionView.Filter = _customFilter;
						break;
				}

				statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
			}
		}

		private void btnCreate_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var window = new EditVehicleDutyWindow(_glElements, _isAutoAdjustVehicleDuties, _isAutoAdjustDriverDuties)
				             	{
				             		Title = Application.Current.Resources["vehicleDuty_createVehicleDutyWindowTitle"].ToString(),
				             		Owner = this,
				             		AutoAdjust = AutoAdjust,
				             		IsNew = true,
				             		IsFirstLevelWindow = true
				             	};
				
				// The count check must pass before GetLastVehicleDuty is taken as the newly
				// created duty to select.
				if (window.ShowDialog() == true && _glDocument.Schedule.GetCount("VehicleDuties") > 0)
				{
					LoadListViewItemsSource();
					// Select new element
					var vehicleDuty = _glDocument.Schedule.GetLastVehicleDuty();
					SelectElement(vehicleDuty);
					// Set flag
					_isToRefresh = true;
					_isToRefreshOnlyDuties = false;
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			EditVehicleDuties(true);
		}
		
		private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (fvListView.IsHeaderClick == false) EditVehicleDuties(false);
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			// The Id is read before the dialog runs because deletion changes the selection; -1
			// stays when nothing is selected.
			int vehicleDutyId = -1;
			if (fvListView.SelectedItem != null) vehicleDutyId = ((VehicleDuty) fvListView.SelectedItem).Id;

			var deleteDialog = new DeleteDialog<VehicleDutyAction, VehicleDuty>();
			if (deleteDialog.Show(this,
									fvListView,
									_glDocument,
									null,
									Title,
                                    "Name",
                                    "vehicleDuty_SelectAnyVehicleDuty",
									"vehicleDuty_CannotDeleteVehicleDuty",
									"vehicleDuty_CannotDeleteVehicleDuties",
									"vehicleDuty_QuestionDeleteOthersVehicleDuties",
									"vehicleDuty_QuestionDeleteVehicleDuty",
									"vehicleDuty_QuestionDeleteVehicleDuties"))
			{
				// The wait cursor is set on both the mouse override and the window while the list
				// reloads and the validation popup is cleared, and both are reset afterwards.
				Mouse.OverrideCursor = Cursor = Cursors.Wait;
				LoadListViewItemsSource();
				// If validater has the same Vehicle Duty selected in the list, clean it
				if (_mainWindow.SelectedVehicleDuty != null && _mainWindow.SelectedVehicleDuty.Id == vehicleDutyId)
				{
					// The main window must not keep pointing at a duty that has just been deleted,
					// so its selection and popup are cleared when the Ids match.
					_mainWindow.SelectedVehicleDuty = null;
					DutiesGuiEvents.ClearValidationWindowContent(_mainWindow._validationPopup);
				}
				Mouse.OverrideCursor = Cursor = null;

				// Set flag
				_isToRefresh = true;
				_isToRefreshOnlyDuties = false;
			}
		}

		private void BtnUsedByClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Make sure a Vehicle Duty is selected and not more than one...
				if (fvListView.SelectedItem == null || fvListView.SelectedItems.Count > 1)
				{
					Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["vehicleDuty_SelectOneVehicleDuty"].ToString());
					return;
				}
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}
		
		private void btnFilter_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (fvListView.SelectedItems.Count > 0)
					fvListView.SelectedItems.Clear();
				
				// The filter window receives the default view and the shared _filter, so the
				// filters it applies act on this list directly. Hooking CollectionChanged lets the
				// combo box follow those filters.
				var window = new Dradetro.FieldValues.Gui.FVFilterWindow
					                 {
										 Owner = this,
					                     EntityType =  VehicleDuty.EntityType
					                 };
				window.SelectItem += WinSelectItem;

				ICollectionView collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
				collectionView.CollectionChanged += CollectionViewCollectionChanged;
				window.CollectionView = collectionView;
				window.Filter = _filter;
				window.Style = Style;
				window.Icon = Icon;
				window.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());

				window.ShowDialog();

				fvListView.Focus();
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}
		
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = null;
			Close();
		}

		/// <summary>
		/// Saves the window and list layout under the same key used in WindowLoaded, then does any
		/// pending refresh under a wait cursor.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			GLWindowDefinitions.UpdateGLWindowDefinitions("vehicleDuty", this, fvListView);

			if (_isToRefresh) {
				Mouse.OverrideCursor = Cursor = Cursors.Wait;
				_glElements.RefreshDuties(true);
				if (!_isToRefreshOnlyDuties) {
					_glElements.RefreshTrips(true);
				}
				Mouse.OverrideCursor = Cursor = null;
			}
		}

		/// <summary>
		/// Renames every duty in the schedule through a rename-all dialog on the Name field; a true
		/// result reloads the list and marks a refresh for closing.
		/// </summary>
		private void btnRenameAll_Click(object sender, RoutedEventArgs e)
		{
			try {
				IEnumerable<VehicleDuty> vehicleDutys = _glDocument.Schedule.VehicleDuties;
				int vehicleDutysCount = _glDocument.Schedule.GetCount("VehicleDuties");
				var frm =
					new Dradetro.FieldValues.Gui.FVRenameAllWindows(vehicleDutys, "Name", vehicleDutysCount)
					{
					Style = (Style) Application.Current.Resources["StyleToolWindow"],
					Icon = (ImageSource) Application.Current.Resources["Image_GISTLightIcon32"],
					Title = Application.Current.Resources["FVRenameAll_WindowTitle"].ToString(),
					Owner = this
				};

				if (frm.ShowDialog() == true) {
					LoadListViewItemsSource();
					_isToRefresh = true;
					_isToRefreshOnlyDuties = _isToRefreshOnlyDuties;
				}
			}
			catch (Exception ex) {
				GistErrors.GenericError(this, ex);
			}
		}
	}
}
