/*
 * Wraps one native schedule object so .NET code can build a driver-duty planning problem, run the
 * native generator and read back its results. The constructor preloads native modules and creates
 * the instance, and the `_this` pointer it gets back is passed as the first argument to every
 * instance call. Callers first build the problem with the Create and Add methods, then set the
 * algorithm parameters, then call GenerateSolution. Afterwards they walk the results with
 * first/next pointer calls over driver duties and their pieces. While the generator runs, it calls
 * back through four delegate types into the `...DelegateFunctionCall` methods, which pack the
 * integers they receive and raise managed events. Dispose and the finalizer delete the native
 * instance at most once.
 */
using Dradetro.PlanningAlgorithmIntegration.Base;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain
{
    /// <summary>
    /// Holds exactly one native instance pointer for its lifetime. It implements IDisposable with a
    /// finalizer as backup, so the native object is released even when callers forget to call
    /// Dispose.
    /// </summary>
    public class HtxSchedule : IDisposable
    {
        #region Delegates and Events Definition

        #region OnGenTStatusUpdated

        // Define the delegate

        public delegate void GenTStatusUpdated(int msgCode, int percentage);

        // Define an instance of this delegate

        public event GenTStatusUpdated OnGenTStatusUpdated;

        // The method that triggers the event

        public int GenTProgressTextDelegateFunctionCall(int msgCode, int percentage)
        {
            // The null check makes a callback with no subscribers do nothing, while the native
            // caller still gets its return value.
            if (OnGenTStatusUpdated != null)
            {
                // Handlers run synchronously inside the native callback, so native generation
                // waits until every subscriber returns; a slow handler slows the whole run.
                OnGenTStatusUpdated(msgCode, percentage);
            }
            // A constant 0 goes back to the native caller whether or not anyone subscribed. The
            // int return exists only so this method matches ProgressTextUpdateDelegate.
            return 0;
        }

        #endregion OnGenTStatusUpdated

        #region OnGenTCurrentRunUpdated

        // Define the delegate

        public delegate void GenTCurrentRunUpdated(List<int> run);

        // Define an instance of this delegate

        public event GenTCurrentRunUpdated OnGenTCurrentRunUpdated;

        // The method that triggers the event

        public int GenTCurrentRunUpdateDelegateFunctionCall(int run, int executionTime, int estimatedRemaingTime)
        {
            // Bound to CurrentRunUpdateDelegate in GenerateSolution, so the native generator
            // reaches this method through a function pointer.
            if (OnGenTCurrentRunUpdated != null)
            {
                // The list is built in a fixed order: index 0 holds the run, 1 the execution time
                // and 2 the estimated remaining time. For example, a call with (3, 120, 480)
                // reaches handlers as [3, 120, 480]. A new list is made on each call, so a handler
                // may keep it without later calls changing it.
                var solutionGenTrackerData = new List<int> { run, executionTime, estimatedRemaingTime };
                OnGenTCurrentRunUpdated(solutionGenTrackerData);
            }
            // Returns 0 to the native caller in every case, matching the int return of
            // CurrentRunUpdateDelegate.
            return 0;
        }

        #endregion OnGenTCurrentRunUpdated

        #region OnGenTSolutionDataUpdated

        // Define the delegate

        public delegate void GenTSolutionDataUpdated(List<int> solutionData);

        // Define an instance of this delegate

        public event GenTSolutionDataUpdated OnGenTSolutionDataUpdated;

        // The method that triggers the event

        public int GenTSolutionDataUpdateDelegateFunctionCall(int sol1, int sol2, int sol3, int sol4,
            int sol5, int sol6, int sol7, int sol8, int sol9)
        {
            // Bound to SolutionDataUpdateDelegate in GenerateSolution, so it is reached from
            // native code through a function pointer with nine integer arguments.
            if (OnGenTCurrentRunUpdated != null)
            {
                // The nine values keep their argument order: sol1 lands at index 0 and sol9 at
                // index 8, so the list always has Count 9.
                var solutionGenTrackerData = new List<int> { sol1, sol2, sol3, sol4, sol5, sol6, sol7, sol8, sol9 };
                OnGenTCurrentRunUpdated(solutionGenTrackerData);
            }
            return 0;
        }

        #endregion OnGenTSolutionDataUpdated

        #region OnGenTProblemDataUpdated

        // The method that triggers the event

        public int GenTProblemDataUpdateDelegateFunctionCall(int probData1, int probData2, int probData3, int probData4,
            int probData5, int probData6)
        {
            // Bound to ProblemDataUpdateDelegate in GenerateSolution; the native side calls it
            // with six integers.
            if (OnGenTCurrentRunUpdated != null)
            {
                // probData1 lands at index 0 and probData6 at index 5, giving a list of six
                // entries in argument order.
                var problemData = new List<int> { probData1, probData2, probData3, probData4, probData5, probData6 };
                OnGenTCurrentRunUpdated(problemData);
            }
            return 0;
        }

        #endregion OnGenTProblemDataUpdated

        #endregion Delegates and Events Definition

        #region GenT Handling

        #region DLL declaration

        /// <summary>
        /// Windows LoadLibrary. With CharSet.Auto, the runtime picks the wide-character variant on
        /// current Windows. Only the constructor uses it, to map native modules into the process
        /// before any other import is called.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Each ThisCall import takes the native object pointer as its first parameter `_this`, so
        /// every wrapper below passes the field set by CreateHtxSchedule. EntryPoint names the
        /// exact exported symbol, so any change to a parameter's type, count or order here must
        /// match the native export. With CharSet.Ansi, strings cross as narrow character pointers
        /// converted with the system code page.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?DisplayMessage@HtxSchedule@@QAEXHPAD@Z")]
        private static extern IntPtr CPPClass_DisplayMessage(IntPtr _this, int globalParamId, string lpstr);

        /// <summary>
        /// Native factory using StdCall and taking no instance pointer. Its result becomes `_this`
        /// in the constructor.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr CreateHtxSchedule();

        /// <summary>
        /// Releases what CreateHtxSchedule returned. Dispose(bool) calls it only while `_this` is
        /// non-zero and then zeroes the field, so one instance is deleted at most once.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void DeleteHtxSchedule(IntPtr instance);

        /// <summary>
        /// Like the other Create and Add imports, this returns an IntPtr that its public wrapper
        /// throws away.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleLine@HtxSchedule@@QAEXHPAD@Z")]
        private static extern IntPtr CreateScheduleLine(IntPtr _this, int lineID, string lineName);

        /// <summary>
        /// Takes an id, a name, an abbreviation and two flags: one marks the node as a relief
        /// point, the other as a depot.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleNetworkNode@HtxSchedule@@QAEXHPAD0_N1@Z")]
        private static extern IntPtr CreateScheduleNetworkNode(IntPtr _this, int nodeId, string nodeName, string nodeAbbr, bool nodeIsReliefPoint, bool nodeIsDepot);

        /// <summary>
        /// Registers a vehicle duty by id and name. Work blocks and relief points are later
        /// attached to it by passing the same vehicleDutyId.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleVehicleDuty@HtxSchedule@@QAEXHPAD@Z")]
        private static extern IntPtr CreateScheduleVehicleDuty(IntPtr _this, int vehicleDutyId, string vehicleDutyName);

        /// <summary>
        /// All five trailing values are plain integers: the vehicle duty id, the hour, the network
        /// node id, and the ids of the arriving and departing lines.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleVehicleDutyReliefPoint@HtxSchedule@@QAEXHHHHH@Z")]
        private static extern IntPtr CreateScheduleVehicleDutyReliefPoint(IntPtr _this, int vehicleDutyId, int reliefPointHour, int networkNodeId, int arrivalLineId, int departureLineId);

        /// <summary>
        /// Gives a travel duration from an origin node id to a destination node id; the two node
        /// ids are passed as separate arguments in that order.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleDeslocationTime@HtxSchedule@@QAEXHHH@Z")]
        private static extern IntPtr CreateScheduleDeslocationTime(IntPtr _this, int originNodeId, int destinationNodeId, int duration);

        /// <summary>
        /// A work block is given by the vehicle duty id plus the hours of its start and end relief
        /// points.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleWorkBlockInVehicleDuty@HtxSchedule@@QAEXHHH@Z")]
        private static extern IntPtr CreateScheduleWorkBlockInVehicleDuty(IntPtr _this, int vehicleDutyId, int workBlockStartReliefPointHour, int workBlockEndReliefPointHour);

        /// <summary>
        /// Creates a driver duty type with an id, a name, a count of runs and two flags. The public
        /// wrapper feeds its isLeftover argument into the last flag, isBocado.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleDriverDutyType@HtxSchedule@@QAEXHPADH_N1@Z")]
        private static extern IntPtr CreateScheduleDriverDutyType(IntPtr _this, int driverDutyTypeId, string driverDutyTypeName, int driverDutyTypeRuns, bool isActive, bool isBocado);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleDriverDuty@HtxSchedule@@QAEXHH@Z")]
        private static extern IntPtr CreateScheduleDriverDuty(IntPtr _this, int driverDutyId, int driverDutyTypeId);

        /// <summary>
        /// Adds a named string parameter to a duty type. runIndex is passed through as given, with
        /// no range check on the managed side.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?AddParamToDriverDutyType@HtxSchedule@@QAEXHPAD0H@Z")]
        private static extern IntPtr AddParamToDriverDutyType(IntPtr _this, int driverDutyTypeId, string paramName, string paramVal, int runIndex);

        /// <summary>
        /// Global parameters follow a two-step pattern: create one by id and name here, then add
        /// indexed name/value pairs with AddParamToGlobalParameter.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleGlobalParameter@HtxSchedule@@QAEXHPAD@Z")]
        private static extern IntPtr CreateScheduleGlobalParameter(IntPtr _this, int globalParamId, string globalParamName);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?AddParamToGlobalParameter@HtxSchedule@@QAEXHPAD0H@Z")]
        private static extern IntPtr AddParamToGlobalParameter(IntPtr _this, int globalParamId, string paramName, string paramVal, int paramIndex);

        /// <summary>
        /// Starts a cursor over result driver duties. The pointer this returns is passed to
        /// GetScheduleNextDriverDuty to move on, and to the other getters to read that duty.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleFirstDriverDutyOut@HtxSchedule@@QAEPAVhtxServico@@XZ")]
        private static extern IntPtr GetScheduleFirstDriverDutyOut(IntPtr _this);

        /// <summary>
        /// Takes the previous driver duty pointer and returns the next one; the managed side keeps
        /// no cursor state.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleNextDriverDuty@HtxSchedule@@QAEPAVhtxServico@@PAV2@@Z")]
        private static extern IntPtr GetScheduleNextDriverDuty(IntPtr _this, IntPtr _driverDutyPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleDriverDutyId@HtxSchedule@@QAEHPAVhtxServico@@@Z")]
        private static extern int GetScheduleDriverDutyId(IntPtr _this, IntPtr _driverDutyPtr);

        /// <summary>
        /// Returns a pointer to the duty's type object. To turn it into a numeric id, pass it to
        /// GetScheduleDriverDutyTypeId.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleDriverDutyType@HtxSchedule@@QAEPAVhtxTipoServ@@PAVhtxServico@@@Z")]
        private static extern IntPtr GetScheduleDriverDutyType(IntPtr _this, IntPtr _driverDutyPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleDriverDutyTypeId@HtxSchedule@@QAEHPAVhtxTipoServ@@@Z")]
        private static extern int GetScheduleDriverDutyTypeId(IntPtr _this, IntPtr _driverDutyTypePtr);

        /// <summary>
        /// Starts a second cursor over the pieces of one driver duty. It is nested inside the
        /// driver duty walk, using the duty pointer from the outer cursor.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleFirstSrvTramo@HtxSchedule@@QAEPAVhtxSrvTramo@@PAVhtxServico@@@Z")]
        private static extern IntPtr GetScheduleFirstSrvTramo(IntPtr _this, IntPtr _driverDutyPtr);

        /// <summary>
        /// Advances the piece cursor by passing back the previous piece pointer.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleNextSrvTramo@HtxSchedule@@QAEPAVhtxSrvTramo@@PAV2@@Z")]
        private static extern IntPtr GetScheduleNextSrvTramo(IntPtr _this, IntPtr _srvTramoPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleSrvTramoVehicleDuty@HtxSchedule@@QAEPAVhtxTurno@@PAVhtxSrvTramo@@@Z")]
        private static extern IntPtr GetScheduleSrvTramoVehicleDuty(IntPtr _this, IntPtr _srvTramoPtr);

        /// <summary>
        /// The getters for a piece return either native pointers or plain integers (ids and
        /// start/end times). The integer forms let callers avoid handling the inner pointers.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleSrvTramoVehicleDutyId@HtxSchedule@@QAEHPAVhtxSrvTramo@@@Z")]
        private static extern int GetScheduleSrvTramoVehicleDutyId(IntPtr _this, IntPtr _srvTramoPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleSrvTramoWorkBlock@HtxSchedule@@QAEPAVhtxTramo@@PAVhtxSrvTramo@@@Z")]
        private static extern IntPtr GetScheduleSrvTramoWorkBlock(IntPtr _this, IntPtr _srvTramoPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleSrvTramoWorkBlockStartTime@HtxSchedule@@QAEHPAVhtxSrvTramo@@@Z")]
        private static extern int GetScheduleSrvTramoWorkBlockStartTime(IntPtr _this, IntPtr _srvTramoPtr);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?GetScheduleSrvTramoWorkBlockEndTime@HtxSchedule@@QAEHPAVhtxSrvTramo@@@Z")]
        private static extern int GetScheduleSrvTramoWorkBlockEndTime(IntPtr _this, IntPtr _srvTramoPtr);

        /// <summary>
        /// Takes an integer index. The returned IntPtr is dropped by GetHorarioOut.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?ScheduleGetHorarioOut@HtxSchedule@@QAEXH@Z")]
        private static extern IntPtr ScheduleGetHorarioOut(IntPtr _this, int index);

        /// <summary>
        /// Asks the native generator to stop. GenerateSolution blocks its calling thread, so this
        /// would be called from another thread or from inside a callback.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?ScheduleBreakExecution@HtxSchedule@@QAEXXZ")]
        private static extern IntPtr ScheduleBreakExecution(IntPtr _this);

        /// <summary>
        /// The four delegates are marshalled as unmanaged function pointers and handed to native
        /// code in a fixed order: progress text, current run, solution data, problem data. Their
        /// argument counts (2, 3, 9 and 6 integers) must match the native callback signatures.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?ScheduleGenerateSolution@HtxSchedule@@QAEXP6GHHH@ZP6GHHHH@ZP6GHHHHHHHHHH@ZP6GHHHHHHH@Z@Z")]
        private static extern IntPtr ScheduleGenerateSolution(IntPtr _this, [MarshalAs(UnmanagedType.FunctionPtr)] ProgressTextUpdateDelegate d1, [MarshalAs(UnmanagedType.FunctionPtr)] CurrentRunUpdateDelegate d2, [MarshalAs(UnmanagedType.FunctionPtr)] SolutionDataUpdateDelegate d3, [MarshalAs(UnmanagedType.FunctionPtr)] ProblemDataUpdateDelegate d4);

        /// <summary>
        /// Same callback signature and order as ScheduleGenerateSolution; it is chosen instead of
        /// it when GenerateSolution is called with keepRunning set to true.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?ScheduleContinueGeneration@HtxSchedule@@QAEXP6GHHH@ZP6GHHHH@ZP6GHHHHHHHHHH@ZP6GHHHHHHH@Z@Z")]
        private static extern IntPtr ScheduleContinueGeneration(IntPtr _this, [MarshalAs(UnmanagedType.FunctionPtr)] ProgressTextUpdateDelegate d1, [MarshalAs(UnmanagedType.FunctionPtr)] CurrentRunUpdateDelegate d2, [MarshalAs(UnmanagedType.FunctionPtr)] SolutionDataUpdateDelegate d3, [MarshalAs(UnmanagedType.FunctionPtr)] ProblemDataUpdateDelegate d4);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CreateScheduleHtxSrvTramo@HtxSchedule@@QAEXHHH@Z")]
        private static extern IntPtr CreateScheduleHtxSrvTramo(IntPtr _this, int driverDutyId, int vehicleDutyId, int workBlockId);

        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?WriteScheduleToFile@HtxSchedule@@QAEXHPAD@Z")]
        private static extern IntPtr WriteScheduleToFile(IntPtr _this, int scheduleTypeNo, string filePath);

        /// <summary>
        /// Every value crosses by position only: ints, bools and doubles in exactly this sequence.
        /// Swapping two neighbours of the same type still compiles but sends values to the wrong
        /// native parameters. This order must match both the EntryPoint signature and the argument
        /// list in SetAlgorithmParameters.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?SetScheduleAlgorithmParameters@HtxSchedule@@QAEXHHH_N0000HHHHHHHHHHNNHHH00H0H00H0H0NNNHNH0H0HHHHH000HHHNNNH0HNHNHNNH0HHNH@Z")]
        private static extern IntPtr SetScheduleAlgorithmParameters(IntPtr _this,

        int runs
        , int executions
        , int seed

        , bool ddaAggregatedModelIsActive
        , bool ddaAddPenaltyToDutyCostIsActive
        , bool ddAallowOvercoversIsActive
        , bool ddaAvgDurationIsActive
        , bool ddaAvgWantedDurationDeviationPercIsActive

        , int ddaAvgWantedDurationDeviationPercVal
        , int ddaCriteriaParamsCostPerDutyMin
        , int ddaCriteriaParamsCostPerLeftOvMin
        , int ddaCriteriaParamsFixedLeftOvCost
        , int ddaCriteriaParamsMaxDutyCost

        , int ddaCriteriaParamsMaxDutyPen
        , int ddaCriteriaParamsMaxLeftovDur
        , int ddaCriteriaParamsPenaltyPerLeftOv
        , int ddaCriteriaParamsPenaltyRatePerLeft
        , int ddaCriteriaParamsWantedAvgDur

        , double ddaDestRateMutationProb
        , double ddaDestroyMutationProb
        , int ddaDeviationByExcessPenaltyLevel
        , int ddaDeviationByFaultPenaltyLevel
        , int ddaDistanceBetweenSolutions

        , bool ddaDuplicatesIsActive
        , bool ddaDutiesNoIsActive
        , int ddaDutiesNoVal
        , bool ddaDutyCostIsActive
        , int ddaDutyCostVal

        , bool ddaDutyDeslTimeIsActive
        , bool ddaDutyTypeDurationIsActive
        , int ddaDutyTypeDurationVal
        , bool ddaDutyTypePenaltyIsActive
        , int ddaDutyTypePenaltyVal

        , bool ddaDynamicCrossingIsActive
        , double ddaElementsExtPopPerc
        , double ddaEmptyMutationProb
        , double ddaGapBetweenGenerations
        , int ddaGenerationsNoWithConstantTemp

        , double ddaImproveMutationProb
        , int ddaIndividualsPerRunPerc
        , bool ddaLeftoversDurationIsActive
        , int ddaLeftoversDurationVal
        , bool ddaLeftoversNoIsActive

        , int ddaLeftoversNoVal
        , int ddaMaxDuration
        , int ddaMaxDurationPenaltyLevel
        , int ddaMinDuration
        , int ddaMinDurationPenaltyLevel

        , bool ddaMinimizeShiftsIsActive
        , bool ddaMinMaxDurationsIsActive
        , bool ddaNonDominatedSolutionsModelIsActive
        , int ddaOvMaxIndDur
        , int ddaOvMaxNumber

        , int ddaOvMaxTotalDur
        , double ddaOvProbability
        , double ddaPopMinDistance
        , double ddaPopMinEntropy
        , int ddaPopulationDimension

        , bool ddaRunsNoIsActive
        , int ddaRunsNoVal
        , double ddaShiftsMutationProb
        , int ddaSolutionSelection
        , double ddaSwapCrossingProb

        , int ddaSwapCrossingProbUnit
        , double ddaTempDecreaseRate
        , double ddaTwoPointsCrossingProb
        , int ddaTwoPointsCrossingProbUnit
        , bool ddaUncoveredScheduleDurIsActive

        , int ddaUncoveredScheduleDurVal
        , int ddaUncoveredWorkBlocksAvgDurVal
        , double ddaUnionCrossingProb
        , int ddaUnionCrossingProbUnit);

        /// <summary>
        /// Clears native memory held by the schedule. It is separate from DeleteHtxSchedule, which
        /// destroys the instance itself.
        /// </summary>
        [DllImport("Dradetro.PlanningAlgorithms.GenT.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?CleanScheduleMemory@HtxSchedule@@QAEXXZ")]
        private static extern IntPtr CleanScheduleMemory(IntPtr _this);

        #endregion DLL declaration

        #region Procedures

        /// <summary>
        /// Stays IntPtr.Zero until the constructor assigns it and is set back to zero by
        /// Dispose(bool). Every wrapper forwards it unchanged as the instance argument.
        /// </summary>
        private IntPtr _this = IntPtr.Zero;

        public HtxSchedule()
        {
            string _assemblyPath = Assembly.GetAssembly(typeof(HtxSchedule)).Location;
            string _directoryPath = Directory.GetCurrentDirectory();
            string _currentDir = Environment.CurrentDirectory;
            // These relative paths are resolved by the Windows DLL search order at run time. The
            // returned handles are not stored. Once a module is loaded under a given name, later
            // loads by that name bind to the already-loaded copy, which is why this preloading
            // happens before the first GenT import is called.
            LoadLibrary(@"Addin\Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms\Dradetro.PlanningAlgorithms.CHTX.dll");
            LoadLibrary(@"Addin\Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms\Dradetro.PlanningAlgorithms.Generator.dll");
            LoadLibrary(@"Addin\Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms\Dradetro.PlanningAlgorithms.SCovering.dll");
            LoadLibrary(@"Addin\Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms\Dradetro.PlanningAlgorithms.PenaltyPc.dll");
            // The last module preloaded is the one named by every DllImport in this class.
            // Preloading it from the Addin subfolder lets those imports bind to this copy by
            // module name.
            LoadLibrary(@"Addin\Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms\Dradetro.PlanningAlgorithms.GenT.dll");

            // The instance is created only after the preloads, because CreateHtxSchedule is itself
            // an import from the GenT module.
            _this = CreateHtxSchedule();
        }

        #region Methods

        /// <summary>
        /// This and the following Create methods forward their arguments unchanged with `_this` put
        /// first. None of them validates ids or strings on the managed side.
        /// </summary>
        public void CreateLine(int lineID, string lineName)
        {
            CreateScheduleLine(_this, lineID, lineName);
        }

        public void CreateNetworkNode(int nodeId, string nodeName, string nodeAbbr, bool nodeIsReliefPoint, bool nodeIsDepot)
        {
            CreateScheduleNetworkNode(_this, nodeId, nodeName, nodeAbbr, nodeIsReliefPoint, nodeIsDepot);
        }

        /// <summary>
        /// Order matters for the two node ids: the first is the origin and the second the
        /// destination. A travel time in the other direction needs its own call.
        /// </summary>
        public void CreateDeslocationTime(int originNodeId, int destinationNodeId, int duration)
        {
            CreateScheduleDeslocationTime(_this, originNodeId, destinationNodeId, duration);
        }

        public void CreateVehicleDuty(int vehicleDutyId, String vehicleDutyName)
        {
            CreateScheduleVehicleDuty(_this, vehicleDutyId, vehicleDutyName);
        }

        /// <summary>
        /// Vehicle duty id first, then the start and end relief point hours, forwarded in that
        /// order.
        /// </summary>
        public void CreateWorkBlockInVehicleDuty(int vehicleDutyId, int workBlockStartReliefPointHour, int workBlockEndReliefPointHour)
        {
            CreateScheduleWorkBlockInVehicleDuty(_this, vehicleDutyId, workBlockStartReliefPointHour,
                workBlockEndReliefPointHour);
        }

        /// <summary>
        /// Passes the vehicle duty id, the hour, the node id and the arriving and departing line
        /// ids straight through, in that order.
        /// </summary>
        public void CreateVehicleDutyReliefPoint(int vehicleDutyId, int reliefPointHour, int networkNodeId, int arrivalLineId, int departureLineId)
        {
            CreateScheduleVehicleDutyReliefPoint(_this, vehicleDutyId, reliefPointHour, networkNodeId, arrivalLineId, departureLineId);
        }

        /// <summary>
        /// isLeftover is forwarded as the native flag isBocado; the other four arguments keep their
        /// order.
        /// </summary>
        public void CreateDriverDutyType(int driverDutyTypeId, string driverDutyTypeName, int driverDutyTypeRuns, bool isActive, bool isLeftover)
        {
            CreateScheduleDriverDutyType(_this, driverDutyTypeId, driverDutyTypeName, driverDutyTypeRuns, isActive, isLeftover);
        }

        /// <summary>
        /// Adds one name/value pair to a duty type. The value always crosses as a string, whatever
        /// it represents, together with the runIndex given.
        /// </summary>
        public void CreateParamToDriverDutyType(int driverDutyTypeId, string paramName, string paramVal, int runIndex)
        {
            AddParamToDriverDutyType(_this, driverDutyTypeId, paramName, paramVal, runIndex);
        }

        /// <summary>
        /// Only driverDutyId and driverDutyTypeId reach the native call.
        /// </summary>
        public void CreateDriverDuty(int driverDutyId, string driverDutyName, int driverDutyTypeId)
        {
            CreateScheduleDriverDuty(_this, driverDutyId, driverDutyTypeId);
        }

        /// <summary>
        /// Links a driver duty to one work block of one vehicle duty, identified by three ids in
        /// the order driver duty, vehicle duty, work block.
        /// </summary>
        public void CreateHtxSrvTramo(int driverDutyId, int vehicleDuyId, int workBlockId)
        {
            CreateScheduleHtxSrvTramo(_this, driverDutyId, vehicleDuyId, workBlockId);
        }

        public void CreateHtxSrvTramo(int vehicleDutyId, int workBlockId)
        {
        }

        /// <summary>
        /// Creates the global parameter that CreateParamToGlobalParameter then fills using the same
        /// globalParamId.
        /// </summary>
        public void CreateGlobalParameter(int globalParamId, string globalParamName)
        {
            CreateScheduleGlobalParameter(_this, globalParamId, globalParamName);
        }

        /// <summary>
        /// Value is passed as a string, and paramIndex positions the pair within the parameter.
        /// </summary>
        public void CreateParamToGlobalParameter(int globalParamId, string paramName, string paramVal, int paramIndex)
        {
            AddParamToGlobalParameter(_this, globalParamId, paramName, paramVal, paramIndex);
        }

        /// <summary>
        /// Plain storage for a parameter object. Setting it sends nothing to native code; only
        /// SetAlgorithmParameters does that.
        /// </summary>
        public Dradetro.PlanningAlgorithmIntegration.Base.DriverDutiesGenTAlgorithmParameters Parameters { get => _parameters; set => _parameters = value; }

        /// <summary>
        /// Takes the same values as the native SetScheduleAlgorithmParameters, except that four of
        /// them are nullable here: ddaOvMaxIndDur, ddaOvMaxNumber, ddaOvMaxTotalDur and
        /// ddaOvProbability. It must be called before GenerateSolution for the values to reach the
        /// generator.
        /// </summary>
        public void SetAlgorithmParameters(
             int nummberRuns
              , int executions
              , int seed

              , bool ddaAggregatedModelIsActive
              , bool ddaAddPenaltyToDutyCostIsActive
              , bool ddAallowOvercoversIsActive
              , bool ddaAvgDurationIsActive
              , bool ddaAvgWantedDurationDeviationPercIsActive

              , int ddaAvgWantedDurationDeviationPercVal
              , int ddaCriteriaParamsCostPerDutyMin
              , int ddaCriteriaParamsCostPerLeftOvMin
              , int ddaCriteriaParamsFixedLeftOvCost
              , int ddaCriteriaParamsMaxDutyCost

              , int ddaCriteriaParamsMaxDutyPen
              , int ddaCriteriaParamsMaxLeftovDur
              , int ddaCriteriaParamsPenaltyPerLeftOv
              , int ddaCriteriaParamsPenaltyRatePerLeft
              , int ddaCriteriaParamsWantedAvgDur

              , double ddaDestRateMutationProb
              , double ddaDestroyMutationProb
              , int ddaDeviationByExcessPenaltyLevel
              , int ddaDeviationByFaultPenaltyLevel
              , int ddaDistanceBetweenSolutions

              , bool ddaDuplicatesIsActive
              , bool ddaDutiesNoIsActive
              , int ddaDutiesNoVal
              , bool ddaDutyCostIsActive
              , int ddaDutyCostVal

              , bool ddaDutyDeslTimeIsActive
              , bool ddaDutyTypeDurationIsActive
              , int ddaDutyTypeDurationVal
              , bool ddaDutyTypePenaltyIsActive
              , int ddaDutyTypePenaltyVal

              , bool ddaDynamicCrossingIsActive
              , double ddaElementsExtPopPerc
              , double ddaEmptyMutationProb
              , double ddaGapBetweenGenerations
              , int ddaGenerationsNoWithConstantTemp

              , double ddaImproveMutationProb
              , int ddaIndividualsPerRunPerc
              , bool ddaLeftoversDurationIsActive
              , int ddaLeftoversDurationVal
              , bool ddaLeftoversNoIsActive

              , int ddaLeftoversNoVal
              , int ddaMaxDuration
              , int ddaMaxDurationPenaltyLevel
              , int ddaMinDuration
              , int ddaMinDurationPenaltyLevel

              , bool ddaMinimizeShiftsIsActive
              , bool ddaMinMaxDurationsIsActive
              , bool ddaNonDominatedSolutionsModelIsActive
              , int? ddaOvMaxIndDur
              , int? ddaOvMaxNumber

              , int? ddaOvMaxTotalDur
              , double? ddaOvProbability
              , double ddaPopMinDistance
              , double ddaPopMinEntropy
              , int ddaPopulationDimension

              , bool ddaRunsNoIsActive
              , int ddaRunsNoVal
              , double ddaShiftsMutationProb
              , int ddaSolutionSelection
              , double ddaSwapCrossingProb

              , int ddaSwapCrossingProbUnit
              , double ddaTempDecreaseRate
              , double ddaTwoPointsCrossingProb
              , int ddaTwoPointsCrossingProbUnit
              , bool ddaUncoveredScheduleDurIsActive

              , int ddaUncoveredScheduleDurVal
              , int ddaUncoveredWorkBlocksAvgDurVal
              , double ddaUnionCrossingProb
              , int ddaUnionCrossingProbUnit)
        {
            // Calling `.Value` on the four nullable arguments throws InvalidOperationException if
            // any of them is null. Each must therefore have a value, even when the matching
            // feature is switched off, or no parameters are sent at all.
            SetScheduleAlgorithmParameters(_this, nummberRuns, executions, seed, ddaAggregatedModelIsActive, ddaAddPenaltyToDutyCostIsActive,
            ddAallowOvercoversIsActive, ddaAvgDurationIsActive, ddaAvgWantedDurationDeviationPercIsActive, ddaAvgWantedDurationDeviationPercVal, 
            ddaCriteriaParamsCostPerDutyMin, ddaCriteriaParamsCostPerLeftOvMin, ddaCriteriaParamsFixedLeftOvCost, ddaCriteriaParamsMaxDutyCost, ddaCriteriaParamsMaxDutyPen,
            ddaCriteriaParamsMaxLeftovDur, ddaCriteriaParamsPenaltyPerLeftOv, ddaCriteriaParamsPenaltyRatePerLeft, ddaCriteriaParamsWantedAvgDur, ddaDestRateMutationProb, ddaDestroyMutationProb,
            ddaDeviationByExcessPenaltyLevel, ddaDeviationByFaultPenaltyLevel, ddaDistanceBetweenSolutions, ddaDuplicatesIsActive, ddaDutiesNoIsActive, ddaDutiesNoVal,
            ddaDutyCostIsActive, ddaDutyCostVal, ddaDutyDeslTimeIsActive, ddaDutyTypeDurationIsActive, ddaDutyTypeDurationVal, ddaDutyTypePenaltyIsActive,
            ddaDutyTypePenaltyVal, ddaDynamicCrossingIsActive, ddaElementsExtPopPerc, ddaEmptyMutationProb, ddaGapBetweenGenerations, ddaGenerationsNoWithConstantTemp, ddaImproveMutationProb, ddaIndividualsPerRunPerc,
            ddaLeftoversDurationIsActive, ddaLeftoversDurationVal, ddaLeftoversNoIsActive, ddaLeftoversNoVal,
            ddaMaxDuration, ddaMaxDurationPenaltyLevel, ddaMinDuration, ddaMinDurationPenaltyLevel, ddaMinimizeShiftsIsActive, ddaMinMaxDurationsIsActive, ddaNonDominatedSolutionsModelIsActive,
            ddaOvMaxIndDur.Value, ddaOvMaxNumber.Value, ddaOvMaxTotalDur.Value, ddaOvProbability.Value, ddaPopMinDistance, ddaPopMinEntropy, ddaPopulationDimension,
            ddaRunsNoIsActive, ddaRunsNoVal, ddaShiftsMutationProb, ddaSolutionSelection, ddaSwapCrossingProb,
            ddaSwapCrossingProbUnit, ddaTempDecreaseRate, ddaTwoPointsCrossingProb, ddaTwoPointsCrossingProbUnit, ddaUncoveredScheduleDurIsActive,
            ddaUncoveredScheduleDurVal, ddaUncoveredWorkBlocksAvgDurVal, ddaUnionCrossingProb, ddaUnionCrossingProbUnit);
        }

        /// <summary>
        /// Entry to the result walk: read this pointer, then repeatedly pass the current one to
        /// GetNextDriverDuty.
        /// </summary>
        public IntPtr GetFirstDriverDutyOut()
        {
            return GetScheduleFirstDriverDutyOut(_this);
        }

        /// <summary>
        /// Needs the pointer from the previous step; the class keeps no position of its own.
        /// </summary>
        public IntPtr GetNextDriverDuty(IntPtr _driverDutyPtr)
        {
            return GetScheduleNextDriverDuty(_this, _driverDutyPtr);
        }

        /// <summary>
        /// Reads the integer id of the duty the pointer refers to, so callers can match results to
        /// ids they passed to CreateDriverDuty.
        /// </summary>
        public int GetDriverDutyId(IntPtr _driverDutyPtr)
        {
            return GetScheduleDriverDutyId(_this, _driverDutyPtr);
        }

        /// <summary>
        /// Returns a type pointer that is meant to be passed to GetDriverDutyTypeId rather than
        /// read directly.
        /// </summary>
        public IntPtr GetDriverDutyType(IntPtr _driverDutyPtr)
        {
            return GetScheduleDriverDutyType(_this, _driverDutyPtr);
        }

        public int GetDriverDutyTypeId(IntPtr _driverDutyTypePtr)
        {
            return GetScheduleDriverDutyTypeId(_this, _driverDutyTypePtr);
        }

        /// <summary>
        /// Opens the walk over one duty's pieces. The pointer comes from the driver duty walk
        /// above.
        /// </summary>
        public IntPtr GetFirstSrvTramo(IntPtr _driverDutyPtr)
        {
            return GetScheduleFirstSrvTramo(_this, _driverDutyPtr);
        }

        /// <summary>
        /// Passes back the previous piece pointer to get the following piece.
        /// </summary>
        public IntPtr GetNextSrvTramo(IntPtr _srvTramoPtr)
        {
            return GetScheduleNextSrvTramo(_this, _srvTramoPtr);
        }

        public IntPtr GetSrvTramoVehicleDuty(IntPtr _srvTramoPtr)
        {
            return GetScheduleSrvTramoVehicleDuty(_this, _srvTramoPtr);
        }

        /// <summary>
        /// Returns the vehicle duty id directly, so callers can skip the pointer returned by
        /// GetSrvTramoVehicleDuty.
        /// </summary>
        public int GetSrvTramoVehicleDutyId(IntPtr _srvTramoPtr)
        {
            return GetScheduleSrvTramoVehicleDutyId(_this, _srvTramoPtr);
        }

        public IntPtr GetSrvTramoWorkBlock(IntPtr _srvTramoPtr)
        {
            return GetScheduleSrvTramoWorkBlock(_this, _srvTramoPtr);
        }

        /// <summary>
        /// Start and end times come back as plain integers for the piece's work block.
        /// </summary>
        public int GetSrvTramoWorkBlockStartTime(IntPtr _srvTramoPtr)
        {
            return GetScheduleSrvTramoWorkBlockStartTime(_this, _srvTramoPtr);
        }

        public int GetSrvTramoWorkBlockEndTime(IntPtr _srvTramoPtr)
        {
            return GetScheduleSrvTramoWorkBlockEndTime(_this, _srvTramoPtr);
        }

        public int SolutionIndex { get; set; }

        /// <summary>
        /// GenerateSolution chooses its mode from its keepRunning argument, not from this property.
        /// </summary>
        public bool IsContinueRunning { get; set; }

        /// <summary>
        /// Blocks until the native generation call returns. All four callbacks, and so the managed
        /// events, fire on this path while it runs.
        /// </summary>
        public void GenerateSolution(bool keepRunning)
        {
            // Each delegate is bound to this object's instance method, so native callbacks raise
            // this instance's events.
            var progressTextCallback = new ProgressTextUpdateDelegate(GenTProgressTextDelegateFunctionCall);
            var currentRunCallback = new CurrentRunUpdateDelegate(GenTCurrentRunUpdateDelegateFunctionCall);
            var solutionDataCallback = new SolutionDataUpdateDelegate(GenTSolutionDataUpdateDelegateFunctionCall);
            var problemDataCallback = new ProblemDataUpdateDelegate(GenTProblemDataUpdateDelegateFunctionCall);

            // false starts a fresh generation; true calls ScheduleContinueGeneration. Both take
            // the same four callbacks in the same order.
            if (!keepRunning)
            {
                ScheduleGenerateSolution(_this, progressTextCallback, currentRunCallback, solutionDataCallback, problemDataCallback);
            }
            else
            {
                ScheduleContinueGeneration(_this, progressTextCallback, currentRunCallback, solutionDataCallback, problemDataCallback);
            }
        }

        /// <summary>
        /// Forwards the index to native code and discards the returned IntPtr.
        /// </summary>
        public void GetHorarioOut(int index)
        {
            ScheduleGetHorarioOut(this._this, index);
        }

        /// <summary>
        /// Forwards a stop request for the running generation to the native instance.
        /// </summary>
        public void Break()
        {
            ScheduleBreakExecution(this._this);
        }

        /// <summary>
        /// Any exception raised by the native cleanup call is caught and dropped, so callers of
        /// Clean see no error from it.
        /// </summary>
        public void Clean()
        {
            try
            {
                CleanScheduleMemory(this._this);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes a numeric schedule type and a target path through as given. Any file writing
        /// happens on the native side.
        /// </summary>
        public void WriteHtxToFile(int scheduleTypeNo, string filePath)
        {
            WriteScheduleToFile(_this, scheduleTypeNo, filePath);
        }

        /// <summary>
        /// The four delegate types mirror the native callback signatures: each takes only integers
        /// and returns an int. Their parameter counts (2, 3, 9, 6) must stay in step with the
        /// EntryPoint of ScheduleGenerateSolution.
        /// </summary>
        public delegate int ProgressTextUpdateDelegate(int msgCode, int percentage);

        public delegate int CurrentRunUpdateDelegate(int run, int executionTime, int estimatedRemaingTime);

        public delegate int SolutionDataUpdateDelegate(int sol1, int sol2, int sol3, int sol4, int sol5, int sol6, int sol7, int sol8, int sol9);

        public delegate int ProblemDataUpdateDelegate(int probData1, int probData2, int probData3, int probData4, int probData5, int probData6);

        public static int GetPopulationDimensionMin()
        {
            return 0;
        }

        public static int GetPopulationDimensionMax()
        {
            return 0;
        }

        public static int GetPopulationDimensionDfVal()
        {
            return 0;
        }

        #endregion Methods

        #endregion Procedures

        #region Variables

        private float _individualsPerRunMin;
        private float _individualsPerRunMax;
        private float _individualsPerRunDfVal;
        private float _elementsInExtPopMin;
        private float _elementsInExtPopMax;
        private float _elementsInExtPopDfVal;
        private float _intervalBGenerationsMin;
        private float _intervalBGenerationsMax;
        private float _intervalBGenerationsDfVal;
        private float _mininumDistanceMin;
        private float _mininumDistanceMax;
        private float _mininumDistanceDfVal;
        private float _minimumEntropyMin;
        private float _minimumEntropyMax;
        private float _minimumEntropyDfVal;
        private float _decreasingTemperatureMin;
        private float _decreasingTemperatureMax;
        private float _decreasingTemperatureDfVal;

        private int _runsWithConstantTempDfVal;

        private float _unionMin;
        private float _unionMax;
        private float _unionDfVal;
        private float _twoPointMin;
        private float _twoPointMax;
        private float _twoPointDfVal;
        private float _swapMin;
        private float _swapMax;
        private float _swapDfVal;
        private List<string> _crossingProbComboVals;

        private int _crossingProbComboValsDf;
        private float _improveMin;

        private float _improveMax;
        private float _improveDfVal;
        private float _destroyMin;
        private float _destroyMax;
        private float _destroyDfVal;
        private float _destRateMin;
        private float _destRateMax;
        private float _destRateDfVal;
        private float _emptyMin;
        private float _emptyMax;
        private float _emptyDfVal;
        private float _vehicleDutiesMin;
        private float _vehicleDutiesMax;
        private float _vehicleDutiesDfVal;
        private bool _dynamicCrossingDfVal;

        private List<string> _solutionSelectionComboVals;

        private int _solutionSelectionComboValsDf;

        private bool _duplicatesDfVal;
        private List<string> _distSolutionsComboVals;
        private int _distSolutionsComboValsDf;
        private List<string> _dutyTypesComboVals;
        private int _dutyTypesComboValsDf;
        private bool _deslTimesDfVal;
        private bool _minimizeDutiesDfVal;

        /// <summary>
        /// Backing field for the Parameters property.
        /// </summary>
        private Dradetro.PlanningAlgorithmIntegration.Base.DriverDutiesGenTAlgorithmParameters _parameters;
        #endregion Variables

        #endregion GenT Handling

        #region IDisposable Members

        /// <summary>
        /// Explicit disposal path: deletes the native instance and then suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable Members

        #region Destructor

        protected virtual void Dispose(bool disposing)
        {
            // The zero check makes repeated Dispose calls, or Dispose followed by the finalizer,
            // harmless.
            if (_this != IntPtr.Zero)
            {
            DeleteHtxSchedule(_this);
                // Zeroing right after the delete means a later Dispose does not pass the same
                // pointer to DeleteHtxSchedule a second time.
                _this = IntPtr.Zero;
            }
            // Finalization is suppressed only on the explicit path. When called from the
            // finalizer, disposing is false, because the object is already being finalized.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Backup for callers who never call Dispose: it deletes the native instance when the
        /// garbage collector finalizes this object.
        /// </summary>
        ~HtxSchedule()
        {
            Dispose(false);
        }

        #endregion Destructor
    }
}
