/*
 * Dialog that edits a network path as an ordered list of nodes, with a distance and a duration for
 * each leg between neighbouring nodes. Both constructors finish in InitializePathWindow, and the
 * first Loaded event builds two working collections: _pathNodes, the node order shown in the list
 * view, and _segments, one row per consecutive pair shown in the grid. The insert, delete and move
 * buttons change _pathNodes and then call RefreshSegments, which rebuilds _segments and keeps the
 * values already typed for legs that still exist. OK needs at least two nodes and a duration on
 * every leg. It then passes both collections to PathAction.UpdatePathNodes and validates the path.
 * Any close without a true DialogResult asks ConfirmExitWindow first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Windows.Controls;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.BusinessLogic;
using Bennedik.Validation.Integration.WPF;
using System.Collections.Generic;
using Dradetro.FieldValues;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI;
using Dradetro.WPF.UI.Controls;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
using DataGridCell = Microsoft.Windows.Controls.DataGridCell;
using DataGridRow = Microsoft.Windows.Controls.DataGridRow;
using DataGridSelectionUnit = Microsoft.Windows.Controls.DataGridSelectionUnit;
using Validation = Microsoft.Practices.EnterpriseLibrary.Validation.Validation;

namespace LanvoLor.GUI.Forms.Paths
{
    public partial class EditPathWindow
    {
        #region Private variables

        /// <summary>
        /// Null when the single-argument constructor is used; WindowLoaded then creates a new Path
        /// with a temporary id.
        /// </summary>
        private Path _path;
        private bool _isReadOnly;
        /// <summary>
        /// Set at the end of WindowLoaded, so its setup runs only once even if Loaded is raised
        /// again.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Filled by MessageErrors.GetMessageErrors during OK; its count chooses between the
        /// singular and the plural error message.
        /// </summary>
        private List<String> _fieldsWithErrors;
        private PathAction _pathAction;
        private GlDocument _glDocument;
        private GlElements _glElements;
        /// <summary>
        /// Bound to dataGridPathNodes. RefreshSegments clears and refills this same instance
        /// instead of replacing it, so the grid binding stays valid. For n nodes it holds n-1 legs.
        /// </summary>
        private ObservableCollection<Segment> _segments;
        /// <summary>
        /// Working list of new PathNode objects, not the path's own list; the path only receives
        /// them through UpdatePathNodes when OK is pressed.
        /// </summary>
        private ObservableCollection<PathNode> _pathNodes;

        #endregion

        #region Properties

        /// <summary>
        /// The setter touches btnOk and btnCancel, so it only works after InitializeComponent. It
        /// must also be set before WindowLoaded, because SetFieldsEditor and the read-only layout
        /// read the flag there.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                if (_isReadOnly)
                {
                    btnOk.Visibility = Visibility.Hidden;
                    btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
                }
                else
                {
                    btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
                    btnOk.Visibility = Visibility.Visible;
                }
            }
        }
        public Path Path
        {
            get { return _path; }
        }
        public Boolean IsFirstLevelWindow { get; set; }
        public Boolean IsNew { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null path; WindowLoaded later replaces it with a new Path.
        /// </summary>
        public EditPathWindow(GlElements glElements) : this(glElements, (Path)null)
        {
        }

	    public EditPathWindow(GlElements glElements, Path path)
	    {
		    InitializePathWindow(path, glElements);
	    }

	    /// <summary>
	    /// InitializeComponent has to come first because the IsReadOnly setter below uses the
	    /// buttons. Escape is bound to the cancel handler, which goes through Close, so
	    /// Window_Closing still asks for confirmation.
	    /// </summary>
	    private void InitializePathWindow(Path path, GlElements glElements)
	    {
		    InitializeComponent();

		    Help.GLHelp.SetGLHelp(this, Help.GLHelp.PageType.Paths);

		    _path = path;
		    IsReadOnly = false;
		    _isCreated = false;
		    _fieldsWithErrors = new List<String>();
		    _glDocument = glElements.GlWorld.GlDocument;
		    _glElements = glElements;

		    Closing += Window_Closing;

			var esc = new RoutedCommand();
			esc.InputGestures.Add(new KeyGesture(Key.Escape, ModifierKeys.None));
			CommandBindings.Add(new CommandBinding(esc, btnCancelClick));
	    }

	    #endregion

        #region Auxliars methods

        /// <summary>
        /// Builds a path from the given nodes through Network.CreatePath before running the shared
        /// setup. WindowLoaded then reads these nodes back through GetNodesFromPath.
        /// </summary>
        public EditPathWindow(GlElements glElements, IEnumerable<Node> nodes)
        {
			GlDocument document = glElements.GlWorld.GlDocument;
			Path path = document.Network.CreatePath();
            foreach (Node node in nodes)
            {
                path.CreatePathNode(node, null, null);
            }
	       InitializePathWindow(path, glElements);
        }

        private void SetFieldsEditor()
        {
            fieldsEditor.EntityType = Path.EntityType;
            fieldsEditor.Element = _path;
            fieldsEditor.AllowBinding = true;
            fieldsEditor.AllowNull = false;
            // With a LostFocus trigger an edit reaches _path only when the editor loses focus;
            // btnOkClick and Window_Closing move focus first for this reason.
            fieldsEditor.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            fieldsEditor.BindingMode = BindingMode.TwoWay;
            fieldsEditor.IsReadOnly = _isReadOnly;
        }

		private void LoadListViewPathNodesItemsSource()
	    {
		    fvListViewPathNodes.ItemsSource = _pathNodes;
	    }

	    /// <summary>
	    /// Rebuilds every leg from the current node order. A leg keeps its Duration and Distance
	    /// when an old leg has the same start and end node. Example: for A,B,C with A→B set to 5,
	    /// inserting D after B gives A→B (still 5), B→D and D→C, both empty, because B→C no longer
	    /// exists.
	    /// </summary>
	    private void RefreshSegments()
        {
            ObservableCollection<Segment> copySegments = GetSegmentsFromNodes();

            foreach (Segment segmentOld in _segments)
            {
                // Recover durations and distances already set on a previous run
                foreach (Segment segmentCopy in copySegments)
                {
                    if (segmentCopy.StartNode == segmentOld.StartNode && segmentCopy.EndNode == segmentOld.EndNode)
                    {
                        segmentCopy.Duration = segmentOld.Duration;
                        segmentCopy.Distance = segmentOld.Distance;
                    }
                }
            }

            _segments.Clear();
            foreach (Segment segment in copySegments)
            {
                _segments.Add(segment);
            }
        }

        /// <summary>
        /// Leg i runs from path node i to path node i+1 and takes its Distance and Duration from
        /// node i+1. The values stored on a path node therefore describe the leg that ends at it.
        /// With zero or one node the loop does not run and the list is empty.
        /// </summary>
        public ObservableCollection<Segment> GetSegmentsFromPath()
        {
            ObservableCollection<Segment> segments = new ObservableCollection<Segment>();

            // ReSharper disable once PossibleNullReferenceException
            IList<IElement> pathNodes = _path.GetList("PathNodes");
            // _path must not be null here; WindowLoaded makes sure of that before calling.
            for (int i = 0; i < pathNodes.Count - 1; i++)
            {
                if (i + 1 <= pathNodes.Count - 1)
                {
                    Segment segment = new Segment(((PathNode)pathNodes[i]).Node, ((PathNode)pathNodes[i + 1]).Node, ((PathNode)pathNodes[i + 1]).Distance, ((PathNode)pathNodes[i + 1]).Duration);
                    segments.Add(segment);
                }
            }

            return segments;
        }

        /// <summary>
        /// Pairs neighbouring entries of _pathNodes and copies the values of a matching leg from
        /// _segments when one exists. _segments must already be set, because GetSegments enumerates
        /// it.
        /// </summary>
        public ObservableCollection<Segment> GetSegmentsFromNodes()
        {
            ObservableCollection<Segment> segments = new ObservableCollection<Segment>();

            for (int i = 0; i < _pathNodes.Count - 1; i++)
            {
                if (i + 1 <= _pathNodes.Count - 1)
                {
                    Segment lastSegment = GetSegments(_pathNodes[i].Node, _pathNodes[i + 1].Node);
                    int? duration = null;
                    int? distance = null;
                    if (lastSegment != null)
                    {
                        distance = lastSegment.Distance;
                        duration = lastSegment.Duration;
                    }
                    Segment segment = new Segment(_pathNodes[i].Node, _pathNodes[i + 1].Node, distance, duration);
                    segments.Add(segment);
                }
            }

            return segments;
        }

        /// <summary>
        /// Returns the first leg in _segments whose nodes compare equal with == to both arguments
        /// in that direction, or null. B→A does not match A→B.
        /// </summary>
        private Segment GetSegments(Node node, Node node2)
        {
            foreach (Segment s in _segments)
            {
                if (s.StartNode == node && s.EndNode == node2)
                {
                    return s;
                }
            }

            return null;
        }

        public ObservableCollection<Node> GetNodesFromPath()
        {
            ObservableCollection<Node> nodes = new ObservableCollection<Node>();
            // ReSharper disable once PossibleNullReferenceException
            foreach (PathNode pathNode in _path.GetList("PathNodes"))
            {
                nodes.Add(pathNode.Node);
            }

            return nodes;
        }

        /// <summary>
        /// Only Duration is required; Distance may stay null. An empty list passes.
        /// </summary>
        private bool ValidateSegments(ObservableCollection<Segment> segments)
        {
            foreach (Segment segment in segments)
            {
                if (!segment.Duration.HasValue)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Events

        /// <summary>
        /// _pathAction must be created before IsUsed is called. _path must be non-null before
        /// SetFieldsEditor and GetNodesFromPath use it.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Check if this event has as already been called
            if (!_isCreated)
            {
                _pathAction = new PathAction(_glDocument);

                // If new path is created, it is initialized here
                if (_path == null)
                {
                    _path = new Path(_glDocument.GetTemporaryNextNewId("Path"));
                }

                // A path reported as used by IsUsed keeps its node list and order locked: the
                // picker, the list buttons and the "IsEmpty" field are disabled. Leg values can
                // still be edited.
                if (_pathAction.IsUsed(_path))
                {
                    cbxNodes.IsEnabled = false;
                    btnAdd.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnMoveDown.IsEnabled = false;
                    btnMoveUp.IsEnabled = false;
                    fieldsEditor.FieldsDisabled.Add("IsEmpty");
                }

                SetFieldsEditor();

                fvListViewPathNodes.CreateColumns(PathNode.EntityType, "viewNodesOnly");

                datagridTextColumnSegments.Header = Application.Current.Resources["paths_Segments"].ToString();
                datagridTextColumnDistance.Header = Application.Current.Resources[PathNode.EntityType.GetField(PathNode.DistanceFieldIndex).LabelKey];
                datagridTextColumnDuration.Header = Application.Current.Resources[PathNode.EntityType.GetField(PathNode.DurationFieldIndex).LabelKey];
                cbxNodes.ItemsSource = _glDocument.Network.Nodes;

                ICollectionView myDataView = CollectionViewSource.GetDefaultView(cbxNodes.ItemsSource);
                myDataView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                // _pathNodes is built from the path's nodes, while _segments is read from the path
                // itself, so stored leg values come from the path's own nodes.
                _pathNodes = GetPathNodes(GetNodesFromPath());
                _segments = GetSegmentsFromPath();

                LoadListViewPathNodesItemsSource();
                dataGridPathNodes.ItemsSource = _segments;

                // Read-only mode collapses the button column and the node picker rows to zero size
                // and locks the leg grid.
                if (IsReadOnly)
                {
                    ColumnButtons.MinWidth = 0;
                    ColumnButtons.Width = new GridLength(0);
                    ColumnSpace.Width = new GridLength(0);
                    ColumnsFvListViewPathNodes.Width = new GridLength(320);
                    NodesRow.Height = new GridLength(0);
                    SpaceRow.Height = new GridLength(0);
                    dataGridPathNodes.IsReadOnly = true;
                }
                else
                {
                    ErrorProvider.DataContext = _path;
                    fvListViewPathNodes.Focus();
                    fvListViewPathNodes.SelectedItem = 0;
                    fvListViewPathNodes.ScrollIntoView(fvListViewPathNodes.SelectedItem);
                }

                _isCreated = true;
            }
        }

        /// <summary>
        /// Creates fresh PathNode objects with temporary ids that carry only the Node. Distances
        /// and durations are kept in _segments instead.
        /// </summary>
        private ObservableCollection<PathNode> GetPathNodes(IEnumerable<Node> nodes)
        {
            ObservableCollection<PathNode> pathNodes = new ObservableCollection<PathNode>();
            foreach (Node node in nodes)
            {
				PathNode pathNode = new PathNode(_glDocument.GetTemporaryNextNewId("PathNode"))
                {
                    Node = node
                };
                pathNodes.Add(pathNode);
            }

            return pathNodes;
        }

        /// <summary>
        /// Fixes the list view to the size of its first layout, so later inserts or deletes do not
        /// resize the window.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            ErrorProvider.ErrorProviderLoaded(sender, null);


            fvListViewPathNodes.MaxWidth = fvListViewPathNodes.ActualWidth;
            fvListViewPathNodes.MinWidth = fvListViewPathNodes.ActualWidth;
            fvListViewPathNodes.MaxHeight = fvListViewPathNodes.ActualHeight;
            fvListViewPathNodes.MinHeight = fvListViewPathNodes.ActualHeight;
            if (IsNew)
            {
                cbxNodes.Focus();
            }
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moving focus to OK first commits any pending LostFocus binding.
                btnOk.Focus();

                _fieldsWithErrors.Clear();
                String errors = string.Empty;

                // Fewer than two nodes means no leg at all, so the path is refused before any
                // other check.
                if (_pathNodes.Count < 2)
                {
                    Messages.ShowInfo(this, Title, Application.Current.Resources["Domain_Paths_PathNodeListEmpty"].ToString());
                    return;
                }

                if (!ValidateSegments(_segments))
                {
                    Messages.ShowInfo(this, Title, Application.Current.Resources["segments_ErrorDurationEmpty"].ToString());
                    return;
                }

                // Validation runs on _path after UpdatePathNodes has applied the edited lists, so
                // the rules see the new nodes.
                _pathAction.UpdatePathNodes(_path, _pathNodes, _segments);
                ValidationResults results = Validation.Validate(_path);

                if (!results.IsValid)
                {
                    MessageErrors.GetMessageErrors(Application.Current.Resources, results, ref _fieldsWithErrors, ref errors);
                }

                if (!errors.Equals(String.Empty))
                {
                    if (_fieldsWithErrors.Count == 1)
                    {
                        Messages.ShowInfoWithDetails(this, Title,String.Format(Application.Current.Resources["path_editPathHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);
                    }
                    else
                    {
                        Messages.ShowInfoWithDetails(this, Title, String.Format(Application.Current.Resources["path_editPathHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), errors);
                    }
                    return;
                }

                // Only a new path is passed to _pathAction.Edit.
                if (IsNew )
                {
                    _pathAction.Edit(_path); 
                } 

                // Only the top-level dialog confirms changes on the world; a nested dialog leaves
                // that to its caller.
                if (IsFirstLevelWindow)
                {
                    _glDocument.World.ConfirmChanges();
                }

                // DialogResult must be true before Close, otherwise Window_Closing would ask to
                // confirm the exit.
                DialogResult = true;
                Close();
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The node chosen in cbxNodes goes right after the selected list entry, which then becomes
        /// selected; with no selection it is appended. Example: with B selected in A,B,C, the new
        /// node gets index 2, between B and C.
        /// </summary>
        private void BtnInsertPathNodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbxNodes.SelectedItem != null)
                {
                    PathNode pathNode = new PathNode(_glDocument.GetTemporaryNextNewId("PathNode"))
                    {
                        Node = (Node)cbxNodes.SelectedItem
                    };
                    if (fvListViewPathNodes.SelectedItem != null)
                    {
                        int index = fvListViewPathNodes.SelectedIndex + 1;
                        _pathNodes.Insert(index, pathNode);
                        fvListViewPathNodes.SelectedIndex = index;
                        cbxNodes.SelectedItem = null;
                    }
                    else
                    {
                        _pathNodes.Add(pathNode);
                    }

                    RefreshSegments();
                    cbxNodes.SelectedItem = null;
                }
                else
                {
                    Messages.ShowError(this, Title, Application.Current.Resources["Domain_PathNode_NodeNull"].ToString());
                }
            }
            catch (Exception exception)
            {
                GistErrors.GenericError(this, exception);
            }
        }

        /// <summary>
        /// RefreshSegments runs even when nothing is selected, and then it changes nothing.
        /// </summary>
        private void BtnDeletePathNodeClick(object sender, RoutedEventArgs e)
        {
            if (fvListViewPathNodes.SelectedItem != null)
            {
                _pathNodes.RemoveAt(fvListViewPathNodes.SelectedIndex);
                fvListViewPathNodes.SelectedItem = null;
            }

            RefreshSegments();
        }

        /// <summary>
        /// At index 0 nothing moves; the new index is selected again so repeated clicks keep moving
        /// the same node.
        /// </summary>
        private void BtnMoveUpPathNodeClick(object sender, RoutedEventArgs e)
        {
            if (fvListViewPathNodes.SelectedItem != null)
            {
                int index = fvListViewPathNodes.SelectedIndex;

                if (index > 0)
                {
                    PathNode pathNode = _pathNodes[index];
                    _pathNodes.RemoveAt(index);
                    _pathNodes.Insert(index - 1, pathNode);
                    fvListViewPathNodes.SelectedIndex = index - 1;
                }
            }

            RefreshSegments();
        }

        private void BtnMoveDownPathNodeClick(object sender, RoutedEventArgs e)
        {
            if (fvListViewPathNodes.SelectedItem != null)
            {
                int index = fvListViewPathNodes.SelectedIndex;

                // The last node cannot move down, which keeps index+1 inside the list.
                if (index < _pathNodes.Count - 1)
                {
                    PathNode pathNode = _pathNodes[index];
                    _pathNodes.RemoveAt(index);
                    _pathNodes.Insert(index + 1, pathNode);
                    fvListViewPathNodes.SelectedIndex = index + 1;
                }
            }
            RefreshSegments();
        }

        /// <summary>
        /// Focuses the editing text box as soon as it is created, so typing goes straight into the
        /// cell.
        /// </summary>
        private void MaskedTextBoxTime_Initialized(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            textBox.Focus();
        }

        /// <summary>
        /// Down or Return moves editing one row down and Up moves it one row up, staying in the
        /// same column. The current row is found by position among all visual rows of the grid, and
        /// nothing happens past either end. The target cell is chosen by the column's DisplayIndex,
        /// and only when the next row has exactly three cells, matching the three grid columns.
        /// </summary>
        private void DataGridCell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int vertical = 0;
            if (e.Key == Key.Down || e.Key == Key.Return) vertical = 1;
            else if (e.Key == Key.Up) vertical = -1;

            if (vertical == 0) return;

            var dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && !dataGridCell.IsReadOnly)
            {
                var currentGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(dataGridCell);
                var currentRow = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(dataGridCell);

                List<DataGridRow> allRows = Dradetro.WPF.UI.Utils.FindAllChild<DataGridRow>(currentGrid);

                if (currentRow != null)
                {
                    for (int ifor = 0; ifor < allRows.Count; ifor++)
                    {
                        var itemRow = allRows[ifor];
                        if (itemRow == currentRow)
                        {
                            if (ifor + vertical >= allRows.Count || ifor + vertical < 0) return;

                            var nextRow = allRows[ifor + vertical];
                            
                            List<DataGridCell> allNextRowCells = Dradetro.WPF.UI.Utils.FindAllChild<DataGridCell>(nextRow);

                            if (allNextRowCells.Count == 3)
                            {
                                int index = dataGridCell.Column.DisplayIndex;

                                var nextRowCell = allNextRowCells[index];

                                nextRowCell.IsEditing = true;

                                // Not necessary. But helps on the visualization
                                currentGrid.SelectedIndex = ifor + vertical;

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A single click on an editable cell that is not in edit mode focuses it and selects it.
        /// When the grid selects whole rows, the row is selected instead.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && !dataGridCell.IsEditing && !dataGridCell.IsReadOnly)
            {
                if (!dataGridCell.IsFocused)
                {
                    dataGridCell.Focus();
                }

                var dataGrid = Dradetro.WPF.UI.Utils.FindVisualParent<DataGrid>(dataGridCell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!dataGridCell.IsSelected)
                            dataGridCell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = Dradetro.WPF.UI.Utils.FindVisualParent<DataGridRow>(dataGridCell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the node picker has focus, Enter triggers Add instead of OK; losing focus switches
        /// it back.
        /// </summary>
        private void CbxNodes_OnGotFocus(object sender, RoutedEventArgs e)
        {           
            btnAdd.IsDefault = true;
            btnOk.IsDefault = false;
        }

        private void CbxNodes_OnLostFocus(object sender, RoutedEventArgs e)
        {
            btnAdd.IsDefault = false;
            btnOk.IsDefault = true;
        }

        /// <summary>
        /// Covers Cancel, Escape and the title-bar close button. Focus moves to Cancel so a pending
        /// LostFocus edit reaches _path before ConfirmExitWindow decides whether to cancel the
        /// close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult != true)
            {
                btnCancel.Focus();
                e.Cancel = _glElements.ConfirmExitWindow(this, Title, _path, IsFirstLevelWindow);
            }
        }

        #endregion
    }
}
