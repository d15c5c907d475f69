/*
 * Exports a GlWorld's network and schedule as fixed-layout text files in the current working
 * directory, and writes Parameters.dat separately from a parameters object. CreateFiles first
 * calls cleanFiles, which also deletes Parameters.dat, so CreateParametersFile has to run after
 * CreateFiles. CreateFiles writes Depots, Periods, Nodes and Trips directly, but builds Segments
 * and Paths in memory first so segment ids can be numbered across all paths. Columns are padded to
 * fixed widths by FormatStringToSpace or ended with tabs by FormatStringWithTabAfter, and writing
 * Trips.dat also removes some trips from the schedule.
 */
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.PlanningAlgorithmIntegration.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using Path = LanvoLor.Domain.Network.Path;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{

    public class BasicVehiclesAlgorithmDataFiles
    {
        /// <summary>
        /// Writes one space-separated line of fourteen values in a fixed order; the first six are
        /// divided by 60 before writing and the last eight are written unchanged.
        /// </summary>
        public static void CreateParametersFile(VehicleDutiesBasicAlgorithmParameters p)
        {
            
            using (StreamWriter streamWriter = new StreamWriter(@"Parameters.dat"))
            {
                streamWriter.WriteLine("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13}", p.MaxShiftDuration / 60,
                                                                                                    p.MinTerminusStopTime / 60, 
                                                                                                    p.MaxTerminusStopTime / 60,
                                                                                                    p.MinDepotStopTime / 60,
                                                                                                    p.MaxDepotStopTime / 60, 
                                                                                                    p.MaxDelayTime / 60,
                                                                                                    p.ShiftCost, 
                                                                                                    p.LineChangePenalty,
                                                                                                    p.EmptyTripPenalty, 
                                                                                                    p.TerminusStopTimePenalty,
                                                                                                    p.DepotStopTimePenalty, 
                                                                                                    p.DelayTimePenalty,
                                                                                                    p.DroppedTripPenalty,
                                                                                                    p.MaxSubPaths);
                streamWriter.Flush();
            }
        }
        /// <summary>
        /// Any exception from the existence check or the delete is caught and ignored, so a file
        /// that cannot be removed stays in place and the caller carries on.
        /// </summary>
        private static void deleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch(Exception e) { }
        }


        /// <summary>
        /// Deletes all sixteen exchange files: the inputs this class writes, Shifts.dat (not
        /// written here), and the solution, time and error files. This runs before new inputs are
        /// written.
        /// </summary>
        public static void cleanFiles() 
        {
            deleteFile("timeAlg_PT.dat");
            deleteFile("timeAlg_EN.dat");
            deleteFile("time_PT.dat");
            deleteFile("time_EN.dat");
            deleteFile("Solution.dat");
            deleteFile("SolMDP.dat");
            deleteFile("error_PT.dat");
            deleteFile("error_EN.dat");
            deleteFile("Depots.dat");
            deleteFile("Periods.dat");
            deleteFile("Nodes.dat");
            deleteFile("Trips.dat");
            deleteFile("Segments.dat");
            deleteFile("Paths.dat");
            deleteFile("Parameters.dat");
            deleteFile("Shifts.dat");
        }
        
        public static void CreateFiles(GlWorld world)
        {
            GlDocument document = world.GlDocument;
            LanvoLor.Domain.Network.Network network = document.Network;
            LanvoLor.Domain.Schedule.Schedule schedule = document.Schedule;

            cleanFiles();

            ICollection<Node> depots = new List<Node>();
            foreach (Node node in network.Nodes)
            {
                if(node.IsDepot)
                    depots.Add(node);
            }

            using (StreamWriter streamWriter = new StreamWriter(@"Depots.dat"))
            {
                int totalVehicles = 0;
                
                foreach (Node depot in depots)
                {
                    // A null or negative VehiclesCapacity fails the >= 0 test and counts as 9999,
                    // so capacities 5, null and -1 total 5 + 9999 + 9999 = 20003. The per-depot
                    // lines below apply the same rule, so the header total matches their sum.
                    totalVehicles += depot.VehiclesCapacity >= 0 ? depot.VehiclesCapacity ?? 0 : 9999;

                }
                streamWriter.WriteLine("{0} {1}", depots.Count, totalVehicles);
                foreach (Node d in depots)
                {
                    streamWriter.WriteLine("{0} {1}", d.Id, d.VehiclesCapacity >= 0 ? d.VehiclesCapacity ?? 0 : 9999);
                }

            }
     
            // The content is fixed and does not depend on the world: a count line of 1, then one
            // padded row holding 1, 0 and 1920.
            using (StreamWriter streamWriter = new StreamWriter(@"Periods.dat"))
            {
                streamWriter.WriteLine(" 1 ");
                streamWriter.Write(FormatStringToSpace(" 1",15));
                streamWriter.Write(FormatStringToSpace("0", 14));
                streamWriter.WriteLine("1920 ");
            }

            using (StreamWriter streamWriter = new StreamWriter(@"Nodes.dat"))
            {
                streamWriter.WriteLine(" {0} ", network.Nodes.Count);
                foreach (Node n in network.Nodes)
                {
                    // Each row holds the name padded or cut to 29 characters, the id to 13,
                    // MaxStopTime divided by 60 (or -1 when null) to 15, then 1 for a depot or 0.
                    // A null name throws in FormatStringToSpace.
                    streamWriter.WriteLine("{0}{1}{2}{3}",
                        FormatStringToSpace(n.Name,29),
                        FormatStringToSpace(n.Id.ToString(),13),
                        n.MaxStopTime == null ? FormatStringToSpace("-1",15) : FormatStringToSpace((n.MaxStopTime / 60).ToString(),15),
                        n.IsDepot ? "1" :"0");
                }
            }

            using (StreamWriter streamWriter = new StreamWriter(@"Trips.dat"))
            {
                
                // schedule.Trips is a fresh copy on every read, so trips can be removed from the
                // schedule while it is enumerated. This changes the schedule itself, not only the
                // exported data.
                foreach (var t in schedule.Trips)
                {
                    if (t.IsEmpty && t.IsGenerated && t.WorkBlocks.Count == 0)
                    {
                        schedule.RemoveTrip(t);
                    }
                }
                // Each trip is decremented at most once, for being empty or having work blocks,
                // which leaves the number of non-empty trips without work blocks. This is the same
                // test that fills correctOrderTrips. Example: 10 trips, 2 of them empty and 3
                // non-empty with work blocks, gives 5.
                int totalTrips = schedule.Trips.Count;
                foreach (var t in schedule.Trips)
                {
                    if ((t.IsEmpty && totalTrips > 0) ||(t.WorkBlocks.Count > 0))
                    {
                        totalTrips--;
                    }
                }
                streamWriter.WriteLine(FormatStringWithTabAfter(totalTrips.ToString(),11));
                List<Trip> correctOrderTrips = new List<Trip>();
                foreach (Trip t in schedule.OrderedTrips)
                {
                    if (!t.IsEmpty && t.WorkBlocks.Count == 0)
                    {
                        correctOrderTrips.Add(t);
                    }
                }
                correctOrderTrips.Sort((t1,t2)=>(t1.EndTimeInt - t2.EndTimeInt));
                correctOrderTrips.Sort((Trip t1, Trip t2) => (t1.StartTimeInt - t2.StartTimeInt));
                foreach (Trip t in correctOrderTrips)
                {
                    if (!t.IsEmpty)
                    {
                        // Eleven tab-terminated fields: trip, path, line, start node and end node
                        // ids, start and end times divided by 60, and four fixed -1 values.
                        // Orientation minus 1 follows with no tab.
                        streamWriter.WriteLine("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
                            FormatStringWithTabAfter(t.Id.ToString()),
                            FormatStringWithTabAfter(t.Path.Id.ToString()),
                            FormatStringWithTabAfter(t.Line.Id.ToString()),
                            FormatStringWithTabAfter(t.StartNode.Id.ToString()),
                            FormatStringWithTabAfter(t.EndNode.Id.ToString()),
                            FormatStringWithTabAfter((t.StartTimeInt / 60).ToString()),
                            FormatStringWithTabAfter((t.EndTimeInt / 60).ToString()),
                            FormatStringWithTabAfter("-1"),
                            FormatStringWithTabAfter("-1"),
                            FormatStringWithTabAfter("-1"),
                            FormatStringWithTabAfter("-1"),
                            (t.Orientation - 1));
                    }
                }
            }
            // Segment id counter shared by every path and never reset, so ids are unique across
            // the whole export.
            int i = 1;
            StringBuilder nodesLinks = new StringBuilder(); 
            StringBuilder pathLines = new StringBuilder(); 
            // Ordering by a bool puts paths with IsEmpty false first, so non-empty paths take the
            // low segment ids.
            List<Path> path = network.Paths.OrderBy(p => p.IsEmpty).ToList(); 
            int totalNodesInLink = 0;
            foreach (Path p in path)
            {
                StringBuilder pathString = new StringBuilder(" ");
                pathString.Append(FormatStringToSpace(p.Id.ToString(), 14));
                int numberLinkNodes = 0;
                StringBuilder nodesLink = new StringBuilder();
                if (p.IsEmpty)
                {
                    List<IElement> pathNodes = p.PathNodes.ToList();
                    int max = pathNodes.Count;
                    // For an empty path, every ordered pair of nodes (k<j) becomes a segment. Its
                    // distance is the running sum of the legs after node k up to node j. For example, 4 nodes
                    // give 6 segments.
                    for (int k = 0; k < max; k++)
                    {
                        PathNode pathNode1 = (PathNode)pathNodes[k];
                        int duration = 0;
                        for (int j = k + 1; j < max; j++)
                        {
                            StringBuilder segment = new StringBuilder(" ");
                            PathNode pathNode2 = (PathNode)pathNodes[j];
                            if (pathNode2.Distance != null)
                                duration += pathNode2.Distance.Value;
                            segment.Append(FormatStringToSpace(i++.ToString(), 14));
                            segment.Append(FormatStringToSpace(pathNode1.Node.Id.ToString(), 14));
                            segment.Append(FormatStringToSpace(pathNode2.Node.Id.ToString(), 14));
                            // A zero running distance is written as 1. The last column is only
                            // pathNode2's own Duration divided by 60, with null taken as 0.
                            // Example: nodes A, B, C, D with Distance 3, null and 5 after A give
                            // A-B 3, A-C 3, A-D 8, B-C 1, B-D 5 and C-D 5.
                            segment.Append(FormatStringToSpace(duration == 0 ? "1" : duration.ToString(), 14));
                            segment.Append(FormatStringToSpace("1", 14));
                            segment.Append(FormatStringToSpace("1", 14));
                            segment.Append(FormatStringToSpace(((pathNode2.Duration ?? 0) / 60).ToString(),14));
                            nodesLinks.AppendLine(segment.ToString());
                            totalNodesInLink++;
                            // i has already been incremented, so i-1 is the id of the row just
                            // built.
                            nodesLink.Append(FormatStringToSpace((i-1).ToString(),14));
                            numberLinkNodes++;
                        }
                    }
                    pathString.Append(FormatStringToSpace(numberLinkNodes.ToString(), 14));
                    pathString.Append(nodesLink.ToString());
                    pathLines.AppendLine(pathString.ToString());
                }
                else
                {
                    // A non-empty path with n nodes reserves n-1 consecutive ids but writes no
                    // segment rows. Example: non-empty paths with 3 and 4 nodes take ids 1-2 and
                    // 3-5, so the first empty path's segments start at 6.
                    List<IElement> pathNodes = p.PathNodes.ToList();
                    int max = pathNodes.Count;
                    pathString.Append(FormatStringToSpace((max - 1).ToString(), 14));
                    for (int k = 0; k < max-1; k++)
                    {
                        nodesLink.Append(FormatStringToSpace(i++.ToString(), 14));
                    }
                    pathString.Append(nodesLink.ToString());
                    pathLines.AppendLine(pathString.ToString());
                }
            }
            using (StreamWriter streamWriter = new StreamWriter(@"Segments.dat"))
            {
                // The header counts only the segment rows from empty paths, while Paths.dat also
                // lists the ids reserved by non-empty paths.
                streamWriter.WriteLine(" {0} ",totalNodesInLink);
                streamWriter.WriteLine(nodesLinks.ToString());
            }
            using (StreamWriter streamWriter = new StreamWriter(@"Paths.dat"))
            {
                streamWriter.WriteLine(" {0} ", network.Paths.Count);
                streamWriter.WriteLine(pathLines.ToString());
            }
        }

        /// <summary>
        /// Left-aligns text in a column of numberSpaces characters. "42" at width 14 becomes "42"
        /// plus 12 spaces, and longer text is cut to its first numberSpaces characters.
        /// </summary>
        private static string FormatStringToSpace(string text, int numberSpaces)
        {
            if (text.Length > numberSpaces)
                return text.Substring(0, numberSpaces);
            int totalSpaces = numberSpaces - text.Length;
            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < totalSpaces; i++)
            {
                sb.Append(" ");
            }
            return sb.ToString();
        }
        private static string FormatStringWithTabAfter(string text)
        {
            return string.Format("{0}\t",text);
        }

        /// <summary>
        /// Counts each four characters as one tab stop and appends numberTabs minus Length/4 tabs.
        /// With 11, "250" gets 11 tabs, a 9-character text gets 9, and text of 44 or more
        /// characters gets none.
        /// </summary>
        private static string FormatStringWithTabAfter(string text, int numberTabs)
        {
            int total = text.Length / 4;
            for (int i = 0; i < numberTabs-total; i++)
            {
                text = string.Format("{0}\t", text);
            }
            return text;
        }
    }
}
