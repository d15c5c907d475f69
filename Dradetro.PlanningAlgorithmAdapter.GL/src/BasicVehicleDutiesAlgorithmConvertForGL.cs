/*
 * Turns a GlWorld document into input files for the basic vehicle duties algorithm, then turns the
 * algorithm's Solution.dat back into vehicle duties and empty trips in the same document. Convert
 * checks the document, writes the data and parameter files, and copies duty limits from the
 * document into the parameters object. ConvertBack checks the error file for the chosen language.
 * If there is a solution and no error, ConvertAlgorithmResult parses it into _solution,
 * CreateBAVehicleDuties builds the duties and fills the id map, and CreateEmptyTrips uses that
 * map. Outcome messages go out through ProgressChanged, and the exchange files are cleaned at the
 * end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms.Domain;
using LanvoLor.BusinessLogic.Properties;
using Path = LanvoLor.Domain.Network.Path;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{

    #region BasicVehicleDutiesAlgorithmConvertForGL

    /// <summary>
    /// Each Convert or ConvertBack replaces _world, and ConvertBack rebuilds the id map and the
    /// solution, so one instance handles one conversion at a time.
    /// </summary>
    class BasicVehicleDutiesAlgorithmConvertForGL
    {
        #region Private Properties

        /// <summary>
        /// Document being converted; set at the start of Convert and ConvertBack and read by every
        /// helper.
        /// </summary>
        private GlWorld _world = null;

        /// <summary>
        /// Maps each vehicle duty id from the solution file to the id of the duty created in the
        /// schedule; filled by CreateBAVehicleDuties and read by CreateEmptyTrips.
        /// </summary>
        private Dictionary<int, int> _ddaVehicleDuties2GlightVehicleDuties = null;
        /// <summary>
        /// Trips and empty trips parsed from Solution.dat.
        /// </summary>
        private BasicAlgorithmSolution _solution = null;

        #endregion

        #region Public Properties

        /// <summary>
        /// Source of the localized "elementTypeName_VehicleDuty" prefix for new duty names; when
        /// null, names use the prefix "V".
        /// </summary>
        public static ResourceDictionary Resources { get; set; }


        #endregion

        /// <summary>
        /// Prepares the algorithm input by writing the world's data and the parameters to files,
        /// then returns the same world object.
        /// </summary>
        public object Convert(object obj, VehicleDutiesBasicAlgorithmParameters parameters)
        {
            // Exact type match, so a subclass of GlWorld is rejected as well.
            if (obj.GetType() != typeof(GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }

            this._world = (GlWorld)obj;
            this._solution = new BasicAlgorithmSolution();

            // Both schedule and network must exist before any file is written.
            if (_world.GlDocument.Schedule == null)
            {
                throw new NullReferenceException();
            }

            if (_world.GlDocument.Network == null)
            {
                throw new NullReferenceException();
            }

            // The data files are written before the parameters file.
            BasicVehiclesAlgorithmDataFiles.CreateFiles((GlWorld)obj);

            // The duty limits come from the document and overwrite whatever values the parameters
            // object held.
            LanvoLor.Domain.Schedule.BasicVehicleAlgorithmParameters glAlgorithmParameters = new LanvoLor.Domain.Schedule.BasicVehicleAlgorithmParameters(_world.GlDocument);
            parameters.MaxDelayTime = glAlgorithmParameters.MaxDelayTime;
            parameters.MaxDepotStopTime = glAlgorithmParameters.MaxDepotStopTime;
            parameters.MaxShiftDuration = glAlgorithmParameters.MaxShifDuration;
            parameters.MaxTerminusStopTime = glAlgorithmParameters.MaxTerminusStopTime;
            parameters.MinDepotStopTime = glAlgorithmParameters.MinDepotStopTime;
            parameters.MinTerminusStopTime = glAlgorithmParameters.MinTerminusStopTime;

            // Must follow the copies above so the file carries the document's limits.
            BasicVehiclesAlgorithmDataFiles.CreateParametersFile(parameters);

            return this._world;
        }

        /// <summary>
        /// Reads the algorithm's output files back into the given world and returns that world
        /// whether or not a solution was applied.
        /// </summary>
        public object ConvertBack(object obj)
        {
            bool solutionExists = false;
            bool solutionError = false;
            // Portuguese is the default; only a "culture" setting other than "pt-PT" switches to
            // the English error file.
            bool isPT = true;
            String errorString = String.Empty;
            this._ddaVehicleDuties2GlightVehicleDuties = new Dictionary<int, int>();

            if (!(obj is GlWorld))
            {
                throw new NotSupportedException("The type is not supported.");
            }

            this._world = (GlWorld)obj;

            String language = System.Configuration.ConfigurationManager.AppSettings.Get("culture");
            if (language != null)
                isPT = language.Equals("pt-PT");

            // Only the error file for the chosen language is checked. A non-empty file marks the
            // run as failed, and its text is appended to the localized error prefix.
            if (!isPT && File.Exists("error_EN.dat") && File.ReadAllText("error_EN.dat").Length > 0)
            {
                solutionError = true;
                errorString = LanvoLor.BusinessLogic.Properties.Resource.AlgorithmReportedError + File.ReadAllText("error_EN.dat", System.Text.Encoding.UTF7);
            }

            if (isPT && File.Exists("error_PT.dat") && File.ReadAllText("error_PT.dat").Length > 0)
            {
                solutionError = true;
                errorString = LanvoLor.BusinessLogic.Properties.Resource.AlgorithmReportedError + File.ReadAllText("error_PT.dat", System.Text.Encoding.UTF7);
            }

            // A non-empty Solution.dat is applied only when no error was reported; parsing must
            // finish before duties are built from _solution.
            if (File.Exists("Solution.dat") && File.ReadAllText("Solution.dat").Length > 0)
            {
                solutionExists = true;
                if (!solutionError)
                {
                    ConvertAlgorithmResult();
                    ConvertAlgorithmSolution();
                }
            }
            // Error messages take priority; with no error and no solution file, no message is
            // raised.
            if (solutionError)
            {
                OnProgressChanged(errorString);
                OnProgressChanged(LanvoLor.BusinessLogic.Properties.Resource.SolutionNotGenerated);
            }
            else
            {
                if (solutionExists)
                {
                    OnProgressChanged(LanvoLor.BusinessLogic.Properties.Resource.SolutionGenerated);
                }
            }

            // Runs after an error as well as after success, but an exception thrown while parsing
            // skips it.
            BasicVehiclesAlgorithmDataFiles.cleanFiles();

            return this._world;
        }

        /// <summary>
        /// Parses Solution.dat into a fresh _solution. The layout is one header line, then one
        /// tab-separated line per trip, then relation lines whose third field is a duty id for each
        /// empty trip, then a line holding only the empty-trip count, then one line per empty trip.
        /// Field 0 of a record line is never read.
        /// </summary>
        private void ConvertAlgorithmResult()
        {
            this._solution = new BasicAlgorithmSolution();
            BasicAlgorithmTrip tripSolution;
            BasicAlgorithmEmptyTrip emptyTripSolution;
            ArrayList emptyTripVDs;
            string[] solDataTripValues;
            string solDataLine;

            StreamReader viaSolution = new StreamReader("Solution.dat");
            try
            {
                // Read properties comments and discard result
                solDataLine = viaSolution.ReadLine();

                #region Trips

                // The number of trip lines to read is derived from the schedule, not read from the
                // file.
                int numberTrips = this._world.GlDocument.Schedule.Trips.Count;
                // Remove Empty Trips from the number of trips
                foreach (LanvoLor.Domain.Schedule.Trip trip in this._world.GlDocument.Schedule.Trips)
                {
                    // Trips flagged empty (while the count is still positive) and trips that
                    // already hold work blocks are not expected in the file. Example: 10 trips, 2
                    // empty and 1 with work blocks, gives 7 lines to read.
                    if ((trip.IsEmpty == true && numberTrips > 0) || trip.WorkBlocks.Count > 0)
                    {
                        numberTrips--;
                    }
                }

                // A missing line at end of file is skipped, but an unparsable field throws.
                for (int i = 0; i < numberTrips; i++)
                {
                    solDataLine = viaSolution.ReadLine();
                    if (solDataLine != null)
                    {
                        solDataTripValues = solDataLine.Split('\t');

                        // Fields 1 to 16 map in order onto the trip record; a line with fewer
                        // fields throws IndexOutOfRangeException.
                        tripSolution = new BasicAlgorithmTrip
                        {
                            TripId = int.Parse(solDataTripValues[1]),                 //tripID
                            VehicleDutyId = int.Parse(solDataTripValues[2]),          // vehicleDutyId
                            Order = int.Parse(solDataTripValues[3]),
                            PathId = int.Parse(solDataTripValues[4]),                 // pathId
                            LineId = int.Parse(solDataTripValues[5]),                 // LineId
                            StartNodeId = int.Parse(solDataTripValues[6]),            // startNodeID
                            EndNodeId = int.Parse(solDataTripValues[7]),              // endNodeId
                            StartTime = int.Parse(solDataTripValues[8]),              // starTime
                            EndTime = int.Parse(solDataTripValues[9]),                // endTime
                            IsEmpty = int.Parse(solDataTripValues[10]),               // isEmpty
                            SupportTime = int.Parse(solDataTripValues[11]),           // supportTime
                            MaxStopTime = int.Parse(solDataTripValues[12]),           // maxStopTime
                            MaxDelayTime = int.Parse(solDataTripValues[13]),          // maxDelayTime
                            Priority = int.Parse(solDataTripValues[14]),              // priority
                            EmptyStartId = int.Parse(solDataTripValues[15]),          // emptyStartId
                            EmptyEndId = int.Parse(solDataTripValues[16])
                        };                       // emptyEndId

                        this._solution.AddTrip(tripSolution);
                    }
                }
                #endregion

                // Read empty trip VD relations comments and discard result
                solDataLine = viaSolution.ReadLine();
                emptyTripVDs = new ArrayList();

                // Read number of empty trip vd relations and discard result     
                if (solDataLine != null)
                {
                    // The line just read counts as the first relation when it splits into more
                    // than one field, and its third field becomes the first empty-trip duty id.
                    solDataTripValues = solDataLine.Split('\t');
                    if (solDataTripValues.Length > 1)
                    {
                        int.Parse(solDataTripValues[1]);
                        emptyTripVDs.Add(int.Parse(solDataTripValues[2]));
                    }
                }


                // Collects duty ids until a line with a single field or end of file. That
                // single-field line stays in solDataLine and holds the empty-trip count.
                bool loop = true;
                while (solDataLine != null && loop != false)
                {
                    solDataLine = viaSolution.ReadLine();
                    if (solDataLine != null)
                    {
                        solDataTripValues = solDataLine.Split('\t');

                        if (solDataTripValues.Length > 1)
                        {
                            emptyTripVDs.Add(int.Parse(solDataTripValues[2]));
                        }
                        else loop = false;
                    }
                }
                #region EmptyTrips

                // Read number of empty trips
                if (solDataLine != null)
                {
                    // ReadLine has already removed the line break, so splitting on '\n' leaves the
                    // whole line as element 0.
                    solDataTripValues = solDataLine.Split('\n');
                    int numberOfEmptyTrips = int.Parse(solDataTripValues[0]);

                    for (int i = 0; i < numberOfEmptyTrips; i++)
                    {

                        emptyTripSolution = new BasicAlgorithmEmptyTrip();
                        solDataLine = viaSolution.ReadLine();
                        if (solDataLine != null)
                        {
                            solDataTripValues = solDataLine.Split('\t');


                            emptyTripSolution.PathId = int.Parse(solDataTripValues[1]);   // pathId
                            emptyTripSolution.StartNodeId = int.Parse(solDataTripValues[2]);    // startNodeID
                            emptyTripSolution.EndNodeId = int.Parse(solDataTripValues[3]);      // endNodeId
                            emptyTripSolution.StartTime = int.Parse(solDataTripValues[4]);      // starTime
                            emptyTripSolution.EndTime = int.Parse(solDataTripValues[5]);        // endTime
                            emptyTripSolution.VehicleDutyId = int.Parse(solDataTripValues[6]);
                            // Orientation is read from field 8; field 7 is not read.
                            emptyTripSolution.Orientation = int.Parse(solDataTripValues[8]);

                            // The final duty id comes from the relation list by position; for
                            // example, the third empty trip takes emptyTripVDs[2]. A count larger
                            // than the relation list makes this index throw.
                            emptyTripSolution.VehicleDutyId = (int)emptyTripVDs[i];

                            this._solution.AddEmptyTrip(emptyTripSolution);
                        }
                    }
                }
                #endregion
            }
            finally
            {
                // The reader is closed even when parsing throws.
                if (viaSolution != null) ((IDisposable)viaSolution).Dispose();
            }
        }

        /// <summary>
        /// The order matters because empty trips can only be attached to duties that
        /// CreateBAVehicleDuties has already put in the map.
        /// </summary>
        public void ConvertAlgorithmSolution()
        {
            CreateBAVehicleDuties();
            CreateEmptyTrips();
        }

        /// <summary>
        /// Adds a schedule trip for each parsed empty trip, choosing its path in one of three ways,
        /// and attaches it to the mapped vehicle duty.
        /// </summary>
        public void CreateEmptyTrips()
        {
            Trip trip;
            Path path;
            Schedule schedule;
            VehicleDutyAction vehicleCommand;

            foreach (BasicAlgorithmEmptyTrip emptyTrip in _solution.SolutionEmptyTrips)
            {
                // First choice is an existing empty path with the same start and end nodes.
                path = TripHasPath(emptyTrip);


                if (path != null)
                {
                    trip = CreateEmptyTrip(path, emptyTrip);
                }
                else
                {

                    // Second choice is the path named in the solution, when the start and end lie
                    // inside it; otherwise a new two-node empty path is built.
                    if (pathIsSubPath(emptyTrip.PathId, emptyTrip.StartNodeId, emptyTrip.EndNodeId))
                    {

                        path = _world.GlDocument.Network.GetPathById(emptyTrip.PathId);
                    }
                    else
                    {
                        path = _world.GlDocument.Network.CreatePath();
                        path.IsEmpty = true;
                        path.CreatePathNode(_world.GlDocument.Network.GetNode(emptyTrip.StartNodeId), 0, 0);
                        // The end node's time offset is the run length; for example, start 480 and
                        // end 500 give 20.
                        path.CreatePathNode(_world.GlDocument.Network.GetNode(emptyTrip.EndNodeId), emptyTrip.EndTime - emptyTrip.StartTime, 0);
                    }
                    trip = CreateEmptyTrip(path, emptyTrip);
                }
                
                // These flags are set on every empty trip, whichever path was used.
                trip.IsEmpty = true;
                trip.IsGenerated = true;
                schedule = _world.GlDocument.Schedule;
                vehicleCommand = new VehicleDutyAction(_world.GlDocument);
               
                // If the solution duty id was never mapped, the trip stays in the schedule without
                // a vehicle duty.
                foreach (VehicleDuty vehicleDuty in schedule.VehicleDuties)
                {
                    if (_ddaVehicleDuties2GlightVehicleDuties.ContainsKey(emptyTrip.VehicleDutyId) && vehicleDuty.Id == _ddaVehicleDuties2GlightVehicleDuties[emptyTrip.VehicleDutyId])
                    {
                        vehicleCommand.AddTrip(vehicleDuty, trip);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the path with pathId has more than two nodes and the trip runs from
        /// one of its nodes to a later one, other than the path's own first and last nodes.
        /// </summary>
        public bool pathIsSubPath(int pathId, int startNodeId, int endNodeId)
        {
            Path p = this._world.GlDocument.Network.GetPathById(pathId);
            if (p == null) return false;
            string startNodeKey = this._world.GlDocument.Network.GetNode(startNodeId).GetKey();
            string endNodeKey = this._world.GlDocument.Network.GetNode(endNodeId).GetKey();
            // Paths with two nodes or fewer have no inner segment and return false.
            if (p.PathNodesCount > 2)
            {
                List<string> nodeKeys = new List<string>();
                foreach (PathNode pathNode in p.PathNodes) nodeKeys.Add(pathNode.Node.GetKey());
                for (int i = 0; i < p.PathNodesCount - 1; i++)
                {
                    for (int j = 1; j < p.PathNodesCount; j++)
                    {
                        // Skips the pair made of the path's first and last nodes, which spans the
                        // whole path. For A-B-C, the pairs (A,B) and (B,C) can match but (A,C)
                        // cannot.
                        if (i == 0 && j == p.PathNodesCount - 1)
                        {
                            continue;
                        }
                        // Node keys are compared as strings, not node objects; i < j keeps the
                        // start before the end.
                        if (i < j && nodeKeys[i] == startNodeKey && nodeKeys[j] == endNodeKey)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Creates one schedule vehicle duty for each distinct solution duty id when its first trip
        /// is seen, then adds later trips with that id to it.
        /// </summary>
        private void CreateBAVehicleDuties()
        {
            VehicleDutyAction vehicleCommand = new VehicleDutyAction(_world.GlDocument);
            int tripId = -1;
            int vehicleDutyId = -1;
            Schedule schedule = _world.GlDocument.Schedule;
            for (int i = 0; i < _solution.SolutionTrips.Count; i++)
            {
                tripId = _solution.SolutionTrips[i].TripId;
                vehicleDutyId = _solution.SolutionTrips[i].VehicleDutyId;
                if (!_ddaVehicleDuties2GlightVehicleDuties.ContainsKey(vehicleDutyId))
                {
                    VehicleDuty vehicleDuty = schedule.CreateVehicleDuty();
                    // Recorded at once, so later trips with the same solution duty id go to the
                    // else branch.
                    _ddaVehicleDuties2GlightVehicleDuties.Add(vehicleDutyId, vehicleDuty.Id);
                    if (Resources != null)
                        vehicleDuty.Name = string.Format("{0} {1}", Resources["elementTypeName_VehicleDuty"], vehicleDuty.Id);
                    else
                        vehicleDuty.Name = string.Format("V {0}", vehicleDuty.Id); 
                    // The color index is the trip's position in the solution list plus one, not a
                    // duty counter; a duty first seen at the fourth trip gets DefineColor(4).
                    vehicleDuty.Color = Utils.DefineColor(i + 1);
                    Trip trip = schedule.GetTrip(tripId);
                    // A trip id missing from the schedule still creates the duty, just without
                    // that trip.
                    if (trip != null) vehicleCommand.AddTrip(vehicleDuty, trip);
                }
                else
                {
                    foreach (VehicleDuty vehicleDuty in schedule.VehicleDuties)
                    {
                        if (vehicleDuty.Id == _ddaVehicleDuties2GlightVehicleDuties[vehicleDutyId])
                        {
                            // to_add becomes true when the trip is already in the duty; the trip
                            // is added only when it is false and the trip exists.
                            Boolean to_add = false;
                            foreach (Trip trip in vehicleDuty.Trips)
                            {
                                if (trip == schedule.GetTrip(tripId))
                                {
                                    to_add = true;
                                    break;
                                }
                            }
                            if (!to_add && schedule.GetTrip(tripId) != null)
                                vehicleCommand.AddTrip(vehicleDuty, schedule.GetTrip(tripId));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a trip with no line over the path, with one passing time per path node; only the
        /// nodes matching the empty trip's start and end get a time and are marked used.
        /// </summary>
        private Trip CreateEmptyTrip(Path path, BasicAlgorithmEmptyTrip trip)
        {

            Schedule schedule = _world.GlDocument.Schedule;
            Network network = _world.GlDocument.Network;
            Trip gridTrip = schedule.CreateTrip();
            gridTrip.Path = path;
            gridTrip.Line = null;
            // The solution's orientation is shifted up by one, so 0 becomes 1.
            gridTrip.Orientation = trip.Orientation + 1;
            foreach (PathNode pathNode in path.PathNodes)
            {
                PassingTime passTime = gridTrip.CreatePassingTime(pathNode.Node, null, false, pathNode.Node.IsReliefPoint);
                if (pathNode.Node.GetKey() == network.GetNode(trip.EndNodeId).GetKey())
                {
                    // Solution times are multiplied by 60, so 480 becomes 28800. The start check
                    // runs second, so if both ends are the same node the start time is kept.
                    passTime.Time = trip.EndTime * 60;
                    passTime.IsUsed = true;
                }
                if (pathNode.Node.GetKey() == network.GetNode(trip.StartNodeId).GetKey())
                {
                    passTime.Time = trip.StartTime * 60;
                    passTime.IsUsed = true;
                }
            }
            return gridTrip;
        }

        /// <summary>
        /// Returns the first empty path in the network whose start and end nodes match the empty
        /// trip by node key, or null.
        /// </summary>
        private Path TripHasPath(BasicAlgorithmEmptyTrip tripPath)
        {
            Network network = this._world.GlDocument.Network;
            foreach (Path p in network.Paths)
            {
                string startNodeKey = network.GetNode(tripPath.StartNodeId).GetKey();
                string endNodeKey = network.GetNode(tripPath.EndNodeId).GetKey();
                if (p.IsEmpty && p.StartNode.GetKey() == startNodeKey && p.EndNode.GetKey() == endNodeKey)
                {
                    return p;
                }
            }
            return null;
        }

        #region ProgressChanged
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged with the message when a handler is attached; ConvertBack uses it
        /// to report the outcome.
        /// </summary>
        public void OnProgressChanged(String progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }
        #endregion
    }

    #endregion
}
