/*
 * Shows the nodes from domainNodes whose Id is not a key of the caller's ordered node-to-height
 * dictionary, and lets the user put the selected ones back. Insert places them just before the
 * calling node's key, while Add appends them at the end, and each new entry gets the same length
 * value. Both write into the caller's own dictionary instance, and a true dialog result tells the
 * caller it changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain.Network;
using LanvoLor.GUI.Help;

namespace LanvoLor.GUI.Forms.Nodes {
    /// <summary>
    /// Interaction logic for ShowHiddenNodesWindow.xaml
    /// </summary>
    public partial class ShowHiddenNodesWindow : Window {
        private List<Node> _hiddenNodes = null;
        private double _length = 0;
        private bool _isCreated = false;
        private System.Collections.Specialized.OrderedDictionary _nodesHeights = null;
        private int _callingNodeId = 0;

        #region Constructor
        public ShowHiddenNodesWindow(int callingNodeId, IEnumerable<Node> domainNodes, System.Collections.Specialized.OrderedDictionary nodesHeights, double length) {
            InitializeComponent();

            GLHelp.SetGLHelp(this, GLHelp.PageType.Nodes);

            this._hiddenNodes = new List<Node>();
            this._length = length;
            this._nodesHeights = nodesHeights;
            this._callingNodeId = callingNodeId;

            // A negative calling node id means there is no node to insert next to, so only
            // appending is offered.
            if (_callingNodeId < 0)
                btnInsert.IsEnabled = false;
            foreach (Node n in domainNodes) {
                if (!nodesHeights.Contains(n.Id))
                    _hiddenNodes.Add(n);
            }
        }
        #endregion

        #region Events
        #region Window
        private void WindowLoaded(object sender, RoutedEventArgs e) {
            // Loaded can fire more than once, and the flag keeps the columns and item source from
            // being set up again.
            if (!_isCreated) {
                fvListViewHiddenNodes.CreateColumns(Node.EntityType);
                fvListViewHiddenNodes.ItemsSource = this._hiddenNodes;
                fvListViewHiddenNodes.Focus();
                fvListViewHiddenNodes.SelectedItem = -1;

                _isCreated = true;
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e) {
        }
        #endregion

        #region Buttons
        #region Insert
        private void btnInsertClick(object sender, RoutedEventArgs e) {
            try {
                this.btnInsert.Focus();
                
                // Finds the position of the calling node's key, then inserts the selected nodes
                // there in selection order. For example, keys [5, 8, 12] with calling node 8 give
                // index 1, and selecting 20 and 21 yields [5, 20, 21, 8, 12]. If the id is absent,
                // index ends at Count and the nodes are appended. The keys must be ints, or the
                // cast in the loop throws.
                int index = 0;
                foreach (int id in _nodesHeights.Keys) {
                    if (id == this._callingNodeId)
                        break;
                    index++;
                }
                foreach (Node n in fvListViewHiddenNodes.SelectedItems) {
                    // A duplicate key makes Insert throw. The catch reports it and the window
                    // stays open, and entries inserted before the failure are kept.
                    _nodesHeights.Insert(index++, n.Id, this._length);
                }

                this.DialogResult = true;
                Close();
            }
            catch (Exception ex) {
                GistErrors.GenericError(this, ex);
            }
        }
        #endregion

        #region Add
        private void btnAddClick(object sender, RoutedEventArgs e) {
            try {
                this.btnAdd.Focus();

                foreach (Node n in fvListViewHiddenNodes.SelectedItems) {
                    // Appends after the last key. A duplicate id throws the same way as Insert
                    // does.
                    _nodesHeights.Add(n.Id, this._length);
                }

                this.DialogResult = true;
                Close();
            }
            catch (Exception ex) {
                GistErrors.GenericError(this, ex);
            }
        }
        #endregion

        #region Cancel
        private void btnCancelClick(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            Close();
        }
        #endregion
        #endregion
        #endregion
    }
}
