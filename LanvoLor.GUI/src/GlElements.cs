/*
 * Mirrors the domain schedule in GlWorld.GlDocument (nodes, trips, vehicle and driver duties and
 * their work blocks) into the graphic models of the trip chart and the two duty charts reached
 * through ScheduleContainer. Full loads rebuild each chart's model list and keep the order already
 * held in the charts' height dictionaries. Incremental methods convert only the changed domain
 * objects, patch the existing graphic models and then ask the controls to redraw. Vehicle duties
 * are revalidated with VisualValidation and driver duties with DynamicVisualValidation before
 * their states are copied to the graphics. The domain must already hold each change when these
 * methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GraphicElementsDomainConverters;
using Dradetro.GraphicElements.Controls;
using Dradetro.GraphicElements.Controls.Duties;
using Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight;
using Dradetro.GraphicElements.Controls.Duties.Model;
using Dradetro.GraphicElements.Controls.Trips.Model;
using NodeDomain = LanvoLor.Domain.Network.Node;
using NodeGraphic = Dradetro.GraphicElements.Controls.Trips.Model.Node;
using PassingTimeGraphic = Dradetro.GraphicElements.Controls.Trips.Model.PassingTime;
using TripDomain = LanvoLor.Domain.Schedule.Trip;
using TripGraphic = Dradetro.GraphicElements.Controls.Trips.Model.Trip;
using System.Windows;
using Dradetro.FieldValues.Changes;
using LanvoLor.GUI.Properties;
using Dradetro.WPF.UI.Controls;
using LanvoLor.GUI.GuiEvents;
using LanvoLor.GUI.Forms.WorkBlocks;
using WorkBlockDomain = LanvoLor.Domain.Schedule.WorkBlock;
using WorkBlockGraphic = Dradetro.GraphicElements.Controls.Duties.Model.WorkBlock;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Every method reads the document through GlWorld and writes into the controls held by
    /// ScheduleContainer, so both properties must be set before any load or refresh is called.
    /// </summary>
    public class GlElements
    {
        #region Fields

        #endregion

        #region Properties

        /// <summary>
        /// Passed into every VisualValidation built here. When given to the full constructor, its
        /// OverlapTime is set from the schedule's "G_MaxDelayTime" parameter.
        /// </summary>
        public GlGlobalParameters GLGlobalParameters { get; set; }

        public GlWorld GlWorld { get; set; }

        public ScheduleContainer ScheduleContainer { get; set; }

        /// <summary>
        /// Filter for trip visibility. When it is null every trip is shown; otherwise only trips
        /// whose id is listed are shown. SetTripVisibility reads it on each load and on each
        /// single-trip refresh.
        /// </summary>
        public List<int> TripsIds { get; set; }

        public List<int> NodesIds { get; set; }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the full constructor with nulls, which takes the branch that creates a default
        /// GlGlobalParameters. GlWorld and ScheduleContainer stay null and must be assigned before
        /// any other member is used.
        /// </summary>
        public GlElements()
            : this(null, null, null)
        {
        }
        /// <summary>
        /// When parameters are given, gLWorld and its document's Schedule must be non-null, because
        /// the overlap time is read from them before GlWorld is stored. With null
        /// glGlobalParameters the world is never read, so a null gLWorld is accepted on that path.
        /// </summary>
        public GlElements(GlGlobalParameters glGlobalParameters, GlWorld gLWorld, ScheduleContainer scheduleContainer)
        {
            if (glGlobalParameters != null)
            {
                GLGlobalParameters = glGlobalParameters;
                // If any parameter values exist, one named "G_MaxDelayTime" must be among them,
                // because First throws InvalidOperationException when no element matches. A
                // matching parameter whose Value is null gives an overlap time of 0.
                if (gLWorld.GlDocument.Schedule.ParametersValues != null && gLWorld.GlDocument.Schedule.ParametersValues.Count() > 0)
                {
                    var parameterValue = gLWorld.GlDocument.Schedule.ParametersValues.First(pv => pv.Parameter != null && pv.Parameter.Name == "G_MaxDelayTime");
                    glGlobalParameters.OverlapTime = parameterValue.Value != null ? (int)parameterValue.Value.Value : 0;
                }
                else
                {
                    // With no parameter values, SetMaxDelayTime is called on the document, but the
                    // overlap time is still set to 0 here rather than read back.
                    MainWindowClass.SetMaxDelayTime(gLWorld.GlDocument);
                    glGlobalParameters.OverlapTime = 0;
                }
            }
            else
            {
                GLGlobalParameters = new GlGlobalParameters();
            }
            GlWorld = gLWorld;
            ScheduleContainer = scheduleContainer;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds all three graphic models without redrawing them. Trips come first because
        /// LoadTripsDomainIntoGraphic also hands the final node id list to the duty schedules. Each
        /// duty load revalidates its duties before converting them.
        /// </summary>
        public void LoadDomainIntoGraphic()
        {
            LoadTripsDomainIntoGraphic();
            LoadVehicleDutyDomainIntoGraphic();
            LoadDriverDutyDomainIntoGraphic();
        }
        /// <summary>
        /// Redraws all three charts. With loadDomain true, each step first reloads its model from
        /// the document. The trip step also clears the given details grid, and a null grid is
        /// skipped.
        /// </summary>
        public void RefreshAll(bool loadDomain, Grid gridDetailsStatus)
        {
            RefreshTripsControl(loadDomain, gridDetailsStatus);
            RefreshVehicleDuties(loadDomain);
            RefreshDriverDuties(loadDomain);
        }
        /// <summary>
        /// Clears both the child elements and the column definitions, so the next detail view
        /// starts from an empty layout. A null grid is ignored.
        /// </summary>
        public void ClearGridDetailStatus(Grid gridDetailsStatus)
        {
            if (gridDetailsStatus != null)
            {
                gridDetailsStatus.Children.Clear();
                gridDetailsStatus.ColumnDefinitions.Clear();
            }
        }
        /// <summary>
        /// The prompt appears only when the element is null, reports changes, or a required field
        /// changed, and only while the "show again" setting is on. confirmExit is the negation of
        /// the dialog's answer. Whenever it ends false, including when no prompt was shown, a
        /// first-level window cancels every pending change in GlWorld. The method returns
        /// confirmExit.
        /// </summary>
        public bool ConfirmExitWindow(Window owner, string title, DomainElement element, bool isFirstLevelWindow, bool isRequiredFieldChanged)
        {
            var confirmExit = false;

            if (element == null || element.IsChanged() || isRequiredFieldChanged)
            {
                if (Settings.Default.ConfirmExitWindowShowAgain)
                {
                    bool doNotShowMessageAgain = false;
                    // The dialog's "do not show again" box is stored inverted into the setting and
                    // saved at once. Ticking it suppresses the prompt for later windows;
                    // confirmExit then stays false, so first-level windows cancel their changes
                    // without asking.
                    confirmExit = !Messages.ShowYesNo(owner, title, Application.Current.Resources["Confirm_ExitWindow_Message"].ToString(), true, Application.Current.Resources["Message_DoNotShowMessageAgain"].ToString(), out doNotShowMessageAgain);
                    Settings.Default.ConfirmExitWindowShowAgain = !doNotShowMessageAgain;
                    Settings.Default.Save();
                }
            }

            if (!confirmExit)
            {
                if (isFirstLevelWindow)
                {
                    GlWorld.CancelChanges();
                }
            }

            return confirmExit;
        }
        /// <summary>
        /// A null element always counts as changed, so the prompt shows whenever the setting
        /// allows. The window is treated as first-level, so a false outcome cancels every pending
        /// change.
        /// </summary>
        public bool ConfirmExitWindow(Window owner, string title)
        {
            return ConfirmExitWindow(owner, title, null, true);
        }
        /// <summary>
        /// Same as the five-argument form, with no required field marked as changed.
        /// </summary>
        public bool ConfirmExitWindow(Window owner, string title, DomainElement element, bool isFirstLevelWindow)
        {
            return ConfirmExitWindow(owner, title, element, isFirstLevelWindow, false);
        }
        /// <summary>
        /// Rebuilds the trip chart model from the document. Nodes come first in the order of the
        /// keys of ScheduleContainer.TripsNodesHeights, skipping keys with no matching network
        /// node. Every other network node follows in network order. Example: keys 5, 2 and network
        /// nodes 1, 2, 5 give the chart order 5, 2, 1. All schedule trips are then converted and
        /// filtered through TripsIds, and the new list replaces the control's list.
        /// </summary>
        public void LoadTripsDomainIntoGraphic()
        {
            TripsConverter tripConverter = new TripsConverter();
            TripsList graphicsTrips = new TripsList();
            var domainNodes = GlWorld.GlDocument.Network.Nodes;
            var nodesToDelete = new List<int>();
            var addedNodeIds = new List<int>();

            // The inner break stops at the first node with the key's id, so each key adds at most
            // one graphic node. Keys are cast to int to compare with node ids.
            foreach (var nodeHeight in ScheduleContainer.TripsNodesHeights.Keys)
            {
                foreach (var domainNode in domainNodes)
                {
                    if (domainNode.Id == (int)nodeHeight)
                    {
                        var graphicNode = tripConverter.ConvertNode(domainNode);
                        addedNodeIds.Add(domainNode.Id);
                        graphicsTrips.Nodes.Add(graphicNode);
                        break;
                    }
                }
            }

            // addedNodeIds keeps a node from being added twice: nodes already placed through the
            // height keys are skipped here.
            foreach (var domainNode in domainNodes)
            {
                var nodeId = domainNode.Id;
                if (!addedNodeIds.Exists(n => n == nodeId))
                {
                    var graphicNode = tripConverter.ConvertNode(domainNode);
                    graphicsTrips.Nodes.Add(graphicNode);
                    addedNodeIds.Add(nodeId);
                }
            }

            foreach (var nodeId in nodesToDelete)
            {
                ScheduleContainer.TripsNodesHeights.Remove(nodeId);
            }
            // The duty schedules receive the full node id list in chart order, which keeps them in
            // step with the trip chart after each reload.
            ScheduleContainer.UpdateDutiesSchedulesNodes(addedNodeIds);

            var domainTrips = GlWorld.GlDocument.Schedule.Trips;

            // The current line style is read from the control before TripsList is replaced and set
            // again afterwards, so the reload does not lose it.
            var scheduleTripsLineStyle = ScheduleContainer.TripsScheduleControl.GetTripsLineStyle();

            // Tạo tripgraphic from Schedule.Trips
            foreach (var trip in domainTrips)
            {
                var graphicTrip = tripConverter.ConvertTrip(trip);
                SetTripVisibility(trip.Id, graphicTrip);
                graphicsTrips.Trips.Add(graphicTrip);
            }

            ScheduleContainer.TripsScheduleControl.TripsList = graphicsTrips;
            ScheduleContainer.TripsScheduleControl.TripsListCopy = null;

            ScheduleContainer.TripsScheduleControl.SetTripsLineStyle(scheduleTripsLineStyle);
        }
        /// <summary>
        /// A null TripsIds means no filter. Otherwise a trip is visible only when its id is listed.
        /// Example: with TripsIds 3 and 9, trip 4 is hidden and trip 9 is shown.
        /// </summary>
        private void SetTripVisibility(int tripId, TripGraphic graphTrip)
        {
            if (TripsIds == null || TripsIds.Contains(tripId))
            {
                graphTrip.IsVisible = true;
            }
            else
            {
                graphTrip.IsVisible = false;
            }

        }
        /// <summary>
        /// No details grid is cleared in this form.
        /// </summary>
        public void RefreshTripsControl(bool loadDomain)
        {
            RefreshTripsControl(loadDomain, null);
        }
        /// <summary>
        /// The redraw goes through RefreshNodes. With loadDomain set, that rebuilds the whole trip
        /// model, nodes and trips, before UpdateNodes runs. The details grid is cleared afterwards.
        /// </summary>
        public void RefreshTripsControl(bool loadDomain, Grid gridDetailsStatus)
        {
            RefreshNodes(loadDomain);
            ClearGridDetailStatus(gridDetailsStatus);
        }
        public void UpdateTripsVisibility(bool isVisible)
        {
            ScheduleContainer.UpdateTripsVisibility(TripsIds);
        }
        /// <summary>
        /// With loadDomain set, the whole trip model is rebuilt first. UpdateNodes then redraws
        /// from whatever model the control holds.
        /// </summary>
        public void RefreshNodes(bool loadDomain)
        {
            if (loadDomain)
            {
                LoadTripsDomainIntoGraphic();
            }
            ScheduleContainer.TripsScheduleControl.UpdateNodes();
        }
        /// <summary>
        /// Same reload as RefreshNodes, but followed by UpdateTrips instead of UpdateNodes.
        /// </summary>
        public void RefreshTrips(bool loadDomain)
        {
            if (loadDomain)
            {
                LoadTripsDomainIntoGraphic();
            }
            ScheduleContainer.TripsScheduleControl.UpdateTrips();
        }
        /// <summary>
        /// Redraws visibility only. The IsVisible flags must already be set, as SetTripVisibility
        /// does on load and on single-trip refresh.
        /// </summary>
        public void RefreshTripsVisible()
        {
            ScheduleContainer.TripsScheduleControl.UpdateTripsVisible();
        }
        /// <summary>
        /// Builds one DynamicVisualValidation from the application resources and the document, so
        /// every trip in the list shares it.
        /// </summary>
        public void RefreshTrips(List<TripDomain> trips, Operations operation)
        {
            DynamicVisualValidation dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshTrips(trips, operation, dynamicVisualValidation);
        }
        public void RefreshTrips(List<TripDomain> trips, Operations operation, DynamicVisualValidation dynamicVisualValidation)
        {
            // Applies the change to both the trip chart and the duty charts.
            RefreshTrips(trips, operation, OperationScope.All, dynamicVisualValidation);
        }
        /// <summary>
        /// Applies the same operation and scope to each trip in list order. An empty list does
        /// nothing.
        /// </summary>
        public void RefreshTrips(List<TripDomain> trips, Operations operation, OperationScope operationScope, DynamicVisualValidation dynamicVisualValidation)
        {
            foreach (var trip in trips)
            {
                RefreshTrip(trip, operation, operationScope, dynamicVisualValidation);
            }
        }
        public AddedNodes RefreshTrip(TripDomain newTrip, Operations operation)
        {
            // A fresh validator is built for this single trip.
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            return RefreshTrip(newTrip, operation, dynamicVisualValidation);
        }
        public AddedNodes RefreshTrip(TripDomain newTrip, Operations operation, DynamicVisualValidation dynamicVisualValidation)
        {
            return RefreshTrip(newTrip, operation, OperationScope.All, dynamicVisualValidation);
        }
        /// <summary>
        /// Scope All updates both the trip chart and the duty charts. Trips or Duties limits the
        /// update to one of them.
        /// </summary>
        public AddedNodes RefreshTrip(TripDomain newTrip, Operations operation, OperationScope operationScope, DynamicVisualValidation dynamicVisualValidation)
        {
            // No work block id is passed, so a Delete removes the trip from the duty charts with a
            // null block id.
            return RefreshTrip(newTrip, operation, operationScope, null, dynamicVisualValidation);
        }
        /// <summary>
        /// Applies one trip change to the controls. It returns which end nodes had to be added to
        /// the chart, and only Create can add any.
        /// </summary>
        public AddedNodes RefreshTrip(TripDomain newTrip, Operations operation, OperationScope operationScope, int? workBlockId, DynamicVisualValidation dynamicVisualValidation)
        {
            // The domain trip is always converted and its visibility set first, even when no
            // graphic trip ends up changed.
            var addedNodes = AddedNodes.None;
            TripsConverter tripsConverter = new TripsConverter();
            var tripsList = ScheduleContainer.TripsScheduleControl.TripsList;
            var tripId = newTrip.Id;
            var newGraphicTrip = tripsConverter.ConvertTrip(newTrip);
            SetTripVisibility(tripId, newGraphicTrip);
            PassingTimeGraphic firstActivePassingTime;
            NodeGraphic firstNode;
            PassingTimeGraphic lastActivePassingTime;
            NodeGraphic lastNode;
            switch (operation)
            {
                case Operations.Create:
                    // Create needs both a first and a last active passing time. If either is
                    // missing, the trip is not inserted and None is returned.
                    firstActivePassingTime = newGraphicTrip.GetFirstActivePassingTime();
                    if (firstActivePassingTime != null)
                    {
                        var firstActiveNodeId = firstActivePassingTime.NodeId;
                        // Find returns null when the end node is not yet on the chart. That null
                        // is what triggers adding the node below.
                        firstNode = tripsList.Nodes.Find(o => o.Id == firstActiveNodeId);
                        lastActivePassingTime = newGraphicTrip.GetLastActivePassingTime();
                        if (lastActivePassingTime != null)
                        {
                            var lastActiveNodeId = lastActivePassingTime.NodeId;
                            lastNode = tripsList.Nodes.Find(o => o.Id == lastActiveNodeId);
                            var hasAddTanks = false;

                            // A missing start node is converted from the network, added to the
                            // model and given a height entry. If its id is not in the network
                            // either, nothing is added, but the trip is still inserted.
                            if (firstNode == null)
                            {
                                foreach (var domainNode in GlWorld.GlDocument.Network.Nodes)
                                {
                                    if (domainNode.Id == firstActiveNodeId)
                                    {
                                        addedNodes = AddedNodes.Start;
                                        tripsList.Nodes.Add(tripsConverter.ConvertNode(domainNode));
                                        ScheduleContainer.AddNodeHeight(domainNode.Id);
                                        hasAddTanks = true;
                                        break;
                                    }
                                }
                            }

                            if (lastNode == null)
                            {
                                foreach (var domainNode in GlWorld.GlDocument.Network.Nodes)
                                {
                                    if (domainNode.Id == lastActiveNodeId)
                                    {
                                        // Combines with the start result: both ends new give Both,
                                        // only the last end new gives End, and only the first end
                                        // new leaves Start.
                                        addedNodes = addedNodes == AddedNodes.Start ? AddedNodes.Both : AddedNodes.End;
                                        tripsList.Nodes.Add(tripsConverter.ConvertNode(domainNode));
                                        ScheduleContainer.AddNodeHeight(domainNode.Id);
                                        hasAddTanks = true;
                                        break;
                                    }
                                }
                            }

                            // hasAddTanks tells InsertTrip whether a node was added to the chart
                            // for this trip.
                            ScheduleContainer.TripsScheduleControl.InsertTrip(newGraphicTrip, hasAddTanks);
                        }
                    }
                    break;
                default:
                    // Update and Delete act only on a trip already on the chart, using the first
                    // graphic trip with the same id. When none matches, nothing changes and None
                    // is returned.
                    foreach (var graphicTrip in tripsList.Trips)
                    {
                        if (graphicTrip.Id == tripId)
                        {
                            switch (operation)
                            {
                                case Operations.Update:
                                    // IsStraightLine is carried over from the graphic trip being
                                    // replaced, so the replacement keeps the same line mode.
                                    newGraphicTrip.IsStraightLine = graphicTrip.IsStraightLine;
                                    if (operationScope == OperationScope.All || operationScope == OperationScope.Trips)
                                    {
                                        ScheduleContainer.TripsScheduleControl.UpdateTrip(newGraphicTrip, true, null, true);
                                    }
                                    // Duty scope updates the trip in both duty charts, then
                                    // revalidates and repaints every duty that holds the trip.
                                    if (operationScope == OperationScope.All || operationScope == OperationScope.Duties)
                                    {
                                        ScheduleContainer.VehicleDutyScheduleControl.UpdateTrip(newGraphicTrip);
                                        ScheduleContainer.DriverDutyScheduleControl.UpdateTrip(newGraphicTrip);
                                        UpdateTripDutyValidation(newTrip, dynamicVisualValidation);
                                    }
                                    break;
                                case Operations.Delete:
                                    newGraphicTrip.IsStraightLine = graphicTrip.IsStraightLine;
                                    if (operationScope == OperationScope.All || operationScope == OperationScope.Trips)
                                    {
                                        ScheduleContainer.TripsScheduleControl.DeleteTrip(newGraphicTrip);
                                    }
                                    if (operationScope == OperationScope.All || operationScope == OperationScope.Duties)
                                    {
                                        // workBlockId is null unless it was given to the
                                        // five-argument overload.
                                        ScheduleContainer.VehicleDutyScheduleControl.RemoveTrip(newGraphicTrip, workBlockId);
                                        ScheduleContainer.DriverDutyScheduleControl.RemoveTrip(newGraphicTrip, workBlockId);
                                    }
                                    break;
                            }
                            // Leaves after the first id match. Any other operation value that
                            // reaches this point changes nothing.
                            break;
                        }
                    }
                    break;
            }

            return addedNodes;
        }

        /// <summary>
        /// Each vehicle duty of the trip is revalidated with a new VisualValidation, and each
        /// driver duty with the given DynamicVisualValidation, or a new one when that is null. The
        /// converted state and state content are then pushed to the matching duty in each chart.
        /// </summary>
        private void UpdateTripDutyValidation(TripDomain newTrip, DynamicVisualValidation dynamicVisualValidation)
        {
            foreach (var vd in newTrip.VehicleDutyList)
            {
                RefreshVehicleDutyValidation(vd);
                var state = DutiesConverter.ConvertDutyState(vd.DutyState);
                var stateContent = DutiesConverter.ConvertDutyStateContent(vd.DutyStateContent);
                ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateDutyState(vd.Id, state, stateContent);
            }

            foreach (var dd in newTrip.DriverDutyList)
            {
                RefreshDriverDutyValidation(dd, dynamicVisualValidation);
                var state = DutiesConverter.ConvertDutyState(dd.DutyState);
                var stateContent = DutiesConverter.ConvertDutyStateContent(dd.DutyStateContent);
                ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateDutyState(dd.Id, state, stateContent);
            }
        }
        /// <summary>
        /// The node and point ids go straight to the control; no model lookup is done here.
        /// </summary>
        public void RefreshInformationPointDelete(int nodeId, int informationPointId)
        {
            ScheduleContainer.TripsScheduleControl.DeleteInformationPoint(nodeId, informationPointId);
        }
        /// <summary>
        /// Does nothing when the node is not on the trip chart. The new point is added both to the
        /// node's model list and, through InsertInformationPoint, to the drawn chart. DomainId
        /// links it back to the domain point.
        /// </summary>
        public void RefreshInformationPointCreate(int nodeId, InformationPoint informationPoint)
        {
            var tripsNode = ScheduleContainer.TripsScheduleControl.TripsList.Nodes.Find(n => n.Id == nodeId);
            if(tripsNode != null)
            {
                var graphInfoPoint = new Dradetro.GraphicElements.Controls.Trips.Model.NodeTimeInfo
                {
                    Hour = informationPoint.Hour,
                    Min = informationPoint.Min,
                    Informations = informationPoint.Description,
                    DomainId = informationPoint.Id,
                    NodeId = tripsNode.Id,
                };
                tripsNode.InformationPoints.Add(graphInfoPoint);
                ScheduleContainer.TripsScheduleControl.InsertInformationPoint(nodeId, graphInfoPoint);
            }
        }
        /// <summary>
        /// Nodes already on the chart are patched in place: names, information points and the
        /// relief flag are refreshed, and IsChanged is set. Nodes not yet on the chart are
        /// converted, added to the trip model and registered in both duty schedules' node lists.
        /// UpdateNodeNames then redraws once for the whole list.
        /// </summary>
        public void RefreshNodesInTripsControl(List<NodeDomain> nodesToUpdate)
        {
            TripsConverter tripConverter = new TripsConverter();
            var graphicTripList = ScheduleContainer.TripsScheduleControl.TripsList;
            foreach (var nodeToUpdate in nodesToUpdate)
            {
                var nodeId = nodeToUpdate.Id;
                var graphicNode = graphicTripList.Nodes.Find(n => n.Id == nodeId);
                if (graphicNode != null)
                {

                    graphicNode.Name = nodeToUpdate.Name;
                    graphicNode.ShortName = nodeToUpdate.ShortName;
                    tripConverter.ConvertInformationPoints(nodeToUpdate, graphicNode);
                    graphicNode.IsChanged = true;
                    // A depot is also drawn as a relief point, because the flag is true when
                    // either domain flag is set.
                    graphicNode.IsReliefPoint = (nodeToUpdate.IsReliefPoint || nodeToUpdate.IsDepot);
                }
                else
                {
                    var newGraphicNode = tripConverter.ConvertNode(nodeToUpdate);
                    ScheduleContainer.VehicleDutyScheduleControl.SchedulesNodes.Add(nodeToUpdate.Id);
                    ScheduleContainer.DriverDutyScheduleControl.SchedulesNodes.Add(nodeToUpdate.Id);
                    graphicTripList.Nodes.Add(newGraphicNode);
                }
            }

            ScheduleContainer.TripsScheduleControl.UpdateNodeNames();
        }
        /// <summary>
        /// Adds the converted node to the model and draws its level. The duty schedules' node lists
        /// and the height dictionary are left as they are.
        /// </summary>
        public void AddNode(NodeDomain node)
        {
            var converter = new TripsConverter();
            var graphicNode = converter.ConvertNode(node);
            ScheduleContainer.TripsScheduleControl.TripsList.Nodes.Add(graphicNode);
            ScheduleContainer.TripsScheduleControl.AddLevel(graphicNode);
        }
        /// <summary>
        /// Redraws both duty charts. With loadDomain set, each is first reloaded from the document.
        /// </summary>
        public void RefreshDuties(bool loadDomain)
        {
            RefreshVehicleDuties(loadDomain);
            RefreshDriverDuties(loadDomain);
        }
        /// <summary>
        /// Same as the full form with isToCreateIfNecessary false, so updated blocks that are not
        /// already on the duty are skipped.
        /// </summary>
        private Duty UpdateDutyControlWorkBlockDomainData(DutyControlVisualLayer dutyControl, int dutyId, List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToInsert, List<WorkBlockDomain> workBlockToRemove, bool isOriginVehicleDuty, States? dutyState, List<string> dutyStateContent)
        {
            return UpdateDutyControlWorkBlockDomainData(dutyControl, dutyId, workBlocksToUpdate, workBlocksToInsert, workBlockToRemove, isOriginVehicleDuty, false, dutyState, dutyStateContent);
        }
        /// <summary>
        /// Patches one graphic duty in place and returns it, or returns null when no duty in the
        /// control has dutyId. Steps run in this order: state and state content (when given),
        /// removals, updates, inserts, then a sort by start time. Any of the three lists may be
        /// null to skip its step. Only the model is edited; the caller still has to call the
        /// control's UpdateWorkBlocks.
        /// </summary>
        private Duty UpdateDutyControlWorkBlockDomainData(DutyControlVisualLayer dutyControl, int dutyId, List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToInsert, List<WorkBlockDomain> workBlockToRemove, bool isOriginVehicleDuty, bool isToCreateIfNecessary, States? dutyState, List<string> dutyStateContent)
        {
            var updatedDuty = default(Duty);
            var dutiesControls = dutyControl.Duties;
            DutiesConverter dutiesConverter;
            for (int i = 0; i < dutiesControls.Count; i++)
            {
                var graphicDuty = dutiesControls[i];
                if (graphicDuty.Id == dutyId)
                {
                    if (dutyState != null)
                    {
                        graphicDuty.State = DutiesConverter.ConvertDutyState(dutyState.Value);
                    }

                    if (dutyStateContent != null)
                    {
                        graphicDuty.StateContent = DutiesConverter.ConvertDutyStateContent(dutyStateContent);

                    }

                    // Matches are gathered first and removed afterwards. Removing from WorkBlocks
                    // while foreach enumerates it would throw InvalidOperationException.
                    if (workBlockToRemove != null)
                    {
                        var workBlocksToRemoveFromList = new List<WorkBlockGraphic>();

                        foreach (var workBlock in graphicDuty.WorkBlocks)
                        {
                            foreach (var workBlockDomain in workBlockToRemove)
                            {
                                if (workBlock.Id == workBlockDomain.Id)
                                {
                                    workBlocksToRemoveFromList.Add(workBlock);
                                }
                            }
                        }
                        foreach (var workBlockToRemoveFromList in workBlocksToRemoveFromList)
                        {
                            dutyControl.Duties[i].WorkBlocks.Remove(workBlockToRemoveFromList);
                        }
                    }

                    dutiesConverter = new DutiesConverter();
                    if (workBlocksToUpdate != null)
                    {
                        for (int j = 0; j < workBlocksToUpdate.Count; j++)
                        {
                            var workBlockToUpdateFound = false;
                            var workBlockDomain = workBlocksToUpdate[j];
                            // An update replaces the graphic block at the same index k with a
                            // fresh conversion of the domain block.
                            for (int k = 0; k < graphicDuty.WorkBlocks.Count; k++)
                            {
                                var workBlockGraphic = graphicDuty.WorkBlocks[k];
                                if (workBlockGraphic.Id == workBlockDomain.Id)
                                {
                                    // Nedeed for updating trips in dutyControl
                                    var tripGraphics = dutyControl.Duties[i].WorkBlocks[k].Trips;
                                    if (tripGraphics.Count > 0)
                                    {
                                        var tripsConverter = new TripsConverter();
                                        var schedule = GlWorld.GlDocument.Schedule;
                                        var tripGraphicsRef = dutyControl.Duties[i].WorkBlocks[k].Trips;

                                        // Any trip drawn in the old block that the domain block no
                                        // longer holds is refreshed in place from the schedule's
                                        // trip with the same id. This happens before the block is
                                        // replaced, so the chart's existing trip object is updated
                                        // after the trip leaves the block.
                                        for (int l = 0; l < tripGraphics.Count; l++)
                                        {
                                            var tripGhaphic = tripGraphics[l];
                                            int oldWorlBlockTripId = tripGhaphic.Id;

                                            // ToList lets Find search the domain block's trips.
                                            var foundTrip = workBlockDomain.Trips.ToList().Find(trip => trip.Id == oldWorlBlockTripId);
                                            if (foundTrip == null)
                                            {
                                                tripsConverter.ConvertTrip(tripGraphicsRef[l], schedule.GetTrip(oldWorlBlockTripId));
                                            }
                                        }
                                    }


                                    dutyControl.Duties[i].WorkBlocks[k] = dutiesConverter.ConvertWorkBlock(workBlockDomain, dutyId, isOriginVehicleDuty);
                                    workBlockToUpdateFound = true;
                                    break;
                                }
                            }
                            // Without isToCreateIfNecessary, a block missing from the duty is
                            // skipped. With it, the block is converted and appended.
                            if (isToCreateIfNecessary && !workBlockToUpdateFound)
                            {
                                var newWorkBlock = dutiesConverter.ConvertWorkBlock(workBlockDomain, dutyId, isOriginVehicleDuty);
                                foreach (var trip in newWorkBlock.Trips)
                                {
                                    // Every trip designer element whose trip id matches a trip of
                                    // the new block is re-pointed to that block's trip object.
                                    // Each element's DomainData must be a TripGraphic, or the cast
                                    // throws InvalidCastException.
                                    foreach (var item in dutyControl.ScheduleControl.TripsDesignerElements)
                                    {
                                        if (((TripGraphic)item.DomainData).Id == trip.Id)
                                        {
                                            item.DomainData = trip;
                                        }
                                    }
                                }
                                dutyControl.Duties[i].WorkBlocks.Add(newWorkBlock);
                            }
                        }
                    }
                    // Inserted blocks are appended with no duplicate check; the sort below moves
                    // them into place.
                    if (workBlocksToInsert != null)
                    {
                        foreach (var workBlockDomain in workBlocksToInsert)
                        {
                            dutyControl.Duties[i].WorkBlocks.Add(dutiesConverter.ConvertWorkBlock(workBlockDomain, dutyId, isOriginVehicleDuty));
                        }
                    }

                    // Sorts in ascending start time. The comparison subtracts the values: for
                    // start times 480 and 600 it gives -120, so the 480 block comes first. Every
                    // block must have a StartTime, because Value on an empty nullable throws
                    // InvalidOperationException.
                    dutyControl.Duties[i].WorkBlocks.Sort((wb1, wb2) => wb1.StartTime.Value - wb2.StartTime.Value);
                    updatedDuty = graphicDuty;
                    break;
                }
            }
            return updatedDuty;
        }

        /// <summary>
        /// Joins work blocks into vehicle duties and mirrors the result on both charts in four
        /// passes. First, each insert entry is matched to the remove entry with the same
        /// VehicleDutyId, the vehicle duty is revalidated and patched, and driver duty ids are
        /// gathered. Second, each gathered driver duty is revalidated and patched. The last two
        /// passes run UpdateWorkBlocks on the vehicle control and then the driver control, per
        /// duty. workBlocksToRemove must be non-null, since Find is called on it.
        /// </summary>
        public void JoinDutyWorkBlock(List<UpdateVehicleDutyWorkBlocks> workBlocksToInsert, List<UpdateVehicleDutyWorkBlocks> workBlocksToRemove, bool isVehicle)
        {
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            VisualValidation vd = null;
            var driverDutiesWorkBlocks = new Dictionary<int, List<WorkBlockDomain>>();
            var driverDutiesWorkBlocksToRemove = new Dictionary<int, List<WorkBlockDomain>>();
            VehicleDuty worldVehicleDuty;

            foreach (var workBlockToInsert in workBlocksToInsert)
            {
                var vehicleDutyId = workBlockToInsert.VehicleDutyId;
                var workBlocks = workBlockToInsert.WorkBlocks;
                var workBlockToRemove = workBlocksToRemove.Find(uwb => uwb.VehicleDutyId == vehicleDutyId);
                List<WorkBlockDomain> workBlocksToRemoveList = null;
                if (workBlockToRemove != null)
                {
                    workBlocksToRemoveList = workBlockToRemove.WorkBlocks;
                }

                // Each validator is created on first need and reused for every later duty in the
                // call.
                if (vd == null)
                {
                    vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
                }

                worldVehicleDuty = GlWorld.GlDocument.Schedule.GetVehicleDuty(vehicleDutyId);
                vd.ValidateVehicleDuty(worldVehicleDuty);

                // The entry's WorkBlocks are passed as updates and the matching remove entry's
                // blocks as removals. No inserts are passed, so blocks not yet on the duty are
                // skipped at this step.
                UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, vehicleDutyId, workBlocks, null, workBlocksToRemoveList, true, worldVehicleDuty.DutyState, worldVehicleDuty.DutyStateContent);

                // DriverDutyIds only gates this pass. The driver duties for added blocks are read
                // from each block's own DriverDuties, and each block is listed once per duty.
                if (workBlockToInsert.DriverDutyIds != null)
                {
                    List<WorkBlockDomain> driverDutiesWrokBlocksList;
                    foreach (var workBlock in workBlocks)
                    {
                        foreach (var driverDuty in workBlock.DriverDuties)
                        {
                            if (driverDutiesWorkBlocks.ContainsKey(driverDuty.Id))
                            {
                                if (!driverDutiesWorkBlocks[driverDuty.Id].Contains(workBlock))
                                {
                                    driverDutiesWorkBlocks[driverDuty.Id].Add(workBlock);
                                }
                            }
                            else
                            {
                                driverDutiesWrokBlocksList = new List<WorkBlockDomain>();
                                driverDutiesWrokBlocksList.Add(workBlock);
                                driverDutiesWorkBlocks.Add(driverDuty.Id, driverDutiesWrokBlocksList);
                            }
                        }
                    }

                    List<WorkBlockDomain> driverDutiesWrokBlocksToRemoveList;
                    if (workBlocksToRemoveList != null)
                    {
                        foreach (var workBlock in workBlocksToRemoveList)
                        {
                            // For removed blocks, the driver duties come from the remove entry's
                            // DriverDutyIds, which must be non-null whenever that entry has work
                            // blocks here.
                            foreach (var driverDutyId in workBlockToRemove.DriverDutyIds)
                            {
                                if (driverDutiesWorkBlocksToRemove.ContainsKey(driverDutyId))
                                {
                                    if (!driverDutiesWorkBlocksToRemove[driverDutyId].Contains(workBlock))
                                    {
                                        driverDutiesWorkBlocksToRemove[driverDutyId].Add(workBlock);
                                    }
                                }
                                else
                                {
                                    driverDutiesWrokBlocksToRemoveList = new List<WorkBlockDomain>();
                                    driverDutiesWrokBlocksToRemoveList.Add(workBlock);
                                    driverDutiesWorkBlocksToRemove.Add(driverDutyId, driverDutiesWrokBlocksToRemoveList);
                                }
                            }
                        }
                    }
                }
            }

            #region Driver Duty
            DynamicVisualValidation dd = null;
            foreach (var driverDutyWorkBlocks in driverDutiesWorkBlocks)
            {
                var driverDutyId = driverDutyWorkBlocks.Key;
                var addedWorkBlocks = driverDutyWorkBlocks.Value;
                // A driver duty with nothing to remove gets null, so only updates are applied to
                // it.
                var removedWorkBlocks = driverDutiesWorkBlocksToRemove.ContainsKey(driverDutyId) ? driverDutiesWorkBlocksToRemove[driverDutyId] : null;

                if (dd == null)
                {
                    dd = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
                }
                var domainDriverDuty = GlWorld.GlDocument.Schedule.GetDriverDuty(driverDutyId);
                dd.ValidateDriverDuty(domainDriverDuty);
                UpdateDutyControlWorkBlockDomainData(driverDutyControl, driverDutyId, addedWorkBlocks, null, removedWorkBlocks, false, domainDriverDuty.DutyState, domainDriverDuty.DutyStateContent);
            }
            #endregion Driver Duty
            #region Vehicle Duty
            foreach (var workBlockToInsert in workBlocksToInsert)
            {
                var dutyId = workBlockToInsert.VehicleDutyId;
                var workBlocksIds = workBlockToInsert.WorkBlocks.Select(wb => wb.Id).ToList();

                var workBlockToRemove = workBlocksToRemove.Find(uwb => uwb.VehicleDutyId == dutyId);
                List<WorkBlockDomain> workBlocksToRemoveList = null;
                if (workBlockToRemove != null)
                {
                    workBlocksToRemoveList = workBlockToRemove.WorkBlocks;
                }

                // Passes the inserted ids followed by the removed ids, and the inserted ids alone
                // last. Example: inserted 7, 8 and removed 3 give 7, 8, 3, followed by 7, 8.
                var workBlocksIdsInserted = workBlocksIds.ToList();
                if (workBlocksToRemoveList != null)
                {
                    workBlocksIdsInserted.AddRange(workBlocksToRemoveList.Select(wb => wb.Id));
                }

                vehicleDutyControl.UpdateWorkBlocks(dutyId, workBlocksIdsInserted, false, workBlocksIds);
            }
            #endregion Vehicle Duty
            #region Driver Duty Update joined in vehicle duty
            foreach (var driverDutyWorkBlocks in driverDutiesWorkBlocks)
            {
                var driverDutyId = driverDutyWorkBlocks.Key;
                var workBlocksIds = driverDutyWorkBlocks.Value.Select(wb => wb.Id).ToList();

                // The removal entry is the first whose DriverDutyIds contains this duty, so each
                // entry examined must have a non-null DriverDutyIds.
                var workBlockToRemove = workBlocksToRemove.Find(uwb => uwb.DriverDutyIds.Contains(driverDutyId));

                List<WorkBlockDomain> workBlocksToRemoveList = null;
                if (workBlockToRemove != null)
                {
                    workBlocksToRemoveList = workBlockToRemove.WorkBlocks;
                }

                var workBlocksIdsInserted = workBlocksIds.ToList();
                if (workBlocksToRemoveList != null)
                {
                    workBlocksIdsInserted.AddRange(workBlocksToRemoveList.Select(wb => wb.Id));
                }

                driverDutyControl.UpdateWorkBlocks(driverDutyId, workBlocksIdsInserted, false, workBlocksIds);
            }
            #endregion Driver Duty Update joined in vehicle duty
        }
        /// <summary>
        /// Maps each node id to its short name for the dictionary overload. Two nodes with the same
        /// id make Dictionary.Add throw ArgumentException.
        /// </summary>
        public void RefreshDutiesNodes(List<NodeDomain> nodesToUpdate, MainWindow mainWindow)
        {
            Dictionary<int, string> nodes = new Dictionary<int, string>();
            foreach (var node in nodesToUpdate)
            {
                nodes.Add(node.Id, node.ShortName);
            }
            RefreshDutiesNodes(nodes, mainWindow);
        }
        /// <summary>
        /// Relabels work blocks in both duty charts from the id-to-short-name map. It then
        /// revalidates and repaints only the vehicle duties with a block that starts or ends at one
        /// of those nodes. If the main window's selected vehicle duty is among them, its validation
        /// popup is rebuilt. mainWindow must be non-null.
        /// </summary>
        public void RefreshDutiesNodes(Dictionary<int, string> nodes, MainWindow mainWindow)
        {
            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocksByNodeIds(nodes);
            ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocksByNodeIds(nodes);

            var vehicleDutiesToUpdate = new System.Collections.ObjectModel.Collection<VehicleDuty>();
            foreach (var vehicleDuty in GlWorld.GlDocument.Schedule.VehicleDuties)
            {
                foreach (var wb in vehicleDuty.WorkBlocks)
                {
                    if ((wb.StartNode != null && nodes.ContainsKey(wb.StartNode.Id)) || (wb.EndNode != null && nodes.ContainsKey(wb.EndNode.Id)))
                    {
                        vehicleDutiesToUpdate.Add(vehicleDuty);
                        // Leaves after the first matching block, so each duty is listed once.
                        break;
                    }
                }
            }

            RefreshVehicleDutiesValidationData(vehicleDutiesToUpdate);
            RefreshVehicleDutiesValidationVisuals(vehicleDutiesToUpdate);
            if (mainWindow.SelectedVehicleDuty != null && vehicleDutiesToUpdate.Contains(mainWindow.SelectedVehicleDuty))
            {
                DutiesGuiEvents.SetValidationWindowContent(mainWindow.SelectedVehicleDuty, mainWindow._validationPopup);
            }
        }
        /// <summary>
        /// Pushes states already computed on the domain duties, which is why it runs after the
        /// validation pass.
        /// </summary>
        private void RefreshVehicleDutiesValidationVisuals(IEnumerable<VehicleDuty> vehicleDutiesToUpdate)
        {
            foreach (var vd in vehicleDutiesToUpdate)
            {
                var state = DutiesConverter.ConvertDutyState(vd.DutyState);
                var stateContent = DutiesConverter.ConvertDutyStateContent(vd.DutyStateContent);
                ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateDutyState(vd.Id, state, stateContent);
            }
        }
        /// <summary>
        /// Updates or removes blocks without creating missing ones and without the trip check.
        /// </summary>
        internal void UpdateWorkBlocks(List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToRemove, List<int> vehicleDutiesIds, List<int> driverDutiesIds)
        {
            UpdateWorkBlocks(workBlocksToUpdate, workBlocksToRemove, vehicleDutiesIds, driverDutiesIds, false);
        }
        internal void UpdateWorkBlocks(List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToRemove, List<int> vehicleDutiesIds, List<int> driverDutiesIds, bool isToCreateIfNecessary)
        {
            UpdateWorkBlocks(workBlocksToUpdate, workBlocksToRemove, vehicleDutiesIds, driverDutiesIds, isToCreateIfNecessary, false);
        }
        /// <summary>
        /// Passes a null validator, so one is built inside only when driver duties are listed.
        /// </summary>
        internal void UpdateWorkBlocks(List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToRemove, List<int> vehicleDutiesIds, List<int> driverDutiesIds, bool isToCreateIfNecessary, bool isToCheckIfTripIsAlreadyAdded)
        {
            UpdateWorkBlocks(workBlocksToUpdate, workBlocksToRemove, vehicleDutiesIds, driverDutiesIds, isToCreateIfNecessary, isToCheckIfTripIsAlreadyAdded, null);
        }
        /// <summary>
        /// Each listed vehicle duty is revalidated, its graphic model patched with the updates and
        /// removals, and its control redrawn with the updated ids. Listed driver duties then get
        /// the updates only, with no removals. workBlocksToUpdate and vehicleDutiesIds must be
        /// non-null, while a null driverDutiesIds skips the driver chart.
        /// </summary>
        internal void UpdateWorkBlocks(List<WorkBlockDomain> workBlocksToUpdate, List<WorkBlockDomain> workBlocksToRemove, List<int> vehicleDutiesIds, List<int> driverDutiesIds, bool isToCreateIfNecessary, bool isToCheckIfTripIsAlreadyAdded, DynamicVisualValidation dynamicVisualValidation)
        {
            var vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            var workBlocksIdsInserted = workBlocksToUpdate.Select(wb => wb.Id).ToList();

            foreach (var vehDutyId in vehicleDutiesIds)
            {
                var worldVehicleDuty = GlWorld.GlDocument.Schedule.GetVehicleDuty(vehDutyId);
                // Validation runs before the patch, so the state copied into the graphic duty is
                // the new one.
                vd.ValidateVehicleDuty(worldVehicleDuty);
                UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, vehDutyId, workBlocksToUpdate, null, workBlocksToRemove, true, isToCreateIfNecessary, worldVehicleDuty.DutyState, worldVehicleDuty.DutyStateContent);
                ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(vehDutyId, workBlocksIdsInserted, true, null, isToCreateIfNecessary, isToCheckIfTripIsAlreadyAdded);
            }

            // The driver validator is built only when there are driver duties to check and the
            // caller passed none.
            if (driverDutiesIds != null)
            {
                if (dynamicVisualValidation == null)
                {
                    dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
                }
                foreach (var driverDutyId in driverDutiesIds)
                {
                    var worldDriverDuty = GlWorld.GlDocument.Schedule.GetDriverDuty(driverDutyId);
                    dynamicVisualValidation.ValidateDriverDuty(worldDriverDuty);
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, driverDutyId, workBlocksToUpdate, null, null, false, isToCreateIfNecessary, worldDriverDuty.DutyState, worldDriverDuty.DutyStateContent);
                    ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(driverDutyId, workBlocksIdsInserted, true, null, isToCreateIfNecessary);
                }
            }
        }
        /// <summary>
        /// Rebuilds the vehicle duty model; validation runs first so each converted duty carries
        /// its current state. With an empty height dictionary, every duty is added in document
        /// order with height 30. Otherwise duties keyed in the dictionary come first in key order,
        /// and the rest follow with a height of 30 added. Example: keys 4, 1 and duties 1, 2, 4
        /// give 4, 1, 2 plus a new key 2. Keys with no domain duty stay in the dictionary but get
        /// no graphic duty.
        /// </summary>
        public void LoadVehicleDutyDomainIntoGraphic()
        {
            var dutiesConverter = new DutiesConverter();
            var graphicDuties = new List<Duty>();
            RefreshVehicleDutiesValidationData();
            var worldVehicleDuties = GlWorld.GlDocument.Schedule.VehicleDuties;
            // This is the control's own dictionary. It is changed in place and then also handed to
            // the container.
            var vehicleDutyLevelsHeights = ScheduleContainer.VehicleDutyScheduleControl.DutyControl.LevelsHeights;
            if (vehicleDutyLevelsHeights.Count == 0)
            {
                foreach (var worldVehicleDuty in worldVehicleDuties)
                {
                    graphicDuties.Add(dutiesConverter.ConvertVehicleDuty(worldVehicleDuty));
                    // 30 is the height given to every duty that has no entry yet.
                    vehicleDutyLevelsHeights.Add(worldVehicleDuty.Id, 30d);
                }
            }
            else
            {
                var vehicleDutyLevelsHeightsDuties = new List<VehicleDuty>();
                foreach (int dutyKey in vehicleDutyLevelsHeights.Keys)
                {
                    foreach (var vehicleDuty in worldVehicleDuties)
                    {
                        if (vehicleDuty.Id == dutyKey)
                        {
                            graphicDuties.Add(dutiesConverter.ConvertVehicleDuty(vehicleDuty));
                            break;
                        }
                    }
                }
                // Collects the duties without a height entry, in document order.
                foreach (var vehicleDuty in worldVehicleDuties)
                {
                    bool containsVehicleDuty = false;
                    foreach (int dutyKey in vehicleDutyLevelsHeights.Keys)
                    {
                        if (vehicleDuty.Id == dutyKey)
                        {
                            containsVehicleDuty = true;
                            break;
                        }
                    }
                    if (!containsVehicleDuty)
                    {
                        vehicleDutyLevelsHeightsDuties.Add(vehicleDuty);
                    }
                }

                foreach (var vehicleDuty in vehicleDutyLevelsHeightsDuties)
                {
                    graphicDuties.Add(dutiesConverter.ConvertVehicleDuty(vehicleDuty));
                    vehicleDutyLevelsHeights.Add(vehicleDuty.Id, 30d);
                }
            }

            ScheduleContainer.VehicleDutyScheduleControl.Duties = graphicDuties;
            ScheduleContainer.VehicleDutiesLevelsHeights = vehicleDutyLevelsHeights;
        }
        public void RefreshVehicleDuties(bool loadDomain)
        {
            RefreshVehicleDutiesLevels(loadDomain, true);
        }
        public void RefreshVehicleDutiesLevels(bool loadDomain, bool updatePosition)
        {
            if (loadDomain)
            {
                LoadVehicleDutyDomainIntoGraphic();
            }
            ScheduleContainer.VehicleDutyScheduleControl.UpdateLevels(updatePosition);
        }
        /// <summary>
        /// Rebuilds the whole vehicle duty model, then redraws only this duty's level.
        /// </summary>
        public void RefreshVehicleDuty(VehicleDuty vehicleDuty)
        {
            LoadVehicleDutyDomainIntoGraphic();
            ScheduleContainer.VehicleDutyScheduleControl.UpdateLevel(vehicleDuty.Id);
        }
        /// <summary>
        /// With loadDomain set, reloads the vehicle model and then redraws the work blocks of every
        /// vehicle duty.
        /// </summary>
        public void RefreshVehicleDutiesWorkBlocks(bool loadDomain)
        {
            if (loadDomain)
            {
                LoadVehicleDutyDomainIntoGraphic();
            }
            ScheduleContainer.VehicleDutyScheduleControl.UpdateWorkBlocks();
        }
        public void RefreshVehicleDutiesWorkBlocks(List<WorkBlockDomain> workBlocks)
        { }
        /// <summary>
        /// Revalidates every vehicle duty in the document.
        /// </summary>
        public void RefreshVehicleDutiesValidationData()
        {
            var worldVehicleDuties = GlWorld.GlDocument.Schedule.VehicleDuties;
            RefreshVehicleDutiesValidationData(worldVehicleDuties);
        }
        /// <summary>
        /// One VisualValidation handles the whole list. Graphic states are not touched here;
        /// RefreshVehicleDutiesValidationVisuals pushes them afterwards.
        /// </summary>
        public void RefreshVehicleDutiesValidationData(IEnumerable<VehicleDuty> vehicleDuties)
        {
            var vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            vd.ValidateVehicleDuties(vehicleDuties);
        }

        /// <summary>
        /// Revalidates a single duty with a new validator; the chart is not repainted here.
        /// </summary>
        public void RefreshVehicleDutyValidation(VehicleDuty vehicleDuty)
        {
            var vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            vd.ValidateVehicleDuty(vehicleDuty);
        }
        /// <summary>
        /// Mirrors a split of existingWorkBlock into two blocks. In the vehicle duty, the existing
        /// block is replaced and newWorkBlock appended, and the same is done for every driver duty
        /// of the existing block. The controls redraw only after all models are patched. Duty
        /// states are left unchanged, since null state arguments are passed. The domain split must
        /// already be done.
        /// </summary>
        public void BreakVehicleDutyWorkBlock(int dutyId, WorkBlockDomain existingWorkBlock, WorkBlockDomain newWorkBlock)
        {
            UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, dutyId, new List<WorkBlockDomain> { existingWorkBlock }, new List<WorkBlockDomain> { newWorkBlock }, null, true, null, null);
            // Read once, so both loops see the same answer.
            var workBlockHasDutyDuties = existingWorkBlock.DriverDuties.Count > 0;
            if (workBlockHasDutyDuties)
            {
                foreach (var driverDuty in existingWorkBlock.DriverDuties)
                {
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, driverDuty.Id, new List<WorkBlockDomain> { existingWorkBlock }, new List<WorkBlockDomain> { newWorkBlock }, null, false, null, null);
                }
            }

            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(dutyId, new List<int> {existingWorkBlock.Id}, true, new List<int> {newWorkBlock.Id});
            if (workBlockHasDutyDuties)
            {
                foreach (var driverDuty in existingWorkBlock.DriverDuties)
                {
                    ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(driverDuty.Id, new List<int> { existingWorkBlock.Id }, true, new List<int> { newWorkBlock.Id });
                }
            }
        }
        /// <summary>
        /// Refreshes the moved blocks' trips on all charts first, sharing one driver validator.
        /// Each origin vehicle duty is revalidated and loses its copies of the blocks, and the
        /// destination is revalidated and gets them inserted. Every driver duty of the moved blocks
        /// is then refreshed. Finally the origins redraw with the ids as removed and the
        /// destination with them last. Every origin and the destination must be on the vehicle
        /// chart, since their returned graphic duties are dereferenced.
        /// </summary>
        public void MoveWorkBlocksInVehicleDuty(List<VehicleDuty> originDuties, VehicleDuty destinationDuty, List<WorkBlockDomain> workBlocks)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshTripsInWorkBlocks(workBlocks, dynamicVisualValidation);
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            // Select is deferred, so the ids are read from originDuties only when the redraw loop
            // enumerates them.
            var originIDs = originDuties.Select(d => d.Id);
            var destinationId = destinationDuty.Id;
            VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            foreach (var originDuty in originDuties)
            {
                vd.ValidateVehicleDuty(originDuty);
                var workBlockGraphic = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, originDuty.Id, null, null, workBlocks, true,
                    originDuty.DutyState, originDuty.DutyStateContent);
                vehicleDutyControl.UpdateValidation(originDuty.Id, workBlockGraphic.State, workBlockGraphic.StateContent);
            }

            vd.ValidateVehicleDuty(destinationDuty);
            var workBlockGraphicDestination = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, destinationId, null, workBlocks, null, true,
                destinationDuty.DutyState, destinationDuty.DutyStateContent);
                vehicleDutyControl.UpdateValidation(destinationDuty.Id, workBlockGraphicDestination.State, workBlockGraphicDestination.StateContent);
            // Keyed by the domain driver duty object; each key maps to the moved blocks that duty
            // holds.
            Dictionary<DriverDuty, List<WorkBlockDomain>> driverDuties = new Dictionary<DriverDuty, List<WorkBlockDomain>>();

            // Gets the Driver Duties of these work blocks
            foreach (var workBlock in workBlocks)
            {
                foreach (var driverDuty in workBlock.DriverDuties)
                {
                    if (!driverDuties.ContainsKey(driverDuty))
                        driverDuties.Add(driverDuty, new List<WorkBlockDomain>() { workBlock });
                    else
                        driverDuties[driverDuty].Add(workBlock);
                }
            }

            // Updates the driver duties that has this work blocks
            foreach (var driverDutiesInfo in driverDuties)
            {
                var driverDuty = driverDutiesInfo.Key;
                var workBlocksDriverDuty = driverDutiesInfo.Value;
                // The driver duty's blocks are passed as updates, so its graphic copies are
                // replaced by fresh conversions rather than removed.
                var driverWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(driverDutyControl, driverDuty.Id, workBlocksDriverDuty, null, null, false,
                    null, null);

                var workBlocksIds = workBlocksDriverDuty.Select(wb => wb.Id).ToList();
                driverDutyControl.UpdateWorkBlocks(driverDuty.Id, workBlocksIds, true, null);

                // Refreshes the driver duty validation
                if (driverWorkBlockGraphic != null)
                {
                    // Validation here follows the patch, and the new state is written both onto
                    // the graphic duty and to the control.
                    dynamicVisualValidation.ValidateDriverDuty(driverDuty);
                    driverWorkBlockGraphic.State = DutiesConverter.ConvertDutyState(driverDuty.DutyState);
                    driverWorkBlockGraphic.StateContent = DutiesConverter.ConvertDutyStateContent(driverDuty.DutyStateContent);
                    driverDutyControl.UpdateValidation(driverDuty.Id, driverWorkBlockGraphic.State, driverWorkBlockGraphic.StateContent);
                }
            }

            var workBlockIds = workBlocks.Select(wb => wb.Id).ToList();
            foreach (var originId in originIDs)
            {
                // Refreshes the vehicle duties of this work blocks
                vehicleDutyControl.UpdateWorkBlocks(originId, null, workBlockIds, false, null);
            }

            // The destination gets no ids to update or remove; the moved ids go in the last
            // position.
            vehicleDutyControl.UpdateWorkBlocks(destinationId, null, null, false, workBlockIds);
        }

        /// <summary>
        /// Gathers each trip once across all blocks, checking with Contains. It then refreshes them
        /// as updates on every chart with the shared validator, which also revalidates the duties
        /// of each trip found on the chart.
        /// </summary>
        private void RefreshTripsInWorkBlocks(List<WorkBlockDomain> workBlocks, DynamicVisualValidation dynamicVisualValidation)
        {
            var trips = new List<TripDomain>();
            foreach (var workBlock in workBlocks)
            {
                foreach (var trip in workBlock.Trips)
                {
                    if (!trips.Contains(trip))
                    {
                        trips.Add(trip);
                    }
                }
            }

            RefreshTrips(trips, Operations.Update, dynamicVisualValidation);
        }

        /// <summary>
        /// Copies work blocks from vehicle duties into a driver duty. The moved domain blocks are
        /// marked active, and the destination driver duty gets them inserted; it is revalidated
        /// when it is on the chart. Each origin vehicle duty gets its listed blocks refreshed in
        /// place, not removed. The vehicle control then redraws the origins with the ids in the
        /// second position, and the driver control places the blocks on the destination.
        /// </summary>
        public void MoveWorkBlocksFromVehicleDutyToDriverDuty(Dictionary<VehicleDuty, List<WorkBlockDomain>> originDuties, DriverDuty destinationDuty, List<WorkBlockDomain> workBlocks)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshTripsInWorkBlocks(workBlocks, dynamicVisualValidation);

            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            var destinationId = destinationDuty.Id;
            var originIDs = originDuties.Select(d => d.Key.Id);

            foreach (var worldWorkBlock in workBlocks)
            {
                // IsActive is set on the domain blocks before they are converted for the driver
                // chart.
                worldWorkBlock.IsActive = true;
            }

            var newDutyControl = UpdateDutyControlWorkBlockDomainData(driverDutyControl, destinationId, null, workBlocks, null, false,
                null, null);

            if (newDutyControl != null)
            {
                // Refreshes the driver state for the new driver duty
                dynamicVisualValidation.ValidateDriverDuty(destinationDuty);
                newDutyControl.State = DutiesConverter.ConvertDutyState(destinationDuty.DutyState);
                newDutyControl.StateContent = DutiesConverter.ConvertDutyStateContent(destinationDuty.DutyStateContent);
                driverDutyControl.UpdateValidation(destinationId, newDutyControl.State, newDutyControl.StateContent);
            }

            // Refreshes the state for the vehicle duty
            foreach (var originDuty in originDuties)
            {
                var originVehDuty = originDuty.Key;
                var originWorkBlocks = originDuty.Value;
                VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
                vd.ValidateVehicleDuty(originVehDuty);
                // Each origin's own list is passed as updates, so its graphic blocks are refreshed
                // from the domain and stay in the vehicle duty. The duty must be on the chart,
                // since its graphic duty is dereferenced.
                var workBlockGraphic = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, originVehDuty.Id, originWorkBlocks, null, null, true,
                   originVehDuty.DutyState, originVehDuty.DutyStateContent);
                vehicleDutyControl.UpdateValidation(originVehDuty.Id, workBlockGraphic.State, workBlockGraphic.StateContent);
            }

            // Refreshes the vehicle duty that contains this wb
            var workBlockIds = workBlocks.Select(wb => wb.Id).ToList();
            foreach (var originId in originIDs)
            {
                vehicleDutyControl.UpdateWorkBlocks(originId, null, workBlockIds, true, null, true);
            }

            // Move the work block to new position
            driverDutyControl.UpdateWorkBlocks(destinationId, null, null, false, workBlockIds);
        }
        /// <summary>
        /// Each vehicle duty is revalidated, has the blocks in workBlocksToUpdate replaced and
        /// those in workBlocksToRemove dropped, and gets its state pushed. Each driver duty then
        /// has whichever of its blocks appear in either list refreshed as updates, and is
        /// revalidated. Finally the vehicle control redraws with the removed plus updated ids, and
        /// the updated ids alone last. Example: removing 3 and updating 5 gives 3, 5, followed by
        /// 5.
        /// </summary>
        public void DeleteWorkBlocksFromVehicleDuty(List<VehicleDuty> vehicleDuties, List<WorkBlockDomain> workBlocksToRemove, List<WorkBlockDomain> workBlocksToUpdate, List<DriverDuty> workBlocksDriverDuties, DynamicVisualValidation dynamicVisualValidation)
        {
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            foreach (var vehicleDuty in vehicleDuties)
            {
                VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
                vd.ValidateVehicleDuty(vehicleDuty);
                Duty workBlockGraphic = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, vehicleDuty.Id, workBlocksToUpdate, null, workBlocksToRemove, true, vehicleDuty.DutyState, vehicleDuty.DutyStateContent);
                vehicleDutyControl.UpdateValidation(vehicleDuty.Id, workBlockGraphic.State, workBlockGraphic.StateContent);
            }
            foreach (var driverDuty in workBlocksDriverDuties)
            {
                var workBlocks = new List<WorkBlockDomain>();
                foreach (var workBlock in driverDuty.WorkBlocks)
                {
                    // The else-if keeps a block that is in both lists from being added twice.
                    if (workBlocksToRemove.Contains(workBlock))
                    {
                        workBlocks.Add(workBlock);
                    }
                    else if (workBlocksToUpdate.Contains(workBlock))
                    {
                        workBlocks.Add(workBlock);
                    }
                }
                Duty driverWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(driverDutyControl, driverDuty.Id, workBlocks, null, null, false, null, null);
                var driverWorkBlockIds = workBlocks.Select(wb => wb.Id).ToList();
                driverDutyControl.UpdateWorkBlocks(driverDuty.Id, driverWorkBlockIds, true, null);
                if (driverWorkBlockGraphic != null)
                {
                    dynamicVisualValidation.ValidateDriverDuty(driverDuty);
                    driverWorkBlockGraphic.State = DutiesConverter.ConvertDutyState(driverDuty.DutyState);
                    driverWorkBlockGraphic.StateContent = DutiesConverter.ConvertDutyStateContent(driverDuty.DutyStateContent);
                    driverDutyControl.UpdateValidation(driverDuty.Id, driverWorkBlockGraphic.State, driverWorkBlockGraphic.StateContent);
                }
            }

            var workBlocksIdsToUpdate = workBlocksToUpdate.Select(wb => wb.Id).ToList();
            var workBlocksIdsToRemove = workBlocksToRemove.Select(wb => wb.Id).ToList();
            // This adds to the removed-id list itself, so from here on workBlocksIdsToRemove holds
            // both kinds of ids.
            workBlocksIdsToRemove.AddRange(workBlocksIdsToUpdate);
            foreach (var vehicleDuty in vehicleDuties)
            {
                vehicleDutyControl.UpdateWorkBlocks(vehicleDuty.Id, null, workBlocksIdsToRemove, false, workBlocksIdsToUpdate);
            }
        }
        /// <summary>
        /// Applies the removal of one work block from one vehicle duty to the domain and collects
        /// what the caller must redraw. If any related block is not yet selected for this duty and
        /// no mode is chosen, the user is asked how to handle the link. The ref lists and the
        /// chosen mode carry over across repeated calls in one batch. Returns false only when the
        /// dialog is cancelled. An unknown duty or block id removes nothing and returns true.
        /// </summary>
        public bool RemoveVehicleDutyWorkBlocks(Window owner, ref DeleteWorkBlock deleteWorkBlock, ref List<SelectedWorkBlock> alreadySelectedWorkBlockByVehicleDuty, 
            int vehicleDutyId, int workBlockId, List<TripDomain> tripsToRefresh, out VehicleDuty vehicleDuty,
            ref List<DriverDuty> workBlockDriverDuties, ref List<TripDomain> workBlockTrips, ref List<WorkBlockDomain> workBlocksToRemove,
            ref List<WorkBlockDomain> workBlocksToUpdate)
        {
            var schedule = GlWorld.GlDocument.Schedule;
            var vehicleDuties = schedule.VehicleDuties;
            var workBlocks = schedule.WorkBlocks;
            vehicleDuty = null;
            foreach (var vd in vehicleDuties)
            {
                if (vd.Id == vehicleDutyId)
                {
                    // Removes the work block from the vehicle duty
                    vehicleDuty = vd;
                    foreach (var wb in workBlocks)
                    {
                        if (wb.Id == workBlockId)
                        {
                            if (!workBlocksToRemove.Contains(wb))
                            {
                                workBlocksToRemove.Add(wb);
                            }
                            var workBlocksToDelete = new List<WorkBlockDomain>() { wb };

                            var trips = new List<TripDomain>();
                            // GetRelatedWorkBlocks extends the list, which starts with wb itself.
                            wb.GetRelatedWorkBlocks(ref workBlocksToDelete, ref trips);
                            // The trips returned by GetRelatedWorkBlocks are dropped; only wb's
                            // own trips are matched below.
                            trips.Clear();
                            trips = wb.Trips.ToList();

                            var deleteCrewConnection = false;
                            // deleteCrewConnection becomes true as soon as one block in the list,
                            // wb included, has no selection entry for this vehicle duty.
                            foreach (var workBlockToDelete in workBlocksToDelete)
                            {
                                var workBlockSelected = false;
                                foreach (var selectedWorkBlock in alreadySelectedWorkBlockByVehicleDuty)
                                {
                                    if (selectedWorkBlock.WorkBlockId == workBlockToDelete.Id && selectedWorkBlock.DutyId == vehicleDutyId)
                                    {
                                        workBlockSelected = true;
                                    }
                                }
                                if (!workBlockSelected)
                                {
                                    deleteCrewConnection = true;
                                    break;
                                }
                            }

                            // The mode is asked at most once per batch. Once it is set through the
                            // ref parameter, later calls skip the dialog.
                            if (deleteWorkBlock == DeleteWorkBlock.None)
                            {
                                if (deleteCrewConnection)
                                {
                                    var deleteWorkBlockWindow = new DeleteWorkBlockWindow() { Owner = owner };
                                    var result = deleteWorkBlockWindow.ShowDialog();
                                    // ShowDialog returns a nullable bool. Anything other than true
                                    // cancels and returns false before the domain is changed.
                                    if (result.HasValue && result.Value)
                                    {
                                        deleteWorkBlock = deleteWorkBlockWindow.DeleteWorkBlock;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }

                            // RemoveTrips: the block's trips are stripped from every related block, and
                            // each changed block is listed once for update.
                            if (deleteWorkBlock == DeleteWorkBlock.RemoveTrips)
                            {
                                foreach (var workBlockToDelete in workBlocksToDelete)
                                {
                                    foreach (var trip in workBlockToDelete.Trips)
                                    {
                                        foreach (var tripDelete in trips)
                                        {
                                            if (tripDelete.Id == trip.Id)
                                            {
                                                if (!tripsToRefresh.Contains(trip))
                                                {
                                                    tripsToRefresh.Add(trip);
                                                }
                                                workBlockToDelete.RemoveTrip(trip);
                                                if (workBlocksToUpdate.Contains(workBlockToDelete))
                                                {
                                                    break;
                                                }
                                                workBlocksToUpdate.Add(workBlockToDelete);
                                                break;
                                            }
                                        }
                                    }

                                    // Driver duties of the other related blocks are collected so
                                    // they get redrawn; wb's own driver duties are collected by
                                    // RemoveVehicleDutyWorkBlock.
                                    if (workBlockToDelete.Id != wb.Id)
                                    {
                                        foreach (var driverDuty in workBlockToDelete.DriverDuties)
                                        {
                                            if (!workBlockDriverDuties.Contains(driverDuty))
                                            {
                                                workBlockDriverDuties.Add(driverDuty);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (deleteWorkBlock == DeleteWorkBlock.RemoveRelatedWorkBlocks)
                            {
                                // Each related block not yet selected for this duty is recorded as
                                // selected, queued for removal and detached from the vehicle duty,
                                // so later calls in the batch skip it.
                                foreach (var workBlockToDelete in workBlocksToDelete)
                                {
                                    var alreadySelected = false;
                                    foreach (var selectedWorkBlock in alreadySelectedWorkBlockByVehicleDuty)
                                    {
                                        if (selectedWorkBlock.WorkBlockId == workBlockToDelete.Id && selectedWorkBlock.DutyId == vehicleDutyId)
                                        {
                                            alreadySelected = true;
                                        }
                                    }
                                    if (!alreadySelected)
                                    {
                                        if (!workBlocksToRemove.Contains(workBlockToDelete))
                                        {
                                            workBlocksToRemove.Add(workBlockToDelete);
                                        }
                                        alreadySelectedWorkBlockByVehicleDuty.Add(new SelectedWorkBlock { WorkBlockId = workBlockToDelete.Id, DutyId = vehicleDutyId });
                                        RemoveVehicleDutyWorkBlock(schedule, vd, workBlockToDelete, tripsToRefresh, ref workBlockDriverDuties, ref workBlockTrips);
                                    }
                                }
                            }

                            // wb itself is removed from this vehicle duty whichever mode was
                            // chosen.
                            RemoveVehicleDutyWorkBlock(schedule, vd, wb, tripsToRefresh, ref workBlockDriverDuties, ref workBlockTrips);

                            break;
                        }
                    }
                    break;
                }
            }
            // Drops from the update list every block that is also queued for removal.
            foreach (var wb in workBlocksToRemove)
            {
                if (workBlocksToUpdate.Contains(wb))
                {
                    workBlocksToUpdate.Remove(wb);
                }
            }
            return true;
        }

        /// <summary>
        /// Records the block's driver duties and trips without duplicates, and adds its trips to
        /// tripsToRefresh, where duplicates are kept. It then detaches the block from the vehicle
        /// duty and deletes it from the schedule once no vehicle or driver duty holds it.
        /// </summary>
        public void RemoveVehicleDutyWorkBlock(Schedule schedule, VehicleDuty worldVehicleDuty, WorkBlockDomain worldWorkBlock, List<TripDomain> tripsToRefresh, ref List<DriverDuty> workBlockDriverDuties, ref List<TripDomain> workBlockTrips)
        {
            foreach (var driverDuty in worldWorkBlock.DriverDuties)
            {
                if (!workBlockDriverDuties.Contains(driverDuty))
                {
                    workBlockDriverDuties.Add(driverDuty);
                }
            }
            foreach (var trip in worldWorkBlock.Trips)
            {
                if (!workBlockTrips.Contains(trip))
                {
                    workBlockTrips.Add(trip);
                }
            }
            tripsToRefresh.AddRange(worldWorkBlock.Trips);
            worldVehicleDuty.RemoveWorkBlock(worldWorkBlock);
            if (worldWorkBlock.VehicleDuties.Count == 0 && worldWorkBlock.DriverDuties.Count == 0)
            {
                schedule.RemoveWorkBlock(worldWorkBlock);
            }
        }
        /// <summary>
        /// Validates and draws the new vehicle duty, then redraws the other vehicle duties and all
        /// driver duties that share its work blocks. The new duty is left out of the vehicle id
        /// list because its level was just added from a fresh conversion.
        /// </summary>
        public void AddVehicleDuty(VehicleDuty vehicleDuty)
        {
            var vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            vd.ValidateVehicleDuty(vehicleDuty);
            var dutiesConverter = new DutiesConverter();
            var vehicleDutyGraphic = dutiesConverter.ConvertVehicleDuty(vehicleDuty);
            ScheduleContainer.VehicleDutyScheduleControl.Duties.Add(vehicleDutyGraphic);
            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.AddLevel(vehicleDutyGraphic);
            var wBlocks = vehicleDuty.WorkBlocks.ToList();
            var vDutiesIds = new List<int>();
            var dDutiesIds = new List<int>();
            foreach (var workBlock in wBlocks)
            {
                foreach (var vtDuty in workBlock.VehicleDuties)
                {
                    if (!vDutiesIds.Contains(vtDuty.Id) && vtDuty.Id != vehicleDuty.Id)
                    {
                        vDutiesIds.Add(vtDuty.Id);
                    }
                }
                foreach (var drDuty in workBlock.DriverDuties)
                {
                    if (!dDutiesIds.Contains(drDuty.Id))
                    {
                        dDutiesIds.Add(drDuty.Id);
                    }
                }
            }

            UpdateWorkBlocks(wBlocks, null, vDutiesIds, dDutiesIds);
        }
        /// <summary>
        /// Removes the block's graphic copies from every duty currently listed on the block.
        /// dynamicVisualValidation must be non-null whenever the block has driver duties.
        /// </summary>
        public void RemoveWorkBlock(WorkBlockDomain workBlock, DynamicVisualValidation dynamicVisualValidation)
        {
            var vehicleDutiesIds = workBlock.VehicleDuties.Select(vd => vd.Id).ToList();
            var driverDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList();
            RemoveWorkBlock(workBlock, driverDutiesIds, vehicleDutiesIds, dynamicVisualValidation);
        }
        /// <summary>
        /// alreadyAdded stays false, so neither the model patch nor UpdateWorkBlocks creates
        /// missing blocks. Each listed duty is revalidated, loses its graphic copy of the block,
        /// and is redrawn with the block id. Either id list may be null to skip that chart.
        /// </summary>
        public void RemoveWorkBlock(WorkBlockDomain workBlock, List<int> driverDutiesIds, List<int> vehicleDutiesIds, DynamicVisualValidation dynamicVisualValidation)
        {
            var workBlocksToRemove = new List<WorkBlockDomain> { workBlock };
            bool alreadyAdded = false;
            var vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument); ;
            var workBlocksIds = workBlocksToRemove.Select(wb => wb.Id).ToList();
            if (vehicleDutiesIds != null)
            {
                foreach (var dutyId in vehicleDutiesIds)
                {
                    var worldVehicleDuty = GlWorld.GlDocument.Schedule.GetVehicleDuty(dutyId);
                    vd.ValidateVehicleDuty(worldVehicleDuty);
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, dutyId, null, null, workBlocksToRemove, true, alreadyAdded, worldVehicleDuty.DutyState, worldVehicleDuty.DutyStateContent);
                    ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(dutyId, workBlocksIds, false, null, alreadyAdded, false);
                }
            }
            if (driverDutiesIds != null)
            {
                foreach (var driverDutyId in driverDutiesIds)
                {
                    var worldDriverDuty = GlWorld.GlDocument.Schedule.GetDriverDuty(driverDutyId);
                    dynamicVisualValidation.ValidateDriverDuty(worldDriverDuty);
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, driverDutyId, null, null, workBlocksToRemove, false, alreadyAdded, worldDriverDuty.DutyState, worldDriverDuty.DutyStateContent);
                    ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(driverDutyId, workBlocksIds, false, null, alreadyAdded);
                }
            }
        }
        /// <summary>
        /// Does not create missing blocks and builds a fresh driver validator.
        /// </summary>
        public void RefreshWorkBlock(WorkBlockDomain workBlock)
        {
            RefreshWorkBlock(workBlock, false);
        }
        public void RefreshWorkBlock(WorkBlockDomain workBlock, bool isToCreateIfNecessary)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshWorkBlock(workBlock, isToCreateIfNecessary, dynamicVisualValidation);
        }
        /// <summary>
        /// Refreshes the block in every duty that currently holds it, with the trip check turned
        /// on.
        /// </summary>
        public void RefreshWorkBlock(WorkBlockDomain workBlock, bool isToCreateIfNecessary, DynamicVisualValidation dynamicVisualValidation)
        {
            var vehicleDutiesIds = workBlock.VehicleDuties.Select(vd => vd.Id).ToList();
            var driverDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList();
            UpdateWorkBlocks(new List<WorkBlockDomain> { workBlock }, null, vehicleDutiesIds, driverDutiesIds, isToCreateIfNecessary, true, dynamicVisualValidation);
        }
        /// <summary>
        /// Appends the block's own duty ids to the caller's lists, changing those lists in place,
        /// so an id present in both is refreshed twice. A null list is replaced by the block's own
        /// ids.
        /// </summary>
        public void RefreshWorkBlock(WorkBlockDomain workBlock, List<int> driverDutiesIds, List<int> vehicleDutiesIds)
        {
            var workBlockVehicleDutiesIds = workBlock.VehicleDuties.Select(vd => vd.Id).ToList();
            if (vehicleDutiesIds != null)
            {
                vehicleDutiesIds.AddRange(workBlockVehicleDutiesIds);
            }
            else
            {
                vehicleDutiesIds = workBlockVehicleDutiesIds;
            }
            var workBlockDriverDutiesIds = workBlock.DriverDuties.Select(dd => dd.Id).ToList();
            if (driverDutiesIds != null)
            {
                driverDutiesIds.AddRange(workBlockDriverDutiesIds);
            }
            else
            {
                driverDutiesIds = workBlockDriverDutiesIds;
            }
            UpdateWorkBlocks(new List<WorkBlockDomain> { workBlock }, null, vehicleDutiesIds, driverDutiesIds, false, true);
        }
        /// <summary>
        /// Validates the duty, appends the converted block to its model, pushes the new state, and
        /// redraws with the block id in the last position. The duty must be on the vehicle chart,
        /// since the returned graphic duty is dereferenced.
        /// </summary>
        public void InsertVehicleDutyWorkBlock(VehicleDuty vehicleDuty, WorkBlockDomain workBlock)
        {
            var dutyId = vehicleDuty.Id;
            VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            vd.ValidateVehicleDuty(vehicleDuty);
            var workBlockGraphic = UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, dutyId, null, new List<WorkBlockDomain> { workBlock }, null, true, vehicleDuty.DutyState, vehicleDuty.DutyStateContent);
            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateValidation(vehicleDuty.Id, workBlockGraphic.State, workBlockGraphic.StateContent);
            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(dutyId, null, false, new List<int> { workBlock.Id });
        }
        /// <summary>
        /// Removes only the drawn duty; the domain duty is not touched here.
        /// </summary>
        public void RemoveVehicleDuty(int vehicleDutyId)
        {
            ScheduleContainer.VehicleDutyScheduleControl.DutyControl.RemoveDuty(vehicleDutyId);
        }
        /// <summary>
        /// Follows the vehicle loader's ordering rules, with one difference: when the height
        /// dictionary is empty, no heights are recorded. New duties get height 30 only when the
        /// dictionary already has entries. The validation pass computes states without pushing them
        /// to the chart.
        /// </summary>
        public void LoadDriverDutyDomainIntoGraphic()
        {
            var dutiesConverter = new DutiesConverter();
            var graphicDuties = new List<Duty>();
            RefreshDriverDutiesValidation();
            var worldDriverDuties = GlWorld.GlDocument.Schedule.DriverDuties;
            var driverDutyLevelsHeights = ScheduleContainer.DriverDutyScheduleControl.DutyControl.LevelsHeights;
            if (driverDutyLevelsHeights.Count == 0)
            {
                foreach (var worldDriverDuty in worldDriverDuties)
                {
                    graphicDuties.Add(dutiesConverter.ConvertDriverDuty(worldDriverDuty));
                }
            }
            else
            {
                var driverDutyLevelsHeightsDuties = new List<DriverDuty>();
                foreach (int dutyKey in driverDutyLevelsHeights.Keys)
                {
                    foreach (var driverDuty in worldDriverDuties)
                    {
                        if (driverDuty.Id == dutyKey)
                        {
                            graphicDuties.Add(dutiesConverter.ConvertDriverDuty(driverDuty));
                            break;
                        }
                    }
                }
                foreach (var driverDuty in worldDriverDuties)
                {
                    bool containsDriverDuty = false;
                    foreach (int dutyKey in driverDutyLevelsHeights.Keys)
                    {
                        if (driverDuty.Id == dutyKey)
                        {
                            containsDriverDuty = true;
                            break;
                        }
                    }
                    if (!containsDriverDuty)
                    {
                        driverDutyLevelsHeightsDuties.Add(driverDuty);
                    }
                }

                foreach (var driverDuty in driverDutyLevelsHeightsDuties)
                {
                    graphicDuties.Add(dutiesConverter.ConvertDriverDuty(driverDuty));
                    driverDutyLevelsHeights.Add(driverDuty.Id, 30d);
                }
            }
            
            ScheduleContainer.DriverDutyScheduleControl.Duties = graphicDuties;
            ScheduleContainer.DriverDutiesLevelsHeights = driverDutyLevelsHeights;
        }
        public void RefreshDriverDuties(bool loadDomain)
        {
            RefreshDriverDutiesLevels(loadDomain, true);
        }
        /// <summary>
        /// Rebuilds the whole driver model, then redraws only this duty's level.
        /// </summary>
        public void RefreshDriverDuty(DriverDuty driverDuty)
        {
            LoadDriverDutyDomainIntoGraphic();
            ScheduleContainer.DriverDutyScheduleControl.UpdateLevel(driverDuty.Id);
        }
        public void RefreshDriverDutiesLevels(bool loadDomain, bool updatePosition)
        {
            if (loadDomain)
            {
                LoadDriverDutyDomainIntoGraphic();
            }
            ScheduleContainer.DriverDutyScheduleControl.UpdateLevels(updatePosition);
        }
        /// <summary>
        /// With loadDomain set, reloads the driver model and then redraws the work blocks of every
        /// driver duty.
        /// </summary>
        public void RefreshDriverDutiesWorkBlocks(bool loadDomain)
        {
            if (loadDomain)
            {
                LoadDriverDutyDomainIntoGraphic();
            }
            ScheduleContainer.DriverDutyScheduleControl.UpdateWorkBlocks();
        }
        public void RefreshDriverDutiesValidation()
        {
            RefreshDriverDutiesValidation(false);
        }
        /// <summary>
        /// One DynamicVisualValidation checks every driver duty. With isToRefreshLevels set, each
        /// duty's converted state is also pushed to the chart.
        /// </summary>
        public void RefreshDriverDutiesValidation(bool isToRefreshLevels)
        {
            var worldDriverDuties = GlWorld.GlDocument.Schedule.DriverDuties;
            var dd = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            dd.ValidateDriverDuties(worldDriverDuties);
            if (isToRefreshLevels == true)
            {
                foreach (var driverDuty in worldDriverDuties)
                {
                    var state = DutiesConverter.ConvertDutyState(driverDuty.DutyState);
                    var stateContent = DutiesConverter.ConvertDutyStateContent(driverDuty.DutyStateContent);
                    ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateDutyState(driverDuty.Id, state, stateContent);
                }
            }
        }
        public void RefreshDriverDutyValidation(DriverDuty driverDuty)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshDriverDutyValidation(driverDuty, dynamicVisualValidation);
        }
        /// <summary>
        /// A null validator falls back to the one-argument overload, which builds one and calls
        /// back here, so the recursion stops after one step.
        /// </summary>
        public void RefreshDriverDutyValidation(DriverDuty driverDuty, DynamicVisualValidation dynamicVisualValidation)
        {
            if (dynamicVisualValidation == null)
            {
                RefreshDriverDutyValidation(driverDuty);
            }
            else
            {
                dynamicVisualValidation.ValidateDriverDuty(driverDuty);
            }
        }
        /// <summary>
        /// The duties touched come from existingWorkBlock's own DriverDuties and VehicleDuties
        /// lists. Each of them, drivers first, gets the existing block replaced and newWorkBlock
        /// appended, and its control redraws right away. Duty states are not changed.
        /// </summary>
        public void BreakDriverDutyWorkBlock(int driverDutyId, WorkBlockDomain existingWorkBlock, WorkBlockDomain newWorkBlock)
        {
            var workBlockHasDutyDuties = existingWorkBlock.DriverDuties.Count > 0;
            if (workBlockHasDutyDuties)
            {
                foreach (var driverDuty in existingWorkBlock.DriverDuties)
                {
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, driverDuty.Id, new List<WorkBlockDomain> { existingWorkBlock }, new List<WorkBlockDomain> { newWorkBlock }, null, false, null, null);
                    ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(driverDuty.Id, new List<int> { existingWorkBlock.Id }, true, new List<int> { newWorkBlock.Id });
                }
            }

            var workBlockHasVehicleDuties = existingWorkBlock.VehicleDuties.Count > 0;
            if (workBlockHasVehicleDuties)
            {
                foreach (var vehicleDuty in existingWorkBlock.VehicleDuties)
                {
                    UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, vehicleDuty.Id, new List<WorkBlockDomain> { existingWorkBlock }, new List<WorkBlockDomain> { newWorkBlock }, null, true, null, null);
                    ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(vehicleDuty.Id, new List<int> { existingWorkBlock.Id }, true, new List<int> { newWorkBlock.Id });
                }
            }
        }
        /// <summary>
        /// Moves blocks between driver duties. Trips are refreshed first, then the origins lose the
        /// blocks and the destination gains them; each duty found on the chart is revalidated after
        /// its patch. Vehicle duties that hold the moved blocks get them refreshed in place. The
        /// controls redraw the origins with the ids as removed and the destination with them last.
        /// When both popup arguments are given, the selected duty's popup is rebuilt.
        /// </summary>
        public void MoveWorkBlocksInDriverDuty(List<DriverDuty> originDuties, DriverDuty destinationDuty, List<WorkBlockDomain> workBlocks, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshTripsInWorkBlocks(workBlocks, dynamicVisualValidation);
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            var destinationId = destinationDuty.Id;
            var originIDs = originDuties.Select(d => d.Id);
            foreach (var originDuty in originDuties)
            {
                var workBlockGraphic = UpdateDutyControlWorkBlockDomainData(driverDutyControl, originDuty.Id, null, null, workBlocks, false,
                    null, null);
                if (workBlockGraphic != null)
                {
                    dynamicVisualValidation.ValidateDriverDuty(originDuty);
                    workBlockGraphic.State = DutiesConverter.ConvertDutyState(originDuty.DutyState);
                    workBlockGraphic.StateContent = DutiesConverter.ConvertDutyStateContent(originDuty.DutyStateContent);
                    driverDutyControl.UpdateValidation(originDuty.Id, workBlockGraphic.State, workBlockGraphic.StateContent);
                }
            }

            var workBlockGraphicDestination = UpdateDutyControlWorkBlockDomainData(driverDutyControl, destinationId, null, workBlocks, null, false,
                null, null);

            if (workBlockGraphicDestination != null)
            {
                dynamicVisualValidation.ValidateDriverDuty(destinationDuty);
                workBlockGraphicDestination.State = DutiesConverter.ConvertDutyState(destinationDuty.DutyState);
                workBlockGraphicDestination.StateContent = DutiesConverter.ConvertDutyStateContent(destinationDuty.DutyStateContent);
                driverDutyControl.UpdateValidation(destinationId, workBlockGraphicDestination.State, workBlockGraphicDestination.StateContent);
            }

            // Keyed by vehicle duty id; each key maps to the moved blocks that duty holds.
            Dictionary<int, List<WorkBlockDomain>> vehicleDuties = new Dictionary<int, List<WorkBlockDomain>>();

            // Gets the Vehicle Duties of these work blocks
            foreach (var workBlock in workBlocks)
            {
                foreach (var vehicleDuty in workBlock.VehicleDuties)
                {
                    if (!vehicleDuties.ContainsKey(vehicleDuty.Id))
                        vehicleDuties.Add(vehicleDuty.Id, new List<WorkBlockDomain>() { workBlock });
                    else
                        vehicleDuties[vehicleDuty.Id].Add(workBlock);
                }
            }

            // Updates the Vehicle duties that has this work blocks
            foreach (var vehicleDutiesInfo in vehicleDuties)
            {
                var vehicleDutyId = vehicleDutiesInfo.Key;
                var workBlocksVehicleDuty = vehicleDutiesInfo.Value;
                UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, vehicleDutyId, workBlocksVehicleDuty, null, null, true,
                    null, null);

                var workBlocksIds = workBlocksVehicleDuty.Select(wb => wb.Id).ToList();
                vehicleDutyControl.UpdateWorkBlocks(vehicleDutyId, workBlocksIds, true, null);
            }

            // Refreshes the driver duties that contain this wb
            var workBlockIds = workBlocks.Select(wb => wb.Id).ToList();
            foreach (var originId in originIDs)
            {
                driverDutyControl.UpdateWorkBlocks(originId, null, workBlockIds, false, null);
            }
            driverDutyControl.UpdateWorkBlocks(destinationId, null, null, false, workBlockIds);
            if (validationPopup != null && selectedDriverDuty != null)
            {
                DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }
        }
        /// <summary>
        /// Driver origins get their listed blocks refreshed in place, not removed. The destination
        /// vehicle duty is revalidated and gets every block inserted; it must be on the vehicle
        /// chart, since its graphic duty is dereferenced. The driver control then redraws the
        /// origins with the ids in the second position and the extra flag set, and the vehicle
        /// control places the blocks on the destination.
        /// </summary>
        public void MoveWorkBlocksFromDriverDutyToVehicleDuty(Dictionary<DriverDuty, List<WorkBlockDomain>> originDuties, VehicleDuty destinationDuty, List<WorkBlockDomain> workBlocks, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            RefreshTripsInWorkBlocks(workBlocks, dynamicVisualValidation);
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            var destinationId = destinationDuty.Id;
            var originIDs = originDuties.Select(d => d.Key.Id);

            foreach (var originDuty in originDuties)
            {
                var originDriverDuty = originDuty.Key;
                var originWorkBlocks = originDuty.Value;
                var driverWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(driverDutyControl, originDriverDuty.Id, originWorkBlocks, null, null, false, null, null);
                if (driverWorkBlockGraphic != null)
                {
                    dynamicVisualValidation.ValidateDriverDuty(originDriverDuty);
                    driverWorkBlockGraphic.State = DutiesConverter.ConvertDutyState(originDriverDuty.DutyState);
                    driverWorkBlockGraphic.StateContent = DutiesConverter.ConvertDutyStateContent(originDriverDuty.DutyStateContent);
                    driverDutyControl.UpdateValidation(originDriverDuty.Id, driverWorkBlockGraphic.State, driverWorkBlockGraphic.StateContent);
                }
            }

            VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
            vd.ValidateVehicleDuty(destinationDuty);
            var vehicleWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, destinationId, null, workBlocks, null, true,
                destinationDuty.DutyState, destinationDuty.DutyStateContent);
            vehicleDutyControl.UpdateValidation(destinationDuty.Id, vehicleWorkBlockGraphic.State, vehicleWorkBlockGraphic.StateContent);

            var workBlockIds = workBlocks.Select(wb => wb.Id).ToList();
            foreach (var originId in originIDs)
            {
                driverDutyControl.UpdateWorkBlocks(originId, null, workBlockIds, true, null, true);
            }
            vehicleDutyControl.UpdateWorkBlocks(destinationId, null, null, false, workBlockIds);
            if (validationPopup != null && selectedDriverDuty != null)
            {
                DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }
        }
        public void DeleteWorkBlocksFromDriverDuty(List<VehicleDuty> vehicleDuties, List<WorkBlockDomain> workBlocksToRemove, List<DriverDuty> workBlocksDriverDuties, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            DeleteWorkBlocksFromDriverDuty(vehicleDuties, workBlocksToRemove, workBlocksDriverDuties, validationPopup, selectedDriverDuty, dynamicVisualValidation);
        }
        /// <summary>
        /// Vehicle duties keep the blocks and get them refreshed as updates; each must be on the
        /// chart, since its graphic duty is dereferenced. Each listed driver duty has the blocks
        /// removed and is revalidated when drawn. The vehicle control then redraws with the removed
        /// ids, and the popup is rebuilt for the selected driver duty when both popup arguments are
        /// given.
        /// </summary>
        public void DeleteWorkBlocksFromDriverDuty(List<VehicleDuty> vehicleDuties, List<WorkBlockDomain> workBlocksToRemove, List<DriverDuty> workBlocksDriverDuties, ValidationPopup validationPopup, DriverDuty selectedDriverDuty, DynamicVisualValidation dynamicVisualValidation)
        {
            var driverDutyControl = ScheduleContainer.DriverDutyScheduleControl.DutyControl;
            var vehicleDutyControl = ScheduleContainer.VehicleDutyScheduleControl.DutyControl;
            foreach (var vehicleDuty in vehicleDuties)
            {
                VisualValidation vd = new VisualValidation(Application.Current.Resources, GLGlobalParameters, GlWorld.GlDocument);
                vd.ValidateVehicleDuty(vehicleDuty);
                var vehicleWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(vehicleDutyControl, vehicleDuty.Id, workBlocksToRemove, null, null, true, vehicleDuty.DutyState, vehicleDuty.DutyStateContent);
                vehicleDutyControl.UpdateValidation(vehicleDuty.Id, vehicleWorkBlockGraphic.State, vehicleWorkBlockGraphic.StateContent);
            }

            foreach (var driverDuty in workBlocksDriverDuties)
            {
                Duty driverWorkBlockGraphic = UpdateDutyControlWorkBlockDomainData(driverDutyControl, driverDuty.Id, null, null, workBlocksToRemove, false, null, null);
                var driverWorkBlockIds = workBlocksToRemove.Select(wb => wb.Id).ToList();
                driverDutyControl.UpdateWorkBlocks(driverDuty.Id, driverWorkBlockIds, false, null);
                if (driverWorkBlockGraphic != null)
                {
                    dynamicVisualValidation.ValidateDriverDuty(driverDuty);
                    driverWorkBlockGraphic.State = DutiesConverter.ConvertDutyState(driverDuty.DutyState);
                    driverWorkBlockGraphic.StateContent = DutiesConverter.ConvertDutyStateContent(driverDuty.DutyStateContent);
                    driverDutyControl.UpdateValidation(driverDuty.Id, driverWorkBlockGraphic.State, driverWorkBlockGraphic.StateContent);
                }
            }

            var workBlocksIdsToRemove = workBlocksToRemove.Select(wb => wb.Id).ToList();
            foreach (var vehicleDuty in vehicleDuties)
            {
                vehicleDutyControl.UpdateWorkBlocks(vehicleDuty.Id, workBlocksIdsToRemove, true, null);
            }
            if (validationPopup != null && selectedDriverDuty != null)
            {
                DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }
        }
        /// <summary>
        /// Detaches one block from one driver duty in the domain and reports the duty, the block's
        /// vehicle duties and the block's trips through the out parameters. All three stay null
        /// when the duty id is unknown, and the last two stay null when the block id is unknown.
        /// The block is added to workBlocksToRemove with no duplicate check. The popup is rebuilt
        /// only when the selected driver duty is this one.
        /// </summary>
        public void RemoveDriverDutyWorkBlock(int driverDutyId, int workBlockId, List<TripDomain> tripsToRefresh, out DriverDuty driverDuty, out IEnumerable<VehicleDuty> workBlockVehicleDuties, out IEnumerable<TripDomain> workBlockTrips, ref List<WorkBlockDomain> workBlocksToRemove, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            var schedule = GlWorld.GlDocument.Schedule;
            var driverDuties = schedule.DriverDuties;
            var workBlocks = schedule.WorkBlocks;
            driverDuty = null;
            workBlockVehicleDuties = null;
            workBlockTrips = null;
            foreach (var dd in driverDuties)
            {
                if (dd.Id == driverDutyId)
                {
                    driverDuty = dd;
                    foreach (var wb in workBlocks)
                    {
                        if (wb.Id == workBlockId)
                        {
                            workBlockVehicleDuties = wb.VehicleDuties;
                            workBlockTrips = wb.Trips;
                            tripsToRefresh.AddRange(wb.Trips);
                            dd.RemoveWorkBlock(wb);
                            workBlocksToRemove.Add(wb);
                            // Once no duty holds the block, RemoveUnusedCrewTravelTimes runs on
                            // the driver duty for this block before the block leaves the schedule.
                            if (wb.DriverDuties.Count == 0 && wb.VehicleDuties.Count == 0)
                            {
                                driverDuty.RemoveUnusedCrewTravelTimes(wb);
                                schedule.RemoveWorkBlock(wb);
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            if (validationPopup != null && selectedDriverDuty != null && selectedDriverDuty.Id == driverDutyId)
            {
                DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }
        }
        /// <summary>
        /// Validates and draws the new driver duty, then patches and redraws each vehicle duty, and
        /// each other driver duty, that shares its blocks. Unlike AddVehicleDuty, it patches those
        /// models directly without revalidating the other duties.
        /// </summary>
        public void AddDriverDuty(DriverDuty driverDuty)
        {
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            dynamicVisualValidation.ValidateDriverDuty(driverDuty);
            var dutiesConverter = new DutiesConverter();
            var driverDutyGraphic = dutiesConverter.ConvertDriverDuty(driverDuty);
            ScheduleContainer.DriverDutyScheduleControl.Duties.Add(driverDutyGraphic);
            ScheduleContainer.DriverDutyScheduleControl.DutyControl.AddLevel(driverDutyGraphic);
            var wBlocks = driverDuty.WorkBlocks.ToList();
            var vDutiesIds = new List<int>();
            var dDutiesIds = new List<int>();
            foreach (var workBlock in wBlocks)
            {
                foreach (var vtDuty in workBlock.VehicleDuties)
                {
                    if (!vDutiesIds.Contains(vtDuty.Id))
                    {
                        vDutiesIds.Add(vtDuty.Id);
                    }
                }
                foreach (var drDuty in workBlock.DriverDuties)
                {
                    if (!dDutiesIds.Contains(drDuty.Id) && drDuty.Id != driverDuty.Id)
                    {
                        dDutiesIds.Add(drDuty.Id);
                    }
                }
            }
            var workBlocksIds = wBlocks.Select(wb => wb.Id).ToList();
            foreach (var vehDutyId in vDutiesIds)
            {
                UpdateDutyControlWorkBlockDomainData(ScheduleContainer.VehicleDutyScheduleControl.DutyControl, vehDutyId, wBlocks, null, null, true, null, null);
                ScheduleContainer.VehicleDutyScheduleControl.DutyControl.UpdateWorkBlocks(vehDutyId, workBlocksIds, true, null);
            }
            foreach (var drDutyId in dDutiesIds)
            {
                UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, drDutyId, wBlocks, null, null, false, null, null);
                ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(drDutyId, workBlocksIds, true, null);
            }
        }
        /// <summary>
        /// Removes the drawn level. The validation popup is cleared when the removed duty is the
        /// selected one.
        /// </summary>
        public void RemoveDriverDuty(int driverDutyId, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            ScheduleContainer.DriverDutyScheduleControl.DutyControl.RemoveDuty(driverDutyId);
            if (validationPopup != null && selectedDriverDuty != null && selectedDriverDuty.Id == driverDutyId)
            {
                DutiesGuiEvents.ClearValidationWindowContent(validationPopup);
            }
        }
        /// <summary>
        /// Runs the same steps as InsertVehicleDutyWorkBlock on the driver chart, and also rebuilds
        /// the popup when the selected driver duty is this one. The duty must be on the chart,
        /// since its graphic duty is dereferenced.
        /// </summary>
        public void InsertDriverDutyWorkBlock(DriverDuty driverDuty, WorkBlockDomain workBlock, ValidationPopup validationPopup, DriverDuty selectedDriverDuty)
        {
            var dutyId = driverDuty.Id;
            var dynamicVisualValidation = new DynamicVisualValidation(Application.Current.Resources, GlWorld.GlDocument);
            dynamicVisualValidation.ValidateDriverDuty(driverDuty);
            var workBlockGraphic = UpdateDutyControlWorkBlockDomainData(ScheduleContainer.DriverDutyScheduleControl.DutyControl, dutyId, null, new List<WorkBlockDomain> { workBlock }, null, false, driverDuty.DutyState, driverDuty.DutyStateContent);
            ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateValidation(dutyId, workBlockGraphic.State, workBlockGraphic.StateContent);
            ScheduleContainer.DriverDutyScheduleControl.DutyControl.UpdateWorkBlocks(dutyId, null, false, new List<int> { workBlock.Id });
            if (validationPopup != null && selectedDriverDuty != null && selectedDriverDuty.Id == dutyId)
            {
                DutiesGuiEvents.SetValidationWindowContent(selectedDriverDuty, validationPopup);
            }
        }
        #endregion
    }
}
