namespace Dradetro.FieldValues.Gui {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;
  using System.Windows.Media;
  using System.Windows.Input;
  using Dradetro.WPF.UI.Converters;

  using Dradetro.FieldValues.Base;
  using Dradetro.FieldValues.Gui.Converters;
  using Dradetro.FieldValues.Helpers;

  /// <summary>
  /// Displays items in a tabular data format.
  /// This class will generates the columns and view binding based on the parameters provided.
  /// </summary>
  public class FVListView : ListView {
    private const double MinWidth = 10;
    private EntityType _entityType;
    private string _inputText;
    private bool _isHeaderClick;
    private bool _isList;
    private bool _isResized;
    private ListSortDirection _lastDirection;
    private SortableGridViewColumn _lastSortedOnColumn;
    private long _lastTextInputTime;
    private string _sortBy;
    private IComparer _customSort;

    static FVListView() {
      ColumnHeaderSortedAscendingTemplateProperty = DependencyProperty.Register("ColumnHeaderSortedAscendingTemplate", typeof(string), typeof(FVListView), new UIPropertyMetadata(""));
      ColumnHeaderSortedDescendingTemplateProperty = DependencyProperty.Register("ColumnHeaderSortedDescendingTemplate", typeof(string), typeof(FVListView), new UIPropertyMetadata(""));
      ColumnHeaderNotSortedTemplateProperty = DependencyProperty.Register("ColumnHeaderNotSortedTemplate", typeof(string), typeof(FVListView), new UIPropertyMetadata(""));

      DefaultStyleKeyProperty.OverrideMetadata(typeof(FVListView), new FrameworkPropertyMetadata(typeof(FVListView)));
    }

    /// <summary>
    /// Initializes a new instance of the FVListView class.
    /// </summary>
    public FVListView() {
      _lastSortedOnColumn = null;
      _lastDirection = ListSortDirection.Ascending;
      _isList = false;
      Loaded += FVListViewLoaded;
      PreviewMouseDoubleClick += FVListViewPreviewMouseDoubleClick;

      // Two alternation indexes let the styles shade every other row.
      AlternationCount = 2;
    }

    /// <summary>
    /// The template to use when the given column is sorted ascending.
    /// Used to specify the IsSortedAscending and IsSortedDescending triggers.
    /// </summary>
    public static readonly DependencyProperty ColumnHeaderSortedAscendingTemplateProperty;

    /// <summary>
    /// The template to use when the given column is sorted descending.
    /// Used to specify the IsSortedAscending and IsSortedDescending triggers.
    /// </summary>
    public static readonly DependencyProperty ColumnHeaderSortedDescendingTemplateProperty;

    /// <summary>
    /// The state to use when the given column is not sorted.
    /// Used to specify the IsSortedAscending and IsSortedDescending triggers.
    /// </summary>
    public static readonly DependencyProperty ColumnHeaderNotSortedTemplateProperty;

