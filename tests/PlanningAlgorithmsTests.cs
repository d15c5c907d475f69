/*
 * Each test exercises a planning algorithm through its public calls in a fresh temporary working
 * directory, which the constructor creates and enters and Dispose leaves and deletes. The basic
 * vehicle algorithm is driven purely by files: the test writes Trips.dat, calls Generate(null) and
 * checks Solution.dat. The driver-duty tests build one shared in-memory schedule with
 * MakeSchedule, run Generate on it, and then check its results, progress events, continuation flag
 * and temp-folder cleanup. The last test round-trips a trip through DataContract XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;
using Dradetro.PlanningAlgorithms.BasicVehicleDutiesAlgorithms;
using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms;
using Dradetro.PlanningAlgorithms.DriverDutiesAlgorithms.Domain;
using Dradetro.PlanningAlgorithms.VehicleDutiesAlgorithms.Domain;

namespace Program.Tests
{
    /// <summary>
    /// The planning algorithms run through their public calls; the native engines are the
    /// stand-ins from stubs/native (libbsched_standin.so, libgent_standin.so) found through the
    /// assemblies' dllmap configs.
    /// </summary>
    [Collection("WorkingDirectory")]
    public class PlanningAlgorithmsTests : IDisposable
    {
        // The engines read and write their files in the working directory: each test runs in a
        // fresh one.
        private readonly string _previousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A new GUID per test instance keeps each test's files apart from every other test's
        /// files.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "planning-tests-" + Guid.NewGuid().ToString("N"));

        public PlanningAlgorithmsTests()
        {
            Directory.CreateDirectory(_directory);
            Directory.SetCurrentDirectory(_directory);
        }

        public void Dispose()
        {
            // The old directory is restored first, so the scratch folder is no longer the working
            // directory when it is deleted along with everything in it.
            Directory.SetCurrentDirectory(_previousDirectory);
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void BasicVehicleDutiesAlgorithm_GivesEveryTripOnceWithItsTimes()
        {
            // Trips.dat as the program writes it: id path line startNode endNode start end (minutes).
            var trips = new[] { new[] { 11, 1, 1, 1, 2, 480, 510 }, new[] { 12, 2, 1, 2, 1, 520, 550 }, new[] { 13, 1, 1, 1, 3, 600, 640 } };
            // The first line holds the trip count, 3, followed by a tab; each row then joins its
            // seven values with tabs and ends with the same fixed trailing fields.
            File.WriteAllLines("Trips.dat", new[] { "3\t" }.Concat(trips.Select(t => string.Join("\t", t) + "\t-1\t-1\t-1\t-1\t0")));

            // The algorithm returns nothing for this input; its result is read from Solution.dat
            // in the working directory.
            Assert.Null(new BasicVehicleDutiesAlgorithm().Generate(null));

            // The header line is skipped, and the next three rows are parsed as tab-separated
            // integers, one row for each trip.
            var lines = File.ReadAllLines("Solution.dat").Skip(1).Take(3).Select(l => l.Split('\t').Select(int.Parse).ToArray()).ToList();
            // Column 1 holds the trip id; sorting the ids proves that each of 11, 12 and 13
            // appears exactly once.
            Assert.Equal(new[] { 11, 12, 13 }, lines.Select(l => l[1]).OrderBy(x => x));
            foreach (var t in trips)
            {
                var row = lines.Single(l => l[1] == t[0]);
                // Columns 8 and 9 must echo the trip's start and end, for example 480 and 510 for
                // trip 11.
                Assert.Equal(t[5], row[8]);
                Assert.Equal(t[6], row[9]);
            }
            // Column 2 has a different value in each of the three rows.
            Assert.Equal(3, lines.Select(l => l[2]).Distinct().Count());
        }

        /// <summary>
        /// Vehicle duty 7 has two work blocks that meet at 600, with relief points at 360, 600 and
        /// 840, and duty 8 has a single block from 420 to 700. Driver duty type 3 is the only type,
        /// so every generated driver duty has to use it.
        /// </summary>
        private static HtxSchedule MakeSchedule()
        {
            var htx = new HtxSchedule();
            htx.CreateLine(1, "L1");
            htx.CreateNetworkNode(1, "Depot", "D", true, true);
            htx.CreateNetworkNode(2, "Square", "S", true, false);
            htx.CreateDeslocationTime(1, 2, 10);
            htx.CreateVehicleDuty(7, "V 7");
            htx.CreateVehicleDutyReliefPoint(7, 360, 1, -1, 1);
            htx.CreateVehicleDutyReliefPoint(7, 600, 2, 1, 1);
            htx.CreateVehicleDutyReliefPoint(7, 840, 1, 1, -1);
            htx.CreateWorkBlockInVehicleDuty(7, 360, 600);
            htx.CreateWorkBlockInVehicleDuty(7, 600, 840);
            htx.CreateVehicleDuty(8, "V 8");
            htx.CreateWorkBlockInVehicleDuty(8, 420, 700);
            htx.CreateDriverDutyType(3, "Normal", 1, true, false);
            return htx;
        }

        [Fact]
        public void GenTDriverDutiesAlgorithm_GivesEveryWorkBlockOneDriverDuty()
        {
            var algorithm = new GenTDriverDutiesAlgorithm();
            HtxSchedule htx = MakeSchedule();
            var progress = new List<int>();
            // Only the percentage is recorded, so that the last report can be checked.
            htx.OnGenTStatusUpdated += (code, percentage) => progress.Add(percentage);

            // Generate returns the same schedule object it was given, with the driver duties
            // filled into it.
            Assert.Same(htx, algorithm.Generate(htx));
            Assert.True(htx.IsContinueRunning);
            Assert.Equal(100, progress.Last());

            var blocks = new List<Tuple<int, int, int>>();
            // The driver duties and their pieces are walked as native handles until IntPtr.Zero
            // ends each list.
            for (IntPtr duty = htx.GetFirstDriverDutyOut(); duty != IntPtr.Zero; duty = htx.GetNextDriverDuty(duty))
            {
                Assert.Equal(3, htx.GetDriverDutyTypeId(htx.GetDriverDutyType(duty)));
                for (IntPtr piece = htx.GetFirstSrvTramo(duty); piece != IntPtr.Zero; piece = htx.GetNextSrvTramo(piece))
                {
                    int start = htx.GetSrvTramoWorkBlockStartTime(piece), end = htx.GetSrvTramoWorkBlockEndTime(piece);
                    Assert.True(start < end);
                    blocks.Add(Tuple.Create(htx.GetSrvTramoVehicleDutyId(piece), start, end));
                }
            }
            // Sorting by vehicle duty, then by start time, makes the comparison independent of the
            // order in which duties were produced; each block must appear exactly once.
            Assert.Equal(new[] { Tuple.Create(7, 360, 600), Tuple.Create(7, 600, 840), Tuple.Create(8, 420, 700) }, blocks.OrderBy(b => b.Item1).ThenBy(b => b.Item2));

            // The folder is created by hand, so that the test checks only that Clean removes it.
            Directory.CreateDirectory("TempGenT");
            algorithm.Clean(htx);
            Assert.False(Directory.Exists("TempGenT"));
        }

        [Fact]
        public void GenTDriverDutiesAlgorithm_WithSolutionIndexLoadsThatSolutionWithoutGenerating()
        {
            var algorithm = new GenTDriverDutiesAlgorithm();
            HtxSchedule htx = MakeSchedule();
            int generations = 0;
            // Each report of 0 percent is counted as the start of a generation run.
            htx.OnGenTStatusUpdated += (code, percentage) => { if (percentage == 0) generations++; };
            algorithm.Generate(htx);

            // With a solution index set, the second Generate call loads solution 2; the count
            // stays at 1, so no new generation started.
            htx.SolutionIndex = 2;
            Assert.Same(htx, algorithm.Generate(htx));
            Assert.Equal(1, generations);
            htx.Dispose();
        }

        [Fact]
        public void GenTDriverDutiesAlgorithm_FailedGenerationGivesNullAndDoesNotContinue()
        {
            // An exception raised during generation (here by a progress subscriber, as the
            // program's window handlers are) is swallowed and the run is not marked as continuable.
            var algorithm = new GenTDriverDutiesAlgorithm();
            HtxSchedule htx = MakeSchedule();
            // Every progress report throws, so generation fails at its first report.
            htx.OnGenTStatusUpdated += (code, percentage) => { throw new InvalidOperationException("progress display failed"); };

            // The exception does not escape Generate; the failure shows only as a null result and
            // IsContinueRunning set to false.
            Assert.Null(algorithm.Generate(htx));
            Assert.False(htx.IsContinueRunning);
            htx.Dispose();
        }

        [Fact]
        public void GenTDriverDutiesAlgorithm_CleanWithoutTempFolderDoesNotThrow()
        {
            var algorithm = new GenTDriverDutiesAlgorithm();
            HtxSchedule htx = MakeSchedule();
            algorithm.Generate(htx);

            // Generation on its own leaves no TempGenT folder behind, so Clean here runs with
            // nothing to delete.
            Assert.False(Directory.Exists("TempGenT"));
            Assert.Null(Record.Exception(() => algorithm.Clean(htx)));
        }

        [Fact]
        public void VehicleDutiesDomain_TripWithoutDutyReadsBackFromItsXml()
        {
            // The adapters hand the model over as DataContract XML; a trip in no duty yet is
            // written with a nil VehicleDuty.
            var serializer = new DataContractSerializer(typeof(List<VDATrip>));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new List<VDATrip> { new VDATrip { Name = "T1" } });
            // The stream is rewound so that ReadObject parses the XML just written.
            stream.Position = 0;

            VDATrip trip = ((List<VDATrip>)serializer.ReadObject(stream)).Single();

            Assert.Equal("T1", trip.Name);
            Assert.Null(trip.VehicleDuty);
        }
    }
}
