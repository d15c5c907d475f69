/*
 * Shows one network node for viewing or editing, together with its information points. The
 * constructor stores the node, which may be null, and WindowLoaded creates a Node with a temporary
 * id when none was given. WindowLoaded then binds the fields editor two-way to the node and keeps
 * only the information-point tab that fits the read-only mode. Information points are edited on
 * copies in a child dialog and written back only on OK. The OK handler validates through the error
 * provider and passes new nodes to NodeAction.Edit. For first-level windows it also reconciles
 * schedule work blocks when the node's relief-point or depot status changed, then confirms the
 * world's changes. Any close that does not come from OK goes through a discard confirmation that
 * can cancel it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Network;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using System.Text;

namespace LanvoLor.GUI.Forms.Nodes
{
    /// <summary>
    /// Provides logic for EditNodeWindow.xaml.
    /// </summary>
    public partial class EditNodeWindow : Window
    {
        /// <summary>
        /// Pairs a work block with one of its trips, so the OK handler can collect trips to remove
        /// while it iterates and remove them only after the user confirms.
        /// </summary>
        private class WorkBlockTrip {
            public LanvoLor.Domain.Schedule.WorkBlock WorkBlock { get; set; }
            public LanvoLor.Domain.Schedule.Trip Trip { get; set; }
        }


        #region Fields

        private readonly GlElements _glElements;
        private Node _node;
        private bool _isReadOnly;
        /// <summary>
        /// Guards WindowLoaded so its initialization runs only once, even if Loaded is raised
        /// again.
        /// </summary>
        private bool _isCreated;
        /// <summary>
        /// Filled by MessageErrors.GetMessageErrors on each OK and cleared first, so errors from an
        /// earlier attempt do not build up.
        /// </summary>
        private List<string> _fieldsWithErrors;
        /// <summary>
        /// Created in WindowLoaded, so it is null until the window has loaded.
        /// </summary>
        private NodeAction _nodeAction;
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Added to the document's temporary id so that inserts in this window get different ids.
        /// For example, if the document keeps returning 50, the first insert uses 50 and, after one
        /// counted insert, the next uses 51.
        /// </summary>
        private int _internalInformationPointsCounter;

        /// <summary>
        /// Relief-point-or-depot status as it was at load time. It stays false for a node created
        /// in WindowLoaded, and btnOkClick compares it with the node's current flags to detect a
        /// change.
        /// </summary>
        private bool _isReliefPoint;

        private string _startupNodeName;
        private string _startupNodeShortName;

        #endregion

        #region Properties

        /// <summary>
        /// The setter changes the buttons at once: read-only hides OK and relabels Cancel as Close.
        /// The fields editor only reads the flag in SetFieldsEditor during WindowLoaded, so set
        /// this before the window loads.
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

        /// <summary>
        /// Null for the no-node constructor until WindowLoaded creates the node.
        /// </summary>
        public Node Node
        {
            get { return _node; }
        }

        /// <summary>
        /// True when this window was called from other kind of UI element.
        /// Valid only when read/write (not read-only)
        /// </summary>
        public bool IsFirstLevelWindow { get; set; }
        /// <summary>
        /// True when this window is a new node to insert, false when it's already an existing node(in edition)
        /// Always valid. 
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// List of WorkBlocks that should be updated with MergeChangesToUpdate after the insertion of this new node.
        /// This list shouldn't be loaded when IsFirstLevel is false.
        /// </summary>
        public List<LanvoLor.Domain.Schedule.WorkBlock> WorkBlocksToUpdate { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// With no node, WindowLoaded later creates a Node with a temporary id.
        /// </summary>
        public EditNodeWindow(GlElements glElements) : this(glElements, null) { }

        public EditNodeWindow(GlElements glElements, Node node)
        {
            InitializeComponent();
            GLHelp.SetGLHelp(this, GLHelp.PageType.Nodes);

            _glElements = glElements;
            _node = node;

            IsReadOnly = false;
            _isCreated = false;
            _fieldsWithErrors = new List<string>();

            // Read eagerly, so glElements and its GlWorld must not be null when the window is
            // constructed.
            _glDocument = glElements.GlWorld.GlDocument;

            Closing += Window_Closing;

            //Special funcionality of Esc key
            var cancelWithEscKey = new RoutedCommand();
            var keyGestureEsc = new KeyGesture(Key.Escape);
            cancelWithEscKey.InputGestures.Add(keyGestureEsc);
            // Esc runs btnCancelClick, which calls Close, so Esc gets the same discard
            // confirmation in Window_Closing as the Cancel button.
            CommandBindings.Add(new CommandBinding(cancelWithEscKey, btnCancelClick));
        }

        /// <summary>
        /// The document's network creates the node at the given coordinates before the main
        /// constructor runs. _node is therefore non-null, and WindowLoaded captures its
        /// relief/depot flags.
        /// </summary>
        public EditNodeWindow(GlElements glElements, decimal latitude, decimal longitude)
            : this(glElements, glElements.GlWorld.GlDocument.Network.CreateNode(latitude, longitude)) { }

        #endregion


        #region Methods

        /// <summary>
        /// Binds the editor two-way to _node and pushes each field into the node when its control
        /// loses focus. This is why btnOkClick moves focus to OK before validating.
        /// </summary>
        private void SetFieldsEditor()
        {
            fieldsEditorNode.EntityType = Node.EntityType;
            fieldsEditorNode.Element = _node;
            fieldsEditorNode.AllowBinding = true;
            fieldsEditorNode.AllowNull = false;
            fieldsEditorNode.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus;
            fieldsEditorNode.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            fieldsEditorNode.IsReadOnly = _isReadOnly;
        }

        /// <summary>
        /// Works on copies: both the point and the node are copied, and the child dialog edits
        /// those copies. Only when it returns true is the point copy written back into the
        /// original, so Cancel leaves the original point untouched.
        /// </summary>
        private void EditInformationPoint()
        {
            try
            {
                // Rejects both an empty selection and a multiple selection with the same message.
                if (fvListViewInformationPoints.SelectedItem == null || fvListViewInformationPoints.SelectedItems.Count > 1)
                {
                    Messages.ShowError(GetWindow(this), this.Title, Application.Current.Resources["node_SelectOneInformationPoint"].ToString());
                    return;
                }

                InformationPoint informationPoint = (InformationPoint)fvListViewInformationPoints.SelectedItem;

                var informationPointAction = new InformationPointAction(_glDocument);
                InformationPoint informationPointCopy = informationPointAction.Copy(informationPoint);

                var nodeAction = new NodeAction(_glDocument);
                Node node = nodeAction.Copy(_node);

                var window = new EditInformationPointWindow(_glElements, informationPointCopy, node) { Title = Application.Current.Resources["nodes_editInformationPointWindowTitle"].ToString(), Owner = this, IsNew = false, IsFirstLevelWindow = false };
                var w = window.ShowDialog();
                if (w == true)
                {
                    informationPointAction.Copy(informationPointCopy, informationPoint);

                    // Reloads the list, then selects the original instance, because the copy that
                    // was edited is not in the node's collection.
                    LoadListViewInformationPointsItemsSource();

                    fvListViewInformationPoints.SelectElement(informationPoint);
                }
                    
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void LoadListViewInformationPointsItemsSource()
        {
            // Uses the node's own InformationPoints collection as the source, not a snapshot.
            fvListViewInformationPoints.ItemsSource = _node.InformationPoints;
        }

        #endregion

        #region Methods: Events

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _nodeAction = new NodeAction(_glDocument);

                // Only the no-node constructor reaches this branch; the coordinate constructor
                // always supplies a node.
                if (_node == null)
                {
                    int newId = _glDocument.GetTemporaryNextNewId("Node");
                    _node = new Node(newId);
                }
                else
                {
                    // Counts a depot as a relief point for the later status-change checks.
                    _isReliefPoint = _node.IsReliefPoint || _node.IsDepot;
                }

                SetFieldsEditor();

                if (IsReadOnly)
                {
                    // Each mode removes the other mode's tab, so exactly one information-points
                    // tab remains.
                    tabControl.Items.Remove(tabItemInformationPoints);

                    fvListViewInformationPointsReadOnly.CreateColumns(InformationPoint.EntityType, "viewNameForList");
                    fvListViewInformationPointsReadOnly.ItemsSource = _node.InformationPoints;

                    this.Title = Application.Current.Resources["node_viewNodeWindowTitle"].ToString();
                }
                else
                {
                    tabControl.Items.Remove(tabItemInformationPointsReadOnly);

                    // The OK handler reads validation messages from errorProvider, so it must be
                    // bound to the node being edited.
                    errorProvider.DataContext = _node;

                    fvListViewInformationPoints.CreateColumns(InformationPoint.EntityType, "viewNameForList");
                    LoadListViewInformationPointsItemsSource();

                    fvListViewInformationPoints.Focus();
                    fvListViewInformationPoints.SelectedItem = 0;
                    fvListViewInformationPoints.ScrollIntoView(fvListViewInformationPoints.SelectedItem);

                    _startupNodeName = _node != null ? _node.Name : null;
                    _startupNodeShortName = _node != null ? _node.ShortName : null;
                }

                _isCreated = true;
            }
        }

        /// <summary>
        /// Caps the window and tab sizes at their first rendered sizes, then focuses the first
        /// field, starts the error provider and hooks the coordinate editors.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Sets Window size to the max size it has with the elements created
            this.MaxWidth = this.ActualWidth;
            tabControl.MaxHeight = tabControl.ActualHeight;
            tabControl.MaxWidth = tabControl.ActualWidth;

            fieldsEditorNode.SetFirstControlFocused();

            errorProvider.ErrorProviderLoaded(sender, null);

            // Add KeyDown event handler for NodeCoordinates fields
            var editorLatitude = fieldsEditorNode.GetFieldEditor("Latitude");
            var editorLongitude = fieldsEditorNode.GetFieldEditor("Longitude");
            // The handler casts the sender to TextBox, so these editors' child controls are
            // expected to be text boxes.
            editorLatitude.ControlChild.PreviewKeyDown += NodeCoordinatesKeyDown;
            editorLongitude.ControlChild.PreviewKeyDown += NodeCoordinatesKeyDown;
        }

        /// <summary>
        /// When the key is a period, it replaces every period already in the text with a comma and
        /// marks the key handled, so the pressed character itself is not inserted. For example,
        /// "40.5" becomes "40,5".
        /// </summary>
        private void NodeCoordinatesKeyDown(object sender, KeyEventArgs e)
        {
            // Replace decimal point to comma when pressed
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                TextBox textBox = (TextBox)sender;
                textBox.Text = textBox.Text.Replace(".", ",");
                e.Handled = true;
            }
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
		{
            try
            {
                // Moving focus off the field being edited makes its LostFocus binding write the
                // pending text into _node before validation reads it.
                btnOk.Focus();

                _fieldsWithErrors.Clear();

                //In case of VehiclesCapacity empty this if it's necessary to pass it to null
                FieldEditor nodeCapacityEditor = fieldsEditorNode.GetFieldEditor("NodeCapacity");

                // Casts the capacity editor's child to TextBox; empty text explicitly clears
                // VehiclesCapacity on the node.
                if (nodeCapacityEditor != null && string.IsNullOrEmpty(((TextBox)nodeCapacityEditor.ControlChild).Text))
                {
                    _node.VehiclesCapacity = null;
                }

                // A non-empty result means at least one field failed validation. The singular or
                // plural message is chosen from the field count, and the return keeps the window
                // open with nothing saved.
                string messageResult = MessageErrors.GetMessageErrors(Application.Current.Resources, errorProvider, ref _fieldsWithErrors);

                if (!messageResult.Equals(string.Empty))
                {
					if (_fieldsWithErrors.Count == 1)
					{
						Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["node_editNodeHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageResult);
					}
					else
					{
						Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["node_editNodeHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), messageResult);
					}
                    return;
				}

                // Only new nodes are passed to NodeAction.Edit here.
                if (IsNew) _nodeAction.Edit(_node);

                if (IsFirstLevelWindow) 
                {
                    // Rebuilt on every OK, so the caller sees only the work blocks affected by
                    // this confirmation.
                    this.WorkBlocksToUpdate = new List<LanvoLor.Domain.Schedule.WorkBlock>();
                    // The node lost relief-point/depot status. Any trip with a used passing time
                    // at the node marks its work block for update. A trip is marked for removal
                    // only when that passing time equals the block's start time at its start node
                    // or its end time at its end node. Example: a block starts at this node at
                    // 08:00; a trip passing it at 08:00 is removed, while a trip passing it only
                    // at 09:00 just updates the block.
                    if (_isReliefPoint && !_node.IsReliefPoint && !_node.IsDepot)
                    {
                        // Remove trips in schedule that were using this node (it's not reliefPoint/Depot anymore)
                        List<WorkBlockTrip> toRemove = new List<WorkBlockTrip>();
                        List<LanvoLor.Domain.Schedule.WorkBlock> toUpdate = new List<LanvoLor.Domain.Schedule.WorkBlock>();
                        foreach (var wb in _glDocument.Schedule.WorkBlocks) {
                            bool startIsNode = (wb.StartNode != null && wb.StartNode.Id == _node.Id);
                            bool endIsNode = (wb.EndNode != null && wb.EndNode.Id == _node.Id);
                            bool isUpdated = false;
                            foreach (var t in wb.Trips) {
                                foreach (var p in t.PassingTimes) {
                                    if (p.IsUsed && p.Node.Id == _node.Id) {
                                        isUpdated = true;
                                        if (
                                            (startIsNode && p.Time == wb.StartTime) ||
                                            (endIsNode && p.Time == wb.EndTime)
                                           ) {
                                            toRemove.Add(new WorkBlockTrip() { WorkBlock = wb, Trip = t });
                                            // Stops scanning this trip's passing times, so a trip
                                            // is queued for removal at most once.
                                            break;
                                        }

                                    }
                                }
                            }
                            if (isUpdated && !toUpdate.Contains(wb)) {
                                toUpdate.Add(wb);
                            }
                        }

                        // If the user declines, the return happens before UpdateAllPassingTimes,
                        // ConfirmChanges and DialogResult. The window stays open and
                        // WorkBlocksToUpdate stays empty.
                        if (toRemove.Count > 0) {
                            if (Messages.ShowYesNo(this, Application.Current.Resources["node_EditReliefPointRemoveTrip_WindowTitle"].ToString(), Application.Current.Resources["node_EditReliefPointRemoveTrip_WindowMessage"].ToString()))
                            {
                                // Remove trips from WorkBlocks
                                foreach (var r in toRemove) {
                                    var workBlock = r.WorkBlock;
                                    workBlock.RemoveTrip(r.Trip);
                                    if (!WorkBlocksToUpdate.Contains(workBlock))
                                        WorkBlocksToUpdate.Add(workBlock);
                                }
                            }
                            else
                            {
                                // Don't apply any change
                                return;
                            }
                        }

                        // Has to update these WorkBlocks
                        foreach (var w in toUpdate) {
                            if (!WorkBlocksToUpdate.Contains(w))
                                WorkBlocksToUpdate.Add(w);
                        }
                        _nodeAction.UpdateAllPassingTimes(_node);
                    }
                    else if ((!_isReliefPoint && _node.IsReliefPoint) || _node.IsDepot)
                    {
                        // Check if this node is used by some WorkBlock
                        foreach (var wb in _glDocument.Schedule.WorkBlocks) {
                            foreach (var t in wb.Trips) {
                                bool isNodeUsedInWB = false;
                                foreach (var p in t.PassingTimes) {
                                    if (p.IsUsed && p.Node.Id == _node.Id) {
                                        isNodeUsedInWB = true;
                                        break;
                                    }
                                }
                                // Both branches break out of the trip loop, so each work block is
                                // checked only until its first trip that uses the node, and it is
                                // added at most once.
                                if (isNodeUsedInWB) {
                                    if (WorkBlocksToUpdate.Contains(wb)) {
                                        break;
                                    } else {
                                        WorkBlocksToUpdate.Add(wb);
                                        break;
                                    }
                                }
                            }
                        }
                        _nodeAction.UpdateAllPassingTimes(_node);
                    }

                    // Changes are confirmed only by a first-level window.
                    _glDocument.World.ConfirmChanges();
                }

				// Setting DialogResult before Close makes Window_Closing skip the discard
				// confirmation.
				DialogResult = true;

                this.Close();
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
		{
			// When OK closes the window, DialogResult is true, so the discard confirmation is
			// skipped. Any other close, including Esc, focuses Cancel and asks ConfirmExitWindow,
			// which may cancel the close.
			if (DialogResult != true)
			{
				btnCancel.Focus();


                bool hasChanges = false;

                // Name and ShortName edits are not counted as changes for the discard prompt.
                var fieldsToIgnore = new List<string>() { "Name", "ShortName" };
                hasChanges = fieldsEditorNode.IsChanged(fieldsToIgnore);
                	 
				// The close is cancelled when ConfirmExitWindow returns true.
				e.Cancel = _glElements.ConfirmExitWindow(this, this.Title, Node, IsFirstLevelWindow, hasChanges);
			}
		}

		private void btnCancelClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void fvListViewInformationPoints_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Opens the editor only for double-clicks on a row. Header clicks and clicks whose
			// source type name is a rectangle, scroll viewer, scroll chrome or border are ignored.
			if (!fvListViewInformationPoints.IsHeaderClick && e.OriginalSource != null && e.OriginalSource.ToString() != "System.Windows.Shapes.Rectangle" && e.OriginalSource.ToString() != "System.Windows.Controls.ScrollViewer" && e.OriginalSource.ToString() != "Microsoft.Windows.Themes.ScrollChrome" && e.OriginalSource.ToString() != "System.Windows.Controls.Border")
			{
                EditInformationPoint();
			}
		}

		private void BtnInsertInformationPoint_Click(object sender, RoutedEventArgs e)
		{
            try
            {
                // The id is the document's temporary id plus the local counter.
                int newId = _glDocument.GetTemporaryNextNewId("InformationPoint") + _internalInformationPointsCounter;

                var informationPoint = new InformationPoint(newId);
                // The child dialog gets the new point and the live node, not the copies that
                // EditInformationPoint uses.
                var window = new EditInformationPointWindow(_glElements, informationPoint, _node) { Title = Application.Current.Resources["nodes_createInformationPointWindowTitle"].ToString(), Owner = this, IsNew = true, IsFirstLevelWindow = false };
                bool? result = window.ShowDialog();
                // Also refreshes when the dialog was cancelled but the node already has points. It
                // then selects the last point in the node's list and advances the counter in
                // either case.
                if (result == true || _node.GetList("InformationPoints").Count > 0)
                {
                    IList<IElement> list = _node.GetList("InformationPoints");
                    fvListViewInformationPoints.SelectElement(list[list.Count - 1]);
                    LoadListViewInformationPointsItemsSource();
                    _internalInformationPointsCounter++;
                }
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
		}

		private void BtnEditInformationPoint_Click(object sender, RoutedEventArgs e)
		{
            EditInformationPoint();
		}

		/// <summary>
		/// Splits the selection into points in use, which are never deleted, and free points. For
		/// example, with three selected and one in use, the message lists that id with the singular
		/// text and asks whether to delete the other two. If every selected point is in use, only
		/// an error is shown.
		/// </summary>
		private void BtnDeleteInformationPoint_Click(object sender, RoutedEventArgs e)
		{
			if (fvListViewInformationPoints.SelectedItems.Count == 0)
			{
				Messages.ShowError(Window.GetWindow(this) , this.Title, Application.Current.Resources["node_SelectOneInformationPoint"].ToString());
				return;
			}

			try
			{
				var informationPointAction = new InformationPointAction(_glDocument);

                bool result;

                StringBuilder info = new StringBuilder();
                
				List<InformationPoint> informationPoints = new List<InformationPoint>();
				List<InformationPoint> informationPointsInUse = new List<InformationPoint>();

				foreach (InformationPoint informationPointSelected in fvListViewInformationPoints.SelectedItems)
				{
					if (informationPointAction.IsUsed(informationPointSelected))
						informationPointsInUse.Add(informationPointSelected);
					else
						informationPoints.Add(informationPointSelected);
				}

				string message;
				if (informationPointsInUse.Count > 0)
				{
					foreach (InformationPoint informationPointInUse in informationPointsInUse)
					{
                        // Lists each in-use point's id on its own line after a blank line; the
                        // list is inserted into the localized message.
                        info.AppendLine(string.Empty);
                        info.AppendLine(informationPointInUse.Id.ToString());
					}

					message = informationPointsInUse.Count > 1 ? 
                        string.Format(Application.Current.Resources["node_CannotDeleteNodeInformationPoint"].ToString(), info) : 
                        string.Format(Application.Current.Resources["node_ErrorCannotDeleteInformationPoint"].ToString(), info);

                    message += "\n";

					if (informationPoints.Count > 0)
					{
						message += Application.Current.Resources["node_QuestionDeleteOthersInformationPoint"].ToString();
						result = Messages.ShowYesNo(Window.GetWindow(this), this.Title, message);
					}
					else
					{
						Messages.ShowError(Window.GetWindow(this), this.Title, message);
						result = false;
					}
				}
				else
				{
                    // With no point in use, the confirmation wording depends on whether one or
                    // several points are being deleted.
                    info.AppendLine(informationPoints.Count == 1 ? Application.Current.Resources["node_QuestionDeleteInformationPoint"].ToString() : Application.Current.Resources["node_QuestionDeleteInformationPoints"].ToString());

					result = Messages.ShowYesNo(Window.GetWindow(this), this.Title, info.ToString());
				}

				if (result)
				{
					foreach (InformationPoint informationPoint in informationPoints)
					{
						informationPointAction = new InformationPointAction(_glDocument);
						// Points are deleted one at a time. A failed delete throws, so earlier
						// deletions stay done, the list reload below is skipped and the error goes
						// to GistErrors.
						bool deleted = informationPointAction.Delete(informationPoint, _node);
						
						if (!deleted)
						{
							throw new Exception(Application.Current.Resources["node_ErrorCannotDeleteInformationPoint"] + informationPoint.Id.ToString());
						}
					}
				}

				LoadListViewInformationPointsItemsSource();
			}
			catch (Exception ex)
			{
				GistErrors.GenericError(this, ex);
			}
		}

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion

    }
}