    /// <summary>
    /// Gets  Not Sorted Template
    /// </summary>
    public string ColumnHeaderNotSortedTemplate {
      get {
        return (string)GetValue(ColumnHeaderNotSortedTemplateProperty);
      }

      set {
        SetValue(ColumnHeaderNotSortedTemplateProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the Ascending Template.
    /// </summary>
    public string ColumnHeaderSortedAscendingTemplate {
      get {
        return (string)GetValue(ColumnHeaderSortedAscendingTemplateProperty);
      }

      set {
        SetValue(ColumnHeaderSortedAscendingTemplateProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the Descending Template.
    /// </summary>
    public string ColumnHeaderSortedDescendingTemplate {
      get {
        return (string)GetValue(ColumnHeaderSortedDescendingTemplateProperty);
      }

      set {
        SetValue(ColumnHeaderSortedDescendingTemplateProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the CustomSorting property
    /// </summary>
    public IComparer CustomSort {
      get {
        return _customSort;
      }

      set {
        _customSort = value;
      }
    }

        /// <summary>
        /// Gets or sets Direction
        /// </summary>
        public ListSortDirection Direction {
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the Entity.
    /// </summary>
    public EntityType EntityType {
      get {
        return _entityType;
      }

      set {
        _entityType = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the header has been clicked;
    /// </summary>
    public bool IsHeaderClick {
      // Reading this property clears the flag, so each header click can be observed only once; a
      // second read returns false.
      get {
        bool isHeaderClick = _isHeaderClick;
        _isHeaderClick = false;
        return isHeaderClick;
      }
      set {
        _isHeaderClick = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the data has been initialized by a list, and will thus not be sortable.
    /// </summary>
    public bool IsList {
      get {
        return _isList;
      }

      set {
        _isList = value;
      }
    }

    /// <summary>
    /// Gets or sets Sorting Information for FVListView
    /// </summary>
    public string SortBy {
      get {
        return _sortBy;
      }

      set {
        _sortBy = value;

        ListSortDirection direction = ListSortDirection.Ascending;

        // Setting SortBy before ItemsSource is assigned only stores the name, and no sort is
        // applied.
        ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
        if (view != null) {
          view.SortDescriptions.Clear();
          view.GroupDescriptions.Clear();
          SortDescription sortInfo = new SortDescription(_sortBy, direction);
          // The lookup casts every column to SortableGridViewColumn and needs View to be a
          // GridView.
          _lastSortedOnColumn = GetSortableGridViewColumn(_sortBy);
          _lastDirection = direction;

          view.SortDescriptions.Add(sortInfo);
        }
      }
    }

    /// <summary>
    /// Event Invoked when GridViewColumn Header was clicked
    /// </summary>
    public event RoutedEventHandler OnGridViewColumnHeaderClickedHandlerEventDelegate;

    /// <summary>
    /// Adds an element to Items
    /// </summary>
    /// <param name="element"></param>
    public void AddElement(IFieldValues element) {
      Items.Add(element);
    }

    /// <summary>
    /// Sets the Items and generates all Columns.
    /// </summary>
    /// <param name="viewNames">Content of elements</param>
    public void CreateColumns(IEnumerable viewNames) {
      if (EntityType == null) {
        throw new Exception("FVListView is not correctly defined. Entity is missed.");
      }

      var view = new GridView() { ColumnHeaderContainerStyle = GetStyleForGridView(), AllowsColumnReorder = true };
      var field_views = Utils.GetViewFields(EntityType, viewNames);
      IField field;

      // Columns are added in the order of viewNames, not in the order of the dictionary returned
      // by GetViewFields.
      foreach (string element in viewNames) {
        field_views.TryGetValue(element, out field);

        // Unknown names are skipped, and so are collection references, since a collection has no
        // single cell value.
        if (field != null && (!field.FieldType.IsReference || !((IReference)field.FieldType).IsCollection)) {
          view.Columns.Add(CreateColumn(field));
        }
      }

      View = view;
    }

    /// <summary>
    /// Sets the Items and generates all Columns.
    /// </summary>
    /// <param name="viewName">Content of elements</param>
    public void CreateColumns(string viewName) {
      CreateColumns(EntityType.GetView(viewName));
    }

    /// <summary>
    /// Sets the entity type, builds the columns from default view and sets Items as binding
    /// </summary>
    /// <param name="entityType">Entity for the list</param>
    public void CreateColumns(EntityType entityType) {
      _entityType = entityType;

      CreateColumns("default");
    }

    /// <summary>
    /// Sets the entity type, builds the columns from the provided view name and sets the Items as binding
    /// </summary>
    /// <param name="entityType">Entity for the list</param>
    /// <param name="viewName">View for the list</param>
    public void CreateColumns(EntityType entityType, string viewName) {
      _entityType = entityType;
      CreateColumns(viewName);
    }

    /// <summary>
    /// Sets the entity type, builds the columns from the provided view names and sets Items as binding
    /// </summary>
    /// <param name="entityType">Entity for the list</param>
    /// <param name="viewNames">Views for columns</param>
    public void CreateColumns(EntityType entityType, IEnumerable viewNames) {
      _entityType = entityType;
      CreateColumns(viewNames);

    }

    /// <summary>
    /// Sets the entity type, builds the columns from the view and sets the Items as binding
    /// </summary>
    /// <param name="entityType"></param>
    /// <param name="bindingElements"></param>
    public void CreateColumns(EntityType entityType, Binding bindingElements) {
      _entityType = entityType;

      SetBinding(ItemsControl.ItemsSourceProperty, bindingElements);
    }

    /// <summary>
    /// Gets Style For ListView Control
    /// </summary>
    public Style GetStyleForGridView() {
      Style style = new Style(typeof(GridViewColumnHeader));

      style.Setters.Add(new Setter(Control.ForegroundProperty, Application.Current.Resources["GridViewColumnHeaderForegroundBrush"]));
      style.Setters.Add(new Setter(Control.BackgroundProperty, Application.Current.Resources["LightBrush"]));
      style.Setters.Add(new Setter(Control.BorderBrushProperty, Application.Current.Resources["LightBrush"]));
      style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(1)));
      style.Setters.Add(new Setter(MarginProperty, new Thickness(0)));

      return style;
    }

    /// <summary>
    /// Gets Style For Each Header
    /// </summary>
    /// <param name="field"></param>
    public Style GetStyleForGridViewHeader(IField field) {
      Style style = new Style(typeof(GridViewColumnHeader));

      style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, GetHeaderAlignmentByFieldType(field.FieldType)));
      style.Setters.Add(new Setter(Control.ForegroundProperty, Application.Current.Resources["GridViewColumnHeaderForegroundBrush"]));
      style.Setters.Add(new Setter(Control.BackgroundProperty, Application.Current.Resources["LightBrush"]));
      style.Setters.Add(new Setter(Control.BorderBrushProperty, Application.Current.Resources["SolidBorderBrush"]));
      style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(1)));
      style.Setters.Add(new Setter(MarginProperty, new Thickness(0)));

      return style;
    }

    /// <summary>
    /// Moves the element to newIndex from lastindex
    /// </summary>
    /// <param name="lastindex"></param>
    /// <param name="newIndex"></param>
    public void MoveElement(int lastindex, int newIndex) {
      // newIndex is taken after the removal, so moving downward lands one slot earlier than it
      // would in the original list.
      IFieldValues item = (IFieldValues)Items[lastindex];
      Items.RemoveAt(lastindex);
      Items.Insert(newIndex, item);
    }

    /// <summary>
    /// Removes the element from the ItemSource collection.
    /// </summary>
    /// <param name="element">the object to be removed</param>
    public void RemoveElement(IFieldValues element) {
      Items.Remove(element);
    }

    /// <summary>
    /// Handles the resizing of the columns, so it fits the window
    /// </summary>
    public void ResizeColumns() {
      // Columns are fitted once per control; after that, user resizing is left alone.
      if (_isResized) {
        return;
      }

      double total;
      GridView table;
      double extraSpace;

      // Test if resizing is done, it is done in each window opening, so this prevents resizing in every different situation.
      if (RenderSize.Width != 0) {
        total = 0;

        table = View as GridView;
        if (table == null) return;
        {
          foreach (GridViewColumn column in table.Columns) {
            total += column.ActualWidth;
          }

          // The 6 units and the vertical scrollbar width are kept free so the widened columns do
          // not force a horizontal scrollbar. Example: render width 800, columns totalling 600 and
          // a 17-wide scrollbar give extraSpace = 800 - 600 - 6 - 17 = 177.
          extraSpace = RenderSize.Width - total - 6 - SystemParameters.VerticalScrollBarWidth;
          // Space is shared out only when the control is at least three quarters as wide as the
          // columns. Each column gets a share in proportion to its width: a 200-wide column out of
          // 600 gets 177 / 3 = 59, ending at 259. When extraSpace is negative, the columns shrink
          // in the same proportion.
          if (RenderSize.Width / total > 0.75) {
            foreach (GridViewColumn column in table.Columns) {
              column.Width = column.ActualWidth + (column.ActualWidth / total * extraSpace);
            }
          }

          // Set only after a pass with a non-zero render width, so an earlier call made before
          // layout does not stop the real resize.
          _isResized = true;
        }
      }
    }

    /// <summary>
    /// Selects an element, and scroll to the selected position IF it is shown
    /// </summary>
    /// <param name="element"></param>
    public void SelectElement(object element) {
      switch (SelectionMode) {
        case SelectionMode.Multiple:
        case SelectionMode.Extended:
          this.SelectedItems.Clear();
          this.SelectedItems.Add(element);
          break;
        case SelectionMode.Single:
          this.SelectedItem = element;
          break;
      }

      this.ScrollIntoView(element);
      this.Focus();
    }

    /// <summary>
    /// Method is triggered when the items have been initialized and added to the object
    /// </summary>
    /// <param name="e">Information about what happened</param>
    protected override void OnInitialized(EventArgs e) {
      AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
      PreviewMouseDoubleClick += new MouseButtonEventHandler(GridViewColumnHeaderClickedHandler);

      // Runs only for a View declared before initialization, such as in XAML, that has a column
      // marked IsDefaultSortColumn; the first such column sorts ascending and the first row is
      // selected.
      if (View is GridView) {
        SortableGridViewColumn temp = null;
        foreach (GridViewColumn gridViewColumn in ((GridView)View).Columns) {
          temp = gridViewColumn as SortableGridViewColumn;
          if (temp != null) {
            if (temp.IsDefaultSortColumn) {
              break;
            }
            // Clears the candidate so a column that is not the default cannot be left in temp when
            // the loop ends.
            temp = null;
          }
        }
        if (temp != null) {
          _lastSortedOnColumn = temp;

          Sorting(temp.SortPropertyName, ListSortDirection.Ascending);
          if (!string.IsNullOrEmpty(ColumnHeaderSortedAscendingTemplate)) {
            temp.HeaderTemplate = TryFindResource(ColumnHeaderSortedAscendingTemplate) as DataTemplate;
          }
          SelectedIndex = 0;
        }
      }

      base.OnInitialized(e);
    }

    /// <summary>
    /// Recreates the functionality of clicking a row, when Space is pressed
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e) {
      base.OnKeyDown(e);
      // Space is passed to the type-ahead search here because TextInput is not relied on to
      // deliver it; the base key handling still runs first.
      if (e.Key == Key.Space) {
        MyTextInput(" ");
      }
    }

    /// <summary>
    /// Resets the text input timer
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyUp(KeyEventArgs e) {
      base.OnKeyUp(e);

      // Stamps every key release in milliseconds. MyTextInput measures the gap between keystrokes
      // from this value.
      _lastTextInputTime = DateTime.Now.Ticks / 10000;
    }

    /// <summary>
    /// Moves to next match in the list for the keyboard event
    /// </summary>
    /// <param name="e"></param>
    protected override void OnTextInput(TextCompositionEventArgs e) {
      MyTextInput(e.Text);
      // Marks the event handled so the base ListView's own text search does not move the selection
      // as well.
      e.Handled = true;
    }

    /// <summary>
    /// Create the GridViewColumn for IField
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    private SortableGridViewColumn CreateColumn(IField field) {
      SortableGridViewColumn column = new SortableGridViewColumn(field);
      Binding binding = new Binding(field.Binding);
      bool sort = false;

      // Associates a field with a converter and parameter if found
      // Otherwise there is created a standard column
      FieldTypeManager ftchanger = FieldTypesManager.GetFieldTypeManager(field);
      // The type-specific converters below replace the manager's converter but keep its
      // ConverterParameter. Fields without a manager keep a plain binding with no converter and no
      // validation.
      if (ftchanger != null) {
        binding.Converter = ftchanger.Converter;
        binding.ConverterParameter = ftchanger.ConverterParameter;

        switch (field.FieldType.Name) {
          case "double?":
            binding.Converter = new DoubleNullableConverter();
            break;

          case "double":
            binding.Converter = new DoubleConverter(((FTDouble)field.FieldType).MaxDoublePlaces);
            break;

          case "decimal?":
            binding.Converter = new DecimalNullableConverter();
            break;

          case "decimal":
            binding.Converter = new DecimalConverter(((FTDecimal)field.FieldType).MaxDecimalPlaces);
            break;

          case "dateTime":
            binding.Converter = new Dradetro.WPF.UI.Converters.DateTimeConverter();
            break;

          case "intTime":
            binding.Converter = new FVListViewIntTimeConverter();
            break;

          case "color":
            binding.Converter = new Dradetro.WPF.UI.Converters.ColorConverter();
            // Columns whose sort flag is set get no SortPropertyName, so clicking their headers
            // does nothing.
            sort = true;
            break;

          case "solidColorBrush":
            binding.Converter = new SolidColorBrushConvert();
            sort = true;
            break;

          case "string":
            if (field.FieldType is FTString && ((FTString)field.FieldType).IsMultiLine) {
              binding.Converter = new StringNewLineConverter();
            }

            break;
        }

        // Runs after the type-name switch, so for enum types this converter always wins.
        if (field.FieldType.IsEnum) {
          binding.Converter = new Dradetro.FieldValues.Gui.Converters.EnumConverter((IEnum)field.FieldType, Application.Current.Resources);
        }

        binding.ValidatesOnDataErrors = true;
        binding.ValidatesOnExceptions = true;
      }

      column.HeaderContainerStyle = GetStyleForGridViewHeader(field);
      column.Header = ResourcesManager.GetLabel(Application.Current.Resources, field);
      column.Width = GetWidthByFieldType(field.FieldType);
      if (!sort) {
        column.SortPropertyName = field.Binding;
      }

      column.IsDefaultSortColumn = false;

      column.CellTemplate = GetDataTemplate(field, binding, column);
      return column;
    }

    /// <summary>
    /// EventHandler triggered after the object is loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FVListViewLoaded(object sender, RoutedEventArgs e) {
      ResizeColumns();

      // The final argument true makes the handler run even for drag events the header already
      // marked as handled.
      AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(ThumbDragDelta), true);
    }

    /// <summary>
    /// EventHandler triggered after mouse is double clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FVListViewPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
      // The visual source is matched by its type name. These parts of the scrollbar and the chrome
      // are treated like a header click, so double-clicks on them are not taken as row activation.
      if (e.OriginalSource.ToString() == "System.Windows.Shapes.Rectangle" || e.OriginalSource.ToString() == "System.Windows.Controls.ScrollViewer" || e.OriginalSource.ToString() == "Microsoft.Windows.Themes.ScrollChrome" || e.OriginalSource.ToString() == "System.Windows.Controls.Border" || e.OriginalSource.ToString() == "System.Windows.Controls.Grid") {
        IsHeaderClick = true;
      }

      DependencyObject originalSource = e.OriginalSource as DependencyObject;
      if (originalSource != null) {
        // Walks up from the clicked element; reaching a ListViewItem before this control marks the
        // double-click as a row click.
        for (DependencyObject obj = originalSource; obj != null && obj != this; obj = VisualTreeHelper.GetParent(obj)) {
          if (obj is ListViewItem) {
            IsHeaderClick = false;
            return;
          }

          IsHeaderClick = true;
        }
      }
    }

    /// <summary>
    /// Gets binding of brush
    /// </summary>
    /// <param name="field"></param>
    /// <param name="parameter"></param>
    private static Binding GetBrushBinding(IField field, string parameter) {
      Binding backgroundBinding = new Binding(field.Name) {
        Mode = BindingMode.TwoWay,
        Converter = new SolidColorBrushConvert(),
        ConverterParameter = parameter
      };

      return backgroundBinding;
    }

    /// <summary>
    /// Gets name of brush
    /// </summary>
    /// <param name="field"></param>
    private static Binding GetBrushNameBinding(IField field) {
      Binding binding = new Binding(field.Name) {
        Mode = BindingMode.TwoWay,
        Converter = new BrushNameConverter()
      };

      return binding;
    }

    /// <summary>
    /// Gets binding of color
    /// </summary>
    /// <param name="field"></param>
    /// <param name="parameter"></param>
    private Binding GetColorBinding(IField field, string parameter) {
      Binding backgroundBinding = new Binding(field.Name) {
        Mode = BindingMode.TwoWay,
        Converter = new SolidColorBrushConvert(),
        ConverterParameter = parameter
      };

      return backgroundBinding;
    }

    /// <summary>
    /// Gets template for IField
    /// </summary>
    /// <param name="field"></param>
    /// <param name="binding"></param>
    /// <param name="column"></param>
    private DataTemplate GetDataTemplate(IField field, BindingBase binding, GridViewColumn column) {
      var dataTemplate = new DataTemplate();

      // Create template
      var factory = new FrameworkElementFactory(typeof(TextBlock));
      factory.SetBinding(TextBlock.TextProperty, binding);
      factory.SetValue(TextBlock.TextAlignmentProperty, GetTextAlignmentByFieldType(field.FieldType));

      // The two-way binding ties the cell width to the column width, so the text stays aligned
      // with the column while it is resized.
      Binding widthBinding = new Binding() {
        Source = column,
        Path = new PropertyPath("Width"),
        Mode = BindingMode.TwoWay,
        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
      };
      factory.SetBinding(TextBlock.WidthProperty, widthBinding);
      factory.SetValue(TextBlock.PaddingProperty, new Thickness(0, 0, 15, 0));

      bool setTooltip = false;
      if (field.FieldType.Name == "color") {
        factory.SetBinding(TextBlock.BackgroundProperty, GetColorBinding(field, "BackColor"));
        factory.SetBinding(TextBlock.ForegroundProperty, GetColorBinding(field, "ForeColor"));
        factory.SetValue(TextBlock.PaddingProperty, new Thickness(0, 0, MinWidth, 0));
        setTooltip = true;
      }

      if (field.FieldType.Name == "solidColorBrush") {
        factory.SetBinding(TextBlock.BackgroundProperty, GetBrushBinding(field, "BackColor"));
        factory.SetBinding(TextBlock.ForegroundProperty, GetBrushBinding(field, "ForeColor"));
        factory.SetBinding(TextBlock.TextProperty, GetBrushNameBinding(field));
        factory.SetValue(TextBlock.PaddingProperty, new Thickness(0, 0, MinWidth, 0));
        setTooltip = true;
      }

      if (!setTooltip) {
        // The tooltip gets the same binding as the cell text; color and brush cells have none
        // because their text does not show the value in readable form.
        factory.SetValue(TextBlock.ToolTipProperty, binding);
      }

      dataTemplate.VisualTree = factory;
      return dataTemplate;
    }

    /// <summary>
    /// Gets header alignment
    /// </summary>
    /// <param name="fieldType"></param>
    private object GetHeaderAlignmentByFieldType(IFieldType fieldType) {
      switch (fieldType.Name) {
        case "string":
          return HorizontalAlignment.Left;
        default:
          return HorizontalAlignment.Center;
      }
    }

    /// <summary>
    /// Gets SortableGridViewColumn by field name
    /// </summary>
    /// <param name="name"></param>
    private SortableGridViewColumn GetSortableGridViewColumn(string name) {
      foreach (SortableGridViewColumn item in ((GridView)View).Columns) {
        if (item.SortPropertyName == name) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets text alignment
    /// </summary>
    /// <param name="fieldType"></param>
    private object GetTextAlignmentByFieldType(IFieldType fieldType) {
      switch (fieldType.Name) {
        case "int":
        case "int?":
        case "double":
        case "double?":
        case "decimal":
        case "decimal?":
        case "float":
          return TextAlignment.Right;
        case "bool":
        case "intTime":
        case "color":
        case "solidColorBrush":
          return TextAlignment.Center;
        default:
          return TextAlignment.Left;
      }
    }

    /// <summary>
    /// EventHandler triggered after column header is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e) {
      GridViewColumnHeader gridViewColumnHeader = e.OriginalSource as GridViewColumnHeader;

      // Clicks on the padding header beyond the last column, and on buttons that are not headers,
      // do not sort.
      if (gridViewColumnHeader != null && gridViewColumnHeader.Role != GridViewColumnHeaderRole.Padding) {
        IsHeaderClick = true;
        SortableGridViewColumn gridColumn = (gridViewColumnHeader.Column as SortableGridViewColumn);
        if (gridColumn != null && !String.IsNullOrEmpty(gridColumn.SortPropertyName)) {
          ListSortDirection direction;
          bool change = false;
          // Column names are compared ignoring case. A different column, or no previous sort,
          // always starts ascending; clicking the same column again flips the direction.
          if (_lastSortedOnColumn == null || String.IsNullOrEmpty(_lastSortedOnColumn.SortPropertyName) || !String.Equals(gridColumn.SortPropertyName, _lastSortedOnColumn.SortPropertyName, StringComparison.InvariantCultureIgnoreCase)) {
            change = true;
            direction = ListSortDirection.Ascending;
          } else {
            direction = _lastDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
          }

          string sortby = gridColumn.SortPropertyName;
          Sorting(sortby, direction, sender, e);

          if (direction == ListSortDirection.Ascending) {
            if (!string.IsNullOrEmpty(ColumnHeaderSortedAscendingTemplate)) {
              gridColumn.HeaderTemplate = TryFindResource(ColumnHeaderSortedAscendingTemplate) as DataTemplate;
            } else {
              gridColumn.HeaderTemplate = null;
            }
          } else {
            if (!string.IsNullOrEmpty(ColumnHeaderSortedDescendingTemplate)) {
              gridColumn.HeaderTemplate = TryFindResource(ColumnHeaderSortedDescendingTemplate) as DataTemplate;
            } else {
              gridColumn.HeaderTemplate = null;
            }
          }

          // The previous column's header is reset only when the sorted column changed; otherwise
          // it is the same column and has just been given its new template.
          if (change && _lastSortedOnColumn != null) {
            if (!string.IsNullOrEmpty(ColumnHeaderNotSortedTemplate)) {
              _lastSortedOnColumn.HeaderTemplate = TryFindResource(ColumnHeaderNotSortedTemplate) as DataTemplate;
            } else {
              _lastSortedOnColumn.HeaderTemplate = null;
            }
          }
          _lastSortedOnColumn = gridColumn;
        }
      } else {
        IsHeaderClick = false;
      }
    }

    /// <summary>
    /// Sets Up search keyups
    /// </summary>
    /// <param name="text"></param>
    private void MyTextInput(string text) {
      GridView view = (GridView)View;
      if (view != null && Items.Count > 0 && view.Columns.Count > 0) {
        var mainColumn = view.Columns[0];
        if (mainColumn is SortableGridViewColumn) {
          string columnBinding = ((SortableGridViewColumn)mainColumn).SortPropertyName;

          // The property is looked up on the first item's type only, so all items are expected to
          // share that type; when the first column has no such property, typing selects nothing.
          PropertyInfo prop = Items[0].GetType().GetProperty(columnBinding);
          // Ticks are 100 ns units, so dividing by 10000 gives milliseconds, which are compared
          // with the 750 ms window below.
          long currentTime = DateTime.Now.Ticks / 10000;

          // Appends to the typed prefix only when the key differs from the current prefix and
          // arrives within 750 ms of the previous one; otherwise the search restarts with this
          // key. Repeating the same single key therefore cycles through matches instead of
          // building a longer prefix.
          if (text.ToUpper() != _inputText && currentTime - _lastTextInputTime < 750 && currentTime - _lastTextInputTime > 0) {
            _inputText = string.Format("{0}{1}", _inputText, text.ToUpper());
          } else {
            _inputText = text.ToUpper();
            _lastTextInputTime = DateTime.Now.Ticks / 10000;
          }
          if (prop != null) {
            bool success = false;

            // With a multi-character prefix the search starts at the current row, so the selection
            // stays put while it still matches; with a single character it starts one row later,
            // so each press moves to the next match. With no selection (-1) both start at row 0.
            int start = (_inputText.Length > 1 && this.SelectedIndex > -1) ? this.SelectedIndex : this.SelectedIndex + 1;
            for (int i = start; i < this.Items.Count; i++) {
              var item = this.Items[i];
              if (Convert.ToString(prop.GetValue(item, null)).ToUpper().StartsWith(_inputText)) {
                this.SelectedItem = item;
                success = true;
                break;
              }
            }

            // Wraps around to the rows before the current selection. When nothing is selected the
            // bound is -1, so this loop does not run.
            if (!success) {
              for (int k = 0; k < this.SelectedIndex; k++) {
                var item = this.Items[k];
                if (Convert.ToString(prop.GetValue(item, null)).ToUpper().StartsWith(_inputText)) {
                  this.SelectedItem = item;
                  success = true;
                  break;
                }
              }
            }

            if (success) {
              ScrollIntoView(this.SelectedItem);
            }
          }
        }
      }
    }

    /// <summary>
    /// Sorts the ItemSource by the requested criteria and direction
    /// </summary>
    /// <param name="sortBy">Name of binded field</param>
    /// <param name="direction">Ascending/Descending</param>
    private void Sorting(string sortBy, ListSortDirection direction) {
      Sorting(sortBy, direction, null, null);
    }

    /// <summary>
    /// Sorts the ItemSource by the requested criteria and direction
    /// </summary>
    /// <param name="sortBy">Name of binded field</param>
    /// <param name="direction">Ascending/Descending</param>
    /// <param name="sender">the sender of the Handler</param>
    /// <param name="e">Inforantion about the handler</param>
    private void Sorting(string sortBy, ListSortDirection direction, object sender, RoutedEventArgs e) {
      // Sorting does nothing while IsList is set.
      if (!_isList) {
        _lastDirection = direction;
        ICollectionView view = null;

        // The view is taken from ItemsSource first, then from DataContext while no rows were
        // added to Items, then from Items, so sorting works whichever way the rows were supplied.
        if (ItemsSource != null) {
          view = CollectionViewSource.GetDefaultView(ItemsSource);
        } else if (DataContext != null && Items.IsEmpty) {
          view = CollectionViewSource.GetDefaultView(DataContext);
        } else if (this.Items != null) {
          view = CollectionViewSource.GetDefaultView(Items);
        }

        if (view != null) {
          view.SortDescriptions.Clear();
          view.GroupDescriptions.Clear();
          _sortBy = sortBy;
          Direction = direction;
          // The header-click event is raised after the old sort is cleared and before the new one
          // is applied, so handlers can still replace CustomSort.
          if (OnGridViewColumnHeaderClickedHandlerEventDelegate != null) {
            OnGridViewColumnHeaderClickedHandlerEventDelegate(sender, e);
          }

          // A custom comparer takes over from the property sort. The cast assumes the default view
          // is a ListCollectionView.
          if (CustomSort == null) {
            SortDescription sortInfo = new SortDescription(sortBy, direction);
            view.SortDescriptions.Add(sortInfo);
          } else {
            ((ListCollectionView)view).CustomSort = CustomSort;
          }

          view.Refresh();
        }
      }
    }

    /// <summary>
    /// Fixes problems with too narrow columns
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void ThumbDragDelta(object sender, DragDeltaEventArgs e) {
      Thumb s = e.OriginalSource as Thumb;
      if (s != null) {
        GridViewColumnHeader h = s.TemplatedParent as GridViewColumnHeader;
        if (h != null) {
          // Stops a header drag from shrinking a column below MinWidth, so the column stays wide
          // enough to grab again.
          if (h.Column.ActualWidth < MinWidth) {
            h.Column.Width = MinWidth;
          }
        }
      }
    }

    /// <summary>
    /// Gets a default width for FVListView column by field type.
    /// </summary>
    /// <param name="fieldType">IFieldType</param>
    internal int GetWidthByFieldType(IFieldType fieldType)
    {
        switch (fieldType.Name)
        {
            case "bool":
                return 70;
            case "date":
                return 100;
            case "int":
            case "int?":
                return 100;
            case "double":
                // Types with more than 5 decimal places get 150 wide instead of 100, to make room
                // for the extra digits.
                if (((FTDouble)fieldType).MaxDoublePlaces <= 5)
                {
                    return 100;
                }
                else
                {
                    return 150;
                }

            case "double?":
                if (((FTDoubleNullable)fieldType).MaxDoublePlaces <= 5)
                {
                    return 100;
                }
                else
                {
                    return 150;
                }

            case "decimal":
                if (((FTDecimal)fieldType).MaxDecimalPlaces <= 5)
                {
                    return 100;
                }
                else
                {
                    return 150;
                }

            case "decimal?":
                if (((FTDecimalNullable)fieldType).MaxDecimalPlaces <= 5)
                {
                    return 100;
                }
                else
                {
                    return 150;
                }
            case "float":
                return 100;
            case "reference":
                return 120;
            case "string":
                if (((FTString)fieldType).IsMultiLine)
                {
                    return 300;
                }
                else
                {
                    return 120;    
                }
            case "intTime":
                return 100;
            case "color":
            case "solidColorBrush":
                return 150;
            default:
                return 100;  
        }
    }
  }
}
