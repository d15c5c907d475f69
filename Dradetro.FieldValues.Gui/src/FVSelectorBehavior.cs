/*
 * Drives a two-list picker. Selecting moves elements from the available list view to the current
 * one, and unselecting moves them back. OnUp and OnDown shift items in the current list by one
 * place. Each move is recorded, so AddedElements and RemovedElements hold only the net changes
 * against the starting contents, and ChangedElements holds the latest index of each shifted
 * element. The Refresh methods fill the two views that are passed to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Moves elements between the available and the current list views and keeps track of the changes.
	/// </summary>
	public class FVSelectorBehavior
	{
		#region Class Members

		private FVListView _fvListViewCurrentElements;
		private FVListView _fvListViewAvailableElements;
		/// <summary>
		/// Net additions since construction. An element that is unselected again is taken out of
		/// this list instead of being put into _removedElements.
		/// </summary>
		private IList<IFieldValues> _addedElements;
		private IList<IFieldValues> _removedElements;
		/// <summary>
		/// Maps each element moved by OnUp or OnDown to its latest index in the current list. A
		/// later move of the same element overwrites its entry, and the neighbour shifted by the
		/// swap is not recorded.
		/// </summary>
		private IDictionary<IFieldValues,int> _changedElements;

		#endregion


		#region Constructors

		public FVSelectorBehavior(FVListView fvListViewAvailableElements, FVListView fvListViewCurrentElements)
		{
			_addedElements = new List<IFieldValues>();
			_removedElements = new List<IFieldValues>();
			_changedElements = new Dictionary<IFieldValues, int>();

			_fvListViewAvailableElements = fvListViewAvailableElements;
			_fvListViewCurrentElements = fvListViewCurrentElements;
		}

		#endregion


		#region Properties

		/// <summary>
		/// Returns the live tracking list, not a copy, so later selects and unselects show through
		/// to a caller holding it.
		/// </summary>
		public IEnumerable AddedElements
		{
			get { return _addedElements; }
		}

		public IEnumerable RemovedElements
		{
			get { return _removedElements; }
		}

		public IDictionary<IFieldValues,int> ChangedElements
		{
			get { return _changedElements; }
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Items are appended to whatever the view already holds and nothing is cleared, so calling
		/// this twice lists each element twice.
		/// </summary>
		public void RefreshFvListViewSelectElements(EntityType entityType, IEnumerable currentElements)
		{
			_fvListViewCurrentElements.CreateColumns(entityType);
			foreach (IFieldValues element in currentElements)
			{
				_fvListViewCurrentElements.Items.Add(element);
			}
		}

		public void RefreshFvListViewAvailableElements(EntityType entityType, IEnumerable availableElements)
		{
			_fvListViewAvailableElements.CreateColumns(entityType);
			foreach (IFieldValues element in availableElements)
			{
				_fvListViewAvailableElements.Items.Add(element);
			}
		}

		#endregion


		#region Select Members

		/// <summary>
		/// Copies the selection into a new list because OnSelect moves each element between the
		/// views while walking it, so it does not walk the views' live collections.
		/// </summary>
		private IEnumerable GetSelectedItems()
		{
			var list = new List<IFieldValues>();
			foreach (IFieldValues element in _fvListViewAvailableElements.SelectedItems)
			{
				list.Add(element);
			}
			return list;
		}

		private IEnumerable GetUnSelectedItems()
		{
			var list = new List<IFieldValues>();
			foreach (IFieldValues element in _fvListViewCurrentElements.SelectedItems)
			{
				list.Add(element);
			}
			return list;
		}

		private IEnumerable GetAllUnSelectedItems()
		{
			var list = new List<IFieldValues>();
			foreach (IFieldValues element in _fvListViewCurrentElements.Items)
			{
				list.Add(element);
			}
			return list;
		}

		private IEnumerable GetAllSelectedItems()
		{
			var list = new List<IFieldValues>();
			foreach (IFieldValues element in _fvListViewAvailableElements.Items)
			{
				list.Add(element);
			}
			return list;
		}

		#endregion


		#region FVSelector Events

		public event FVSelectorRoutedEvent AddedElement;
		public event FVSelectorRoutedEvent RemovedElement;
		public event FVSelectorRoutedEvent ChangedElement;

		protected void OnAddedElement(object element)
		{
			if(AddedElement != null)
			{
				AddedElement(this, new FVSelectorRoutedEventArgs(element));
			}
		}

		protected void OnRemovedElement(object element)
		{
			if(RemovedElement != null)
			{
				RemovedElement(this, new FVSelectorRoutedEventArgs(element));
			}
		}

		protected void OnChangedElement(object element, int index)
		{
			if (ChangedElement != null)
			{
				ChangedElement(this, new FVSelectorRoutedEventArgs(element, index));
			}
		}

		/// <summary>
		/// Select an element
		/// </summary>
		/// <param name="isAllSelected"><code>true</code> all the elements are selected</param>
		public void OnSelect(bool isAllSelected)
		{
			IEnumerable list = null;
			if (isAllSelected)
			{
				list = GetAllSelectedItems();
			}
			else
			{
				list = GetSelectedItems();
			}
			
			// An exception for one element is shown in a message box and the loop goes on with the
			// next, so the other elements still move.
			foreach (IFieldValues element in list)
			{
				try
				{
					// The event is raised before any list changes, so a handler that throws leaves
					// this element where it was and untracked.
					OnAddedElement(element);

					//If the element was unselect, then remove the element from the removed list.
					if(_removedElements.Contains(element))
					{
						// Example: unselecting X and then selecting it again removes X from
						// _removedElements without adding it to _addedElements, so X counts as
						// unchanged.
						_removedElements.Remove(element);
					}
					else
					{
						_addedElements.Add(element);
					}
					_fvListViewCurrentElements.AddElement(element);
					_fvListViewAvailableElements.RemoveElement(element);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
		}
		/// <summary>
		/// Unselect an element
		/// </summary>
		/// <param name="isAllSelected"><code>true</code> all the elements are selected</param>
		public void OnUnSelect(bool isAllSelected)
		{
			IEnumerable list = null;
			if(isAllSelected)
			{
				list = GetAllUnSelectedItems();
			}
			else
			{
				list = GetUnSelectedItems();
			}

			foreach(IFieldValues element in list)
			{
				try
				{
					OnRemovedElement(element);

					//If the element was added, then remove the element from the added list.
					if(_addedElements.Contains(element))
					{
						_addedElements.Remove(element);
					}
					else
					{
						_removedElements.Add(element);
					}
					_fvListViewAvailableElements.AddElement(element);
					_fvListViewCurrentElements.RemoveElement(element);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}

		}
		/// <summary>
		/// Change the order of the element. The element is move Up.
		/// </summary>
		public void OnUp()
		{
			// Reordering needs the current view to be a list; otherwise this throws before
			// anything changes.
			if(!_fvListViewCurrentElements.IsList)
				throw new Exception("Cannot order.This is not a list.");
			_fvListViewCurrentElements.Focus();
			foreach (IFieldValues element in _fvListViewCurrentElements.SelectedItems)
			{
				int itemIndex = _fvListViewCurrentElements.Items.IndexOf(element);
				if ((itemIndex - 1) >= 0)
				{
					IFieldValues itemPrev = (IFieldValues)_fvListViewCurrentElements.Items[itemIndex - 1];
					// Selected items never swap with each other. With A,B,C and B,C selected, B
					// and then C each pass A, giving B,C,A, while a selected block already at the
					// top stays put.
					if(!_fvListViewCurrentElements.SelectedItems.Contains(itemPrev))
					{
						OnChangedElement(element, itemIndex - 1);
						
						if(!_changedElements.ContainsKey(element))
						{
							_changedElements.Add(element,itemIndex-1);
						}
						else
						{
							_changedElements[element] = itemIndex-1;
						}

						// The element is not moved itself: its predecessor is taken out and
						// reinserted at the element's old index. Example: with A,B,C and B at 1,
						// removing A gives B,C and inserting A at 1 gives B,A,C, so B ends at 0,
						// the index recorded above.
						_fvListViewCurrentElements.Items.Remove(itemPrev);
						_fvListViewCurrentElements.Items.Insert(itemIndex, itemPrev);
					}
				}
			}
		}
		/// <summary>
		/// Change the order of the element. The element is move Down.
		/// </summary>
		public void OnDown()
		{
			if(!_fvListViewCurrentElements.IsList)
				throw new Exception("Cannot order.This is not a list.");
			_fvListViewCurrentElements.Focus();
			// Walks SelectedItems from the last entry to the first. When selected items sit next
			// to each other, which of them move can depend on this order.
			for (int i = _fvListViewCurrentElements.SelectedItems.Count - 1; i >= 0; i--)
			{
				IFieldValues element = (IFieldValues)_fvListViewCurrentElements.SelectedItems[i];
				IFieldValues itemSig;
				int itemIndex = _fvListViewCurrentElements.Items.IndexOf(element);
				if (((itemIndex + 1) >= 0) && ((itemIndex + 1) <= (_fvListViewCurrentElements.Items.Count-1)))
				{
					itemSig = (IFieldValues)(_fvListViewCurrentElements.Items[itemIndex + 1]);
					if(!_fvListViewCurrentElements.SelectedItems.Contains(itemSig))
					{
						if(!_changedElements.ContainsKey(element))
						{
							_changedElements.Add(element,itemIndex+1);
						}
						else
						{
							_changedElements[element] = itemIndex+1;
						}

						// Mirror of the swap in OnUp. With A,B,C and B at 1, removing C gives A,B
						// and inserting C at 1 gives A,C,B, so B ends at 2, the index recorded
						// above.
						_fvListViewCurrentElements.Items.Remove(itemSig);
						_fvListViewCurrentElements.Items.Insert(itemIndex, itemSig);
					}
				}
			}
		}
		#endregion
	}
}
