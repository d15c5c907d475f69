/*
 * Exports the network and schedule as fixed-width and tab-separated text files in the process's
 * working directory, overwriting any files with the same names. CreateFiles first writes two files
 * with constant content, then one line per network node and one line per schedule trip. It then
 * splits each path into segments between consecutive nodes. Segment text and path text are built
 * together in one pass over the paths because both rely on the same running segment counter, so
 * the segment ids listed in Paths.dat match those in Segments.dat.
 */
using System;
using System.IO;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using System.Text;
using System.Linq;

namespace LanvoLor.BusinessLogic
{
    public class BasicVehiclesAlgorithmDataFiles
    {
        public static void CreateFiles(GlWorld world)
        {
            GlDocument glDocument = world.GlDocument;
            Network network = glDocument.Network;
            Schedule schedule = glDocument.Schedule;

            using (var writer = new StreamWriter("Periods.dat"))
            {
                writer.WriteLine(" 1 ");
                writer.Write(FormatStringToSpace(" 1", 15));
                writer.Write(FormatStringToSpace("0", 14));
                writer.WriteLine("1920 ");
            }

            using (var writer = new StreamWriter("Parameters.dat"))
            {
                writer.WriteLine(" 1440          0             45            0             1440          0             10000         10            20            1             3             1             5000 ");
            }

            using (var writer = new StreamWriter("Nodes.dat"))
            {
                // The header gives the node count. Each node line pads the name to 29 characters,
                // the id to 13 and a -1 column to 15, cutting off longer values, and ends with 1
                // for a depot and 0 otherwise.
                writer.WriteLine(" {0} ", network.Nodes.Count);
                foreach (Node node in network.Nodes)
                {
                    writer.WriteLine("{0}{1}{2}{3}", 
                        FormatStringToSpace(node.Name, 29),
                        FormatStringToSpace(node.Id.ToString(), 13),
                        FormatStringToSpace("-1", 15),
                        node.IsDepot ? "1" : "0"
                    );
                }
            }

            using (var writer = new StreamWriter("Trips.dat"))
            {
                writer.WriteLine(FormatStringWithTabAfter(schedule.Trips.Count.ToString(), 11));
                foreach (var trip in schedule.Trips)
                {
                    // Times are divided by 60 using integer division, so 3690 becomes 61. The four
                    // -1 columns are constant, and the final orientation value is shifted down by
                    // one.
                    writer.WriteLine("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
                        FormatStringWithTabAfter(trip.Id.ToString()),
                        FormatStringWithTabAfter(trip.Path.Id.ToString()),
                        FormatStringWithTabAfter(trip.Line.Id.ToString()),
                        FormatStringWithTabAfter(trip.StartNode.Id.ToString()),
                        FormatStringWithTabAfter(trip.EndNode.Id.ToString()),
                        FormatStringWithTabAfter((trip.StartTimeInt/60).ToString()),
                        FormatStringWithTabAfter((trip.EndTimeInt/60).ToString()),
                        FormatStringWithTabAfter("-1"),
                        FormatStringWithTabAfter("-1"),
                        FormatStringWithTabAfter("-1"),
                        FormatStringWithTabAfter("-1"),
                        trip.Orientation - 1);
                }
            }

            // This counter is shared by all paths, so segment ids are unique and run from 1. After
            // the loop, pathNodeId - 1 is the total number of segments.
            int pathNodeId = 1;
            StringBuilder pathNodes = new StringBuilder();
            StringBuilder paths = new StringBuilder();

            foreach (var path in network.Paths)
            {
                var pathText = new StringBuilder(" ");
                pathText.Append(FormatStringToSpace(path.Id.ToString(), 14));

                int count = 0;
                var pathNodesTxt = new StringBuilder();
                var pathNodesList = path.PathNodes.ToList();
                int pathNodesCount = pathNodesList.Count;
                // A path with n nodes yields n - 1 segments, each running from node i to node i +
                // 1. A path with zero or one node yields no segments and is written with a count
                // of 0.
                for (int i = 0; i < pathNodesCount - 1; i++)
                {
                    var pathNode = (PathNode)pathNodesList[i];
                    int distance = 0;
                    var nextPathNode = (PathNode)pathNodesList[i + 1];
                    // A segment's distance and duration come from the node where it ends. A
                    // missing or zero distance is written as 1.
                    if (nextPathNode.Distance.HasValue)
                        distance += nextPathNode.Distance.Value;

                    var pathNodeText = new StringBuilder(" ");
                    pathNodeText.Append(FormatStringToSpace((pathNodeId++).ToString(), 14));

                    pathNodeText.Append(FormatStringToSpace(pathNode.Node.Id.ToString(), 14));
                    pathNodeText.Append(FormatStringToSpace(nextPathNode.Node.Id.ToString(), 14));
                    pathNodeText.Append(FormatStringToSpace(distance == 0 ? "1" : distance.ToString(), 14));
                    pathNodeText.Append(FormatStringToSpace("1", 14));
                    pathNodeText.Append(FormatStringToSpace("1", 14));
                    // Duration.Value throws InvalidOperationException when the next node has no
                    // duration, which stops the export before Segments.dat and Paths.dat are
                    // written. The value is divided by 60 with truncation.
                    pathNodeText.Append(FormatStringToSpace(((nextPathNode.Duration).Value / 60).ToString(), 14));
                    
                    pathNodes.AppendLine(pathNodeText.ToString());
                    
                    // pathNodeId has already been incremented, so subtracting one gives the id of
                    // the segment just written. That id is added to this path's segment list.
                    pathNodesTxt.Append(FormatStringToSpace((pathNodeId-1).ToString(), 14));
                    count++;
                }
                pathText.Append(FormatStringToSpace(count.ToString(), 14));
                pathText.Append(pathNodesTxt.ToString());

                paths.AppendLine(pathText.ToString());
            }

            using (var writer = new StreamWriter("Segments.dat"))
            {
                writer.WriteLine(" {0} ", pathNodeId - 1);
                writer.WriteLine(pathNodes.ToString());
            }

            using (var writer = new StreamWriter("Paths.dat"))
            {
                writer.WriteLine(" {0} ", network.Paths.Count);
                writer.WriteLine(paths.ToString());
            }
        }

        /// <summary>
        /// Returns exactly numberSpaces characters. Longer text is cut and shorter text is padded
        /// on the right, so ("12", 5) gives "12   " and ("abcdefg", 3) gives "abc".
        /// </summary>
        private static string FormatStringToSpace(string text, int numberSpaces)
        {
            if (text.Length > numberSpaces)
                return text.Substring(0, numberSpaces);

            int spacesCount = numberSpaces - text.Length;
            var textBuild = new StringBuilder(text);
            for (int i = 0; i < spacesCount; i++)
            {
                textBuild.Append(" ");
            }
            return textBuild.ToString();
        }

        private static string FormatStringWithTabAfter(string text)
        {
            return string.Format("{0}\t", text);
        }

        private static string FormatStringWithTabAfter(string text, int numberTabs)
        {
            // Counts every four characters as one tab stop and appends tabs for the remaining
            // stops up to numberTabs. For example, "250" with 11 gives 3/4 = 0, so 11 tabs are
            // added. Text of 4 × numberTabs characters or more gets no tabs.
            int textNumberTabs = text.Length / 4;
            for (int i = 0; i < (numberTabs - textNumberTabs); i++)
            {
                text = string.Format("{0}\t", text);                
            }
            return text;
        }
    }
}
