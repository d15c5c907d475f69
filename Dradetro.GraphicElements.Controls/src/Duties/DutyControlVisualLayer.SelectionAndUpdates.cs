/*
 * Keeps the schedule's visuals in step with the duty model: it highlights work blocks and duty
 * levels, updates level state and style, and rebuilds work block and trip visuals after a change.
 * Each drawn item is a DesignerElementVisualLayer wrapping a domain object (WorkBlock or Trip) and
 * a Visual. scheduleControl keeps it in three places at once: the flat DesignerElements list, the
 * per-duty GroupDesignerElements list keyed as "DutyType:DutyId", and TripsDesignerElements for
 * trips. The same Visual also sits on CanvasArea. Update methods remove or add an element in all
 * of these together, and find a duty's elements by a Tag prefix of the form "dutyId_workBlockId_".
 * Most rebuilds finish by calling SendWorkBlocksBack for each touched group and recomputing the
 * connectors between work blocks from all remaining work block elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using Dradetro.GraphicElements.Controls.Duties.Levels;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Duties.WorkBlocks;
using System.Windows.Controls;
using Dradetro.GraphicElements.Controls.Trips.Model;
using Point = System.Windows.Point;
using Dradetro.GraphicElements.Controls.Trips;
using WpfControls = System.Windows.Controls;
using Dradetro.WPF.UI.Controls;

namespace Dradetro.GraphicElements.Controls.Duties
{
    public partial class DutyControlVisualLayer
    {
        #region Public Methods
        /// <summary>
        /// Highlights the first work block that matches both its id and its parent duty. The
        /// OnWorkBlockSelectedDelegate callback runs only when such a block was found.
        /// </summary>
        public void SelectWorkBlock(int workBlockId, int graphicParentDutyId)
        {
            List<DesignerElementVisualLayer> elements = this.scheduleControl.DesignerElements;
            bool workBlockFound = false;
            foreach (DesignerElementVisualLayer designerElement in elements)
            {
                if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    // Every element typed WorkBlock is expected to carry a WorkBlock as
                    // DomainData; the cast relies on that pairing.
                    WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                    // A block with the right id but a different GraphicParentDutyId is passed
                    // over, so only that duty's copy is highlighted.
                    if (workBlock.Id == workBlockId && workBlock.GraphicParentDutyId == graphicParentDutyId)
                    {
                        // Only the one matched element is passed to the selection visuals.
                        this.UpdateElementsSelectionVisuals(new List<DesignerElementVisualLayer> { designerElement });
                        workBlockFound = true;
                        // Stops at the first match, so at most one element is highlighted even if
                        // several share both keys.
                        break;
                    }
                }
            }

            // The callback gets a one-item list holding the requested id.
            if (workBlockFound && this.OnWorkBlockSelectedDelegate != null)
                this.OnWorkBlockSelectedDelegate(new List<int> { workBlockId });
        }

        /// <summary>
        /// A null graphicParentDutyId matches blocks in any duty. The scan stops once every id is
        /// found. OnWorkBlockSelectedDelegate gets the full list passed in, not only the ids that were
        /// found.
        /// </summary>
        public void SelectWorkBlocks(List<int> workBlockIds, int? graphicParentDutyId)
        {
            List<DesignerElementVisualLayer> elements = scheduleControl.DesignerElements;
            List<DesignerElementVisualLayer> workBlocksElements = new List<DesignerElementVisualLayer>();

            // Works on a copy so that removing found ids below leaves the caller's list as it was.
            List<int> workBlocksIdsTmp = workBlockIds.ToList();

            foreach (DesignerElementVisualLayer designerElement in elements)
            {
                if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    WorkBlock workBlock = (WorkBlock)designerElement.DomainData;
                    // When a duty filter is given, blocks of other duties are skipped before any
                    // id matching.
                    if (graphicParentDutyId != null && workBlock.GraphicParentDutyId != graphicParentDutyId)
                        continue;

                    // Remove drops one occurrence only. For example, the input [5, 5] with a null
                    // duty filter lets two different elements with id 5 be selected, and the scan
                    // ends only after both are found.
                    if (workBlocksIdsTmp.Contains(workBlock.Id))
                    {
                        workBlocksElements.Add(designerElement);
                        workBlocksIdsTmp.Remove(workBlock.Id);
                    }

                    // An empty input list leaves the copy empty, so the loop stops at the first
                    // work block and nothing is selected.
                    if (workBlocksIdsTmp.Count == 0)
                        break;
                }
            }

            // Visuals and the callback are both skipped when OnWorkBlockSelectedDelegate is null, even if
            // matches were found.
            if (workBlocksElements.Count > 0 && this.OnWorkBlockSelectedDelegate != null)
            {
                this.UpdateElementsSelectionVisuals(workBlocksElements);
                this.OnWorkBlockSelectedDelegate(workBlockIds);
            }
        }

        /// <summary>
        /// Styles every level whose DutyId matches and leaves other levels as they are;
        /// ClearDutiesSelection is what resets them.
        /// </summary>
        public void SelectDuty(int id)
        {
            Grid levels = this.scheduleControl.gridLevelsPanel;
            foreach (object child in levels.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl level = (DutyLevelControl)child;
                    if (level.DutyId == id)
                    {
                        level.RectangleStyle = (Style)this.Resources["LevelsSelectedStyle"];
                        level.dutyRectangle.LabelContent.FontWeight = FontWeights.Bold;
                        // The shadow is opaque black (all scRGB colour channels 0, alpha 1), cast
                        // at 320 degrees, 5 units deep and at half opacity.
                        level.Effect = new System.Windows.Media.Effects.DropShadowEffect { Color = new Color { ScA = 1, ScB = 0, ScG = 0, ScR = 0 }, Direction = 320, ShadowDepth = 5, Opacity = .5 };
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what SelectDuty applies (style, bold label, shadow) on every DutyLevelControl in
        /// the levels grid, selected or not.
        /// </summary>
        public void ClearDutiesSelection()
        {
            Grid levels = this.scheduleControl.gridLevelsPanel;
            foreach (object child in levels.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl level = (DutyLevelControl)child;
                    level.RectangleStyle = (Style)this.Resources["LevelsNormalStyle"];
                    level.dutyRectangle.LabelContent.FontWeight = FontWeights.Normal;
                    level.Effect = null;
                }
            }
        }


        /// <summary>
        /// Resizing a work block only hides the relief point marker here, through
        /// ClearReliefPointControl.
        /// </summary>
        private void SetWorkBlockControlResizing()
        {
            ClearReliefPointControl();
        }

        /// <summary>
        /// Returns the DutyId of the level where a drag started, or -1 when no drag start is
        /// stored.
        /// </summary>
        public int GetSelectedLevel()
        {
            return _levelDragStart != null ? _levelDragStart.DutyId : -1;
        }

        /// <summary>
        /// Expects this control's resources to hold a merged dictionary at index 0 that itself has
        /// a merged dictionary at index 0. Setting Source on that inner dictionary reloads it from
        /// the scheme's URI.
        /// </summary>
        internal void SetResource(string colorScheme)
        {
            ResourceDictionary resource = this.Resources.MergedDictionaries[0];
            ResourceDictionary resource1 = resource.MergedDictionaries[0];
            resource1.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);
            // The schedule control gets the same scheme so that both layers change colours
            // together; UpdateLayout then applies the new resources.
            this.scheduleControl.SetResource(colorScheme);

            this.UpdateLayout();
        }

        public void ShowHideHoursLines(bool visible)
        {
            this.scheduleControl.ShowHideHoursLines(visible);
        }

        internal void ClosePopUp()
        {
            // Every DutyLevelControl in the levels grid is told to close its pop-up; other
            // children are ignored.
            foreach (object child in scheduleControl.gridLevelsPanel.Children)
            {
                if (child is DutyLevelControl)
                    ((DutyLevelControl)child).ClosePopUp();
            }
        }

        public void ClearInsertingWorkBlock()
        {
            _newWorkBlockFirstPointClicked = null;
        }

        /// <summary>
        /// Only WorkBlockControlVisualLayer instances that are direct children of CanvasArea are
        /// enabled or disabled; a true isLock disables them.
        /// </summary>
        public void LockWorkBlocks(bool isLock)
        {
            foreach (object child in scheduleControl.CanvasArea.Children)
            {
                if (child is WorkBlockControlVisualLayer)
                {
                    var workBlockControl = (WorkBlockControlVisualLayer)child;
                    workBlockControl.IsEnabled = !isLock;
                }
            }
        }

        /// <summary>
        /// Writes new node names into every work block whose start or end node id is a key in
        /// nodes, then redraws those blocks and re-layers their groups.
        /// </summary>
        public void UpdateWorkBlocksByNodeIds(Dictionary<int, string> nodes)
        {
            // Only work block elements are scanned; trips are left as they are.
            var workBlocksDEs = scheduleControl.DesignerElements.FindAll(
                 delegate(DesignerElementVisualLayer de)
                 {
                     return de.DesignerElementType == DesignerElementType.WorkBlock;
                 }
             );

            var workBlocksDEsRefreshed = new List<DesignerElementVisualLayer>();
            var pairingsGroups = new List<string>();

            foreach (KeyValuePair<int, string> node in nodes)
            {
                int nodeId = node.Key;
                string nodeName = node.Value;

                foreach (DesignerElementVisualLayer de in workBlocksDEs)
                {
                    var workBlock = ((WorkBlock)de.DomainData);
                    var hasNodeChanged = false;

                    // A null or empty name skips the node entirely, so the block keeps its old
                    // name for that node.
                    if (string.IsNullOrEmpty(nodeName))
                        continue;

                    // Start and end are checked separately; a block that starts and ends at the
                    // same node gets both names and is recorded once for that node.
                    if (workBlock.StartNodeId == nodeId)
                    {
                        hasNodeChanged = true;
                        workBlock.StartNode = nodeName;
                        // Each group name is stored once, however many of its blocks change.
                        if (!pairingsGroups.Contains(de.GroupName))
                            pairingsGroups.Add(de.GroupName);
                    }

                    if (workBlock.EndNodeId == nodeId)
                    {
                        hasNodeChanged = true;
                        workBlock.EndNode = nodeName;
                        if (!pairingsGroups.Contains(de.GroupName))
                            pairingsGroups.Add(de.GroupName);
                    }

                    // The list is built per node, so a block whose start matches one node and
                    // whose end matches another is added twice and rebuilt twice below.
                    if (hasNodeChanged)
                        workBlocksDEsRefreshed.Add(de);
                }
            }

            // Redraws happen only after all names are written, so each rebuilt visual shows the
            // final names.
            foreach (var de in workBlocksDEsRefreshed)
            {

                this.UpdateWorkBlock(de);
            }

            if (pairingsGroups.Count > 0)
            {
                // Selection is cleared before re-layering because the selected visuals were just
                // replaced.
                this.ClearSelection();

                foreach (var group in pairingsGroups)
                {
                    this.scheduleControl.SendWorkBlocksBack(group);
                }
            }
        }

        /// <summary>
        /// Rebuilds one work block visual in place. The element object stays in DesignerElements
        /// and its group; only its UiElement is swapped.
        /// </summary>
        private void UpdateWorkBlock(DesignerElementVisualLayer de)
        {
            WorkBlock workBlock = ((WorkBlock)de.DomainData);
            // The old visual leaves the canvas first so that the new one does not sit on top of a
            // stale copy.
            this.scheduleControl.CanvasArea.RemoveVisual(de.UiElement);

            Visual oldWorkBlockControl = de.UiElement;
            // Keeps the old Tag, because removal code finds elements by its "dutyId_" prefix. A
            // visual without a Tag would fail here on ToString.
            String controlTag = oldWorkBlockControl.GetValue(TagProperty).ToString();
            // The new visual is positioned from the block's own GraphicParentDutyId.
            oldWorkBlockControl = GetWorkBlock(workBlock, workBlock.GraphicParentDutyId);
            oldWorkBlockControl.SetValue(TagProperty, controlTag);
            de.UiElement = oldWorkBlockControl;
            de.DomainData = workBlock;
            this.scheduleControl.CanvasArea.AddVisual(oldWorkBlockControl);
        }

        /// <summary>
        /// Re-adds an element that the caller has already removed from the canvas, DesignerElements
        /// and its group, rebuilding its visual at the given level y and height. Unlike the other
        /// overload, it does not remove anything itself.
        /// </summary>
        private void UpdateWorkBlock(DesignerElementVisualLayer de, WorkBlock workBlock, double y, double lastLevelHeight)
        {
            Visual oldWorkBlockControl = de.UiElement;
            String controlTag = oldWorkBlockControl.GetValue(TagProperty).ToString();

            oldWorkBlockControl = GetWorkBlock(workBlock, y, lastLevelHeight);
            oldWorkBlockControl.SetValue(TagProperty, controlTag);

            de.UiElement = oldWorkBlockControl;
            de.DomainData = workBlock;
            this.scheduleControl.CanvasArea.AddVisual(oldWorkBlockControl);

            // The element goes back into both the flat list and its group, undoing the removal
            // done in UpdateWorkBlocks.
            this.scheduleControl.DesignerElements.Add(de);
            this.scheduleControl.AddGroupElement(de);
        }

        /// <summary>
        /// Applies a new line colour to every non-empty trip that lists lineId, across all work
        /// block elements, and refreshes each affected block.
        /// </summary>
        public void UpdateWorkBlocksByLineId(int lineId, SolidColorBrush newLineColor)
        {
            List<DesignerElementVisualLayer> workBlocksDEs = this.scheduleControl.DesignerElements.FindAll(
                 delegate(DesignerElementVisualLayer de)
                 {
                     return de.DesignerElementType == DesignerElementType.WorkBlock;
                 }
             );

            foreach (DesignerElementVisualLayer de in workBlocksDEs)
            {
                var workBlock = ((WorkBlock)de.DomainData);

                foreach (Trip trip in workBlock.Trips)
                {
                    // Content is refreshed once per matching trip, so a block with three such
                    // trips is refreshed three times.
                    if (!trip.IsEmpty && trip.LineIds.Contains(lineId))
                    {
                        trip.LineColor = newLineColor;
                        (((WorkBlockControlVisualLayer)(object)de.UiElement)).RefreshWorkBlockContent(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every visual of one duty: it clears the duty's group and inserts its work
        /// blocks again from the model. An unknown dutyId does nothing.
        /// </summary>
        public void UpdateDutyContent(int dutyId)
        {
            Duty selectedDuty = null;

            foreach (Duty duty in this.Duties)
            {
                if (duty.Id == dutyId)
                {
                    selectedDuty = duty;
                    break;
                }
            }

            if (selectedDuty == null)
                return;

            // The group key has the form "DutyType:Id", which matches the key built in
            // UpdateWorkBlocks.
            String elementGroupName = String.Format("{0}:{1}", selectedDuty.DutyType, dutyId);
            List<DesignerElementVisualLayer> designerElements = scheduleControl.GroupDesignerElements[elementGroupName];

            foreach (DesignerElementVisualLayer designerElement in designerElements)
            {
                // Each element leaves the canvas, the flat list and, for trips, the trip list; the
                // group list itself is only cleared after the loop because it is being enumerated.
                this.scheduleControl.CanvasArea.RemoveVisual(designerElement.UiElement);
                this.scheduleControl.DesignerElements.Remove(designerElement);
                if (designerElement.DesignerElementType == DesignerElementType.Trip)
                    this.scheduleControl.TripsDesignerElements.Remove(designerElement);
            }

            this.scheduleControl.GroupDesignerElements[elementGroupName].Clear();

            // InsertDutyWorkBlocks redraws the duty from selectedDuty's current model.
            this.InsertDutyWorkBlocks(selectedDuty);
        }

        /// <summary>
        /// The overloads below each fill in one default (isToCreateIfNecessary false,
        /// isToCheckIfTripIsAlreadyAdded false, newDutyId null, isToRemoveOnlyIfInDuty false) and
        /// forward to the eight-argument version.
        /// </summary>
        public void UpdateWorkBlocks(int dutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds)
        {
            this.UpdateWorkBlocks(dutyId, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, false);
        }

        public void UpdateWorkBlocks(int dutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds, bool isToCreateIfNecessary)
        {
            this.UpdateWorkBlocks(dutyId, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, isToCreateIfNecessary, false);
        }

        public void UpdateWorkBlocks(int dutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds, bool isToCreateIfNecessary, bool isToCheckIfTripIsAlreadyAdded)
        {
            // With no target duty, new blocks are inserted into the same duty the old ones came
            // from.
            this.UpdateWorkBlocks(dutyId, null, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, false, isToCreateIfNecessary, isToCheckIfTripIsAlreadyAdded);
        }

        public void UpdateWorkBlocks(int dutyId, int? newDutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds)
        {
            this.UpdateWorkBlocks(dutyId, newDutyId, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, false);
        }

        public void UpdateWorkBlocks(int dutyId, int? newDutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds, bool isToCreateIfNecessary)
        {
            // isToRemoveOnlyIfInDuty is set to false here, so old elements are removed even when
            // their block is no longer in the duty's list.
            this.UpdateWorkBlocks(dutyId, newDutyId, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, false, isToCreateIfNecessary);
        }

        public void UpdateWorkBlocks(int dutyId, int? newDutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds, bool isToRemoveOnlyIfInDuty, bool isToCreateIfNecessary)
        {
            this.UpdateWorkBlocks(dutyId, newDutyId, oldWorkBlocksIds, isToInsertOldAgain, newWorkBlocksIds, isToRemoveOnlyIfInDuty, isToCreateIfNecessary, false);
        }

        /// <summary>
        /// Works in two phases. First it removes the old work blocks of duty dutyId (optionally
        /// redrawing them) together with their trips. Then it draws newWorkBlocksIds from the
        /// target duty (newDutyId if found, otherwise dutyId). Finally it re-layers each touched
        /// group and rebuilds the connectors.
        /// </summary>
        public void UpdateWorkBlocks(int dutyId, int? newDutyId, List<int> oldWorkBlocksIds, bool isToInsertOldAgain, List<int> newWorkBlocksIds, bool isToRemoveOnlyIfInDuty, bool isToCreateIfNecessary, bool isToCheckIfTripIsAlreadyAdded)
        {
            // Selection is cleared up front because the selected visuals may be removed.
            this.ClearSelection();

            int? graphicParentDutyId = null;
            Duty duty = null;
            Duty toMoveDuty = null;

            // Finds the source and the optional target duty in one pass and stops once every duty
            // it needs is known. When dutyId equals newDutyId, both are set on the same item.
            foreach (Duty dutyWB in this.Duties)
            {
                if (dutyWB.Id == dutyId)
                {
                    duty = dutyWB;
                    if (newDutyId == null || toMoveDuty != null)
                        break;
                }

                if (newDutyId != null && dutyWB.Id == (int)newDutyId)
                {
                    toMoveDuty = dutyWB;
                    if (duty != null)
                        break;
                }
            }

            // An unknown source duty ends the call before any visual changes, including the
            // connector rebuild.
            if (duty == null)
                return;
            
            // Refreshes the source duty's state indicator before its blocks change.
            UpdateDutyState(duty);

            DesignerElementVisualLayer designerElement;
            double y;
            double lastLevelHeight;

            // Collects the names of groups that changed, so they can be re-layered at the end.
            List<string> elementsToOrder = new List<string>();

            // Ids of trips drawn during this call; for non-driver duties, a trip shared by several
            // blocks is drawn only once.
            List<int> tripIds = new List<int>();

            if (oldWorkBlocksIds != null && oldWorkBlocksIds.Count > 0)
            {
                foreach (int oldWorkBlockId in oldWorkBlocksIds)
                {
                    designerElement = this.scheduleControl.DesignerElements.Find(
                        delegate(DesignerElementVisualLayer de)
                        {
                            // Matches on block id and the Tag prefix "dutyId_". For duty 12, a tag
                            // "12_40_WorkBlockControl_..." matches, but "120_40_..." does not,
                            // because of the underscore.
                            return de.DesignerElementType == DesignerElementType.WorkBlock && ((WorkBlock)de.DomainData).Id == oldWorkBlockId && de.UiElement.GetValue(TagProperty).ToString().StartsWith(string.Format("{0}_", duty.Id.ToString()));
                        }
                    );

                    if (designerElement != null)
                    {
                        String groupName = designerElement.GroupName;
                        // The group is queued for re-layering even if the isToRemoveOnlyIfInDuty
                        // check below skips the removal.
                        if (!elementsToOrder.Contains(groupName))
                            elementsToOrder.Add(groupName);

                        // A null result means the block id is not in the duty's current WorkBlocks
                        // list.
                        WorkBlock workBlock = null;
                        foreach (WorkBlock wb in duty.WorkBlocks)
                        {
                            if (wb.Id == oldWorkBlockId)
                            {
                                workBlock = wb;
                                break;
                            }
                        }

                        // With isToRemoveOnlyIfInDuty, blocks missing from the duty keep their
                        // visuals.
                        if (isToRemoveOnlyIfInDuty && workBlock == null)
                            continue;

                        // The element is taken out of the canvas, its group and the flat list
                        // together; UpdateWorkBlock with a level y adds it back to all three when
                        // it is redrawn.
                        this.scheduleControl.CanvasArea.RemoveVisual(designerElement.UiElement);
                        this.scheduleControl.RemoveGroupElement(designerElement);
                        this.scheduleControl.DesignerElements.Remove(designerElement);

                        bool workBlockFromTrip = false;
                        // Falls back to the element's own WorkBlock so that its trips can still be
                        // matched for removal. The flag stops it from being redrawn.
                        if (workBlock == null)
                        {
                            workBlock = (WorkBlock)designerElement.DomainData;
                            workBlockFromTrip = true;
                        }

                        // Trip elements to drop are collected first and removed from this group
                        // list after the loop, because the list is being enumerated.
                        List<DesignerElementVisualLayer> virtualizationGroupWorkBlocksDEs = this.scheduleControl.GroupDesignerElements[groupName];
                        List<DesignerElementVisualLayer> toRemoveFromGroupList = new List<DesignerElementVisualLayer>();
                        // If driver duty, only remove trips elements that contains the work block id
                        foreach (DesignerElementVisualLayer visualLayerDE in virtualizationGroupWorkBlocksDEs)
                        {
                            DesignerElementType deType = visualLayerDE.DesignerElementType;
                            if (deType == DesignerElementType.Trip)
                            {
                                bool remove = false;
                                if (_isDriverDuty)
                                {
                                    // A driver duty removes trips by Tag prefix
                                    // "dutyId_workBlockId_". For duty 12 and block 40 this is
                                    // "12_40_", which matches "12_40_7_Trip_...".
                                    remove = visualLayerDE.UiElement.GetValue(FrameworkElement.TagProperty).ToString().StartsWith(string.Format("{0}_{1}_", duty.Id, workBlock.Id));
                                }
                                else
                                {
                                    Trip trip = (Trip)visualLayerDE.DomainData;
                                    // A trip already redrawn in this call keeps its element.
                                    if (tripIds.Contains(trip.Id))
                                        continue;

                                    // A trip linked to no vehicle duty is always removed.
                                    if (trip.VehicleDutyIds.Count == 0)
                                    {
                                        remove = true;
                                    }
                                    else
                                    {
                                        // Otherwise the trip is removed if either side links the
                                        // two: the trip lists this block in WorkBlocksTimes, or
                                        // the block lists the trip in Trips.
                                        foreach (WorkBlockTime wbID in trip.WorkBlocksTimes)
                                        {
                                            if (wbID.Id == workBlock.Id)
                                            {
                                                remove = true;
                                                break;
                                            }
                                        }

                                        if (!remove)
                                        {
                                            foreach (Trip tw in workBlock.Trips)
                                            {
                                                if (tw.Id == trip.Id)
                                                {
                                                    remove = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (remove)
                                {
                                    this.scheduleControl.CanvasArea.RemoveVisual(visualLayerDE.UiElement);
                                    this.scheduleControl.DesignerElements.Remove(visualLayerDE);
                                    this.scheduleControl.TripsDesignerElements.Remove(visualLayerDE);
                                    toRemoveFromGroupList.Add(visualLayerDE);
                                }
                            }
                        }

                        foreach (DesignerElementVisualLayer visualLayerDE in toRemoveFromGroupList)
                        {
                            virtualizationGroupWorkBlocksDEs.Remove(visualLayerDE);
                        }
                        // Relief points of the source duty are recomputed after each removed
                        // block.
                        UpdateReliefPoints(duty);
                        // Records that the source duty's relief points are already updated, so the
                        // second phase can skip repeating that for the same duty.
                        graphicParentDutyId = duty.Id;

                        if (workBlockFromTrip)
                            workBlock = null;

                        // Redraws only when asked, when the removed visual was a DrawingVisual,
                        // and when the block came from the duty's own list.
                        if ((isToInsertOldAgain && designerElement.UiElement is DrawingVisual) && workBlock != null)
                        {
                            // GetLastLevelHeight supplies the duty level's y and height, which
                            // place both the block and its trips.
                            GetLastLevelHeight(duty.Id, out lastLevelHeight, out y);
                            UpdateWorkBlock(designerElement, workBlock, y, lastLevelHeight);

                            // Add trips
                            foreach (Trip trip in workBlock.Trips)
                            {
                                if (_isDriverDuty || !tripIds.Contains(trip.Id))
                                {
                                    DrawingVisual oldTripPolygon = GetFullTrip(trip, y, lastLevelHeight);
                                    // The tag starts with "dutyId_workBlockId_" so that later
                                    // prefix searches find it, and the Guid makes each tag unique.
                                    String oldTag = string.Format("{0}_{1}_{2}_Trip_{3}", duty.Id, workBlock.Id, trip.Id, Guid.NewGuid());
                                    oldTripPolygon.SetValue(TagProperty, oldTag);
                                    if (_isDriverDuty)
                                    {
                                        // In a driver duty, the trip drawing is clipped to the
                                        // block's bounds so it does not spill outside the block.
                                        oldTripPolygon.Clip = new System.Windows.Media.RectangleGeometry(((DrawingVisual)designerElement.UiElement).ContentBounds);
                                    }
                                    AddTrip(trip, oldTripPolygon, oldTag, groupName);
                                    tripIds.Add(trip.Id);
                                }
                            }
                        }
                    }
                    else if (isToCreateIfNecessary)
                    {
                        // When no element exists and creation is allowed, the id joins the new
                        // list and is drawn in the second phase. A non-null caller list is
                        // extended in place.
                        if (newWorkBlocksIds == null)
                        {
                            newWorkBlocksIds = new List<int> { oldWorkBlockId };
                        }
                        else
                        {
                            newWorkBlocksIds.Add(oldWorkBlockId);
                        }
                    }
                }
            }

            if (toMoveDuty != null)
            {
                // From here on, duty is the target duty when one was found, so new blocks are
                // drawn into its level.
                duty = toMoveDuty;
                UpdateDutyState(duty);
            }

            if (newWorkBlocksIds != null && newWorkBlocksIds.Count > 0)
            {
                // Add WorkBlocks/ WorkBlockControl
                GetLastLevelHeight(duty.Id, out lastLevelHeight, out y);
                // The font size is derived from the target level's height, so labels scale with
                // the level.
                double fontSize = this.GetDutyFontSize(lastLevelHeight);

                // New elements join the target duty's group, and that group is queued for
                // re-layering.
                String groupName = String.Format("{0}:{1}", duty.DutyType, duty.Id);
                if (!elementsToOrder.Contains(groupName))
                    elementsToOrder.Add(groupName);

                foreach (int workBlockId in newWorkBlocksIds)
                {
                    // Ids with no block in the target duty's WorkBlocks are skipped without error.
                    for (int i = 0; i < duty.WorkBlocks.Count; i++)
                    {
                        WorkBlock workBlock = duty.WorkBlocks[i];

                        if (workBlock.Id == workBlockId)
                        {
                            DrawingVisual workBlockPolygon = GetWorkBlock(workBlock, y, lastLevelHeight, fontSize);
                            String tag = String.Format("{0}_{1}_WorkBlockControl_{2}", duty.Id, workBlock.Id, Guid.NewGuid());
                            workBlockPolygon.SetValue(TagProperty, tag);
                            AddWorkBlockControl(workBlock, workBlockPolygon, tag, groupName);

                            // Add trips
                            foreach (Trip trip in workBlock.Trips)
                            {
                                if (_isDriverDuty || !tripIds.Contains(trip.Id))
                                {
                                    if (!_isDriverDuty)
                                    {
                                        // When asked, a trip that already has an element in this
                                        // group is not drawn again. Driver duties never take this
                                        // check.
                                        if (isToCheckIfTripIsAlreadyAdded)
                                        {
                                            bool alreadyExists = false;
                                            foreach (DesignerElementVisualLayer de in this.scheduleControl.TripsDesignerElements)
                                            {
                                                if (de.GroupName == groupName && ((Trip)de.DomainData).Id == trip.Id)
                                                {
                                                    alreadyExists = true;
                                                }
                                            }

                                            if (alreadyExists)
                                                continue;
                                        }
                                    }

                                    DrawingVisual fullTrip = GetFullTrip(
                                        trip,
                                        y,
                                        lastLevelHeight);

                                    String tripTag = String.Format("{0}_{1}_{2}_Trip_{3}", duty.Id, workBlock.Id, trip.Id, Guid.NewGuid());
                                    fullTrip.SetValue(TagProperty, tripTag);
                                    if (_isDriverDuty)
                                    {
                                        // As above, trips of a driver duty are clipped to the new
                                        // block's bounds.
                                        fullTrip.Clip = new System.Windows.Media.RectangleGeometry(workBlockPolygon.ContentBounds);
                                    }

                                    AddTrip(trip, fullTrip, tripTag, groupName);

                                    tripIds.Add(trip.Id);
                                }
                            }

                            break;
                        }
                    }
                }

                // Relief points are updated unless the first phase already did so for this same
                // duty. Moving blocks from duty 3 to duty 5 updates duty 5 here, while changes
                // within duty 3 alone skip it.
                if (!graphicParentDutyId.HasValue || graphicParentDutyId != duty.Id)
                    UpdateReliefPoints(duty);
            }

            foreach (string elementGroupName in elementsToOrder)
            {
                // Each touched group is passed to SendWorkBlocksBack once, after all additions and
                // removals.
                scheduleControl.SendWorkBlocksBack(elementGroupName);
            }

            // Connectors are rebuilt from the full element list, so they reflect both removed and
            // added blocks.
            this.UpdateWorkBlockConnectors();
        }

        /// <summary>
        /// Stores the state on the model duty first, then copies it to its level control. Only the
        /// first duty with that id is changed.
        /// </summary>
        public void UpdateDutyState(int id, Levels.TrafficLight.TrafficLight.States state, string stateContent)
        {
            foreach (Duty duty in Duties)
            {
                if (duty.Id == id)
                {
                    duty.State = state;
                    duty.StateContent = stateContent;
                    UpdateDutyState(duty);
                    break;
                }
            }
        }

        /// <summary>
        /// Copies State and StateContent to the first DutyLevelControl with the same DutyId; if
        /// none exists, nothing changes.
        /// </summary>
        internal void UpdateDutyState(Duty duty)
        {
            foreach (Object child in scheduleControl.gridLevelsPanel.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl dutyLevel = (DutyLevelControl)child;
                    if (dutyLevel.DutyId == duty.Id)
                    {
                        dutyLevel.CircleState = duty.State;
                        dutyLevel.CirclePopUpMessage = duty.StateContent;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The default call discards the previous connectors.
        /// </summary>
        private void UpdateWorkBlockConnectors()
        {
            UpdateWorkBlockConnectors(true);
        }

        private void UpdateWorkBlockConnectors(bool clearPrevious)
        {
            // The point map is rebuilt from scratch on every call, so stale entries from removed
            // blocks do not remain.
            _dutiesPoints = new Dictionary<int, List<PointPairColor>>();

            foreach (DesignerElementVisualLayer designerElement in scheduleControl.DesignerElements)
            {
                if (designerElement.DesignerElementType == DesignerElementType.WorkBlock)
                {
                    var workBlock = (WorkBlock)designerElement.DomainData;

                    // Blocks whose end lies left of their start are left out of the connector
                    // points.
                    if (workBlock.EndX < workBlock.StartX)
                        continue;

                    // Each block registers its linked duties over its x range, at its Y and with
                    // the drawn visual's height.
                    AddOtherDutiesPositions(workBlock.Duties, workBlock.StartX, workBlock.EndX, workBlock.Y, ((DrawingVisual)designerElement.UiElement).ContentBounds.Height);
                }
            }

            // The collected _dutiesPoints are handed to ConnectWorkBlocks.
            ConnectWorkBlocks(clearPrevious);
        }

        /// <summary>
        /// Removes a duty from the model, its level row, its group's visuals and its LevelsHeights
        /// entry, then shifts the remaining elements and rebuilds the connectors.
        /// </summary>
        public void RemoveDuty(int dutyId)
        {
            foreach (Duty duty in this.Duties)
            {
                if (duty.Id == dutyId)
                {
                    // Leaves the loop right after Remove, because continuing to enumerate a
                    // modified collection would throw.
                    this.Duties.Remove(duty);
                    break;
                }
            }

            UpdateNumberDuties();

            // The index is the duty's position among LevelsHeights keys, used as its grid row.
            // With keys 4, 9, 2 and dutyId 9, the index is 1. If the id is absent, the index ends
            // at the last position.
            int index = -1;

            foreach (object key in LevelsHeights.Keys)
            {
                index++;
                if (key is int && (int)key == dutyId)
                    break;
            }
            
            String elementGroupName = String.Empty;
            
            // Remove DutyLevelControl
            Grid levelsPanel = scheduleControl.gridLevelsPanel;
            foreach (var child in levelsPanel.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl level = (DutyLevelControl)child;
                    
                    // The level is found by grid row, not by DutyId, so row numbers must follow
                    // LevelsHeights key order.
                    if ((int)level.GetValue(WpfControls.Grid.RowProperty) == index)
                    {
                        elementGroupName = level.GroupName;
                        // Breaks right after removing the child, because the Children collection
                        // has just changed.
                        levelsPanel.Children.Remove((UIElement)child);
                        scheduleControl.RemoveLevel(index);
                        break;
                    }
                }
            }

            if (String.IsNullOrEmpty(elementGroupName))
            {
                // If elementGroupName is empty, then this duty has no work blocks
                this.UpdateLevels(true);
                return;
            }

            // Remove all virtualization group elements
            List<DesignerElementVisualLayer> virtualizationGroupElements;
            // Every element of the group leaves the flat list, the trip list when it is a trip,
            // and the canvas before the group itself is cleared.
            if (scheduleControl.GroupDesignerElements.ContainsKey(elementGroupName))
            {
                virtualizationGroupElements = scheduleControl.GroupDesignerElements[elementGroupName];
                foreach (DesignerElementVisualLayer designerElement in virtualizationGroupElements)
                {
                    if (designerElement.DesignerElementType == DesignerElementType.Trip)
                        this.scheduleControl.TripsDesignerElements.Remove(designerElement);

                    this.scheduleControl.DesignerElements.Remove(designerElement);
                    scheduleControl.CanvasArea.RemoveVisual(designerElement.UiElement);
                }
            }

            scheduleControl.ClearGroup(elementGroupName);
            // Only rows after the removed one need repositioning; removing the last row leaves
            // every other position as it was. LevelsHeights still holds the removed duty at this
            // point.
            if (index != LevelsHeights.Count - 1)
                UpdateElementsPositions();

            LevelsHeights.Remove(dutyId);
            UpdateWorkBlockConnectors(true);
        }

        /// <summary>
        /// Sets a level's traffic light state and message directly, without writing them back to
        /// the Duty model, unlike UpdateDutyState.
        /// </summary>
        public void UpdateValidation(int dutyId, Levels.TrafficLight.TrafficLight.States dutyState, string dutyStateContent)
        {
            Grid levelsPanel = scheduleControl.gridLevelsPanel;

            foreach (UIElement child in levelsPanel.Children)
            {
                if (child is DutyLevelControl)
                {
                    DutyLevelControl level = (DutyLevelControl)child;
                    if (level.DutyId == dutyId)
                    {
                        level.CircleState = dutyState;
                        level.CirclePopUpMessage = dutyStateContent;
                        break;
                    }
                }
            }
        }

        private void ResetReliefPointControl()
        {
            // While the right mouse button is held, the relief point marker stays where it is.
            if (_isRightMouseButtonDown)
                return;
            ClearReliefPointControl();
        }

        private void ClearReliefPointControl()
        {
            // Parks the marker far off the visible canvas instead of removing it, and resets its
            // duty, time and relief point to empty values.
            _reliefPointVisual.SetValue(WpfControls.Canvas.LeftProperty, -10000.0);
            _reliefPointVisual.DutyId = -1;
            _reliefPointVisual.Time = -1;
            _reliefPointVisual.ReliefPoint = null;
        }

        #endregion



        /// <summary>
        /// Clips every duty label to the first column's width minus 75; a 300-wide column gives
        /// labels 225.
        /// </summary>
        public void ClipLabels()
        {
            Grid levelsPanel = scheduleControl.gridLevelsPanel;
            double width = scheduleControl.Column0.Width.Value - 75;
            foreach (var child in levelsPanel.Children)
            {
                if (child is DutyLevelControl)
                {
                    var level = (DutyLevelControl)child;
                    level.dutyRectangle.ClipLabel(width);

                }
            }
        }
    }
}
