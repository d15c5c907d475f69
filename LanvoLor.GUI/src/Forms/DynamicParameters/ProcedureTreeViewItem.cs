/*
 * Builds a WPF tree of expression nodes from nested object lists. Each string becomes a leaf item,
 * and each non-empty list becomes an item headed by its first string, with the remaining elements
 * added as its children by recursion. Every created item points back to its parent and starts
 * expanded.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    public class ProcedureTreeViewItem: TreeViewItem
    {
        #region Public Properties
        /// <summary>
        /// Get/Set the parent node
        /// </summary>
        public ProcedureTreeViewItem ParentItem { get; set; }

        /// <summary>
        /// Get/Set whether the node is the root 
        /// </summary>
        public bool IsRoot { get; set; }
        #endregion

        #region Methods 

        #region internal Methods

        /// <summary>
        /// Add children items for the element.
        /// </summary>
        internal void AddChildren(List<object> expressionObjectList)
        {
            foreach (var obj in expressionObjectList)
            {
                var newItem = new ProcedureTreeViewItem();

                if (obj is string)
                {
                    newItem.Header = ParserManager.GetDescription((string)obj);
                    newItem.IsRoot = false;
                    newItem.ParentItem = this;
                    newItem.IsExpanded = true;
                    this.Items.Add(newItem);
                    continue;
                }

                var newChildrenList = (List<object>)obj;
                // Empty lists add no item.
                if ( newChildrenList.Count > 0 )
                {
                    // When the first element is itself a list, only that inner list is used and
                    // the outer list's other elements are dropped. For example, [["a","b"],"c"]
                    // yields item a with child b, and c is ignored.
                    if (newChildrenList[0] is List<object>)
                        newChildrenList = (List<object>)newChildrenList[0];

                    newItem.Header = ParserManager.GetDescription((string)newChildrenList[0]);
                    newItem.IsRoot = false;
                    newItem.ParentItem = this;
                    newItem.IsExpanded = true;
                    // This removes the header from the caller's list itself, so the input list is
                    // changed.
                    newChildrenList.RemoveAt(0);
                    newItem.AddChildren(newChildrenList);
                    this.Items.Add(newItem);
                }      
            }
        }
        #endregion
        #endregion
    }
}
