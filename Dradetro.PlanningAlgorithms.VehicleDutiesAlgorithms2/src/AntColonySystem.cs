/*
 * Builds vehicle duties from a VDAData input with an ant colony search over a CBNGraph. Generate
 * builds the graph, and StartAntColonySystem runs one ant whose cost sets the initial pheromone,
 * then runs whole colonies in a loop. Ants pick links through ACSPicker, with a local pheromone
 * update after each step and a global update from each colony's best ant. Pheromone lives on the
 * graph's links and in one shared UnlinkedGraph that every ant is given. The best solution's links
 * are finally turned into duties on the graph.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Domain;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.Graph;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2.AntColony;
using System.Windows;
using System.Threading;


namespace Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2
{
    public class AntColonySystem : PlanningAlgorithm
    {
        private VehicleDutiesConstructor _vehiclesDutiesConstructor;
        private VDAData _data;
        private CBNGraph _graph;
        private Random _rnd = new Random();
        private List<CBNLink> targetSolution;

        /// <summary>
        /// Grows with one entry per ant scored in ComputeBest, holding a derived count and the
        /// ant's cost; it is never cleared between runs.
        /// </summary>
        private string analysis = string.Empty;

        private List<CBNDepot> _depotEntries;
        /// <summary>
        /// Derived in Initialize with integer division, for example 4 depots and 2 vehicle types
        /// give (4 * 2) / 2 = 4.
        /// </summary>
        private int _depotCount;

        private UnlinkedGraph _unlinkedGraph;

        //A_PARAMETERS
        private double _pheromoneDistanceFactor = 2;
        /// <summary>
        /// Chance that ACSPicker takes the highest-weight link instead of sampling;
        /// ACSPickerUnlinked uses this value minus 0.3, which is 0.3 here.
        /// </summary>
        private double _exploitationProbability = 0.6;
        /// <summary>
        /// Evaporation rate applied to every link in GlobalUpdate; it also scales the deposit of 1
        /// / cost.
        /// </summary>
        private double _globalDecay = 0.1;
        /// <summary>
        /// Rate at which LocalUpdate pulls a just-used link's pheromone back toward
        /// _initialPheromone.
        /// </summary>
        private double _localDecay = 0.1;
        /// <summary>
        /// Set to 1E-3 for the first ant, then replaced by 1 / cost of that ant's solution.
        /// </summary>
        private double _initialPheromone;
        /// <summary>
        /// Taken from VDAData in Generate; the main loop ends once this many colonies have run
        /// since the last improvement, counting the improving colony itself.
        /// </summary>
        private int _maxIterations;
        private int _colonySize;
        public VDAData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <summary>
        /// A UI culture of exactly "pt-PT" selects the Portuguese label and description; any other
        /// culture gets English.
        /// </summary>
        public AntColonySystem()
            : base("Vehicle Duties Algorithm: Ant Colony System",
                    "Vehicle Duties Algorithm: Ant Colony System", 
                    "Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms2")
        {
            _vehiclesDutiesConstructor = new VehicleDutiesConstructor();
            IsActive = true;
            AlgorithmGroupName = "Vehicle";
            string culture = Thread.CurrentThread.CurrentUICulture.Name;
            if (culture.Equals("pt-PT"))
            {
                AlgorithmWindowLabel = "Algoritmo de Serviço de Viatura: Colonia de Formigas";
                Description = "Gerar serviços de viatura usando o algoritmo Colonia de Formigas";
            }
            else
            {
                AlgorithmWindowLabel = "Algoritmo de Serviço de Viatura: Ant Colony";
                Description = "Generate vehicle duties using the Ant Colony System";
            }
        }

        /// <summary>
        /// With probability _exploitationProbability this returns the link with the largest
        /// ACSWeight, keeping the first on ties because the test is strict. It returns null when no
        /// weight exceeds 0. Otherwise it makes a roulette choice over running sums. For example,
        /// weights 1 and 3 give sums [1, 4], and p = 2.5 picks the second link. An empty list
        /// returns null on both paths.
        /// </summary>
        private CBNLink ACSPicker(List<CBNLink> list)
        {
            double q = _rnd.NextDouble();
            if (q < _exploitationProbability)
            {          //return Max
                double max = 0;
                CBNLink res = null;
                foreach (CBNLink link in list)
                {
                    if (link.ACSWeight > max)
                    {
                        max = link.ACSWeight;
                        res = link;
                    }
                }
                return res;
            }
            else
            {
                List<double> accProbList = new List<double>();
                double acc = 0;
                foreach (CBNLink link in list)
                {
                    double prob = link.ACSWeight;
                    acc += prob;
                    accProbList.Add(acc);
                }
                Random rnd = new Random();
                double p = rnd.NextDouble() * acc;
                for (int e = 0; e != accProbList.Count; e++)
                {
                    if (p <= accProbList[e])
                    {
                        return list[e];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same selection as ACSPicker, but the exploitation threshold is lowered by 0.3, so the
        /// unlinked graph samples by weight more often than it takes the maximum.
        /// </summary>
        private CPLink ACSPickerUnlinked(List<CPLink> list)
        {
            double q = _rnd.NextDouble();
            if (q < (_exploitationProbability - 0.3))
            {   //return Max
                double max = 0;
                CPLink res = null;
                foreach (CPLink link in list)
                {
                    if (link.ACSWeight > max)
                    {
                        max = link.ACSWeight;
                        res = link;
                    }
                }
                return res;
            }
            else
            {
                List<double> accProbList = new List<double>();
                double acc = 0;
                foreach (CPLink link in list)
                {
                    double prob = link.ACSWeight;
                    acc += prob;
                    accProbList.Add(acc);
                }
                Random rnd = new Random();
                double p = rnd.NextDouble() * acc;
                for (int e = 0; e != accProbList.Count; e++)
                {
                    if (p <= accProbList[e])
                    {
                        return list[e];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Needs _graph and _data to be set first. The unlinked graph is built from the current
        /// graph and receives this class's selector and exploitation probability before pheromones
        /// are seeded.
        /// </summary>
        private void Initialize()
        {
            _depotEntries = _graph.GetDepots();
            // Integer division; it throws DivideByZeroException when the data has no vehicle
            // types.
            _depotCount = (_depotEntries.Count *2) / _data.VehicleTypes.Count;

            _unlinkedGraph = new UnlinkedGraph(_graph, "FirstFail");
            _unlinkedGraph.LinkSelector = this.ACSPickerUnlinked;
            _unlinkedGraph._exploitationProbability = _exploitationProbability;

            InitializePheromones();
        }

        /// <summary>
        /// The static distance factors must be set before any Pheromone assignment, because the
        /// setter computes ACSWeight from them at that moment. Only links currently returned by
        /// node.Links are seeded, and that is each node's available list.
        /// </summary>
        private void InitializePheromones()
        {
            CBNLink._pheromoneDistanceFactor = _pheromoneDistanceFactor;
            CPLink._pheromoneDistanceFactor = _pheromoneDistanceFactor;
            foreach (CBNNode node in _graph.Nodes)
            {
                foreach (CBNLink link in node.Links)
                {
                    link.Pheromone = _initialPheromone;
                }
            }
            _unlinkedGraph.InitializePheromones(_initialPheromone);
        }

        /// <summary>
        /// Returns null when the graph has no depots, so RandomPick never receives an empty list
        /// from here.
        /// </summary>
        private CBNDepot GetFirstNode()
        {
            if (_depotEntries.Count == 0)
            {
                return null;
            }
            else
            {
                return RandomPick(_depotEntries);
            }
        }

        private T RandomPick<T>(List<T> list)
        {
            // Next() is non-negative, so the modulo gives an index in [0, Count); an empty list
            // would throw on the modulo.
            return list[_rnd.Next() % list.Count];
        }

        /// <summary>
        /// Applies only to the link most recently appended to the ant's solution, and throws if the
        /// solution is empty. With decay 0.1, pheromone 0.01 and initial pheromone 0.001, the
        /// result is 0.9 * 0.01 + 0.1 * 0.001 = 0.0091. Later ants in the same colony therefore see
        /// used links as less attractive.
        /// </summary>
        private void LocalUpdate(ACSAnt ant)
        {
            List<CBNLink> sol = ant.Solution;
            CBNLink last = sol[sol.Count - 1];
            last.Pheromone = (1 - _localDecay) * last.Pheromone + _localDecay * _initialPheromone;
        }

        /// <summary>
        /// Every available link evaporates by _globalDecay, then each link in the ant's solution
        /// gains _globalDecay / tourCosts. For example, a cost of 500 adds 0.0002, and a link that
        /// appears twice gains it twice. The unlinked graph gets the same decay and cost for the
        /// ant's mandatory part.
        /// </summary>
        private void GlobalUpdate(ACSAnt ant, double tourCosts)
        {
            List<CBNLink> sol = ant.Solution;
            foreach (CBNNode node in _graph.Nodes)
            {
                foreach (CBNLink link in node.Links)
                {
                    link.Pheromone = (1 - _globalDecay) * link.Pheromone;
                }
            }
            double value = _globalDecay * (1 / tourCosts);
            foreach (CBNLink link in sol)
            {
                link.Pheromone += value;
            }

            _unlinkedGraph.UpdatePheromones(ant.MandatorySolution, _globalDecay, tourCosts);
        }

        /// <summary>
        /// Picks the ant with the lowest assignment cost, keeping the earliest on ties, and returns
        /// null for an empty list. The logged count is (links - non-depot nodes) / 2 in integer
        /// arithmetic; for example, 14 links with 10 nodes of which 2 are depots give (14 - 8) / 2
        /// = 3.
        /// </summary>
        private ACSAnt ComputeBest(List<ACSAnt> ants)
        {
            ACSAnt best = null;
            double value = double.MaxValue;

            foreach (ACSAnt ant in ants)
            {
                double cost = _graph.CalculateAssignmentCosts(ant.Solution);
                if (cost < value)
                {
                    value = cost;
                    best = ant;
                }

                analysis += ";; ";
                analysis += (ant.Solution.Count - (_graph.Nodes.Count - _graph.GetDepotNodesNumber())) / 2 + "; ";
                analysis += cost + ";\n";

            }

            return best;
        }

        /// <summary>
        /// Ants run one after another, not in parallel, so each ant's local updates change the
        /// pheromone seen by the ants after it within the same colony.
        /// </summary>
        private ACSAnt StartColony(int antsNumber)
        {
            TimeSpan acc = new TimeSpan(0);
            List<ACSAnt> ants = new List<ACSAnt>();

            for (int i = 0; i != antsNumber; i++)
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                ACSAnt ant = InitializeAnts();
                acc += stopwatch.Elapsed;
                stopwatch.Stop();
                while (!ant.IsCompleteAssignment())
                {
                    ant.AssignNext();
                    LocalUpdate(ant);
                }
                ants.Add(ant);
            }

            return ComputeBest(ants);
        }

        /// <summary>
        /// The selector, unlinked graph and depot count are set before SolveUnlinked is called, and
        /// the first depot is chosen only after it.
        /// </summary>
        private ACSAnt InitializeAnts()
        {
            ACSAnt initial = new ACSAnt(_graph);
            initial.LinkSelector = ACSPicker;
            initial.NoLinkGraph = _unlinkedGraph;
            initial.DepotCount = _depotCount;
            initial.SolveUnlinked();
            initial.FirstNode = GetFirstNode();
            return initial;
        }

        /// <summary>
        /// The first ant runs with pheromone 1E-3 just to obtain a cost. For example, a cost of
        /// 2000 gives an initial pheromone of 0.0005. InitializePheromones then reseeds every link
        /// and the unlinked graph, which discards the local updates that first ant made.
        /// </summary>
        private List<CBNLink> StartAntColonySystem()
        {
            ResourceDictionary res = Utils.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            TimeSpan acc = new TimeSpan(0);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            _initialPheromone = 1E-3;
            Initialize();
            ACSAnt initialAnt = StartColony(1);
            double initialCost = _graph.CalculateAssignmentCosts(initialAnt.Solution);
            _initialPheromone = 1 / initialCost;

            InitializePheromones();
            int numberOfTries = 0;
            ACSAnt globalBest = null;
            double globalValue = double.MaxValue;
            while (numberOfTries < _maxIterations)
            {
                ACSAnt best = StartColony(_colonySize);
                double bestValue = _graph.CalculateAssignmentCosts(best.Solution);
                // Every colony's best ant reinforces its links, even when it does not beat the
                // global best.
                GlobalUpdate(best, bestValue);

                if (bestValue < globalValue)
                {
                    globalValue = bestValue;
                    globalBest = best;
                    // The negative value withdraws the +3 progress steps reported since the last
                    // improvement. For example, 4 colonies give -12, and the count then restarts
                    // at 0 and becomes 1 after the increment below.
                    OnProgressChanged(res["Algorithm_BetterSolutionFound"].ToString(), -3 * numberOfTries);
                    numberOfTries = 0;
                }

                numberOfTries++;
                OnProgressChanged("", 3);
            }

            if (targetSolution != null)
            {
                CalculateProbabilityOfSolution(targetSolution);
            }

            // If _maxIterations is zero or less the loop never runs and globalBest stays null, so
            // this dereference throws, and Generate turns that into a GenerationException.
            return globalBest.Solution;
        }

        /// <summary>
        /// Multiplies each link's Probability together; an empty list yields 1.
        /// </summary>
        private double CalculateProbabilityOfSolution(List<CBNLink> targetSolution)
        {
            double acc = 1;
            foreach (CBNLink link in targetSolution)
            {
                acc = acc * link.Probability;
            }
            return acc;
        }
        
        /// <summary>
        /// The input type must be exactly VDAData, so subclasses are rejected; a null input throws
        /// before the try block. Inside the try, a GenerationException propagates as it is and any
        /// other exception is replaced by a generic localized GenerationException. The result is
        /// the graph's Data after CreateDuties has run.
        /// </summary>
        public override object Generate(object input)
        {
            ResourceDictionary res = Utils.GetResources(Thread.CurrentThread.CurrentUICulture.Name);
            if (input.GetType() != typeof(VDAData))
            {
                throw new NotSupportedException(res["Algorithm_InputNotSupported"].ToString());
            }
            OnProgressChanged(res["Algorithm_GeneratingGraph"].ToString());
            try
            {
                Data = (VDAData)input;
                _maxIterations = Data.MaxIterations;
                _colonySize = Data.ColonySize;
                _vehiclesDutiesConstructor.Data = this.Data;
                _graph = new CBNGraph(Data);
                OnProgressChanged(res["Algorithm_Starting"].ToString());
                List<CBNLink> solution = StartAntColonySystem();
                OnProgressChanged(res["Algorithm_CreateDuties"].ToString());
                _graph.CreateDuties(solution);

            }
            catch (GenerationException e)
            {
                throw e;
            }
            catch (Exception)
            {
                throw new GenerationException(res["Algorithm_GenerationGenericError"].ToString());
            }         
            OnProgressChanged(res["Algorithm_Finishing"].ToString());
            return _graph.Data;
        }

        public override void Break(object input)
        {
            throw new NotImplementedException();
        }

        public override void Clean(object input)
        {
            throw new NotImplementedException();
        }

        public override event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises the event only when there are subscribers; the overload below also passes a
        /// numeric progress delta.
        /// </summary>
        public void OnProgressChanged(string progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress));
            }
        }

        public void OnProgressChanged(string progress, int value)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, new ProgressChangedEventArgs(progress, value));
            }
        }

    }
}
