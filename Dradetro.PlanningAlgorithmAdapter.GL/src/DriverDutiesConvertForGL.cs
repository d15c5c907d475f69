/*
 * Translates a GlWorld planning document into the HtxSchedule model that the driver duty algorithm
 * reads, and reads the algorithm's output driver duties back into the world. Convert loads the
 * schedule, network, nodes, lines and duty collections into fields. It then fills the HtxSchedule
 * with lines, nodes, travel times, unassigned work blocks, driver duty types with their work
 * rules, existing driver duties and global parameters, sets the run parameters and writes the
 * result to TempGenT\htxInput.htx. Calls with isFirstRun false reuse the same HtxSchedule and only
 * resend the run parameters, so an instance must first be called with true. ConvertBack walks the
 * output duties through IntPtr chains, matches each returned work block by vehicle duty and times,
 * and adds new DriverDuty objects to the world's schedule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{
    /// <summary>
    /// the convert class
    /// </summary>
    public class DriverDutiesConvertForGL
    {
        /// <summary>
        /// the gentAlgo bussiness logic class fro "calculadora verdadeira"
        /// </summary>
        private HtxSchedule _htxSchedule;

        /// <summary>
        /// the gl world instance
        /// </summary>
        private GlWorld _world;

        /// <summary>
        /// the parameters instance
        /// </summary>
        private DriverDutiesGenTAlgorithmParameters _parameters;

        /// <summary>
        /// the schedule global variable from the world instance
        /// </summary>
        private Schedule _schedule;

        /// <summary>
        /// the network global variable from the world instance
        /// </summary>
        private Network _network;

        /// <summary>
        /// the network nodes variable from the world instance
        /// </summary>
        private ICollection<Node> _networkNodes;

        /// <summary>
        /// the _lines variable from the world instance
        /// </summary>
        private ICollection<Line> _lines;

        /// <summary>
        /// private variable
        /// </summary>
        private IEnumerable<VehicleDuty> _vehicleDuties;

        /// <summary>
        /// private variable
        /// </summary>
        private IEnumerable<DriverDutyType> _driverDutyTypes;

        /// <summary>
        /// private variable
        /// </summary>
        private IEnumerable<DriverDuty> _driverDuties;

        /// <summary>
        /// the global parameters
        /// </summary>
        private GlGlobalParameters _glGlobalParameters;

        /// <summary>
        /// the default number of runs
        /// </summary>
        private int NRunsDf = 1;

        /// <summary>
        /// the resource dictionary
        /// </summary>
        public static ResourceDictionary Resources
        {
            get;
            set;
        }

        /// <summary>
        /// the convert method
        /// </summary>
        /// <param name="obj">the ql world object</param>
        /// <param name="parameters">
        /// the parameters instance with the algorithm execution parameters
        /// </param>
        /// <param name="glGlobalParams">the global parameters</param>
        /// <returns>the gentBussinessLogic</returns>
        public object Convert(object obj, DriverDutiesGenTAlgorithmParameters parameters,
            GlGlobalParameters glGlobalParams, bool isFirstRun)
        {
            // Only an object whose runtime type is exactly GlWorld passes; a subclass of GlWorld
            // is rejected too, and a null obj throws NullReferenceException from GetType.
            if (obj.GetType() != typeof(GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }
            // The world and parameters are kept in fields so the Create methods below can read
            // them without arguments.
            _world = (GlWorld)obj;
            _glGlobalParameters = glGlobalParams;
            _parameters = parameters;

            // A new HtxSchedule is built only on the first run. Later runs keep the one already
            // filled, so the first call on an instance must pass true, or _htxSchedule is still
            // null when its Parameters is set below.
            if (isFirstRun)
            {
                _htxSchedule = new HtxSchedule();
            }

            // Runs on every call, so a world missing its schedule, network, nodes, lines or duty
            // collections fails here even on runs that resend nothing but parameters.
            LoadWorldGlobalVariables();

            // Must come before CreateHtxSchedule, since CreateHtxDriverDutyTypes clears and
            // refills the DDADriverDutyTypesList reached through _htxSchedule.Parameters.
            _htxSchedule.Parameters = parameters;

            CreateHtxSchedule(isFirstRun);

            try
            {
                // Removes any earlier TempGenT folder with its contents. The path is relative, so
                // it resolves against the process's current working directory. Any failure, such
                // as the folder not existing, is swallowed and the run goes on.
                Directory.Delete("TempGenT", true);
            }
            catch (Exception)
            {
                //ignored
            }

            // CreateDirectory does not fail when the folder already exists, so this also works
            // when the delete above failed.
            Directory.CreateDirectory("TempGenT");
            _htxSchedule.WriteHtxToFile(0, "TempGenT\\htxInput.htx");

            // The returned object is the same HtxSchedule kept in _htxSchedule, so the caller and
            // later Convert calls share one instance.
            return _htxSchedule;
        }

        /// <summary>
        /// Copies the parts of the world used by the conversion into fields, checking each one as
        /// it is read. The first null one throws NullReferenceException, and the fields after it
        /// keep whatever values they held before.
        /// </summary>
        private void LoadWorldGlobalVariables()
        {
            // Read from the current _world each call, so ConvertBack sees the destination's
            // schedule rather than the one loaded by Convert.
            _schedule = _world.GlDocument.Schedule;
            throwExceptionIfNull(_schedule);

            _network = _world.GlDocument.Network;
            throwExceptionIfNull(_network);

            _networkNodes = _network.Nodes;
            throwExceptionIfNull(_networkNodes);

            _lines = _network.Lines;
            throwExceptionIfNull(_lines);

            // Vehicle duties, driver duty types and driver duties all come from the schedule
            // checked above.
            _vehicleDuties = _schedule.VehicleDuties;
            throwExceptionIfNull(_vehicleDuties);

            _driverDutyTypes = _schedule.DriverDutyTypes;
            throwExceptionIfNull(_driverDutyTypes);

            _driverDuties = _schedule.DriverDuties;
            throwExceptionIfNull(_driverDuties);
        }

        /// <summary>
        /// the convert method
        /// </summary>
        /// <param name="obj">the genTBussinessLogic object</param>
        /// <param name="destination">the destination object</param>
        /// <returns>the glworld</returns>
        public object ConvertBack(object obj, object destination)
        {
            // The destination is cast without a type check, so a non-GlWorld throws
            // InvalidCastException. The world is loaded before obj is checked, so a bad
            // destination fails before a bad obj.
            _world = (GlWorld)destination;

            LoadWorldGlobalVariables();

            IntPtr pointerL = IntPtr.Zero;

            // As in Convert, only the exact HtxSchedule type passes.
            if (obj.GetType() != typeof(HtxSchedule))
            {
                throw new NotSupportedException("The type is not supported.");
            }

            // Replaces the HtxSchedule kept from Convert, so later Convert calls with isFirstRun
            // false work on this object.
            _htxSchedule = (HtxSchedule)obj;

            DriverDuty driverDuty;
            WorkBlock workBlock;
            int driverDutyId;
            int driverDutyTypeId;
            int vehicleDutyId;
            int startBlockTime;
            int endBlockTime;

            IntPtr pointerOut = IntPtr.Zero;

            // The output duties form a chain: GetFirstDriverDutyOut gives the first,
            // GetNextDriverDuty gives each following one, and IntPtr.Zero ends it.
            pointerOut = _htxSchedule.GetFirstDriverDutyOut();

            while (pointerOut != IntPtr.Zero)
            {
                //recupera-se o id do driverDuty
                driverDutyId = _htxSchedule.GetDriverDutyId(pointerOut);

                //caso nao exista mais bus duties fora, sai-se
                if (driverDutyId < 0)
                {
                    // A negative id also ends the walk, even if more pointers would follow.
                    break;
                }

                //cria-se objecto
                driverDuty = new DriverDuty(driverDutyId);

                //recupera-se o driverDutyType
                //e guarda-se no objecto
                IntPtr pointerDriverDutyType = _htxSchedule.GetDriverDutyType(pointerOut);
                driverDutyTypeId = _htxSchedule.GetDriverDutyTypeId(pointerDriverDutyType);
                // A negative type id leaves DriverDutyType unset on the new duty.
                if (driverDutyTypeId >= 0)
                {
                    driverDuty.DriverDutyType = _schedule.GetDriverDutyType(driverDutyTypeId);
                }

                //para cada trip (recuperados pelo id)
                //vai-se buscar o correspondente WorkBlock
                //e adiciona-se ao objecto
                pointerL = _htxSchedule.GetFirstSrvTramo(pointerOut);
                // Each duty's pieces form their own chain, from GetFirstSrvTramo to IntPtr.Zero.
                while (pointerL != IntPtr.Zero)
                {
                    // Times come back divided by 60 and are multiplied back here. For example, a
                    // block sent with times 7230 and 9000 went out as 120 and 150, and it is
                    // looked up here as 7200 and 9000.
                    startBlockTime = _htxSchedule.GetSrvTramoWorkBlockStartTime(pointerL) * 60;
                    endBlockTime = _htxSchedule.GetSrvTramoWorkBlockEndTime(pointerL) * 60;
                    vehicleDutyId = _htxSchedule.GetSrvTramoVehicleDutyId(pointerL);

                    if (vehicleDutyId != -1 || startBlockTime != -1 || endBlockTime != -1)
                    {
                        // A work block not found in the schedule is dropped without error, so a
                        // duty can be added with fewer blocks than HTX returned, or with none.
                        workBlock = _schedule.GetWorkBlock(vehicleDutyId, startBlockTime, endBlockTime);
                        if (workBlock != null)
                        {
                            driverDuty.AddWorkBlock(workBlock);
                        }
                    }

                    // The next pointer is read whether or not the block was found, so a missing
                    // block does not end the walk.
                    pointerL = _htxSchedule.GetNextSrvTramo(pointerL);
                }

                //adiciona-se o objecto ao GlWorld
                _world.GlDocument.Schedule.AddDriverDuty(driverDuty);

                // Every duty reached in the walk has already been added to the schedule above,
                // even one with no type or no work blocks, before the next pointer is read.
                pointerOut = _htxSchedule.GetNextDriverDuty(pointerOut);
            }

            // The returned object is the destination that was passed in, now holding the added
            // driver duties.
            return _world;
        }

        /// <summary>
        /// the plan changed event handler
        /// </summary>
        public virtual event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Create Htx Schedule
        /// </summary>
        private void CreateHtxSchedule(bool isFirstRun)
        {
            // On the first run every world part is sent. Lines and nodes go before the vehicle
            // duties whose relief points carry their ids, and driver duty types go before the
            // driver duties that name a type id.
            if (isFirstRun)
            {
                CreateHtxLines();
                CreateHtxNetwork();
                CreateHtxVehicleDuties();
                CreateHtxDriverDutyTypes();
                CreateHtxDriverDuties();
                CreateHtxGlobalParameters();
            }
            // Algorithm parameters are sent on every run, so changed generation, run or weight
            // settings reach the reused HtxSchedule without rebuilding it.
            SetHtxAlgorithmParameters();
        }

        /// <summary>
        /// CreateHTXSchedule
        /// </summary>
        private void SetHtxAlgorithmParameters()
        {
            int DDASeed;
            // A missing seed is sent as -1; any value that is set is cast to int.
            DDASeed = _parameters.DDASeed.HasValue ? (int)_parameters.DDASeed : -1;
            
            // Arguments are matched by position, so their order must follow the
            // SetAlgorithmParameters signature. The three nullable durations in the list are sent
            // as 0 when unset.
            _htxSchedule.SetAlgorithmParameters(
            _parameters.DDAGenerations,
            _parameters.DDARuns,
            DDASeed,
            _parameters.DDAAggregatedModelIsActive,
            _parameters.DDAAddPenaltyToDutyCostIsActive,
            _parameters.DDAallowOvercoversIsActive,
            _parameters.DDAAvgDurationIsActive,
            _parameters.DDAAvgWantedDurationDeviationPercIsActive,
            _parameters.DDAAvgWantedDurationDeviationPercVal,
            _parameters.DDACriteriaParamsCostPerDutyMin,
            _parameters.DDACriteriaParamsCostPerLeftOvMin,
            _parameters.DDACriteriaParamsFixedLeftOvCost,
            _parameters.DDACriteriaParamsMaxDutyCost,
            _parameters.DDACriteriaParamsMaxDutyPen,
            _parameters.DDACriteriaParamsMaxLeftovDur,
            _parameters.DDACriteriaParamsPenaltyPerLeftOv,
            _parameters.DDACriteriaParamsPenaltyRatePerLeft,
            _parameters.DDACriteriaParamsWantedAvgDur,
            _parameters.DDADestRateMutationProb,
            _parameters.DDADestroyMutationProb,
            _parameters.DDADeviationByExcessPenaltyLevel,
            _parameters.DDADeviationByFaultPenaltyLevel,
            _parameters.DDADistanceBetweenSolutions,
            _parameters.DDADuplicatesIsActive,
            _parameters.DDADutiesNoIsActive,
            _parameters.DDADutiesNoVal,
            _parameters.DDADutyCostIsActive,
            _parameters.DDADutyCostVal,
            _parameters.DDADutyDeslTimeIsActive,
            _parameters.DDADutyTypeDurationIsActive,
            _parameters.DDADutyTypeDurationVal,
            _parameters.DDADutyTypePenaltyIsActive,
            _parameters.DDADutyTypePenaltyVal,
            _parameters.DDADynamicCrossingIsActive,
            _parameters.DDAElementsExtPopPerc,
            _parameters.DDAEmptyMutationProb,
            _parameters.DDAGapBetweenGenerations,
            _parameters.DDAGenerationsNoWithConstantTemp,
            _parameters.DDAImproveMutationProb,
            _parameters.DDAIndividualsPerRunPerc,
            _parameters.DDALeftoversDurationIsActive,
            _parameters.DDALeftoversDurationVal,
            _parameters.DDALeftoversNoIsActive,
            _parameters.DDALeftoversNoVal,
            !_parameters.DDAMaxDuration.HasValue ? 0 : _parameters.DDAMaxDuration.Value,
            _parameters.DDAMaxDurationPenaltyLevel,
            !_parameters.DDAMinDuration.HasValue ? 0 : _parameters.DDAMinDuration.Value,
            _parameters.DDAMinDurationPenaltyLevel,
            _parameters.DDAMinimizeShiftsIsActive,
            _parameters.DDAMinMaxDurationsIsActive,
            _parameters.DDANonDominatedSolutionsModelIsActive,
            _parameters.DDAOvMaxIndDur,
            _parameters.DDAOvMaxNumber,
            _parameters.DDAOvMaxTotalDur,
            _parameters.DDAOvProbability,
            _parameters.DDAPopMinDistance,
            _parameters.DDAPopMinEntropy,
            _parameters.DDAPopulationDimension,
            _parameters.DDARunsNoIsActive,
            _parameters.DDARunsNoVal,
            _parameters.DDAShiftsMutationProb,
            _parameters.DDASolutionSelection,
            _parameters.DDASwapCrossingProb,
            _parameters.DDASwapCrossingProbUnit,
            _parameters.DDATempDecreaseRate,
            _parameters.DDATwoPointsCrossingProb,
            _parameters.DDATwoPointsCrossingProbUnit,
            _parameters.DDAUncoveredScheduleDurIsActive,
            _parameters.DDAUncoveredScheduleDurVal,
            !_parameters.DDAUncoveredWorkBlocksAvgDurVal.HasValue ? 0 : _parameters.DDAUncoveredWorkBlocksAvgDurVal.Value,
            _parameters.DDAUnionCrossingProb,
            _parameters.DDAUnionCrossingProbUnit);
        }


        /// <summary>
        /// Sends each line's id and name. These are the ids later attached to vehicle duty relief
        /// points.
        /// </summary>
        private void CreateHtxLines()
        {
            foreach (var line in _lines)
            {
                _htxSchedule.CreateLine(line.Id, line.Name);
            }
        }

        /// <summary>
        /// Sends every node with its relief point and depot flags, then travel times from each
        /// node. Each node's listed crew travel times are sent first, each as Duration divided by
        /// 60, or 9999 when Duration is null. Every other relief point or depot, apart from the
        /// origin itself and those already listed, then gets 9999.
        /// </summary>
        private void CreateHtxNetwork()
        {
            foreach (var networkNode in _networkNodes)
            {
                // Every node is sent before the first travel time.
                _htxSchedule.CreateNetworkNode(networkNode.Id, networkNode.Name, networkNode.ShortName, networkNode.IsReliefPoint, networkNode.IsDepot);
            }

            IEnumerable<CrewTravelTime> networkNodeCrewTravelTimes;
            foreach (Node origin in _networkNodes)
            {
                networkNodeCrewTravelTimes = origin.CrewTravelTimes;
                // Count() enumerates the travel times. When there are none, the origin gets only
                // the 9999 entries to the other relief points and depots.
                if (networkNodeCrewTravelTimes.Count() == 0)
                {
                    foreach (Node destination in _networkNodes)
                    {
                        if (destination.IsReliefPoint || destination.IsDepot)
                        {
                            if (destination.Id != origin.Id)
                            {
                                _htxSchedule.CreateDeslocationTime(origin.Id, destination.Id, 9999);
                            }
                        }
                    }
                }
                else
                {
                    // Records the destinations already sent, so the fill-in loop below does not
                    // send a second entry for them.
                    var DestidosCriados = new List<int>();
                    foreach (CrewTravelTime networkNodeCrewTravelTime in networkNodeCrewTravelTimes)
                    {

                        if (networkNodeCrewTravelTime.Duration != null)
                        {
                            // The cast applies before the division, so the duration is divided by
                            // 60 with truncation: 1830 becomes 30.
                            _htxSchedule.CreateDeslocationTime(origin.Id, networkNodeCrewTravelTime.Node.Id, (int)networkNodeCrewTravelTime.Duration / 60);
                        }
                        else
                        {
                            _htxSchedule.CreateDeslocationTime(origin.Id, networkNodeCrewTravelTime.Node.Id, 9999);
                        }
                        DestidosCriados.Add(networkNodeCrewTravelTime.Node.Id);
                    }


                    foreach (Node destination in _networkNodes)
                    {
                        if (destination.IsReliefPoint || destination.IsDepot)
                        {
                            // Destinations named in a node's travel times are sent even when they
                            // are neither relief points nor depots. This fill-in covers relief
                            // points and depots only.
                            if (destination.Id != origin.Id && !DestidosCriados.Contains(destination.Id))
                            {
                                _htxSchedule.CreateDeslocationTime(origin.Id, destination.Id, 9999);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends each vehicle duty. Then, for each of its work blocks in start-time order that is
        /// active and has no driver duty yet, it sends the block's relief points and the block
        /// itself. Blocks already held by driver duties are not sent here; CreateHtxDriverDuties
        /// refers to them by id instead.
        /// </summary>
        private void CreateHtxVehicleDuties()
        {


            foreach (var vDuty in _vehicleDuties)
            {
                _htxSchedule.CreateVehicleDuty(vDuty.Id, vDuty.Name);

                //create all worbloacks of the vehicle duty
                if (vDuty.WorkBlocks.Count > 0)
                {
                    // The first and last entries of this ordered list decide which relief points
                    // get line id -1 below, whether or not those blocks are themselves sent.
                    var workBlocksOrder = vDuty.GetWorkBlocksByStartingTime();

                    foreach (WorkBlock workblock in workBlocksOrder)
                    {
                        int startTime;
                        int endTime;

                        if (workblock.IsActive && workblock.DriverDuties.Count <= 0)
                        {
                            var startNodeAssigned = false;
                            var endNodeAssigned = false;

                            // Times stay in world units for the comparisons below and are divided
                            // by 60 only when sent.
                            startTime = (int)workblock.StartTime;
                            endTime = (int)workblock.EndTime;
                            
                            var reliefPointWorkBlock = workblock.GetReliefPointsByPassingTime();

                            // Each relief point of the block is sent. One whose time equals the
                            // block's start or end marks that end as covered, so no extra point is
                            // added for it afterwards.
                            if (reliefPointWorkBlock.Count != 0)
                            {
                                foreach (PassingTime reliefPoint in reliefPointWorkBlock)
                                {
                                    if (startTime == reliefPoint.Time.Value)
                                    {
                                        startNodeAssigned = true;
                                    }

                                    if (endTime == reliefPoint.Time.Value)
                                    {
                                        endNodeAssigned = true;
                                    }

                                    long lineId;

                                    // lineId is -1 for the first relief point of the duty's first
                                    // work block and for a trip without a line; otherwise it is
                                    // the trip's line id. Ids are compared, not references.
                                    if (workblock.Id == workBlocksOrder[0].Id && reliefPoint.Id == reliefPointWorkBlock[0].Id)
                                    {
                                        lineId = -1;
                                    }
                                    else if (reliefPoint.Trip.Line != null)
                                    {
                                        lineId = reliefPoint.Trip.Line.Id;
                                    }
                                    else
                                    {
                                        lineId = -1;
                                    }

                                    long lineId2;

                                    // lineId2 mirrors lineId at the other end: it is -1 for the
                                    // last relief point of the duty's last work block. A duty with
                                    // one block holding one relief point gets -1 for both.
                                    if (workblock.Id == workBlocksOrder[workBlocksOrder.Count - 1].Id && reliefPoint.Id == reliefPointWorkBlock[reliefPointWorkBlock.Count - 1].Id)
                                    {
                                        lineId2 = -1;
                                    }
                                    else if (reliefPoint.Trip.Line != null)
                                    {
                                        lineId2 = reliefPoint.Trip.Line.Id;
                                    }
                                    else
                                    {
                                        lineId2 = -1;
                                    }

                                    // The relief time is divided by 60 with truncation, and the
                                    // long line ids are narrowed to int.
                                    _htxSchedule.CreateVehicleDutyReliefPoint(vDuty.Id, (int)reliefPoint.Time / 60, reliefPoint.Node.Id, (int)lineId, (int)lineId2);
                                }
                            }

                            // When no relief point fell on the start time, a start point is sent.
                            // Its node is the block's start node, or one taken from its trips, and
                            // both line ids are -1.
                            if (startNodeAssigned == false)
                            {
                                int startNodeId = -1;
                                if (workblock.StartNode != null)
                                {
                                    startNodeId = workblock.StartNode.Id;
                                }
                                else
                                {
                                    if (workblock.Trips.Count == 0)
                                    {

                                        // A block with no trips and no start node gets a temporary
                                        // id from the document, not the id of a node sent by
                                        // CreateHtxNetwork.
                                        startNodeId = this._world.GlDocument.GetTemporaryNextNewId("Node");
                                    }
                                    else
                                    {
                                        // Only the first ordered trip is inspected, since the loop
                                        // breaks after one pass. A null first trip leaves
                                        // startNodeId at -1.
                                        foreach (Trip trip in workblock.OrderedTrips)
                                        {
                                            if (trip != null)
                                            {
                                                // If that trip starts at or after the block start,
                                                // its first passing node is used. Otherwise the node
                                                // whose passing time equals the start is used, with
                                                // the last match winning, and -1 if none matches.
                                                if (trip.StartTimeInt >= startTime)
                                                {
                                                    startNodeId = trip.OrderedPassingTimes[0].Node.Id;
                                                }
                                                else
                                                {
                                                    foreach (PassingTime passTime in trip.OrderedPassingTimes)
                                                    {
                                                        int? passTimeTime = passTime.Time;
                                                        // Passing times without a value never match, even
                                                        // when startTime is 0, because HasValue is required
                                                        // as well.
                                                        if (passTimeTime.GetValueOrDefault() == startTime && passTimeTime.HasValue)
                                                        {
                                                            startNodeId = passTime.Node.Id;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                                _htxSchedule.CreateVehicleDutyReliefPoint(vDuty.Id, startTime / 60, startNodeId, -1, -1);
                            }

                            if (endNodeAssigned == false)
                            {
                                int endNodeId = -1;
                                if (workblock.EndNode != null)
                                {
                                    endNodeId = workblock.EndNode.Id;
                                }
                                else
                                {
                                    if (workblock.Trips.Count == 0)
                                    {
                                        endNodeId = this._world.GlDocument.GetTemporaryNextNewId("Node");
                                    }
                                    else
                                    {
                                        // Reversing the list makes the single pass inspect the
                                        // last ordered trip. A null last trip leaves endNodeId at
                                        // -1.
                                        foreach (Trip trip in Enumerable.Reverse(workblock.OrderedTrips))
                                        {
                                            if (trip != null)
                                            {
                                                // This takes the last trip's last passing node when
                                                // resolving the end node, mirroring the start branch.
                                                if (trip.EndTimeInt <= endTime)
                                                {
                                                    endNodeId = trip.OrderedPassingTimes.Last().Node.Id;
                                                }
                                                else
                                                {
                                                    // When the trip runs past the block end, the node
                                                    // whose passing time equals endTime is used, with
                                                    // the last match winning; with no match endNodeId
                                                    // stays -1.
                                                    foreach (PassingTime passTime in trip.OrderedPassingTimes)
                                                    {
                                                        int? passTimeTime = passTime.Time;
                                                        if (passTimeTime.GetValueOrDefault() == endTime && passTimeTime.HasValue)
                                                        {
                                                            endNodeId = passTime.Node.Id;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                                _htxSchedule.CreateVehicleDutyReliefPoint(vDuty.Id, endTime / 60, endNodeId, -1, -1);
                            }
                            
                            // The block is sent last, after its relief points, with start and end
                            // divided by 60: a block from 25200 to 32400 becomes 420 to 540.
                            _htxSchedule.CreateWorkBlockInVehicleDuty(vDuty.Id, startTime / 60, endTime / 60);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the driver duty type list in the parameters and sends each type that
        /// _parameters marks active, with its work rules as named string parameters. Durations go
        /// through integer division by 60, while counts and penalties are sent as they are. A zero
        /// limit is sent as "0" unless a fallback is coded for it. Types not marked active are
        /// neither sent nor listed.
        /// </summary>
        private void CreateHtxDriverDutyTypes()
        {
            // Clearing first keeps a repeated first-run conversion from listing the same type
            // twice.
            _htxSchedule.Parameters.DDADriverDutyTypesList.Clear();

            //create a driver duty type for each driver duty type in the sched ule.
            //this driver duty type will be active iff the correspondent driver duty type is active
            foreach (var driverDutyType in _driverDutyTypes)
            {
                if (_parameters.IsDriverDutyTypeActive(driverDutyType.Id))
                {
                    // NumIntNaoIni and NumIntNaoFim, sent further down, come from this object as
                    // its constructor leaves them; nothing here sets them.
                    var ddaParDriverDuty = new DriverDutiesGenTDDTypesParameters(false)
                    {
                        Id = driverDutyType.Id,
                        Name = driverDutyType.Name
                    };

                    var driverDutyTypeWorkRulesAlgoParams = new GenTDriverDutyAlgorithmParameters(driverDutyType);
                    // RunsNo decides how many per-run parameter sets follow. With 0 the loop below
                    // sends none, and the summed-break fallback gives "0".
                    ddaParDriverDuty.RunsNo = driverDutyTypeWorkRulesAlgoParams.MaxNumberRuns;
                    ddaParDriverDuty.IsActive = true;
                    ddaParDriverDuty.IsLeftover = false;

                    _htxSchedule.CreateDriverDutyType(driverDutyType.Id, driverDutyType.Name, ddaParDriverDuty.RunsNo, ddaParDriverDuty.IsActive, ddaParDriverDuty.IsLeftover);

                    // Runs are numbered from 1, and that number is the last argument, while
                    // whole-duty parameters below use 0. For example, MinRunDuration(1) of 7200 is
                    // sent as "120", and 59 would be sent as "0" by truncation.
                    for (int i = 1; i <= ddaParDriverDuty.RunsNo; i++)
                    {
                        _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinEtapa",
                            driverDutyTypeWorkRulesAlgoParams.MinRunDuration(i) != 0 ? (driverDutyTypeWorkRulesAlgoParams.MinRunDuration(i) / 60).ToString() : "0", i);
                        _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxEtapa",
                            driverDutyTypeWorkRulesAlgoParams.MaxRunDuration(i) != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxRunDuration(i) / 60).ToString() : "0", i);
                        _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinFolga",
                            driverDutyTypeWorkRulesAlgoParams.MinBreakDuration(i) != 0 ? (driverDutyTypeWorkRulesAlgoParams.MinBreakDuration(i) / 60).ToString() : "0", i);
                        _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxFolga",
                            driverDutyTypeWorkRulesAlgoParams.MaxBreakDuration(i) != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxBreakDuration(i) / 60).ToString() : "0", i);
                    }

                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinTotFolgas", driverDutyTypeWorkRulesAlgoParams.TotalBreakMinimumDuration != 0 ? (driverDutyTypeWorkRulesAlgoParams.TotalBreakMinimumDuration / 60).ToString() : "0", 0);

                    string duracMaximaTotalFolgas;
                    // When no total maximum is set, the per-run maximum breaks are summed before
                    // dividing: breaks of 1800 and 2700 give 4500 and then "75".
                    if (driverDutyTypeWorkRulesAlgoParams.TotalBreakMaximumDuration != 0)
                    {
                        duracMaximaTotalFolgas = (driverDutyTypeWorkRulesAlgoParams.TotalBreakMaximumDuration / 60).ToString();
                    }
                    else
                    {
                        int primeiraSumAux = 0;
                        for (int i = 1; i <= ddaParDriverDuty.RunsNo; i++)
                        {
                            primeiraSumAux += driverDutyTypeWorkRulesAlgoParams.MaxBreakDuration(i);
                        }

                        duracMaximaTotalFolgas = (primeiraSumAux / 60).ToString();
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxTotFolgas", duracMaximaTotalFolgas, 0);

                    // These follow one rule: a non-zero value is divided by 60 with truncation,
                    // else "0" is sent. DurMinPeqInt is always "0".
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinEfect", driverDutyTypeWorkRulesAlgoParams.MinNormalWorkTime != 0 ? (driverDutyTypeWorkRulesAlgoParams.MinNormalWorkTime / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxEfect", driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinGlobal", driverDutyTypeWorkRulesAlgoParams.MinAmplitude != 0 ? (driverDutyTypeWorkRulesAlgoParams.MinAmplitude / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxGlobal", driverDutyTypeWorkRulesAlgoParams.MaxAmplitude != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxAmplitude / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxExtra", driverDutyTypeWorkRulesAlgoParams.MaxOvertimeWorkTime != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxOvertimeWorkTime / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinPeqInt", "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMaxPeqInt", driverDutyTypeWorkRulesAlgoParams.MaxDurationSmallInterruption != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxDurationSmallInterruption / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinRefeicao", driverDutyTypeWorkRulesAlgoParams.MinMealTime != 0 ? (driverDutyTypeWorkRulesAlgoParams.MinMealTime / 60).ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurMinAntesMudViat", driverDutyTypeWorkRulesAlgoParams.DurMinAntesMudViat != 0 ? (driverDutyTypeWorkRulesAlgoParams.DurMinAntesMudViat / 60).ToString() : "0", 0);

                    // A zero maximum of vehicle changes is sent as "9", and a zero per-run maximum
                    // falls back to whatever string the total received.
                    string vehicleChanges = driverDutyTypeWorkRulesAlgoParams.MaxNumberVehicleChanges != 0 ? driverDutyTypeWorkRulesAlgoParams.MaxNumberVehicleChanges.ToString() : "9";
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumMaxMudViat", vehicleChanges, 0);

                    string vehicleChangesRun = driverDutyTypeWorkRulesAlgoParams.MaxNumberVehicleChangesbyRun != 0 ? driverDutyTypeWorkRulesAlgoParams.MaxNumberVehicleChangesbyRun.ToString() : vehicleChanges;
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumMaxMudViatEtapa", vehicleChangesRun, 0);

                    // Any value outside the three named cases, including one the cast produces
                    // from an unlisted number, is sent as "X". This parameter alone uses index 1.
                    var crewTravelTimesAss = (AssignmentOfCrewTravelTimes)driverDutyType.AssignmentOfCrewTravelTimes;
                    string crewTravelTimesAssValue;
                    switch (crewTravelTimesAss)
                    {
                        case AssignmentOfCrewTravelTimes.InTheBeginning:
                            crewTravelTimesAssValue = "N";
                            break;
                        case AssignmentOfCrewTravelTimes.StartEndValid:
                            crewTravelTimesAssValue = "P";
                            break;
                        case AssignmentOfCrewTravelTimes.InTheEnd:
                            crewTravelTimesAssValue = "O";
                            break;
                        default:
                            crewTravelTimesAssValue = "X";
                            break;
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "MetodoTempoEntrePRFolga", crewTravelTimesAssValue, 1);

                    // A null flag is sent as "-", true as "S" and false as "N". The start flag
                    // below follows the same rule.
                    var endInDepot = "-";
                    var endInDepotB = driverDutyType.EndInDepot;
                    if (endInDepotB.HasValue)
                    {
                        endInDepot = (bool)endInDepotB ? "S" : "N";
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "TerminarRecolha", endInDepot, 0);

                    string startInDepot = "-";
                    var startInDepotB = driverDutyType.StartInDepot;
                    if (startInDepotB.HasValue)
                    {
                        startInDepot = (bool)startInDepotB ? "S" : "N";
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "ComecarRecolha", startInDepot, 0);

                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "TempoMaxCond", driverDutyTypeWorkRulesAlgoParams.MaxDriveTime != 0 ? (driverDutyTypeWorkRulesAlgoParams.MaxDriveTime / 60).ToString() : "0", 0);

                    // DurDesej uses the desired normal work time, else the maximum normal work
                    // time, else "0".
                    string durDesej = "0";
                    if (driverDutyTypeWorkRulesAlgoParams.NormalWorkTimeDesiredDuration != 0)
                    {
                        durDesej = (driverDutyTypeWorkRulesAlgoParams.NormalWorkTimeDesiredDuration / 60).ToString();
                    }
                    else if (driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime != 0)
                    {
                        durDesej = (driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime / 60).ToString();
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurDesej", durDesej, 0);


                    // Without a desired total, the fallback adds maximum overtime to maximum
                    // normal time before dividing, so 28800 and 3600 give "540". It stays "0" when
                    // maximum normal time is zero, whatever the overtime.
                    string durDesejComExtra = "0";
                    if (driverDutyTypeWorkRulesAlgoParams.TotalWorkTimeDesiredDuration != 0)
                    {
                        durDesejComExtra = (driverDutyTypeWorkRulesAlgoParams.TotalWorkTimeDesiredDuration / 60).ToString();
                    }
                    else if (driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime != 0)
                    {
                        durDesejComExtra = ((driverDutyTypeWorkRulesAlgoParams.MaxNormalWorkTime +
                            driverDutyTypeWorkRulesAlgoParams.MaxOvertimeWorkTime) / 60).ToString();
                    }
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "DurDesejComExtra", durDesejComExtra, 0);

                    // Zero small-interruption limits become "99", and the per-run limit falls back
                    // to the total's string.
                    string intsMaxPeqNum = driverDutyTypeWorkRulesAlgoParams.MaxNumberSmallInterruptions != 0 ? driverDutyTypeWorkRulesAlgoParams.MaxNumberSmallInterruptions.ToString() : "99";
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumMaxPeqInts", intsMaxPeqNum, 0);

                    string intsMaxPeqRun = driverDutyTypeWorkRulesAlgoParams.MaxNumberSmallInterruptionsByRun != 0 ? driverDutyTypeWorkRulesAlgoParams.MaxNumberSmallInterruptionsByRun.ToString() : intsMaxPeqNum;
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumMaxPeqIntsEtapa", intsMaxPeqRun, 0);

                    // Unlisted meal values are sent as "N", the same as None.
                    var valRefeicoes = (MealsToValidate)driverDutyType.MealsToValidate;
                    string valoresRefeicoes;
                    switch (valRefeicoes)
                    {
                        case MealsToValidate.Dinner:
                            valoresRefeicoes = "D";
                            break;
                        case MealsToValidate.Lunch:
                            valoresRefeicoes = "L";
                            break;
                        case MealsToValidate.LunchAndDinner:
                            valoresRefeicoes = "LD";
                            break;
                        case MealsToValidate.None:
                            valoresRefeicoes = "N";
                            break;
                        default:
                            valoresRefeicoes = "N";
                            break;
                    }

                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "ValidarRefeicoes", valoresRefeicoes, 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumIntNaoIni", ddaParDriverDuty.NumIntNaoIni.ToString(), 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "NumIntNaoFim", ddaParDriverDuty.NumIntNaoFim.ToString(), 0);
                    // Penalties are sent as they are, without division by 60.
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "Penalizacao", driverDutyTypeWorkRulesAlgoParams.DutyTypePenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.DutyTypePenalty.ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "PenalPeqInt", driverDutyTypeWorkRulesAlgoParams.SmallInterruptionPenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.SmallInterruptionPenalty.ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "PenalAfastDurDesej", driverDutyTypeWorkRulesAlgoParams.NormalWorkTimeDesiredDeviationPenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.NormalWorkTimeDesiredDeviationPenalty.ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "PenalRendForaEst", driverDutyTypeWorkRulesAlgoParams.ReliefOutsideDepotPenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.ReliefOutsideDepotPenalty.ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "PenalAfastDurExtra", driverDutyTypeWorkRulesAlgoParams.TotalWorkTimeDesiredDeviationPenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.TotalWorkTimeDesiredDeviationPenalty.ToString() : "0", 0);
                    _htxSchedule.CreateParamToDriverDutyType(ddaParDriverDuty.Id, "PenalMudViat", driverDutyTypeWorkRulesAlgoParams.VehicleChangePenalty != 0 ? driverDutyTypeWorkRulesAlgoParams.VehicleChangePenalty.ToString() : "0", 0);
                    // Only sent types are added, so the list matches the types HTX received.
                    _htxSchedule.Parameters.DDADriverDutyTypesList.Add(ddaParDriverDuty);
                }
            }
        }

        /// <summary>
        /// Sends each driver duty already in the world with its type id. Then, for each of its work
        /// blocks in order, it sends one piece per vehicle duty of that block, named by vehicle
        /// duty id and work block id. Every existing duty must have a DriverDutyType, or reading
        /// its Id throws. A block shared by several vehicle duties produces one piece for each.
        /// </summary>
        public void CreateHtxDriverDuties()
        {
            if (_driverDuties.Count() > 0)
            {
                foreach (var driverDuty in _driverDuties)
                {
                    _htxSchedule.CreateDriverDuty(driverDuty.Id, driverDuty.Name, driverDuty.DriverDutyType.Id);

                    foreach (var workBlock in driverDuty.OrderedWorkBlocks)
                    {
                        foreach (VehicleDuty vehDuty in workBlock.VehicleDuties)
                        {
                            _htxSchedule.CreateHtxSrvTramo(vehDuty.Id, workBlock.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one global parameter group with id 1, read from the document through
        /// GenTGlobalParameters rather than from the GlGlobalParameters passed to Convert. Meal
        /// windows and night period bounds are divided by 60; overtime maxima, overtime period
        /// duration and all costs are sent unchanged.
        /// </summary>
        public void CreateHtxGlobalParameters()
        {
            //the super global id
            int superGlobalParametersId = 1;
            var glGlobalParameters = new GenTGlobalParameters(_world.GlDocument);

            _htxSchedule.CreateGlobalParameter(superGlobalParametersId, "Global Parameters Version");

            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "LimInfAlmoco", glGlobalParameters.FirstMealStartTime != 0 ? (glGlobalParameters.FirstMealStartTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "LimSupAlmoco", glGlobalParameters.FirstMealEndTime != 0 ? (glGlobalParameters.FirstMealEndTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "LimInfJantar", glGlobalParameters.SecondMealStartTime != 0 ? (glGlobalParameters.SecondMealStartTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "LimSupJantar", glGlobalParameters.SecondMealEndTime != 0 ? (glGlobalParameters.SecondMealEndTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "IniPerNocturno", glGlobalParameters.NightShiftStartTime != 0 ? (glGlobalParameters.NightShiftStartTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "FimPerNocturno", glGlobalParameters.NightShiftEndTime != 0 ? (glGlobalParameters.NightShiftEndTime / 60).ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "MaxExtraDiurno", glGlobalParameters.MaxDayOvertime != 0 ? glGlobalParameters.MaxDayOvertime.ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "MaxExtraNocturno", glGlobalParameters.MaxNightOvertime != 0 ? glGlobalParameters.MaxNightOvertime.ToString() : "0", 0);

            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "DurEscalExtraDiurno", glGlobalParameters.MaxDurationOfOvertimePeriod != 0 ? glGlobalParameters.MaxDurationOfOvertimePeriod.ToString() : "0", 0);

            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoAlmoco", glGlobalParameters.LunchCost != 0 ? glGlobalParameters.LunchCost.ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoJantar", glGlobalParameters.DinnerCost != 0 ? glGlobalParameters.DinnerCost.ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoAdicHoraRefeicao", glGlobalParameters.AdditionalHourMealCost != 0 ? glGlobalParameters.AdditionalHourMealCost.ToString() : "0", 0);
            // The same name is sent twice, with index 1 for the first period's cost and 2 for the
            // second.
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoHoraEscalExtraDiurno", glGlobalParameters.ExtraHourCostFirstOverTimeDayPeriod1 != 0 ? glGlobalParameters.ExtraHourCostFirstOverTimeDayPeriod1.ToString() : "0", 1);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoHoraEscalExtraDiurno", glGlobalParameters.ExtraHourCostFirstOverTimeDayPeriod2 != 0 ? glGlobalParameters.ExtraHourCostFirstOverTimeDayPeriod2.ToString() : "0", 2);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoHoraNoctPerNormal", glGlobalParameters.AdditionalCostNormalNocturnalWorkHour != 0 ? glGlobalParameters.AdditionalCostNormalNocturnalWorkHour.ToString() : "0", 0);
            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoAdicHoraExtrNoct", glGlobalParameters.AdditionalCostExtraNocturnalWorkHour != 0 ? glGlobalParameters.AdditionalCostExtraNocturnalWorkHour.ToString() : "0", 0);

            _htxSchedule.CreateParamToGlobalParameter(superGlobalParametersId, "CustoFixoMotorista", glGlobalParameters.DriverFixCost != 0 ? glGlobalParameters.DriverFixCost.ToString() : "0", 0);

        }

        /// <summary>
        /// Throws NullReferenceException for a null argument, so LoadWorldGlobalVariables stops at
        /// the first missing world part instead of failing later inside a Create method.
        /// </summary>
        private void throwExceptionIfNull(object obj)
        {
            if (obj == null) { throw new NullReferenceException(); }
        }
    }
}
