/*
 * Validates vehicle duties (the ordered work blocks and trips one vehicle runs) and turns the
 * outcome into the state and texts shown in the validation window. ValidateVehicleDuties first
 * computes and caches planning parameters for each duty and stores them on the duty. These cover
 * distances, trip times, work time and the cheapest feasible vehicle type. It then validates each
 * duty in turn. ValidateVehicleDuty resets a duty to Correct and runs overlap, depot, work-block
 * edge and trip-connection checks; each check can only set the state to Invalid and append a
 * localized message. SetDutyValidationWindowState has to run last, because it reads the final
 * state and message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Converters;
using Trip = LanvoLor.Domain.Schedule.Trip;
using WorkBlock = LanvoLor.Domain.Schedule.WorkBlock;

namespace LanvoLor.BusinessLogic.Validation
{
    /// <summary>
    /// Třída usnadňující práci s validacemi pro vizuální elementy domény.
    /// </summary>
    public class VisualValidation
    {
        /// <summary>
        /// Resource dictionary, ze kterého budeme získáva texty do validací.
        /// </summary>
        private readonly ResourceDictionary _resourceDictionary;

        /// <summary>
        /// Globalni parametr, kde jsou talky dulezite parametry jako napr. casy prektyti a casy nastupu, vystupu a jine...
        /// </summary>
        private readonly GlGlobalParameters _glGlobalParameters;

        /// <summary>
        /// Documet na kterem pracujeme (instance - není singleton)
        /// </summary>
        private readonly GlDocument _glDocument;
        /// <summary>
        /// Konstruktor, vstupním prmaetrem je dokument
        /// </summary>
        /// <param name="glDocument"></param>
        public VisualValidation(GlDocument glDocument): this(Application.Current.Resources, null, glDocument)
        {
            
        }

        /// <summary>
        /// Stavy jízdních, používáme při načítani validace při uložení jí. Tak abychom nemuseli znovu načítat parametry jízdních.
        /// </summary>
        private Dictionary<int, VehicleDutyParameters> _vehicleDutiesParameters = new Dictionary<int, VehicleDutyParameters>();

        /// <summary>
        /// Konstruktor, vstupním prmaetrem je resource dictionary
        /// </summary>
        /// <param name="resourceDictionary"></param>
        /// <param name="glGlobalParameters"></param>
        /// <param name="glDocument"></param>
        public VisualValidation( ResourceDictionary resourceDictionary, GlGlobalParameters glGlobalParameters, GlDocument glDocument)
        {
            // The one-argument constructor passes the application resources and no global
            // parameters; without global parameters the overlap check always passes.
            _resourceDictionary = resourceDictionary;
            _glGlobalParameters = glGlobalParameters;
            // The document's schedule is where the energy source parameter value of the chosen
            // vehicle type is looked up.
            _glDocument = glDocument;
        }
      
        /// <summary>
        /// validuje jízdní podle prehlednostnich uel které jsou definovane v resource dictionaru jako bruch, zluta a cervena
        /// </summary>
        /// <param name="vehicleDuties"></param>
        public void ValidateVehicleDuties(IEnumerable<VehicleDuty> vehicleDuties)
        {
            // Parameters are computed for all duties before any duty is validated. Because the
            // cache lives as long as this instance, a duty whose Id was cached by an earlier call
            // keeps its earlier parameters.
            LoadValidationStructure(vehicleDuties);

            foreach (VehicleDuty vehicleDuty in vehicleDuties)
            {
                ValidateVehicleDuty(vehicleDuty);
            }
        }

        /// <summary>
        /// Metoda které načte validační strukturu pro jízdní odpovídající seznamu jízdních datovému kontrektu.
        /// </summary>
        /// <param name="vehicleDuties"></param>
        private void LoadValidationStructure(IEnumerable<VehicleDuty> vehicleDuties)
        {
            foreach (VehicleDuty vehicleDuty in vehicleDuties)
            {
                // A duplicate Id, within the list or across calls, is computed only once and the
                // first result wins. LoadVehicleDutyValidationStructure is not called again for
                // it, so that duty's Parameters property is not reassigned either.
                if (!_vehicleDutiesParameters.ContainsKey(vehicleDuty.Id))
                {
                    _vehicleDutiesParameters.Add(vehicleDuty.Id, LoadVehicleDutyValidationStructure(vehicleDuty));
                }
                
            }
        }
      
        /// <summary>
        /// Metoda, která načituje jízdní parametry
        /// </summary>
        /// <param name="vehicleDuty"></param>
        /// <returns></returns>
        private VehicleDutyParameters LoadVehicleDutyValidationStructure(VehicleDuty vehicleDuty)
        {
            // The same accumulators are passed by ref for every work block, so each call works on
            // the values left by the previous block and the totals span the whole duty.
            int? commercialDistance = 0; //komercni kilometry
            int? emptyDistance = 0; //prazdne kilometry
            var tripsStartTimes = new List<int>(); //casy startu jizd
            var tripsEndTimes = new List<int>();//casy konci jizd
            var tripsPortions = new List<int>();//pokud je jizda v soupravach a ma vice vozu tak pocitame s tim, z je prime rozjeti na vicevozech
            var tripsRuns = new List<int>();//udelet jizdy podle typu techn.voz. a soupravy

            var commercialTripsStartTimes = new List<int>(); //casy startu jizd
            var commercialTripsEndTimes = new List<int>();//casy konci jizd

            var emptyTripsStartTimes = new List<int>(); //casy startu jizd
            var emptyTripsEndTimes = new List<int>();//casy konci jizd

            VehicleDutyParameters dutyParameters = new VehicleDutyParameters();

            // OrderedWorkBlocks fixes the order in which blocks feed the accumulators; the same
            // list is used by the feasibility scan below.
            List<WorkBlock> workBlocks = vehicleDuty.OrderedWorkBlocks;
            int count = workBlocks.Count;

            // An empty duty skips all accumulation, leaving zero distances, empty lists and a work
            // time of 0.
            int workTime = 0;
            if (count > 0)
            {
                int tripNumber = 1;

                //prvni jizda
                const int lastVehicleType = 1;
                // The first block goes through the same call as every later block; lastVehicleType
                // and tripNumber stay 1 for all calls.
                WorkBlock firstWorkBlock = workBlocks[0];
                ValidationStructureUtils.CalculateDistancesAndTimes(firstWorkBlock, ref commercialDistance, ref emptyDistance,
                                             ref tripsStartTimes, ref tripsEndTimes,
                                             ref commercialTripsStartTimes, ref commercialTripsEndTimes,
                                             ref emptyTripsStartTimes, ref emptyTripsEndTimes, ref tripsPortions, ref tripsRuns, lastVehicleType, tripNumber);

                // Work time is the plain sum of block durations, so gaps between blocks are not
                // counted.
                workTime += firstWorkBlock.Duration;


                if (count > 1)
                {
                    //ostatni jizdy
                    for (int i = 1; i < count; i++)
                    {
                        WorkBlock currentWorkBlock = workBlocks[i];
                        workTime += currentWorkBlock.Duration;

                        ValidationStructureUtils.CalculateDistancesAndTimes(currentWorkBlock, ref commercialDistance, ref emptyDistance,
                                                     ref tripsStartTimes, ref tripsEndTimes,
                                                     ref commercialTripsStartTimes, ref commercialTripsEndTimes,
                                                     ref emptyTripsStartTimes, ref emptyTripsEndTimes, ref tripsPortions, ref tripsRuns, lastVehicleType, tripNumber);
                    }
                }
            }

            // The results are copied into the parameters object, which is both stored on the duty
            // and returned for the cache.
            dutyParameters.V_CommercialDistance = commercialDistance;
            dutyParameters.V_EmptyDistance = emptyDistance;
            dutyParameters.V_TripsStartTimes = tripsStartTimes;
            dutyParameters.V_TripsEndTimes = tripsEndTimes;

            dutyParameters.V_CommercialTripsStartTimes = commercialTripsStartTimes;
            dutyParameters.V_CommercialTripsEndTimes = commercialTripsEndTimes;

            dutyParameters.V_EmptyTripsStartTimes = emptyTripsStartTimes;
            dutyParameters.V_EmptyTripsEndTimes = emptyTripsEndTimes;

            dutyParameters.V_TripsPortions = tripsPortions;
            dutyParameters.V_TripsRuns = tripsRuns;


            dutyParameters.V_WorkTime = workTime;

            // najdu nejvhodnější vozidlo
            // pokud k nejakemu spoju nemám vubec přiřazenu vhodnou techn. skupinu, nejde ji tedy v žadnem technichnem voz. jet, nebudu ani pocitat plánovaci parametry
            List<VehicleType> usedVehicles = new List<VehicleType>();
            // usedVehicles is filled from the first trip's feasible types. Each later trip only
            // needs to share at least one type with that set, and the set is not narrowed
            // afterwards. A trip with no feasible type, or with none in common, sets doNotRun and
            // ends the scan.
            bool doNotRun = false;
            foreach (var workBlock in workBlocks)
            {
                // The flag is checked at the top of the next work block, where the energy cost is
                // cleared before the outer loop is left.
                if (doNotRun)
                {
                    dutyParameters.V_EnergySourceCost = null;
                    break;
                }
                var trips = workBlock.Trips;

                foreach (var trip in trips)
                {
                    var vehicles = trip.FeasibleVehicleTypes;
                    // An empty FeasibleVehicleTypes means no vehicle type can run this trip.
                    if (vehicles.Count() == 0)
                    {
                        doNotRun = true;
                        break;
                    }

                    if (usedVehicles.Count == 0)
                    {
                        usedVehicles.AddRange(vehicles);
                    }
                    else
                    {
                        bool found = false;
                        foreach (var vehicleType in vehicles)
                        {
                            if (usedVehicles.Contains(vehicleType))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            doNotRun = true;
                            break;
                        }

                    }
                }
            }

            // This stays null when the scan failed or when no type yields a non-null cost. In that
            // case consumption, emissions and fixed cost are left unset on the parameters.
            VehicleType mostConvenientVehicleType = null;
            if (doNotRun == false)
            {
                // najdu nejlehci vozidlo mezi vozidly, ktere jsou povolene kazde jizdni v dutině
                double minVehilceDutyCost = int.MaxValue;

                // Each candidate's cost is its fixed Cost plus its consumption over the duty's
                // total distance, divided by 100 and then by 1000. For example, Cost 500,
                // Consumption 200 and distances of 30 plus 20 give 2 times 50, which is 100;
                // divided by 1000 that is 0.1, so the cost is 500.1.
                foreach (var usedVehicleType in usedVehicles)
                {
                    int? vehicleCost = usedVehicleType.Cost;
                    double? vehicleConsumption = usedVehicleType.Consumption / 100;
                    double? tripConsumptionInKwh = vehicleConsumption * (commercialDistance + emptyDistance);
                    double? tripConsumptionInGj = tripConsumptionInKwh / 1000;

                    double? tripCost = vehicleCost + tripConsumptionInGj;

                    // A null in Cost, Consumption or either distance makes tripCost null, so that
                    // type is skipped. When two types cost the same, the one earlier in
                    // usedVehicles is kept.
                    if (tripCost < minVehilceDutyCost && tripCost != null)
                    {
                        mostConvenientVehicleType = usedVehicleType;
                        minVehilceDutyCost = tripCost.Value;
                    }
                }

                if ((mostConvenientVehicleType != null))
                {
                    int? energySource = mostConvenientVehicleType.EnergySource;
                    if (energySource != null)
                    {
                        // The vehicle type's EnergySource is used as a parameter id in the
                        // schedule. If no parameter value is found, V_EnergySourceCost keeps its
                        // previous value.
                        ParameterValue parameterValue = _glDocument.Schedule.GetParameterValueByParameterId((int)energySource);
                        if (parameterValue != null)
                        {
                            dutyParameters.V_EnergySourceCost = parameterValue.Value;
                        }
                    }

                    dutyParameters.V_Consumption = mostConvenientVehicleType.Consumption;
                    dutyParameters.V_Emissions = mostConvenientVehicleType.Emissions;
                    dutyParameters.V_FixedCost = mostConvenientVehicleType.Cost;
                }
            }

            // Parameters are assigned to the duty even when no vehicle type was chosen.
            vehicleDuty.Parameters = dutyParameters;

            return dutyParameters;
        }

        /// <summary>
        /// Validuje jízdní jako celek.
        /// </summary>
        /// <param name="vehicleDuty"></param>
        public void ValidateVehicleDuty(VehicleDuty vehicleDuty)
        {
            // Starting from Correct with a fresh list discards any earlier validation result. The
            // later checks only ever set Invalid, so the state cannot return to Correct within one
            // run.
            vehicleDuty.DutyState = States.Correct;
            vehicleDuty.DutyStateContent = new List<string>();

            for (int i = 0; i < vehicleDuty.OrderedWorkBlocks.Count; i++)
            {
                var workBlock = vehicleDuty.OrderedWorkBlocks[i];

                // Each work block is checked on its own, so overlaps across block boundaries are
                // not reported here. Every overlapping block adds its own copy of the same
                // message.
                if (!CheckWorkBlockTripsOverlap( workBlock.OrderedTrips))
                {
                    vehicleDuty.DutyState = States.Invalid;
                    vehicleDuty.DutyStateContent.Add(_resourceDictionary["Validation_TripsOverlapping"].ToString());
                }
            }

            // pokud je jizda je z depa, musi byt koncova a pocatecni jizda z depa
            if (vehicleDuty.Depots == (int)VehicleDutyDepots.StartEnd)
            {
                // OrderedTrips je ukazatel, takze pokud si ho uzivatel zmeni, ovlivni to cely objekt
                List<Trip> orderedTrips = vehicleDuty.OrderedTrips;
                // Depot endpoints are required only when the duty is marked StartEnd and has at
                // least one trip.
                var count = orderedTrips.Count;
                if (count > 0)
                {
                    // The state goes through a local and is written back afterwards, because the
                    // helper takes it by ref.
                    States state = vehicleDuty.DutyState;
                    ValidateDepots(vehicleDuty.DutyStateContent, ref state, orderedTrips[0], orderedTrips[count - 1]);
                    vehicleDuty.DutyState = state;
                }              
            }

            States dState = vehicleDuty.DutyState;
            List<string> dStateConent = vehicleDuty.DutyStateContent;
            // Both checks are static and get the resource dictionary passed in. Their state and
            // messages go through locals and are written back to the duty once both have run.
            ValidateWorkBlockAndTripsEdges(_resourceDictionary, vehicleDuty.WorkBlocks, ref dState, ref dStateConent);
            ValidateTripsConnect(_resourceDictionary, vehicleDuty.OrderedTrips, ref dState, ref dStateConent);
            vehicleDuty.DutyState = dState;
            vehicleDuty.DutyStateContent = dStateConent;

            // This must come after all checks, because it renders the final state and messages.
            SetDutyValidationWindowState(vehicleDuty);
        }

        /// <summary>
        /// Validuje jestli jsou spoje na sebe navazané takže nemude být mezi dvěma spoji neprižádne discontinuity.
        /// </summary>
        /// <param name="resourceDictionary"></param>
        /// <param name="trips"></param>
        /// <param name="dutyState"></param>
        /// <param name="dutyStateContent"></param>
        public static void ValidateTripsConnect(ResourceDictionary resourceDictionary, IEnumerable<Trip> trips,  ref States dutyState, ref List<string> dutyStateContent)
        {
            // A null lastEndNode marks the first trip, which has no predecessor to connect to.
            Node lastEndNode = null;
            // atributy jsou jen pro zobrazeni info
            string lastEndTime = string.Empty;
            string lastEndOperationTime = string.Empty;

            foreach (var trip in trips)
            {
                var passingTimes = trip.OrderedPassingTimes;
                // Indexing the first and last passing time assumes every trip has at least one
                // passing time.
                PassingTime firstPt = passingTimes[0]; // je povinně, ze pokud jede spoj , má prvni pr. cas. Kontrola je na uložení spoje
                Node startNode = firstPt.Node;
                Node endNode = passingTimes[passingTimes.Count - 1].Node; // poslední uzel spoje

                if (lastEndNode != null)
                {
                    // Nodes are compared with !=. For example, if the previous trip ends at node A
                    // and this trip starts at node B, the duty becomes Invalid. The message added
                    // names this trip's times and start node, and the previous trip's times and
                    // end node.
                    if (lastEndNode != startNode)
                    {
                        dutyState = States.Invalid;
                        var discontinuitiesError = string.Format(resourceDictionary["Validation_VehicleDutyTripNotConnected"].ToString(), trip.StartTime, trip.EndTime, startNode.Name, lastEndTime, lastEndOperationTime, lastEndNode.Name);
                        dutyStateContent.Add(discontinuitiesError);
                    }
                }

                lastEndNode = endNode;
                // lastEndTime holds the previous trip's StartTime and lastEndOperationTime its
                // EndTime; both are used only to fill the message.
                lastEndTime = trip.StartTime;
                lastEndOperationTime = trip.EndTime;
            }
        }

        /// <summary>
        /// Validuje konci posloupnosti jizd jizdni potuligove jizdy. Pocatecni a konecny cas odpovida casu podle jizd a pristavovaci uzel je zacatek a konec relevantni jizdy.
        /// </summary>
        /// <param name="resourceDictionary"></param>
        /// <param name="workBlocks"></param>
        /// <param name="dutyState"></param>
        /// <param name="dutyStateContent"></param>
        public static void ValidateWorkBlockAndTripsEdges(ResourceDictionary resourceDictionary, IEnumerable<WorkBlock> workBlocks , ref States dutyState, ref List<string> dutyStateContent)
        {
            // A block with neither StartNode nor EndNode set is not checked at all.
            foreach (var workBlock in workBlocks)
            {
                List<Trip> tripsList = null;
                string startsOnStr = null;
                string endsOnStr = null;

                if (workBlock.StartNode != null)
                {
                    // The trip list and the hh:mm block times are built once per block, by
                    // whichever node check runs first.
                    tripsList = workBlock.OrderedTrips.ToList();
                    IntTimeConverter timeConverter = new IntTimeConverter();
                    startsOnStr = timeConverter.ConvertIntToTime(workBlock.StartTime, "hh:mm");
                    endsOnStr = timeConverter.ConvertIntToTime(workBlock.EndTime, "hh:mm");

                    if (tripsList.Count > 0)
                    {
                        Trip firstTrip = tripsList[0];
                        // The node comparison applies only when the first trip starts at or after
                        // the block start; a trip that starts earlier is not compared.
                        if (firstTrip.StartTimeInt >= workBlock.StartTime && firstTrip.StartNode != workBlock.StartNode)
                        {
                            dutyState = States.Invalid;
                            var vehicleDutyDifferentStartEndNode = string.Format(resourceDictionary["Validation_WorkBlockVehicleDutyStartNode"].ToString(), workBlock.StartNode.Name, startsOnStr, endsOnStr, firstTrip.StartNode.Name, firstTrip.StartTime, firstTrip.EndTime );
                            dutyStateContent.Add(vehicleDutyDifferentStartEndNode);
                        }
                    }

                    // A set start node must be a relief point or a depot regardless of the trips,
                    // so one block can add two start messages.
                    if (!(workBlock.StartNode.IsReliefPoint || workBlock.StartNode.IsDepot))
                    {
                        dutyState = States.Invalid;
                        var vehicleDutyStartNodeError = string.Format(resourceDictionary["Validation_WorkBlockVehicleDutyStartNodeIsDepot"].ToString(), workBlock.StartNode.Name, startsOnStr, endsOnStr);
                        dutyStateContent.Add(vehicleDutyStartNodeError);
                    }
                }

                if (workBlock.EndNode != null)
                {
                    // tripsList is null here only when StartNode was null, so the list and times
                    // must be built now.
                    if (tripsList == null)
                    {
                        tripsList = workBlock.OrderedTrips.ToList();
                        IntTimeConverter timeConverter = new IntTimeConverter();
                        startsOnStr = timeConverter.ConvertIntToTime(workBlock.StartTime, "hh:mm");
                        endsOnStr = timeConverter.ConvertIntToTime(workBlock.EndTime, "hh:mm");
                    }

                    if (tripsList.Count > 0)
                    {
                        Trip lastTrip = tripsList[tripsList.Count - 1];
                        // This mirrors the start check: the last trip's end node is compared only
                        // when that trip ends at or before the block end.
                        if (lastTrip.EndTimeInt <= workBlock.EndTime && lastTrip.EndNode != workBlock.EndNode)
                        {                                                        
                            dutyState = States.Invalid;      
                            var vehicleDutyDifferentStartEndNode = string.Format(resourceDictionary["Validation_WorkBlockVehicleDutyEndNode"].ToString(), workBlock.EndNode.Name, startsOnStr, endsOnStr, lastTrip.EndNode.Name, lastTrip.StartTime, lastTrip.EndTime);
                            dutyStateContent.Add(vehicleDutyDifferentStartEndNode);
                        }
                    }

                    // The end node must likewise be a relief point or a depot.
                    if (!(workBlock.EndNode.IsReliefPoint || workBlock.EndNode.IsDepot))
                    {
                        dutyState = States.Invalid;
                        var vehicleDutyEndNodeError = string.Format(resourceDictionary["Validation_WorkBlockVehicleDutyEndNodeIsDepot"].ToString(), workBlock.EndNode.Name, startsOnStr, endsOnStr);
                        dutyStateContent.Add(vehicleDutyEndNodeError);
                    }
                }
            }
        }

        private bool CheckWorkBlockTripsOverlap(IEnumerable<Trip> trips)
        {
            // Without global parameters overlapTime is null, so the subtraction yields null, no
            // pair is ever reported and the method returns true.
            int? overlapTime = _glGlobalParameters != null ? _glGlobalParameters.OverlapTime : null;

            Trip lastTrip = null;
            foreach (var trip in trips)
            {                
                if (lastTrip != null)
                {
                    // Consecutive trips may overlap by up to overlapTime. For overlapTime 2, a
                    // previous trip ending at 600 and a next trip starting at 597 give 598 > 597,
                    // so false is returned. A start of 598 passes.
                    int? lastTripLastPTEndTime = lastTrip.EndTimeInt - overlapTime;

                    int currTripStartTime = trip.StartTimeInt;

                    if (lastTripLastPTEndTime > currTripStartTime && lastTripLastPTEndTime != null)
                    {
                        // The first overlapping pair ends the scan.
                        return false;
                    }
                }

                lastTrip = trip;
            }
            return true;            
        }

        /// <summary>
        /// Metoda, která nastavuje pozici okna s validacemi v mape a zaroven obsah ktery je tam vyjadren.
        /// Pozice okna s validacemi je fixni proto, že pak se tam mapa nedotika tolik s validacemi.
        /// Za cenu že nekdy přikrvá mapu. 
        /// </summary>
        /// <param name="vehicleDuty"></param>
        private void SetDutyValidationWindowState(VehicleDuty vehicleDuty)
        {            
            // Only a Correct state leaves the content empty; Note and Invalid both show a header
            // followed by each message on its own line.
            bool showDutyValidationWindowStateContent = true;

            string text;
            switch (vehicleDuty.DutyState)
            {
                case States.Correct:                   
                    // Window texts are read from Application.Current.Resources rather than the
                    // injected dictionary, so they depend on a running application.
                    text = Application.Current.Resources["Validation_Green"].ToString();
                    break;
                case States.Note:
                    text = Application.Current.Resources["Validation_Yellow"].ToString();
                    showDutyValidationWindowStateContent = false;
                    break;
                case States.Invalid:                   
                    text = Application.Current.Resources["Validation_Red"].ToString();
                    showDutyValidationWindowStateContent = false;
                    break;
                default:
                    // Any States value other than the three handled here throws.
                    throw new ArgumentOutOfRangeException();
            }

            vehicleDuty.DutyValidationWindowStateText = text;
            
            StringBuilder vehicleDutyValidationWindowStateContent = new StringBuilder(); 

            if (!showDutyValidationWindowStateContent)
            {
                vehicleDutyValidationWindowStateContent.AppendLine(Application.Current.Resources["ValidationWindow_Validation"].ToString());

                StringBuilder validationText = new StringBuilder();
                var dutyStateContent = vehicleDuty.DutyStateContent;

                // A null message list still yields the header followed by an empty line.
                if (dutyStateContent != null)
                {
                    foreach (string validationError in dutyStateContent)
                    {
                        validationText.AppendLine(validationError);
                    }
                }
                
                vehicleDutyValidationWindowStateContent.AppendLine(validationText.ToString());
            }

            // For Correct the content is set to an empty string, which clears any earlier message
            // text.
            vehicleDuty.DutyValidationWindowStateContent = vehicleDutyValidationWindowStateContent.ToString();
        }
        

        /// <summary>
        /// Validuje často krytické koncové a pocatecni znející stejně jako prislusne jizdy.
        /// </summary>
        /// <param name="dutyStateContent"></param>
        /// <param name="dutyState"></param>
        /// <param name="workBlock"></param>
        /// <param name="index"></param>
        private void ValidateWorkBlockTerminusWithTrips(List<string> dutyStateContent, ref States dutyState, WorkBlock workBlock, int index)
        {
            bool startCorrect = true;
            bool endCorrect = true;

            // Every passing time whose Time equals the block start must lie on the block's
            // StartNode, compared by Id, and the same holds for the block end. If no passing time
            // matches a given time, that side counts as correct.
            foreach (var trip in workBlock.Trips)
            {
                foreach (var passingTime in trip.PassingTimes)
                {
                    if (workBlock.StartTime == passingTime.Time)
                    {
                        // A null StartNode fails only when some passing time matches the start
                        // time.
                        if (workBlock.StartNode == null || workBlock.StartNode.Id != passingTime.Node.Id)
                        {
                            startCorrect = false;
                        }
                    }

                    if (workBlock.EndTime == passingTime.Time)
                    {
                        if (workBlock.EndNode == null || workBlock.EndNode.Id != passingTime.Node.Id)
                        {
                            endCorrect = false;
                        }
                    }
                }
                // Scanning stops once both sides have failed, since nothing further can change the
                // result.
                if (!startCorrect && !endCorrect) break;
            }

            if (!startCorrect)
            {
                // index is zero-based, so the first block is reported with ordinal 1.
                dutyStateContent.Add(string.Format(_resourceDictionary["Validation_WorkBlockTerminusStart"].ToString(), GetOrdinal(index + 1)));
                dutyState = States.Invalid;
            }

            if (!endCorrect)
            {
                dutyStateContent.Add(string.Format(_resourceDictionary["Validation_WorkBlockTerminusEnd"].ToString(), GetOrdinal(index+1)));
                dutyState = States.Invalid;
            }
        }

        /// <summary>
        /// Validuje depa.
        /// </summary>
        /// <param name="dutyStateContent"></param>
        /// <param name="dutyState"></param>
        /// <param name="firstTrip"></param>
        /// <param name="lastTrip"></param>
        private void ValidateDepots(List<string> dutyStateContent, ref States dutyState, Trip firstTrip, Trip lastTrip)
        {
            // A null trip skips its side of the check. Otherwise the first passing time of the
            // first trip and the last passing time of the last trip must both be on depot nodes.
            if (firstTrip != null)
            {
               // Indexing assumes the trip has at least one passing time.
               if(!firstTrip.OrderedPassingTimes[0].Node.IsDepot)
                {
                    dutyStateContent.Add(_resourceDictionary["Validation_WorkBlockVehicleDutyStartDepot"].ToString());
                    dutyState = States.Invalid;
                }
            }

            if (lastTrip != null)
            {
                var orderedPassingTimes = lastTrip.OrderedPassingTimes;
                if (!orderedPassingTimes[orderedPassingTimes.Count - 1].Node.IsDepot)
                {
                    dutyStateContent.Add(_resourceDictionary["Validation_WorkBlockVehicleDutyEndDepot"].ToString());
                    dutyState = States.Invalid;
                }
            }
        }

        /// <summary>
        /// Metoda, která přidává řadové číslovky před číslo. Textově.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string GetOrdinal(int num)
        {
            var s = string.Empty;

            // Numbers ending in 11, 12 or 13 take th: for example, 112 gives 112th, while 22 gives
            // 22nd and 23 gives 23rd.
            var t = num % 100;
            switch (t)
            {
                case 11:
                case 12:
                case 13:
                    s = string.Format("{0}th", num);
                    break;
            }



            // An empty s means the 11–13 case did not apply, so the last digit decides the suffix.
            if (s == string.Empty)
            {
                switch (num % 10)
                {
                    case 1:
                        s = string.Format("{0}st", num);
                        break;
                    case 2:
                        s = string.Format("{0}nd", num);
                        break;
                    case 3:
                        s = string.Format("{0}rd", num);
                        break;
                    default:
                        s = string.Format("{0}th", num);
                        break;
                }
            }

            // The English ordinal is only a lookup key. The text returned is whatever the resource
            // dictionary holds under that key, cast to string.
            return (string)_resourceDictionary[s];
        } 
    }
}
