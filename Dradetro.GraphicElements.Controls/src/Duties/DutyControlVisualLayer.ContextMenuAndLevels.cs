/*
 * Builds the work-block context menus of a duty schedule and keeps its per-duty levels, which are
 * rows of scheduleControl.gridLevelsPanel, in step with the duty model. A level is found by
 * scanning the grid's DutyLevelControl children and matching the integer parsed from each
 * control's Tag, or its DutyId, to a duty id. Its vertical position is the sum of the row heights
 * above its Grid.Row. Row heights travel as OrderedDictionary maps from duty id to height:
 * GetLevelsHeight reads them from the rows, SetLevelsVisuals writes them back clamped to each
 * row's MaxHeight, and the level zoom methods refresh LevelsHeights after the rows change. Menus
 * are built fresh on each call, and many branches depend on whether ScheduleControlType is
 * VehicleDuties.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;

using Dradetro.WPF.UI.Controls;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.WorkBlocks;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer : UserControl
    {
        #region Methods

        /// <summary>
        /// Works for vehicle duties only. A single selected work block may lose its resize handles,
        /// and a larger selection is ordered by start time. Other control types and an empty list
        /// leave everything untouched.
        /// </summary>
        private void SetResizingVisibility(List<WorkBlockControlVisualLayer> toSelect)
        {
            if (this.ScheduleControlType == ScheduleControlTypes.VehicleDuties)
            {
                if (toSelect.Count == 1)
                {
                    WorkBlockControlVisualLayer wbTemp = toSelect[0];
                    WorkBlock wbModel = wbTemp.WorkBlock;

                    // Each trip is checked on its own, so one trip running past either edge is
                    // enough to hide that edge's handle. Handles are only ever hidden here, never
                    // shown again.
                    foreach (Trip trip in wbModel.Trips)
                    {
                        PassingTime pt1 = trip.GetFirstActivePassingTime();
                        PassingTime pt2 = trip.GetLastActivePassingTime();

                        // A trip without an active first or last passing time gets -1, so it
                        // compares as earlier than any non-negative time.
                        int pt1Time = (pt1 != null) ? pt1.Time : -1;
                        int pt2Time = (pt2 != null) ? pt2.Time : -1;

                        // Example: a block starting at 480 with a trip whose first active time is
                        // 470 loses its start handle.
                        if (pt1Time < wbModel.StartTime)
                        {
                            wbTemp.HideResizeStart();
                        }

                        if (pt2Time > wbModel.EndTime)
                        {
                            wbTemp.HideResizeEnd();
                        }
                    }
                }
                else if (toSelect.Count > 0)
                {
                    // Sorts the caller's list in place, ascending by start time through
                    // subtraction. With starts 600 and 420 the pair (420, 600) gives -180, so 420
                    // comes first. StartTime.Value throws if any selected block has no start time.
                    toSelect.Sort((wbc1, wbc2) => wbc1.WorkBlock.StartTime.Value - wbc2.WorkBlock.StartTime.Value);
                }
            }
        }

        /// <summary>
        /// Menu for a click on empty space. It holds one entry that opens the duty list, worded for
        /// vehicle or driver duties by the flag; both variants run DutiesListCmdExecuted.
        /// </summary>
        private ContextMenu GetWorkBlockControlContextMenu(bool vehicleDutiesEmptySpace)
        {
            // A new RoutedCommand is made for every menu and handed to each item together with its
            // handler.
            ICommand cmd = new RoutedCommand();

            ContextMenu menu = new ContextMenu();
            menu.Style = (System.Windows.Style)this.Resources["ContextMenuStyle"];

            menu.Items.Add(vehicleDutiesEmptySpace
                ? scheduleControl.GetMenuItem("ContextMenu_VehicleDutiesList", "ImgSrcVehicleDutiesList16", "MenuItemStyleDoubleBorder", null, cmd, DutiesListCmdExecuted)
                : scheduleControl.GetMenuItem("ContextMenu_DriverDutiesList", "ImgSrcDriverDutiesList16", "MenuItemStyleDoubleBorder", null, cmd, DutiesListCmdExecuted));

            // The menu is returned closed, and opening it is left to the caller.
            menu.IsOpen = false;

            return menu;
        }

        /// <summary>
        /// Builds the menu for one or several selected work blocks. Items are appended in a fixed
        /// order, and the snap and join items are inserted at index 0 afterwards, so join ends up
        /// first and snap second. The Top and Bottom styles are set from the same flags that decide
        /// which of these items will be present.
        /// </summary>
        private ContextMenu GetWorkBlockControlContextMenu(bool isSingleSelection, DutyWorkBlockTrip dutyWorkBlockTrip, bool workBlockWithOtherDuty,
            bool isEdgeInPosition, bool isStart, bool isAdjacent, bool isAdjacentEnabled, bool isBreakEnabled, bool hasTrips)
        {
            ICommand cmd = new RoutedCommand();

            ContextMenu menu = new ContextMenu();
            menu.Style = (System.Windows.Style)this.Resources["ContextMenuStyle"];

            if (isSingleSelection)
            {
                if (this.ScheduleControlType == ScheduleControlTypes.VehicleDuties)
                {
                    // With no selected work block in vehicle mode the method returns null instead
                    // of a menu, so callers must handle a null result.
                    List<SelectedWorkBlock> list = this.GetSelectedWorkblocks();
                    if (list.Count == 0)
                    {
                        return null;
                    }

                    MenuItem itemDeactivate;

                    // Only the first selected block's active state decides whether the toggle
                    // offers Deactivate or Activate.
                    if (list[0].IsActive)
                    {
                        itemDeactivate = scheduleControl.GetMenuItem("DutyControl_ContextMenu_DeactivateWorkBlock_Header", "DutyControl_ContextMenu_DeactivateWorkBlock_Icon", dutyWorkBlockTrip, cmd, DeactivateWorkBlockCmdExecuted);
                    }
                    else
                    {
                        itemDeactivate = scheduleControl.GetMenuItem("DutyControl_ContextMenu_ActivateWorkBlock_Header", "DutyControl_ContextMenu_ActivateWorkBlock_Icon", dutyWorkBlockTrip, cmd, ActivateWorkBlockCmdExecuted);
                    }

                    // The toggle is the top item only when no join or snap item will later be
                    // inserted above it.
                    if (!isAdjacent && !isEdgeInPosition)
                    {
                        itemDeactivate.Style = (System.Windows.Style)this.Resources["MenuItemStyleTop"];
                    }

                    menu.Items.Add(itemDeactivate);

                    // A block shared with another duty still shows the toggle, but disabled.
                    if (workBlockWithOtherDuty)
                    {
                        itemDeactivate.IsEnabled = false;
                    }
                }

                menu.Items.Add(scheduleControl.GetMenuItem("DutyControl_ContextMenu_EditWorkBlock_Header", "DutyControl_ContextMenu_EditWorkBlock_Icon", null, cmd, EditWorkBlockCmdExecuted));

                MenuItem itemBreak = scheduleControl.GetMenuItem("DutyControl_ContextMenu_BreakWorkBlock_Header", "DutyControl_ContextMenu_BreakWorkBlock_Icon", null, cmd, BreakWorkBlockCmdExecuted);
                // Break also needs a relief point bound to a duty. A DutyId of -1 on
                // _reliefPointVisual keeps the item disabled even when isBreakEnabled is true.
                itemBreak.IsEnabled = isBreakEnabled && !(_reliefPointVisual.DutyId == -1);
                menu.Items.Add(itemBreak);

                MenuItem itemDelete = scheduleControl.GetMenuItem("DutyControl_ContextMenu_DeleteWorkBlock_Header", "DutyControl_ContextMenu_DeleteWorkBlock_Icon", null, cmd, DeleteWorkBlockCmdExecuted);

                // Delete gets the bottom style only when no trip submenu follows (TripId null), no
                // disassociate item follows, and isAdjacent is false.
                if (!isAdjacent && dutyWorkBlockTrip.TripId == null && workBlockWithOtherDuty == false)
                {
                    itemDelete.Style = (System.Windows.Style)this.Resources["MenuItemStyleBottom"];
                }

                menu.Items.Add(itemDelete);

                if (workBlockWithOtherDuty)
                {
                    // In vehicle mode the shared duty is a driver duty, and the reverse otherwise,
                    // so the header key is picked to match. Both variants run
                    // DiassociateCmdExecuted.
                    string tooltipString = ScheduleControlType == ScheduleControlTypes.VehicleDuties ? "DutyControl_ContextMenu_DisassociateDriverDuty_Header" : "DutyControl_ContextMenu_DisassociateVehicleDuty_Header";
                    MenuItem itemDisassociate = scheduleControl.GetMenuItem(tooltipString, "DutyControl_ContextMenu_Disassociate_Icon", null, cmd, DiassociateCmdExecuted);
                    if (dutyWorkBlockTrip.TripId == null)
                    {
                        itemDisassociate.Style = (System.Windows.Style)this.Resources["MenuItemStyleBottom"];
                    }

                    menu.Items.Add(itemDisassociate);
                }

                if (hasTrips)
                {
                    menu.Items.Add(scheduleControl.GetMenuItem("ContextMenu_DeleteTrips", "DutyControl_ContextMenu_Delete_Icon", null, cmd, DeleteWorkBlockTripsCmdExecuted));
                }

                // A click on a trip adds a Trip submenu whose entries all carry dutyWorkBlockTrip:
                // view, edit, delete and, for driver duties, delete from the whole duty.
                if (dutyWorkBlockTrip.TripId != null)
                {
                    MenuItem itemTrip = scheduleControl.GetMenuItem("ContextMenu_Trip", "ImgSrcAddTrip");

                    MenuItem itemViewTrip = scheduleControl.GetMenuItem("DutyControl_ContextMenu_ViewTrip_Header", "ImgSrcEdit16", "MenuItemStyleNoVerticalBorderTop", dutyWorkBlockTrip, cmd, ViewTripCmdExecuted);

                    MenuItem itemEditTrip = scheduleControl.GetMenuItem("DutyControl_ContextMenu_EditTrip_Header", "ImgSrcEdit16", "MenuItemStyleNoVerticalBorder", dutyWorkBlockTrip, cmd, EditTripCmdExecuted); ;

                    // For driver duties the delete entry is worded as removing the trip from this
                    // work block, because a separate entry removes it from the duty.
                    string itemDeleteHeader = _isDriverDuty
                        ? "DutyControl_ContextMenu_DeleteTripFromWorkBlock_Header"
                        : "DutyControl_ContextMenu_DeleteTrip_Header";

                    MenuItem itemDeleteTrip = scheduleControl.GetMenuItem(itemDeleteHeader, "DutyControl_ContextMenu_Delete_Icon"
                        , "MenuItemStyleNoVerticalBorder", dutyWorkBlockTrip, cmd, DeleteTripFromWorkBlockCmdExecuted);

                    itemTrip.Items.Add(itemViewTrip);
                    itemTrip.Items.Add(itemEditTrip);
                    itemTrip.Items.Add(itemDeleteTrip);

                    if (_isDriverDuty)
                    {
                        MenuItem itemDeleteTripFromDuty = scheduleControl.GetMenuItem("DutyControl_ContextMenu_DeleteTripFromDuty_Header",
                            "DutyControl_ContextMenu_Delete_Icon", "MenuItemStyleNoVerticalBorderBottom", dutyWorkBlockTrip, cmd, DeleteTripFromDutyCmdExecuted);

                        itemTrip.Items.Add(itemDeleteTripFromDuty);
                    }


                    // The submenu closes the menu with the bottom style unless a join item will be
                    // inserted.
                    if (!isAdjacent)
                    {
                        itemTrip.Style = (System.Windows.Style)this.Resources["MenuItemStyleBottom"];
                    }
                    menu.Items.Add(itemTrip);
                }

                // An edge click adds one snap item: snap to trip start only on a start edge that
                // is not on a trip, and snap to trip end on any end edge. Either item is disabled
                // when the block has no trips.
                if (isEdgeInPosition)
                {
                    if (isStart && dutyWorkBlockTrip.TripId == null)
                    {
                        MenuItem itemSnapToTripStart = scheduleControl.GetMenuItem("DutyControl_Edge_ContextMenu_SnapWorkBlockToTripStart_Header",
                            "DutyControl_Edge_ContextMenu_SnapWorkBlockToTripStart_Icon", dutyWorkBlockTrip, cmd, this.SnapToTripStart);
                        itemSnapToTripStart.IsEnabled = hasTrips;

                        if (!isAdjacent)
                        {
                            itemSnapToTripStart.Style = (System.Windows.Style)this.Resources["MenuItemStyleTop"];
                        }

                        // Inserted at index 0 so it sits above the items added so far. A join item
                        // inserted later goes above it.
                        menu.Items.Insert(0, itemSnapToTripStart);
                    }
                    else if (!isStart)
                    {
                        MenuItem itemSnapToTripEnd = scheduleControl.GetMenuItem("DutyControl_Edge_ContextMenu_SnapWorkBlockToTripEnd_Header",
                            "DutyControl_Edge_ContextMenu_SnapWorkBlockToTripEnd_Icon", dutyWorkBlockTrip, cmd, this.SnapToTripEnd);
                        itemSnapToTripEnd.IsEnabled = hasTrips;

                        if (!isAdjacent)
                        {
                            itemSnapToTripEnd.Style = (System.Windows.Style)this.Resources["MenuItemStyleTop"];
                        }

                        menu.Items.Insert(0, itemSnapToTripEnd);
                    }
                }

                if (isAdjacent)
                {
                    // Join receives isStart as its parameter where other items receive
                    // dutyWorkBlockTrip. It is enabled only when isAdjacentEnabled holds.
                    MenuItem itemJoinWorkBlocks = scheduleControl.GetMenuItem("DutyControl_ContextMenu_JoinWorkBlocks_Header",
                        "DutyControl_ContextMenu_JoinWorkBlocks_Icon", "MenuItemStyleTop", isStart, cmd, JoinWorkBlockCmdExecuted);

                    itemJoinWorkBlocks.IsEnabled = isAdjacentEnabled;

                    menu.Items.Insert(0, itemJoinWorkBlocks);
                }
            }
            else
            {
                // With several blocks, delete and join always appear, and the remaining items
                // depend on the control type.
                menu.Items.Add(scheduleControl.GetMenuItem("DutyControl_ContextMenu_DeleteWorkBlocks_Header", "DutyControl_ContextMenu_DeleteWorkBlock_Icon", "MenuItemStyleTop", null, cmd, DeleteWorkBlockCmdExecuted));
                menu.Items.Add(scheduleControl.GetMenuItem("DutyControl_ContextMenu_JoinWorkBlocks_Header", "DutyControl_ContextMenu_JoinWorkBlocks_Icon", null, cmd, JoinWorkBlockCmdExecuted));

                string tooltipString = ScheduleControlType == ScheduleControlTypes.VehicleDuties ? "DutyControl_ContextMenu_DisassociateDriverDuties_Header" : "DutyControl_ContextMenu_DisassociateVehicleDuties_Header";

                MenuItem itemDisassociate = scheduleControl.GetMenuItem(tooltipString, "DutyControl_ContextMenu_Disassociate_Icon", null, cmd, DiassociateCmdExecuted);

                if (ScheduleControlType == ScheduleControlTypes.VehicleDuties)
                {
                    List<SelectedWorkBlock> selectedWorkBlocks = GetSelectedWorkblocks();
                    // A deferred query over the selection that skips blocks belonging to another
                    // duty. It runs each time it is enumerated, not here.
                    IEnumerable<int> workBlocksIds = from swb in selectedWorkBlocks where swb.IsInOtherDuty == false select swb.WorkBlockId;

                    bool inactiveWbs = false;
                    bool activeWbs = false;
                    bool inOtherDuty = false;
                    // One pass sets three flags: any active block not in another duty, any
                    // inactive block, and any block in another duty. Example: blocks {active, own}
                    // and {inactive, shared} set all three, so disassociate, activate and
                    // deactivate all appear.
                    foreach (SelectedWorkBlock swb in selectedWorkBlocks)
                    {
                        if (swb.IsActive && swb.IsInOtherDuty == false)
                        {
                            activeWbs = true;
                        }
                        if (swb.IsActive == false)
                        {
                            inactiveWbs = true;
                        }
                        if (swb.IsInOtherDuty)
                        {
                            inOtherDuty = true;
                        }
                    }

                    if (inOtherDuty)
                    {
                        menu.Items.Add(itemDisassociate);
                    }
                    if (inactiveWbs)
                    {
                        // Activate and deactivate receive the same id query, so shared blocks are
                        // left out of either action.
                        MenuItem itemActivate = scheduleControl.GetMenuItem("DutyControl_ContextMenu_ActivateWorkBlock_Header", string.Empty, workBlocksIds, cmd, ActivateWorkBlockCmdExecuted);
                        menu.Items.Add(itemActivate);
                    }
                    if (activeWbs)
                    {
                        MenuItem itemDeactivate = scheduleControl.GetMenuItem("DutyControl_ContextMenu_DeactivateWorkBlock_Header", string.Empty, "MenuItemStyleBottom", workBlocksIds, cmd, DeactivateWorkBlockCmdExecuted);
                        menu.Items.Add(itemDeactivate);
                    }
                }
                else
                {
                    // Outside vehicle mode disassociate is always offered, and it closes the menu
                    // with the bottom style.
                    itemDisassociate.Style = (System.Windows.Style)this.Resources["MenuItemStyleBottom"];
                    menu.Items.Add(itemDisassociate);
                }
            }

            menu.IsOpen = false;

            return menu;
        }

        /// <summary>
        /// Returns the top y of the level for levelDutyId and sets lastLevelHeight to that level's
        /// row height. Both come back as -1 for a negative id or for a duty without a level.
        /// Example: rows 40, 60, 50 with the duty in row 2 give y = 100 and lastLevelHeight = 50.
        /// </summary>
        internal double GetLevelPosition(int levelDutyId, out double lastLevelHeight)
        {
            double y = 0;
            lastLevelHeight = -1;

            if (levelDutyId < 0)
            {
                return -1;
            }

            // y must start at 0 because GetDutyIndex adds to it rather than assigning it.
            int dutyIndex = this.GetDutyIndex(levelDutyId, ref lastLevelHeight, ref y);

            if (dutyIndex >= 0)
            {
                return y;
            }

            return -1;
        }

        /// <summary>
        /// Sums the heights of every level whose index is less than or equal to levelIndex, so the
        /// result includes the level itself and marks its bottom edge. Example: indexes {A:0, B:1,
        /// C:2} with heights 40, 60, 50 and levelIndex 1 give 100. A key missing from levelsHeights
        /// fails on the unboxing cast.
        /// </summary>
        private double GetCumulativeY(OrderedDictionary levelsHeights, OrderedDictionary levelsIndexes, int levelIndex)
        {
            double height = 0;

            foreach (DictionaryEntry dictionaryEntry in levelsIndexes)
            {
                if (levelIndex >= (int)dictionaryEntry.Value)
                {
                    height += (double)levelsHeights[dictionaryEntry.Key];
                }
            }

            return height;
        }

        /// <summary>
        /// Finds the DutyLevelControl whose numeric Tag equals levelDutyId and returns its
        /// Grid.Row. Through the refs it adds the heights of all rows above it to y and stores its
        /// own row height. Returns -1 when no control matches.
        /// </summary>
        private int GetDutyIndex(int levelDutyId, ref double lastLevelHeight, ref double y)
        {
            int index = -1;
            UIElementCollection elements = this.scheduleControl.gridLevelsPanel.Children;

            foreach (object element in elements)
            {
                if (element is DutyLevelControl)
                {
                    DutyLevelControl dlc = (DutyLevelControl)element;

                    // Controls whose Tag is not an integer are skipped.
                    if (int.TryParse(dlc.Tag.ToString(), out int id) && (id == levelDutyId))
                    {
                        if (int.TryParse(dlc.GetValue(Grid.RowProperty).ToString(), out index))
                        {
                            RowDefinitionCollection row = this.scheduleControl.gridLevelsPanel.RowDefinitions;

                            // Only rows before the level's row are summed; the row's own height
                            // goes to lastLevelHeight instead.
                            for (int j = 0; j < index; j++)
                            {
                                y += row[j].Height.Value;
                            }

                            lastLevelHeight = row[index].Height.Value;
                            break;
                        }
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Reads the current row height of each level into a map from duty id to height, in the
        /// order the level controls appear among the grid's children. Controls with a non-numeric
        /// Tag are left out, and two controls with the same id would make Add throw.
        /// </summary>
        public OrderedDictionary GetLevelsHeight()
        {
            OrderedDictionary heights = new OrderedDictionary();

            UIElementCollection elements = this.scheduleControl.gridLevelsPanel.Children;
            RowDefinitionCollection rows = this.scheduleControl.gridLevelsPanel.RowDefinitions;

            // Without row definitions there are no heights to read, so an empty map is returned.
            if (rows.Count == 0)
            {
                return new OrderedDictionary();
            }

            foreach (object element in elements)
            {
                if (element is DutyLevelControl)
                {
                    DutyLevelControl dlControl = (DutyLevelControl)element;
                    if (int.TryParse(dlControl.Tag.ToString(), out int id))
                    {
                        int rowIndex = (int)dlControl.GetValue(Grid.RowProperty);
                        RowDefinition currentRow = rows[rowIndex];
                        GridLength currentHeight = currentRow.Height;
                        heights.Add(id, currentHeight.Value);
                    }
                }
            }

            return heights;
        }

        /// <summary>
        /// Applies stored heights to the level rows and rebuilds _levelsHeights from the heights
        /// actually set. An empty map returns at once and leaves _levelsHeights as it was. Levels
        /// missing from the map keep their current height and are not added to _levelsHeights.
        /// </summary>
        public void SetLevelsVisuals(OrderedDictionary dictionary)
        {
            if (dictionary.Count == 0)
            {
                return;
            }

            this._levelsHeights = new OrderedDictionary();
            UIElementCollection elements = this.scheduleControl.gridLevelsPanel.Children;
            RowDefinitionCollection rows = this.scheduleControl.gridLevelsPanel.RowDefinitions;
            for (int index = 0; index < elements.Count; index++)
            {
                UIElement element = elements[index];

                if (element is DutyLevelControl)
                {
                    DutyLevelControl dlControl = (DutyLevelControl)element;
                    if (int.TryParse(dlControl.Tag.ToString(), out int id))
                    {
                        int rowIndex = (int)dlControl.GetValue(Grid.RowProperty);
                        RowDefinition currentRow = rows[rowIndex];
                        // Keys must be boxed ints, as GetLevelsHeight produces them.
                        // OrderedDictionary compares keys by object equality, so a long key, for
                        // example, would not find an int id.
                        if (dictionary.Contains(id))
                        {
                            double height = (double)dictionary[id];
                            // Heights above the row's MaxHeight are clamped: a stored 120 against
                            // a MaxHeight of 90 sets and records 90.
                            if (height <= currentRow.MaxHeight)
                            {
                                currentRow.Height = new GridLength(height);
                                this._levelsHeights.Add(id, currentRow.Height.Value);
                            }
                            else
                            {
                                currentRow.Height = new GridLength(currentRow.MaxHeight);
                                this._levelsHeights.Add(id, currentRow.Height.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of GetDutyIndex. Returns the id parsed from the Tag of the level control in row
        /// levelIndex, or -1 when no control sits in that row or its Tag is not an integer.
        /// </summary>
        private int GetDutyId(int levelIndex)
        {
            UIElementCollection elements = this.scheduleControl.gridLevelsPanel.Children;
            foreach (object element in elements)
            {
                if (element is DutyLevelControl)
                {
                    DutyLevelControl dlc = (DutyLevelControl)element;
                    if ((int)dlc.GetValue(Grid.RowProperty) == levelIndex)
                    {
                        if (int.TryParse(dlc.Tag.ToString(), out int result))
                        {
                            return result;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Resets the IsChanged flag of every designer element; elements that are already unchanged
        /// are left alone.
        /// </summary>
        public void ClearChangedElements()
        {
            foreach (DesignerElementVisualLayer element in this.scheduleControl.DesignerElements)
            {
                if (element.IsChanged)
                {
                    element.IsChanged = false;
                }
            }
        }

        /// <summary>
        /// Adds a level for a duty that is expected to be the last entry of Duties, since its level
        /// is inserted at Duties.Count - 1. Its height is registered at the default row height.
        /// Then the level control, work blocks and connections are drawn, and the duty count
        /// tooltip is refreshed.
        /// </summary>
        public void AddLevel(Duty duty)
        {
            // GridRowIndex is taken from the row count before scheduleControl.AddLevel runs.
            duty.GridRowIndex = this.scheduleControl.gridLevelsPanel.RowDefinitions.Count - 1;
            LevelsHeights.Add(duty.Id, this.scheduleControl.RowDefaultHeight.Value);
            this.scheduleControl.AddLevel();

            Grid levelsGrid = this.scheduleControl.gridLevelsPanel;
            InsertLevelDuty(Duties.Count - 1, duty, levelsGrid);

            UpdateColorPopups();
            InsertDutyWorkBlocks(duty);
            ConnectWorkBlocks(true);

            UpdateNumberDuties();
        }

        /// <summary>
        /// Rebuilds every level from scratch. All designer element lists and canvas children are
        /// cleared, and InsertAllElements redraws them with the heights captured beforehand.
        /// </summary>
        public void UpdateLevels(bool updatePosition)
        {
            scheduleControl.CanvasArea.IsMouseOverWorkBlock = false;

            // Captured first so the current heights survive the clear and are passed back into
            // InsertAllElements.
            OrderedDictionary levelsHeights = this.LevelsHeights;

            this.scheduleControl.DesignerElements.Clear();
            this.scheduleControl.TripsDesignerElements.Clear();
            this.scheduleControl.GroupDesignerElements.Clear();
            this.scheduleControl.CanvasArea.ClearChildren();

            // Forces a collection right after the canvas and the element lists drop their
            // references.
            GC.Collect();

            this.scheduleControl.NumberItems = this.Duties.Count;
            this.scheduleControl.UpdateLevels();

            InsertAllElements(levelsHeights);

            UpdateNumberDuties();
        }

        /// <summary>
        /// Redraws one duty's level. It removes the duty's level control and every designer element
        /// in its group, then reinserts the level at the same grid row and redraws its work blocks.
        /// Nothing happens when no level control has this DutyId or when its group name is empty.
        /// </summary>
        public void UpdateLevel(int id)
        {
            String group = string.Empty;
            int rowIndex = -1;
            Grid myGrid = scheduleControl.gridLevelsPanel;

            foreach (UIElement child in myGrid.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl childDuty = (DutyLevelControl)child;
                    if (childDuty.DutyId == id)
                    {
                        group = childDuty.GroupName;
                        // The loop breaks right after removing the child, so the modified Children
                        // collection is not enumerated further.
                        myGrid.Children.Remove(child);
                        // The row is read from the removed control, so the reinserted level takes
                        // the same row.
                        rowIndex = Convert.ToInt32(child.GetValue(Grid.RowProperty));
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(group))
            {
                return;
            }

            if (this.scheduleControl.GroupDesignerElements.ContainsKey(group))
            {
                // Trip elements are also listed in TripsDesignerElements, so they are removed from
                // both lists.
                List<DesignerElementVisualLayer> itemList = this.scheduleControl.GroupDesignerElements[group];
                foreach (DesignerElementVisualLayer element in itemList)
                {
                    this.scheduleControl.CanvasArea.RemoveVisual(element.UiElement);
                    this.scheduleControl.DesignerElements.Remove(element);
                    if (element.DesignerElementType == DesignerElementType.Trip)
                    {
                        this.scheduleControl.TripsDesignerElements.Remove(element);
                    }
                }

                this.scheduleControl.ClearGroup(group);
            }

            // Every duty with this id is reinserted. GridRowIndex is set to the duty's position in
            // Duties, while the control goes back into the old row.
            for (int i = 0; i < this.Duties.Count; i++)
            {
                Duty duty = this.Duties[i];
                if (duty.Id == id)
                {
                    InsertLevelDuty(rowIndex, duty, myGrid);
                    duty.GridRowIndex = i;
                    InsertDutyWorkBlocks(duty);
                }
            }
        }

        /// <summary>
        /// Sets the schedule label tooltip to the duty count followed by a resource text for driver
        /// or vehicle duties. For example, 12 duties give "12 " followed by that text.
        /// </summary>
        private void UpdateNumberDuties()
        {
            string newToolTip = string.Format("{0} {1}",
                this.Duties.Count, _isDriverDuty ? this.Resources["ControlTypeToolTip_DriverDuties"] : this.Resources["ControlTypeToolTip_VehicleDuties"]);

            this.scheduleControl.LabelControlTypeTooltip = newToolTip;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// _isHoursOrLevelsZoom is set before UpdateElementsPositions runs. Row heights are not
        /// re-read here, unlike in the level zoom methods.
        /// </summary>
        public void DecreaseHoursZoom()
        {
            this.scheduleControl.DecreaseHoursZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
        }

        public void IncreaseHoursZoom()
        {
            this.scheduleControl.IncreaseHoursZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
        }

        /// <summary>
        /// After the rows change, LevelsHeights is refreshed from the grid, so later rebuilds such
        /// as UpdateLevels reuse the zoomed heights.
        /// </summary>
        public void IncreaseLevelsZoom()
        {
            this.scheduleControl.IncreaseLevelsZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
            this.LevelsHeights = GetLevelsHeight();
        }

        public void DecreaseLevelsZoom()
        {
            this.scheduleControl.DecreaseLevelsZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
            this.LevelsHeights = GetLevelsHeight();
        }

        /// <summary>
        /// Changes both axes in one step, levels first, with a single repositioning pass and a
        /// single height refresh.
        /// </summary>
        public void IncreaseZoom()
        {
            this.scheduleControl.IncreaseLevelsZoom();
            this.scheduleControl.IncreaseHoursZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
            this.LevelsHeights = GetLevelsHeight();
        }

        public void DecreaseZoom()
        {
            this.scheduleControl.DecreaseLevelsZoom();
            this.scheduleControl.DecreaseHoursZoom();
            this._isHoursOrLevelsZoom = true;
            this.UpdateElementsPositions();
            this.LevelsHeights = GetLevelsHeight();
        }
        #endregion
    }

    /// <summary>
    /// Code in this file only tests for VehicleDuties, so DriverDuties and Trips take the same
    /// branches.
    /// </summary>
    public enum ScheduleControlTypes
    {
        VehicleDuties,
        DriverDuties,
        Trips
    }
}
