/*
 * Wires the duty level rows and work blocks of the partial class to outside listeners and to its
 * own layout and drag state. The custom event accessors keep subscribers in private delegate
 * fields, and small private handlers forward level context-menu actions to them by duty id. Other
 * handlers re-lay out elements after splitter drags and reorder levels by drag and drop, keeping
 * Duties and LevelsHeights in step. They also track selection styles and the starting state of a
 * work-block resize. A level drag needs LevelPreviewMouseLeftButtonDown to set _levelDragStart
 * first; then LevelPreviewMouseMove starts DoDragDrop and LevelDrop or ResetLevelDragVisuals
 * clears that state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.WorkBlocks;

using DataObject = System.Windows.DataObject;
using Grid = System.Windows.Controls.Grid;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace Dradetro.GraphicElements.Controls.Duties
{
	/// <summary>
	/// Interaction logic for DutyControlVisualLayer.xaml
	/// </summary>
	public partial class DutyControlVisualLayer : UserControl
	{
		// Backing delegates of the level and colour events below.
		private LevelControlGenerateNewColorDelegate _levelControlGenerateNewColor;
		private LevelControlBreakDutyWorkblocksDelegate _levelControlBreakDutyWorkblocks;
		private LevelControlJoinDutyWorkblocksDelegate _levelControlJoinDutyWorkblocks;
		private LevelControlGenerateCrewTravelTimesDelegate _levelControlGenerateCrewTravelTimes;
		private LevelEditDelegate _levelEdit;
		private LevelDeleteDelegate _levelDelete;
		private LevelActivateDutyWorkBlocksDelegate _levelActivateDutyWorkBlocks;
		private LevelDeactivateDutyWorkBlocksDelegate _levelDeactivateDutyWorkBlocks;
		private LevelJoinWorkBlocksDelegate _levelJoinWorkBlocks;
		private OnDeselectAllWorkBlocksDelegate _deselectAllWorkBlocks;
		private FillColorChangedDelegate _fillColorChanged;

		// OnLevelControlGenerateNewColor
		public event LevelControlGenerateNewColorDelegate OnLevelControlGenerateNewColor
		{
			// Each accessor adds to or removes from its private field, so raising the event means
			// invoking that field; a null field means no subscriber, which is why the forwarding
			// handlers below use ?.Invoke.
			add { _levelControlGenerateNewColor += value; }
			remove { _levelControlGenerateNewColor -= value; }
		}

		// OnLevelControlBreakDutyWorkblocksDelegate
		public event LevelControlBreakDutyWorkblocksDelegate OnLevelControlBreakDutyWorkblocksDelegate
		{
			add { _levelControlBreakDutyWorkblocks += value; }
			remove { _levelControlBreakDutyWorkblocks -= value; }
		}

		// OnLevelControlJoinDutyWorkblocksDelegate
		public event LevelControlJoinDutyWorkblocksDelegate OnLevelControlJoinDutyWorkblocksDelegate
		{
			add { _levelControlJoinDutyWorkblocks += value; }
			remove { _levelControlJoinDutyWorkblocks -= value; }
		}

		// OnLevelControlGenerateCrewTravelTimesDelegate
		public event LevelControlGenerateCrewTravelTimesDelegate OnLevelControlGenerateCrewTravelTimesDelegate
		{
			add { _levelControlGenerateCrewTravelTimes += value; }
			remove { _levelControlGenerateCrewTravelTimes -= value; }
		}

		// OnLevelEditDelegate
		public event LevelEditDelegate OnLevelEditDelegate
		{
			add { _levelEdit += value; }
			remove { _levelEdit -= value; }
		}

		// OnLevelDeleteDelegate
		public event LevelDeleteDelegate OnLevelDeleteDelegate
		{
			add { _levelDelete += value; }
			remove { _levelDelete -= value; }
		}

		// LevelActivateDutyWorkBlocks
		public event LevelActivateDutyWorkBlocksDelegate OnLevelActivateDutyWorkBlocks
		{
			add { _levelActivateDutyWorkBlocks += value; }
			remove { _levelActivateDutyWorkBlocks -= value; }
		}

		// LevelDeactivateDutyWorkBlocks
		public event LevelDeactivateDutyWorkBlocksDelegate OnLevelDeactivateDutyWorkBlocks
		{
			add { _levelDeactivateDutyWorkBlocks += value; }
			remove { _levelDeactivateDutyWorkBlocks -= value; }
		}

		// OnLevelJoinWorkBlocksDelegate
		public event LevelJoinWorkBlocksDelegate OnLevelJoinWorkBlocksDelegate
		{
			add { _levelJoinWorkBlocks += value; }
			remove { _levelJoinWorkBlocks -= value; }
		}

		public event OnDeselectAllWorkBlocksDelegate OnDeselectAllWorkBlocks
		{
			add { _deselectAllWorkBlocks += value; }
			remove { _deselectAllWorkBlocks -= value; }
		}

		public event FillColorChangedDelegate FillColorChanged
		{
			add { _fillColorChanged += value; }
			remove { _fillColorChanged -= value; }
		}

		/// <summary>
		/// When a splitter drag has just set _isHoursOrLevelsZoom, the resulting size change is
		/// skipped once, because the drag handler already updated positions, and the flag is
		/// cleared; any other size change re-lays out the elements.
		/// </summary>
		private void GridHoursPanelSizeChangedDelegateEvent(object sender, SizeChangedEventArgs e)
		{
			if (!_isHoursOrLevelsZoom)
			{
				UpdateElementsPositions();
			}
			else _isHoursOrLevelsZoom = false;
		}

		private void GridHoursLevelsSizeChangedDelegateEvent(object sender, SizeChangedEventArgs e)
		{
		}

		private void HoursSplittersDragDeltaEventDelegateEvent(object sender, DragDeltaEventArgs e)
		{
			UpdateElementsPositions();
			// Set after the update so that the hours panel SizeChanged caused by this drag does
			// not run UpdateElementsPositions a second time.
			_isHoursOrLevelsZoom = true;
		}

		private void HoursSplittersDragCompletedEventDelegateEvent(object sender, DragCompletedEventArgs e)
		{
			UpdateElementsPositions();
			_isHoursOrLevelsZoom = true;
		}

		private void InsertNewDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			OnWorkBlockInsertNewDutyDelegate?.Invoke();
		}

		private void DeleteDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Only work blocks with at least one duty add their id, and the delegate is still
			// called when the list ends up empty. Every item in SelectedItems must carry a
			// WorkBlock as DomainData, because the cast is unchecked.
			if (OnWorkBlockDeleteDutyDelegate != null)
			{
				var workBlockIds = new List<int>();
				foreach (DesignerElementVisualLayer designerElementControl in SelectedItems)
				{
					var workBlock = (WorkBlock)designerElementControl.DomainData;
					if (workBlock.Duties.Count == 0) continue;
					workBlockIds.Add(workBlock.Id);
				}
				OnWorkBlockDeleteDutyDelegate(workBlockIds);
			}
		}

		private void RenameDuty_CommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void RemoveDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Removing a duty reuses the disassociate handler with the same sender and arguments.
			DiassociateCmdExecuted(sender, e);
		}

		private void InsertCurrentDutyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Unlike the delete handler, this one reads scheduleControl.SelectedItems and checks
			// DesignerElementType, so elements that are not work blocks are skipped rather than
			// cast.
			if (OnWorkBlockInsertCurrentDutyDelegate != null)
			{
				var workBlockIds = new List<int>();
				foreach (DesignerElementVisualLayer designerElementControl in scheduleControl.SelectedItems)
				{
					if (designerElementControl.DesignerElementType == DesignerElementType.WorkBlock) workBlockIds.Add(((WorkBlock)designerElementControl.DomainData).Id);
				}
				OnWorkBlockInsertCurrentDutyDelegate(workBlockIds);
			}
		}

		private void LevelDragCompletedEventDelegateEvent(object sender, DragCompletedEventArgs e)
		{
			// A right-button drag or a Ctrl-held drag makes all level rows the same height; a
			// plain drag only re-lays out.
			if (scheduleControl.StartRightButtonDrag || Keyboard.Modifiers == ModifierKeys.Control)
			{
				if (sender is GridSplitter splitter)
				{
					// grdLevelsPanelSplitter0 -> 0
					if (int.TryParse(splitter.Name.Substring("grdLevelsPanelSplitter".Length), out int gridSplitterIndex))
					{
						// The splitter name's suffix after the fixed prefix is its row index, and
						// every row copies that row's height: dragging grdLevelsPanelSplitter2 to
						// a height of 60 sets all rows to 60. A name without a numeric suffix
						// fails TryParse, so nothing is equalized and StartRightButtonDrag stays
						// set.
						RowDefinitionCollection rowDefinitions = GridLevelsPanel.RowDefinitions;
						foreach (RowDefinition rowDefinition in rowDefinitions)
						{
							rowDefinition.Height = rowDefinitions[gridSplitterIndex].Height;
						}

						scheduleControl.StartRightButtonDrag = false;
					}
				}
			}
			UpdateElementsPositions();

			// update zoom buttons
			LevelsHeights = GetLevelsHeight();
			{
				// The cast requires GetLevelsHeight to fill LevelsHeights with double values; the
				// list of heights lets the schedule control work out whether the levels are at
				// minimum or maximum zoom for its zoom buttons.
				var heights = new List<double>();
				foreach (DictionaryEntry entry in LevelsHeights)
				{
					heights.Add((double)entry.Value);
				}
				scheduleControl.IsLevelsMinOrMaxZoom(heights);
			}
		}

		private void LevelControlContextMenuClosing(object sender, ContextMenuEventArgs e)
		{
			var levelControl = (DutyLevelControl)sender;

			// Closing the menu consumes only one flag, editing before dragging; the normal style
			// is restored only when neither flag was set.
			if (IsEditingLevel)
			{
				IsEditingLevel = false;
			}
			else if (IsDraggingLevel)
			{
				IsDraggingLevel = false;
			}
			else
			{
				levelControl.RectangleStyle = (Style)Resources["LevelsNormalStyle"];
			}
		}

		private void LevelControlContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var levelControl = (DutyLevelControl)sender;
			// The selected highlight is not applied while a work block is being inserted.
			if (!_isInsertingWorkBlock) levelControl.RectangleStyle = (Style)Resources["LevelsSelectedStyle"];
		}

		private void LevelControlMouseDoubleClick(object sender)
		{
			if (sender is DutyLevelControl levelControl)
			{
				object dutyId = levelControl.Tag;
				// Tag carries the duty id; a non-int tag skips the callback, but the normal style
				// is still restored.
				if (OnLevelControlMouseDoubleClick != null && dutyId is int)
				{
					OnLevelControlMouseDoubleClick((int)dutyId);
				}

				levelControl.RectangleStyle = (Style)Resources["LevelsNormalStyle"];
			}
		}

		private void LevelControlGenerateNewColor(int dutyId)
		{
			_levelControlGenerateNewColor?.Invoke(dutyId);
		}

		private void LevelControlBreakDutyWorkblocks(int dutyId)
		{
			_levelControlBreakDutyWorkblocks?.Invoke(dutyId);
		}

		private void LevelControlJoinDutyWorkblocks(int dutyId)
		{
			_levelControlJoinDutyWorkblocks?.Invoke(dutyId);
		}

		private void LevelControlGenerateCrewTravelTimes(int dutyId)
		{
			_levelControlGenerateCrewTravelTimes?.Invoke(dutyId);
		}

		private void LevelControlEditDuty(object sender, int dutyId)
		{
			// Walks from the clicked menu item up through its ContextMenu and that menu's Popup to
			// the PlacementTarget, the level the menu was opened on; this works only if the item
			// is a direct child of the context menu.
			var levelControl = (DutyLevelControl)((Popup)((ContextMenu)((MenuItem)sender).Parent).Parent).PlacementTarget;
			levelControl.RectangleStyle = (Style)Resources["LevelsSelectedStyle"];

			if (_levelEdit != null)
			{
				// The flag is set before the callback so that the menu closing handler consumes it
				// instead of resetting the style; with no subscriber it stays false.
				IsEditingLevel = true;
				_levelEdit(dutyId);
			}
			// reset normal style
			levelControl.RectangleStyle = (Style)Resources["LevelsNormalStyle"];
		}

		private void LevelControlDeleteDuty(object sender, int dutyId)
		{
			_levelDelete?.Invoke(dutyId);
		}

		private void LevelControlActivateDutyWorkBlocks(object sender, int dutyId)
		{
			_levelActivateDutyWorkBlocks?.Invoke(dutyId);
		}

		private void LevelControlDeactivateDutyWorkBlocks(object sender, int dutyId)
		{
			_levelDeactivateDutyWorkBlocks?.Invoke(dutyId);
		}

		private void LevelGridSplitterMouseDoubleClick(object sender)
		{
			if (sender is GridSplitter gridSplitter)
			{
				// The splitter's grid row is used as the index into Duties, so rows and Duties
				// must share the same order. The height is 8 + 20 per work block + 8; for 3
				// blocks, 8 + 60 + 8 = 76.
				var index = (int)gridSplitter.GetValue(Grid.RowProperty);
				Grid innerGridLevels = scheduleControl.gridLevelsPanel;
				Duty duty = Duties[index];
				int maxWorkBlocks = GetMaxNumberWorkBlockOtherDuties(duty);
				innerGridLevels.RowDefinitions[index].Height = new GridLength(8 + 20 * maxWorkBlocks + 8);
			}
		}

		private void LevelColorPopupClosed()
		{
			// While this flag is true, LevelDrop ignores drops; the next left-button press on a
			// level and ResetLevelDragVisuals clear it.
			WasPopupOpened = true;
		}

		private void LevelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			OnLevelMouseLeftButtonDownDelegate?.Invoke(sender);
		}

		private void LevelPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Records the drag source; a sender that is not a level leaves it null, so
			// LevelPreviewMouseMove will not start a drag. The splitter fields are passed by ref
			// so the schedule control can replace them.
			_levelDragStart = sender as DutyLevelControl;
			if (_levelDragStart != null)
			{
				_levelDragStart.RectangleStyle = (Style)Resources["LevelsSelectedStyle"];
				WasPopupOpened = false;
			}
			scheduleControl.LevelMouseLeftButtonDown(ref _firstLevelGridSplitter, ref _levelsGridSplitters);
			if (OnLevelClickDelegate != null && sender is DutyLevelControl)
			{
				var levelControlEntry = (DutyLevelControl)sender;
				OnLevelClickDelegate(levelControlEntry.DutyId);
			}
		}

		private void LevelPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (_levelDragStart != null)
			{
				_levelDragStart.RectangleStyle = (Style)Resources["LevelsNormalStyle"];
				_levelDragStart = null;
			}
		}

		private void LevelPreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Cleared on every move and set only around DoDragDrop, so the menu closing handler
			// sees it true only during a real drag.
			IsDraggingLevel = false;
			if (e.LeftButton == MouseButtonState.Pressed && _levelDragStart != null)
			{
				var levelControlSource = sender as DutyLevelControl;
				// The Tag must be non-null, since it is read through ToString before parsing.
				if (levelControlSource != null && int.TryParse(levelControlSource.GetValue(TagProperty).ToString(), out var dutyId))
				{
					Duty currentDuty = Duties.Find(d => d.Id == dutyId);

					var dataObject = new DataObject("selectedDuty", currentDuty);

					IsDraggingLevel = true;
					// DoDragDrop returns only when the drag ends, so the visuals are reset
					// afterwards whether or not LevelDrop ran.
					DragDrop.DoDragDrop(levelControlSource, dataObject, DragDropEffects.Move);
					ResetLevelDragVisuals();
				}
			}
			else
			{
				IsDraggingLevel = false;
			}
		}

		private void LevelDragEnter(object sender, DragEventArgs e)
		{
			// Splitter highlighting runs only for a drag that started on a level and after the
			// splitter list has been filled.
			if (_levelDragStart != null && _levelsGridSplitters != null)
			{
				scheduleControl.LevelDragEnter(sender, _levelDragStart, (int)_levelDragStart.GetValue(Grid.RowProperty), ref _levelDragLastOverGridSplitter,
				ref _levelsGridSplitters);
			}
		}

		private void LevelDrop(object sender, DragEventArgs e)
		{
			// A drop reorders only if no colour popup was flagged, the data holds a Duty, and the
			// target is found and has the same DutyType.
			if (!WasPopupOpened && e.Data.GetDataPresent("selectedDuty"))
			{
				var draggedItem = e.Data.GetData("selectedDuty") as Duty;

				if (int.TryParse(((DutyLevelControl)sender).GetValue(TagProperty).ToString(), out int dropDutyId))
				{
					var dropTarget = Duties.Find(o => o.Id == dropDutyId);

					if (draggedItem != null && draggedItem.DutyType == dropTarget.DutyType)
					{
						// RemoveAt followed by Insert at the target's old index: with A,B,C,D,
						// dropping A (0) on C (2) gives B,C,A,D, and dropping D (3) on B (1) gives
						// A,D,B,C; moving down lands after the target and moving up lands before
						// it.
						int remove = Duties.IndexOf(draggedItem);
						int insert = Duties.IndexOf(dropTarget);

						if (remove != insert)
						{
							// Rearranjo da lista de tarefas
							Duties.RemoveAt(remove);
							Duties.Insert(insert, draggedItem);

							// The stored height may be a double or a GridLength; if the dragged
							// duty has no entry, 0 is reinserted.
							double updateHeight = 0.0;
							foreach (DictionaryEntry dictionaryEntry in LevelsHeights)
							{
								if ((int)dictionaryEntry.Key == draggedItem.Id)
								{
									if (dictionaryEntry.Value is double)
									{
										updateHeight = (double)dictionaryEntry.Value;
									}
									else if (dictionaryEntry.Value is GridLength)
									{
										updateHeight = ((GridLength)dictionaryEntry.Value).Value;
									}
									break;
								}
							}

							// Rearranjo das alturas dos niveais
							int insertIndex = -1; // index no OrderedDictionary em que a key é o id da dropTarget
							// The target's key position is taken before the dragged key is
							// removed, which repeats the RemoveAt/Insert done on Duties, so the
							// heights stay aligned with Duties as long as both had the same order
							// before.
							int loopIndex = 0;
							foreach (var key in LevelsHeights.Keys)
							{
								if ((int)key == dropTarget.Id)
								{
									insertIndex = loopIndex;
									break;
								}

								loopIndex++;
							}

							if (insertIndex > -1)
							{
								LevelsHeights.Remove(draggedItem.Id);
								LevelsHeights.Insert(insertIndex, draggedItem.Id, updateHeight);
							}

							// Levels are rebuilt before listeners get the old index, the new index
							// and the dragged duty id.
							UpdateLevels(true);
							OnLevelMovedDelegate?.Invoke(remove, insert, draggedItem.Id);
						}
					}
				}
			}
			// Runs for rejected drops too, so the highlight and the popup flag never outlive a
			// drag.
			ResetLevelDragVisuals();
		}

		private void ResetLevelDragVisuals()
		{
			WasPopupOpened = false;
			if (_levelDragStart != null)
			{
				_levelDragStart.RectangleStyle = (Style)Resources["LevelsNormalStyle"];
			}
			_levelDragStart = null;
			// Restores the splitter that LevelDragEnter last highlighted.
			if (_levelDragLastOverGridSplitter != null) _levelDragLastOverGridSplitter.Style = (Style)Resources["ScheduleControlGridSplitters"];
			_levelDragLastOverGridSplitter = null;
		}

		private void WorkBlockControlMouseEnter(object sender, MouseEventArgs e)
		{
			if (OnWorkBlockMouseEnter != null)
			{
				WorkBlock workBlock = ((WorkBlockControlVisualLayer)sender).WorkBlock;
				// The left-button state lets listeners tell a plain hover from a drag moving over
				// the block.
				OnWorkBlockMouseEnter(workBlock.GraphicParentDutyId, workBlock.Id, ScheduleControlType, e.LeftButton == MouseButtonState.Pressed);
			}
		}

		private void WorkBlockControlMouseLeave(object sender, MouseEventArgs e)
		{
			if (OnWorkBlockMouseLeave != null)
			{
				WorkBlock workBlock = ((WorkBlockControlVisualLayer)sender).WorkBlock;
				OnWorkBlockMouseLeave(workBlock.GraphicParentDutyId, workBlock.Id, ScheduleControlType);
			}
		}

		private void WorkBlockControlMouseDoubleClick(int dutyId, int workBlockId, int? otherDutyId)
		{
			OnWorkBlockDoubleClickDelegate?.Invoke(dutyId, workBlockId, otherDutyId);
		}

		private void WorkBlockControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Trace.WriteLine("DUTY_CONTROL: WorkBlockControlMouseLeftButtonDown");

			if (sender is WorkBlockControlVisualLayer senderControlView)
			{
				SelectedWorkBlockControl(senderControlView, true, false);
			}
			// Marked handled so the press does not also reach the canvas; the position is kept
			// relative to CanvasArea.
			e.Handled = true;

			_lastLeftMouseButtonClickPosition = e.GetPosition(scheduleControl.CanvasArea);
		}

		private void WorkBlockControlMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void WorkBlockControlContextMenuOpened(object sender, RoutedEventArgs e)
		{
			ResetReliefPointControl();
		}

		private void WorkBlockControlMouseUp(object sender, MouseButtonEventArgs e)
		{
			SetWorkBlockControlResizing();
		}

		private void WorkBlockControlContextMenuClosed(object sender, RoutedEventArgs e)
		{
			_isRightMouseButtonDown = false;
			ClearReliefPointControl();
			// The handler detaches itself and drops the menu, so each opening starts with a fresh
			// menu and a single subscription.
			ContextMenu.Closed -= WorkBlockControlContextMenuClosed;
			ContextMenu.Items.Clear();
			ContextMenu = null;
		}

		private void ResizeSelectorMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Resizing starts only when neither Ctrl, Shift nor both are held, so those
			// combinations stay free for other mouse handling.
			if (Keyboard.Modifiers != ModifierKeys.Control &&
				Keyboard.Modifiers != ModifierKeys.Shift &&
				Keyboard.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift) &&
				sender is Border senderBorder)
			{
				var senderDesignerElement = (DesignerElementVisualLayer)senderBorder.GetValue(TagProperty);
				var senderShape = (DrawingVisual)senderDesignerElement.UiElement;
				Rect dim = senderShape.Drawing.Bounds;

				_isTwoAdjacentWorkBlockSelected = false;

				Point location = e.GetPosition(scheduleControl.CanvasArea);
				// The test reduces to Left + Right > 2x, meaning the press lies left of the
				// block's midpoint and the start edge is dragged: for bounds 100 to 200 and a
				// press at 120, -20 > -80 holds, so the start point is 100 and _resizeEnd is
				// false.
				if (dim.Left - location.X > location.X - dim.Right)
				{
					_resizeWorkBlockStartDragTimePoint = dim.Left;
					_resizeEnd = false;
				}
				else
				{
					_resizeWorkBlockStartDragTimePoint = dim.Right;
					_resizeEnd = true;
				}

				// The temporary rectangle is never shorter than 4 units.
				_rectgTempResize.Height = dim.Height < 4 ? 4 : dim.Height;

				double y = dim.Top;
				double x = dim.Left;
				// A left-aligned handle moves the fixed opposite point to the right edge;
				// otherwise it stays at the left edge.
				if (senderBorder.HorizontalAlignment == HorizontalAlignment.Left) x += dim.Width;
				_resizeWorkBlockOppositeDragPoint = new Point(x, y);

				_rectgTempResize.SetValue(Canvas.LeftProperty, x);
				_rectgTempResize.SetValue(Canvas.TopProperty, y);
				scheduleControl.CanvasArea.BringToFront(_rectgTempResize);

				var workBlock = (WorkBlock)senderDesignerElement.DomainData;
				_resizeWorkBlockId = workBlock.Id;
				_firstResizeWorkBlockId = workBlock.Id;
				_resizeDutyId = workBlock.GraphicParentDutyId;

				SetWorkBlockControlResizing();

				foreach (Duty duty in Duties)
				{
					if (duty.Id == _resizeDutyId)
					{
						foreach (WorkBlock dutyWorkBlock in duty.WorkBlocks)
						{
							// Looks in the same duty for the neighbour that shares the dragged
							// edge: when dragging the end, a block starting at this block's end;
							// when dragging the start, a block ending at this block's start.
							int time = scheduleControl.GetIntTime((double)_resizeWorkBlockStartDragTimePoint);
							if (dutyWorkBlock.Id != _resizeWorkBlockId)
							{
								if (workBlock.EndTime == time &&
								(workBlock.EndTime != null && dutyWorkBlock.StartTime == workBlock.EndTime))
								{
									CheckSelectedToResize(dutyWorkBlock);
								}
								else if (workBlock.StartTime == time &&
								(dutyWorkBlock.EndTime != null && dutyWorkBlock.EndTime == workBlock.StartTime))
								{
									CheckSelectedToResize(dutyWorkBlock);
								}
							}
						}
						break;
					}
				}
				e.Handled = true;
			}
		}

		private void CheckSelectedToResize(WorkBlock dutyWorkBlock)
		{
			foreach (DesignerElementVisualLayer designerItem in scheduleControl.DesignerElements)
			{
				if (designerItem.DesignerElementType == DesignerElementType.WorkBlock)
				{
					var otherWorkBlock = (WorkBlock)designerItem.DomainData;
					if (otherWorkBlock.Id == dutyWorkBlock.Id)
					{
						// Stores whether that neighbour's element is selected; the flag was
						// cleared at the start of the press, so blocks without a neighbour leave
						// it false.
						_isTwoAdjacentWorkBlockSelected = designerItem.IsSelected;
						break;
					}
				}
			}
		}

		private void RectResizeStartMouseEnter(object sender, MouseEventArgs e)
		{
			// The resize cursor appears over the handle, and any relief point display is cleared
			// first.
			Cursor = Cursors.SizeWE;
			ClearReliefPointControl();
		}

		private void RectResizeStart_MouseLeave(object sender, MouseEventArgs e)
		{
			Cursor = Cursors.Arrow;
		}
	}
}
