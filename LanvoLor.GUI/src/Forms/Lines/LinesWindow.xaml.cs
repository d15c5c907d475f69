using System;
using System.Linq;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.GeoMap;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.Lines
{
  /// <summary>
  /// Interaction logic for LinesWindow.xaml
  /// </summary>
  public partial class LinesWindow
  {
    private readonly GlElements _glElements;
    private int _cbxItemCustomFilterPosition;
    private ComboBoxItem _cbxItem;
    private Predicate<object> _customFilter;    
    private readonly MultiFilter _filter;
    private bool _isCreated;
    private readonly GlDocument _glDocument;

    /// <summary>
    /// Initializes a new instance of the <see cref="LinesWindow"/> class.
    /// </summary>
    /// <param name="glElements"></param>
    public LinesWindow(GlElements glElements)
    {
      _glElements = glElements;
      InitializeComponent();
      GLHelp.SetGLHelp(this, GLHelp.PageType.Lines);
      _filter = new MultiFilter();
      _isCreated = false;
      _glDocument = glElements.GlWorld.GlDocument;

      fvListView.ItemContainerStyle = (Style)Application.Current.Resources["alternatingListViewItemStyle"];
      fvListView.AlternationCount = 2;

      Closing += Window_Closing;
    }

    /// <summary>
    /// Selects the element.
    /// </summary>
    /// <param name="line">The line.</param>
    private void SelectElement(Line line)
    {
      fvListView.SelectElement(line);
    }

    /// <summary>
    /// Filters the can remove lines.
    /// </summary>
    /// <param name="param">The param.</param>
    /// <returns></returns>
    private bool FilterCanRemoveLines(object param)
    {
      return false;
    }

    /// <summary>
    /// Selects the item.
    /// </summary>
    /// <param name="element"></param>
    private void WinSelectItem(IFieldValues element)
    {
      fvListView.SelectedItems.Add(element);
    }

    /// <summary>
    /// Edits the selected line.
    /// </summary>
    private void EditLines(bool showError)
    {
      try
      {
        // Edit, like Used by, needs exactly one selected line; none or several are refused.
        if ((fvListView.SelectedItem == null) || (fvListView.SelectedItems.Count > 1))
        {
          // A double-click passes false, so clicking empty space or several rows does nothing
          // instead of showing an error box.
          if (showError)
            Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["line_SelectOneLine"].ToString());
          return;
        }
        var l = (Line)fvListView.SelectedItem;
        // The colour is read before the dialog opens, so it can be compared once the dialog has
        // changed the line in place.
        var oldColor = l.Color;
        var editLineWindow = new EditLineWindow(_glElements, l)
        {
          Title = string.Format("{0} - {1}", Application.Current.Resources["line_editLineWindowTitle"], ((Line)fvListView.SelectedItem).Name),
          Owner = this,
          IsNew = false,
          IsFirstLevelWindow = true
        };

        if (editLineWindow.ShowDialog() == true)
        {
          // Only the schedule is updated here; the line object already holds the new colour. The
          // check compares references, so an equal colour held in a new object still counts as a
          // change.
          if (!ReferenceEquals(l.Color, oldColor))
          {
            _glElements.ScheduleContainer.UpdateLineColor(l.Id, l.Color);
          }
          SelectElement(l); //select the line edited
        }
        // Runs even when the dialog was cancelled, so the list is refreshed after every edit
        // attempt.
        LoadListViewItemsSource();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    /// <summary>
    /// Rebinds the list to the network's lines while keeping the user's sort order and filter.
    /// Without the copy-back, a fresh default view would come up unsorted and unfiltered after
    /// every create, edit or delete.
    /// </summary>
    private void LoadListViewItemsSource()
    {
      // Both stay null when nothing is bound yet, as on first load, so the new view keeps its
      // defaults.
      SortDescription[] sortDescriptions = null;
      Predicate<object> filter = null;

      ICollectionView view;
      if (fvListView.ItemsSource != null)
      {
        view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
        sortDescriptions = new SortDescription[view.SortDescriptions.Count];
        view.SortDescriptions.CopyTo(sortDescriptions, 0);
        filter = view.Filter;
      }

      // If the same collection instance is assigned again, GetDefaultView returns the same view,
      // so its descriptions are cleared before the saved copy is re-added.
      fvListView.ItemsSource = _glDocument.Network.Lines;
      view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

      // Sort descriptions are re-added in their saved order, because the first one is the primary
      // sort key.
      if(sortDescriptions!=null)
      {
        view.SortDescriptions.Clear();
        foreach(SortDescription? sortDescription in sortDescriptions){
          view.SortDescriptions.Add(sortDescription.Value);
        }
      }
      if(filter!=null)
      {
        view.Filter = filter;
      }
    }

    /// <summary>
    /// Handles the Loaded event of the Window control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
      // Loaded can fire again when the window is re-shown; the flag keeps columns, handlers and
      // the custom-filter item from being added twice.
      if (!_isCreated)
      {
        fvListView.CreateColumns(Line.EntityType, "viewNameForList");

        LoadListViewItemsSource();

        fvListView.Focus();
        // This sets SelectedItem to the integer 0, not to the first line; it has effect only if
        // the view holds that value.
        fvListView.SelectedItem = 0;
        fvListView.ScrollIntoView(fvListView.SelectedItem);

        ICollectionView cView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
        // Clears any filter left on the shared default view, so the window opens showing all
        // lines, matching the combo's index 0.
        cView.Filter = null;
        cView.CollectionChanged += CollectionViewCollectionChanged;

        _cbxItem = new ComboBoxItem();
        _cbxItem.Content = Application.Current.Resources["customFilter"].ToString();
        // The custom-filter item is appended after the fixed items, so its index is the current
        // item count: 2, with "All lines" and "Removable" in the XAML. CbxViewSelectionChanged
        // hard-codes case 2 for it.
        _cbxItemCustomFilterPosition = cbxView.Items.Count;

        statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
        _isCreated = true;

        // Saved column settings are applied after the columns and items exist; the same "line" key
        // is written back in Window_Closing.
        GLWindowDefinitions.ApplyGLWindowDefinitions("line", this, fvListView);
      }
    }

    private void Window_ContentRendered(object sender, EventArgs e)
    {

    }


    /// <summary>
    /// Handles the CollectionChanged event of the CollectionViewControl control.
    /// This Method was done to handle the CustomFilter Item using the CollectionViewSource 
    /// so, Every time the Item filter is setted or removed, this event will be called.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    private void CollectionViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // A filter whose delegate target is this window came from the combo box. Any other filter is
      // treated as coming from the filter dialog.
      Predicate<object> filterRoutine = ((ListCollectionView)sender).Filter;
      if ((filterRoutine != null) && (filterRoutine.Target != this))
      {
        // The dialog set a filter but the multi-filter is empty, so the view falls back to "All
        // lines" and the custom item is dropped.
        if (_filter.Filters.Count == 0)
        {
          if (cbxView.SelectedIndex != 0)
            cbxView.SelectedIndex = 0;
          cbxView.Items.Remove(_cbxItem);
        }
        else
        {
          _customFilter = filterRoutine;
          // Contains guards against adding the item twice, because this handler is attached again
          // on every Filter click.
          if (!cbxView.Items.Contains(_cbxItem))
            cbxView.Items.Add(_cbxItem);
          if (cbxView.SelectedIndex != _cbxItemCustomFilterPosition)
            cbxView.SelectedIndex = _cbxItemCustomFilterPosition;
        }
        statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
      }
      else
      {
        // The filter was cleared or set by the combo box. Only a null filter forces the selection
        // back to index 0, so "Removable" stays selected.
        if (_filter.Filters.Count == 0)
          cbxView.Items.Remove(_cbxItem);
        if ((filterRoutine == null) && (cbxView.SelectedIndex != 0))
          cbxView.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Handles the SizeChanged event of the gridButtons control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
    private void GridButtonsSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Sums the fixed pixel heights of the button rows: five rows of 30 plus two of 0 give 150.
      // The list row then never becomes shorter than the button column.
      double totalHeight = 0;
      for ( int i = 0; i < gridButtons.RowDefinitions.Count; i++ )
      {
        totalHeight += gridButtons.RowDefinitions[i].Height.Value;
      }
      gridButtons.MinHeight = totalHeight;
      rowFvListView.MinHeight = totalHeight;
    }


    /// <summary>
    /// Handles the SelectionChanged event of the fvListView control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void FVListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
    }

    /// <summary>
    /// Handles the SelectionChanged event of the cbxView control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void CbxViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {

      if (fvListView.ItemsSource != null)
      {
        var collectionView = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);

        // These indices follow the XAML item order, with index 2 being the custom item added at
        // load time. Reordering the items breaks this mapping.
        switch ( cbxView.SelectedIndex )
        {
          case 0:
            collectionView.Filter = null;
            break;
          case 1:
            collectionView.Filter = FilterCanRemoveLines;
            break;
          case 2:
            collectionView.Filter = _customFilter;
            break;
        }
        statusBarItem.Text = Utils.SetStatus(fvListView.Items.Count, fvListView.SelectedItems.Count);
      }

    }



    /// <summary>
    /// Handles the Click event of the btnCreate control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btnCreate_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var dataDialog = new EditLineWindow(_glElements)
        {
          Title = Application.Current.Resources["line_createLineWindowTitle"].ToString(),
          Owner = this,
          IsNew = true,
          IsFirstLevelWindow = true
        };

        bool? result = dataDialog.ShowDialog();
        // The list is reloaded and the last line selected even after a cancel, whenever any line
        // exists. This assumes a new line is appended at the end of the collection.
        if ((result == true) || (_glDocument.Network.GetCount("Lines") > 0))
        {
          var lines = _glDocument.Network.Lines;
          LoadListViewItemsSource();
          SelectElement(lines.ElementAt(lines.Count - 1));
        }
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    /// <summary>
    /// Handles the Click event of the btnEdit control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btnEdit_Click(object sender, RoutedEventArgs e)
    {
      EditLines(true);
    }

    private void fvListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (!fvListView.IsHeaderClick)
        EditLines(false);
    }

    /// <summary>
    /// Handles the Click event of the btnDelete control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new DeleteDialog<LineAction, Line>();
      bool updated = false;
      // Owner must be the MainWindow; any other owner makes this cast throw.
      var filteredLines = ((MainWindow)Owner).GetSelectFilteredLines();
      // One selected line that is also in the main window's filtered set gets the "filtered"
      // confirmation text.
      if ((filteredLines.Count != 0 ) && fvListView.SelectedItems.Count == 1 && filteredLines.Contains((Line)fvListView.SelectedItems[0]))
      {
        if(filteredLines.Contains((Line)fvListView.SelectedItems[0]))
        {
            if ( dialog.Show( this, fvListView, _glDocument, null, Title,
              "Name",
              "line_SelectAnyLine",
              "line_CannotDeleteLine",
              "line_CannotDeleteLines",
              "line_QuestionDeleteOthersLines",
              "line_QuestionDeleteLineFiltered",
              "line_QuestionDeleteLines"
            ) )
        {
          updated = true;  
        }
        }
      }
      else
      if ((filteredLines.Count != 0) && (fvListView.SelectedItems.Count > 1) && fvListView.SelectedItems.Cast<Line>().Any(l => filteredLines.Contains(l)))
      {
        // With several lines selected, the delete dialog is shown at most once, when the first
        // selected line in the filtered set is found. The loop always stops after that.
        foreach(var line in filteredLines )
        {
          if(fvListView.SelectedItems.Contains(line))
          {
            if (!dialog.Show( this, fvListView, _glDocument, null, Title,
              "Name",
              "line_SelectAnyLine",
              "line_CannotDeleteLine",
              "line_CannotDeleteLines",
              "line_QuestionDeleteOthersLines",
              "line_QuestionDeleteLine",
              "line_QuestionDeleteLinesFiltered"
            ) )
            {
              break;
            }
            updated = true;
            break;
          }
        }
      }
      else
        if ( dialog.Show( this, fvListView, _glDocument, null, Title,
          "Name",
          "line_SelectAnyLine",
          "line_CannotDeleteLine",
          "line_CannotDeleteLines",
          "line_QuestionDeleteOthersLines",
          "line_QuestionDeleteLine",
          "line_QuestionDeleteLines"
        ) )
        {
          updated = true;
        }

      if (updated==true)
      {
        LoadListViewItemsSource();
      }
    }

    /// <summary>
    /// Opens the where line is used.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void BtnUsedByClick(object sender, RoutedEventArgs e)
    {
      try
      {
        if ((fvListView.SelectedItem == null) || (fvListView.SelectedItems.Count > 1))
        {
          Messages.ShowError(Window.GetWindow(this), Title, Application.Current.Resources["line_SelectOneLine"].ToString());
          return;
        }

        var lineAction = new LineAction(_glDocument);
        IList elements = lineAction.UsedBy((Line)fvListView.SelectedItem);

        if (elements.Count == 0)
        {
          Messages.ShowInfo(Window.GetWindow(this), Title, Application.Current.Resources["line_NotUsed"].ToString());
        }
        else
        {
          var elementsWindow = new UsedByWindow
                                 {
                                   Title = string.Format(Application.Current.Resources["usedByTitle"].ToString(),
                                                   ((Line)fvListView.SelectedItem).Name.Trim()),
                                   ElementTypeLabel =
                                     string.Format("{0}:",
                                                   Application.Current.Resources["elementTypeName_Trips"]),
                                   DisplayMemberPath = "Name",
                                   Owner = this,
                                   Elements = elements,
                                   Style = Style, 
                                   Icon = Icon
                                 };
          elementsWindow.DoubleClick += UsedByWindowDoubleClick;
          elementsWindow.ShowDialog();
        }
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    /// <summary>
    /// Open the trip to be edited.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="Dradetro.FieldValues.Gui.SelectedElementEventArgs"/> instance containing the event data.</param>
    private void UsedByWindowDoubleClick(object sender, SelectedElementEventArgs e)
    {
      try
      {
        var trip = (Trip)e.Element;
        var tripWindow = new EditTripWindow(_glElements, trip)
        {
          Title = Application.Current.Resources["trip_viewTripWindowTitle"] + ": " + trip.Name,
          IsReadOnly = true,
          Owner = (Window)sender
        };
        tripWindow.ShowDialog();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    /// <summary>
    /// Handles the Click event of the btnFilter control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btnFilter_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The selection is cleared, so items that the filter dialog selects through WinSelectItem
        // are added to an empty selection.
        if (fvListView.SelectedItems.Count > 0)
          fvListView.SelectedItems.Clear();
        var filterWindow = new FVFilterWindow
                             {
                               Owner = this,
                               EntityType = Line.EntityType
                             };
        filterWindow.SelectItem += WinSelectItem;
        ICollectionView view = CollectionViewSource.GetDefaultView(fvListView.ItemsSource);
        // Without this handler, a filter applied in the dialog would not update the combo box or
        // the status bar.
        view.CollectionChanged += CollectionViewCollectionChanged;
        filterWindow.CollectionView = view;
        filterWindow.Filter = _filter;
        filterWindow.Style = Style;
       filterWindow.Icon = Icon;

        filterWindow.Resources.Add("colorSchemeKey", Utils.GetResourceDictionaryByColorScheme());
        filterWindow.ShowDialog();
        fvListView.Focus();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    /// <summary>
    /// Handles the Click event of the btnClose control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      // Close is allowed on a modeless window, where setting DialogResult would throw. This line
      // assumes the window was opened with ShowDialog.
      DialogResult = null;
      Close();
    }

    /// <summary>
    /// Handles the Closing event of the Window control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      GLWindowDefinitions.UpdateGLWindowDefinitions("line", this, fvListView);
    }
  }
}
