/*
 * Imports delimited text files into a GlDocument's network, schedule and config. Each public
 * Import method opens the file with the given encoding, or Encoding.Default when none is given,
 * and splits every line on one separator character. It looks up or creates nodes by name through
 * CreateNode, then builds nodes, two-node empty paths, parameters, or paths with their trips. The
 * trip imports read the file as blocks separated by bracketed header lines, with one node per row
 * and one trip per time column in "hh:mm". Any exception is caught and returned instead of thrown,
 * so callers treat a null result as success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using System.IO;
using Dradetro.WPF.UI.Converters;
using LanvoLor.Domain.Config;
using Path = LanvoLor.Domain.Network.Path;

namespace LanvoLor.Import
{
    /// <summary>
    /// Holds only static methods and no state; every call works only on the GlDocument passed to
    /// it.
    /// </summary>
    public class FromCsv
    {
                    
        #region Empty Path
        
        /// <summary>
        /// Reads a matrix of empty (deadhead) travel times. The first line names the end nodes, and
        /// each later row starts with a start node followed by one time per end node. Returns the
        /// caught exception, or null on success.
        /// </summary>
        public static Exception ImportEmptyPaths(string filePath, char separator, Encoding encoding, GlDocument glDocument)
        {
            // Each data row is stored here in the same order its node is added to lineNodes. The
            // overload used below never returns null, so both lists stay the same length and index
            // i refers to the same row in each.
            List<String[]> parsedData = new List<String[]>();

            // Empty header cells are skipped, so a blank corner cell before the first end-node
            // name puts header column j at index j-1.
            List<Node> columnNodes = new List<Node>();
            List<Node> lineNodes = new List<Node>();

            // A null encoding falls back to Encoding.Default. The same rule is repeated in every
            // import method.
            if(encoding == null) {
                encoding = Encoding.Default;
            }

            try
            {
                // A missing or locked file throws inside the try block and comes back as the
                // return value.
                using (StreamReader sr = new StreamReader(filePath, encoding))
                {
                    // The first line is the header. When the file is empty nothing is created, but
                    // ConfirmChanges is still called.
                    String line = sr.ReadLine();
                    if (line != null)
                    {
                        String[] columns = line.Split(separator);
                        foreach (var column in columns)
                        {
                            if (!String.IsNullOrEmpty(column))
                            {
                                // Matches an existing node by trimmed, case-insensitive name, or
                                // creates a new one.
                                Node node = CreateNode(glDocument, column);
                                if(node != null) {
                                    columnNodes.Add(node);
                                }
                            }
                            
                        }

                        // Every line after the header is a data row. Split always returns at least
                        // one field, so parsedLine[0] exists even on a blank line.
                        while ((line = sr.ReadLine()) != null)
                        {
                            String[] parsedLine = line.Split(separator);

                            parsedData.Add(parsedLine);
                            // Create the node described in the first column
                            Node node = CreateNode(glDocument, parsedLine[0]);

                            if(node != null) {
                                lineNodes.Add(node);
                            }
                        }
                    }

                    // The loop runs once per data row, pairing row node i as start with the node of
                    // column header j-1 as end.
                    int numLinesNodes = lineNodes.Count;
                    for (int i = 0; i < numLinesNodes; i++)
                    {
                        // Column 0 holds the start node name, so the times begin at index 1.
                        String[] startAndEndTimes = parsedData[i];
                        for (int j = 1; j < startAndEndTimes.Length; j++)
                        {
                            String time = startAndEndTimes[j];
                            // Only cells that contain ":" count as times. For example "0:25"
                            // creates a path, while "", "-" or "25" are skipped.
                            if (!String.IsNullOrEmpty(time) && time.Contains(":"))
                            {
                                // If a data row has more fields than the header has node names,
                                // columnNodes[j-1] is out of range. The exception this throws is
                                // returned.
                                CreateEmptyPath(glDocument, lineNodes[i], columnNodes[j-1], time);
                            }
                        }
                    }
                }

                // Commits everything created above. An exception thrown before this point returns
                // before the changes are confirmed here.
                glDocument.World.ConfirmChanges();
            }
            catch (System.Exception exc)
            {
                // The exception is returned, not rethrown, so the caller must check the result for
                // null.
                return exc;
            }

            return null;
        }

        #endregion

        #region Nodes

        /// <summary>
        /// Reads one node per line as name, latitude and longitude. With overwrite false, a row
        /// whose name already exists is skipped and its node is left unchanged. With overwrite
        /// true, the existing node's coordinates are updated.
        /// </summary>
        public static Exception ImportNodes(string filePath, char separator, Encoding encoding, GlDocument glDocument, bool overwrite)
        {
            List<Node> importedNodes = new List<Node>();

            if(encoding == null) {
                encoding = Encoding.Default;
            }

            try
            {
                // A row with fewer than three fields throws IndexOutOfRangeException at
                // parsedLine[1] or parsedLine[2]. The loop stops there and the exception is
                // returned.
                using (StreamReader sr = new StreamReader(filePath, encoding))
                {
                   
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        String[] parsedLine = line.Split(separator);

                        // Create the node described in the row; an existing node is only changed
                        // when overwrite is set.
                        Node node = CreateNode(glDocument, parsedLine[0], overwrite);
                        if (node != null)
                        {
                            importedNodes.Add(node);

                            decimal latitude;
                            decimal longitude;
                            // decimal.TryParse uses the current culture, so the decimal separator
                            // in the file must match it. A value that cannot be parsed leaves the
                            // node's current latitude or longitude untouched.
                            if (decimal.TryParse(parsedLine[1], out latitude))
                            {
                                node.Latitude = latitude;
                            }
                            if (decimal.TryParse(parsedLine[2], out longitude))
                            {
                                node.Longitude = longitude;
                            }
                        }
                    }
                }

                glDocument.World.ConfirmChanges();
            }
            catch (System.Exception exc)
            {
                return exc;
            }

            return null;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Creates one config parameter per line from 17 positional fields. An empty numeric or
        /// boolean field is allowed, but a non-empty value that fails to parse throws a bare
        /// Exception, and that exception is returned.
        /// </summary>
        public static Exception ImportDynamicParameters(string filePath, char separator, Encoding encoding, GlDocument glDocument, bool overwrite)
        {
            List<String[]> parsedData = new List<String[]>();

            List<Node> columnNodes = new List<Node>();
            List<Node> lineNodes = new List<Node>();

            if(encoding == null) {
                encoding = Encoding.Default;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath, encoding))
                {
                    String line = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        // The parameter is created before its fields are checked, so a row that
                        // fails further on has already produced a parameter.
                        Parameter param = glDocument.Config.CreateParameter();
                        String[] parsedLine = line.Split(separator);
                        param.Name                 = parsedLine[0];
                        param.Title                = parsedLine[1];
                        param.Description          = parsedLine[2];

                        int useType;
                        // TryParse sets its output to 0 when it fails, so an empty field gives 0.
                        // The "!= 0" test then leaves the property at whatever CreateParameter
                        // set. A literal "0" in the file is treated the same way.
                        if (!int.TryParse(parsedLine[3], out useType) && parsedLine[3] != "") { throw new System.Exception(); }
                        if (useType != 0) {param.UseType               = useType;}
                        
                        int dimension;
                        if (!int.TryParse(parsedLine[4], out dimension) && parsedLine[4] != "") { throw new System.Exception(); }
                        if (dimension != 0) {param.Dimension          = dimension;}

                        int dimensionParameter;
                        if (!int.TryParse(parsedLine[5], out dimensionParameter) && parsedLine[5] != "") { throw new System.Exception(); }
                        // The integer in this field becomes a new Parameter object, not a lookup
                        // of an existing one.
                        if (dimensionParameter != 0) { param.DimensionParameter = new Parameter(dimensionParameter);}
                        
                        double min;
                        double max;
                        double defaultValue;
                        // double.TryParse depends on the current culture, the same as the
                        // coordinate parsing in ImportNodes. A min, max or default of exactly 0 is
                        // not assigned, as with the integer fields.
                        if (!double.TryParse(parsedLine[6], out min) && parsedLine[6] != "") { throw new System.Exception(); }
                        if (!double.TryParse(parsedLine[7], out max) && parsedLine[7] != "") { throw new System.Exception(); }
                        if (!double.TryParse(parsedLine[8], out defaultValue) && parsedLine[8] != "") { throw new System.Exception(); }
                        if (min != 0) { param.Min = min; }
                        if (max != 0) { param.Max = max; }
                        if (defaultValue != 0) { param.DefaultValue = defaultValue; }
                        
                        // Copied verbatim, with no trimming or validation.
                        param.Procedure            = parsedLine[9];

                        int scope;
                        if (!int.TryParse(parsedLine[10], out scope) && parsedLine[10] != "") { throw new System.Exception(); }
                        if (scope != 0) { param.Scope              = scope;}

                        bool isTime;
                        bool isCompulsory;
                        bool isSystem;
                        bool isCopy;
                        // bool.TryParse accepts only "true" or "false", ignoring case and
                        // surrounding spaces. A value such as "1" or "yes" is non-empty and fails,
                        // so it throws.
                        if (!bool.TryParse(parsedLine[11], out isTime) && parsedLine[11] != "") { throw new System.Exception(); }
                        if (!bool.TryParse(parsedLine[12], out isCompulsory) && parsedLine[12] != "") { throw new System.Exception(); }
                        if (!bool.TryParse(parsedLine[13], out isSystem) && parsedLine[13] != "") { throw new System.Exception(); }
                        if (!bool.TryParse(parsedLine[14], out isCopy) && parsedLine[14] != "") { throw new System.Exception(); }
                        // Unlike the numeric fields, the flags are always assigned, so an empty
                        // field sets false.
                        param.IsTime               = isTime;
                        param.IsBaseParameter      = isSystem;
                        param.IsCopy               = isCopy;

                        // A row with fewer than 17 fields throws IndexOutOfRangeException at the
                        // first missing index.
                        param.Message              = parsedLine[15];
                        param.Notes                = parsedLine[16];
                    }
                }
            }
            catch (System.Exception exc)
            {
                return exc;
            }

            return null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds a two-node path marked IsEmpty from startNode to endNode. The end node's duration
        /// comes from the "hh:mm" cell. Nothing is added when FindPath already returns a path for
        /// this node list.
        /// </summary>
        private static void CreateEmptyPath(GlDocument glDocument, Node startNode, Node endNode, String time)
        {
            // Check if the path already exists
            List<Node> nodes = new List<Node>(); 
                nodes.Add(startNode); 
                nodes.Add(endNode);

            // FindPath receives the ordered pair [start, end], so the reverse direction counts as
            // a different path here.
            Path foundPath = glDocument.Network.FindPath(nodes);

            if (foundPath == null)
            {
                IntTimeConverter intTimeConverter = new IntTimeConverter();
                // The result is nullable and is passed on unchecked as the end node's duration.
                int? timeDuration = intTimeConverter.ConvertTimeToInt(time, "hh:mm");

                Path path = glDocument.Network.CreatePath();
                path.IsEmpty = true;

                // The first path node carries 0 duration. Later path nodes carry the travel time
                // from the node before them.
                path.CreatePathNode(startNode, 0, 0);
                path.CreatePathNode(endNode, timeDuration, null);
            }
        }
        private static void CreateNode(GlDocument glDocument, Node node)
        {
            glDocument.Network.CreateNode((decimal)node.Latitude, (decimal)node.Longitude);
        }
        #endregion

        #region Line Trip

        /// <summary>
        /// Imports trip blocks into one given line. Each block is a grid with node names in the
        /// first column and one trip per later column. A line containing "[" or a blank line ends
        /// the current block, and "[Y]" marks the following block as empty. Non-empty blocks add
        /// their path to the line with Go orientation.
        /// </summary>
        public static Exception ImportTripsToLine(string filePath, char separator, Encoding encoding, bool isNodeInColumn, Line line, GlDocument glDocument)
        {
            // parsedDataSeparatedByPath and nodesSeparatedByPath are filled together, so index i
            // in both describes the same block.
            List<List<String[]>> parsedDataSeparatedByPath = new List<List<String[]>>();
            List<String[]> parsedData = new List<String[]>();
            List<List<Node>> nodesSeparatedByPath = new List<List<Node>>();
            List<Node> nodes = new List<Node>();
            // Holds block indexes, not file line numbers.
            List<int> emptyPathLines = new List<int>();

            // Since there is no order of the information, lets create some control structures
            int rowPathNumber = 0;

            if (encoding == null)
            {
                encoding = Encoding.Default;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath, encoding))
                {
                    // File Organization

                    // Parsed Data 
                    // 8:00  8:08  8:30
                    // 8:03  8:11  8:33

                    // Nodes
                    //  A     B      C

                    String fileLine;
                    while ((fileLine = sr.ReadLine()) != null)
                    {
                        // The index the block after this line gets: the block still being read,
                        // if any, is stored first.
                        rowPathNumber = parsedDataSeparatedByPath.Count + ((parsedData.Count > 0 && nodes.Count > 0) ? 1 : 0);

                        // A "[Y]" marker begins an empty (deadhead) block and is recorded under the
                        // index of the block that follows.
                        if (fileLine.Contains("[Y]"))
                        {
                            // Example: a file that starts with "[Y]" gets rowPathNumber 0 at that
                            // point, so the first block is marked empty.
                            emptyPathLines.Add(rowPathNumber);

                            // Save the parsed data from the previous line
                            if (parsedData.Count > 0 && nodes.Count > 0)
                            {
                                parsedDataSeparatedByPath.Add(parsedData);
                                parsedData = new List<string[]>();

                                nodesSeparatedByPath.Add(nodes);
                                nodes = new List<Node>();
                            }
                        }
                        else if (fileLine.Contains("[") || fileLine == String.Empty)
                        {
                            // Save the parsed data from the previous line
                            if (parsedData.Count > 0 && nodes.Count > 0)
                            {
                                parsedDataSeparatedByPath.Add(parsedData);
                                parsedData = new List<string[]>();

                                nodesSeparatedByPath.Add(nodes);
                                nodes = new List<Node>();
                            }
                        }
                        else
                        {
                            String[] parsedLine = fileLine.Split(separator);
                            parsedData.Add(parsedLine);

                            // The two-argument overload always returns a node, so nodes and
                            // parsedData grow together.
                            Node node = CreateNode(glDocument, parsedLine[0]);

                            if (node != null)
                            {
                                nodes.Add(node);
                            }
                        }
                    }
                }

                // Save the parsed data from the previous line
                if (parsedData.Count > 0 && nodes.Count > 0)
                {
                    parsedDataSeparatedByPath.Add(parsedData);
                    nodesSeparatedByPath.Add(nodes);
                }

                // Lets work now with the structures created
                for (int i = 0; i < parsedDataSeparatedByPath.Count; i++)
                {
                    List<String[]> pathData = parsedDataSeparatedByPath[i];
                    List<Node> pathNodes = nodesSeparatedByPath[i];

                    // Empty path is for connection between lines that the user might add
                    if (pathData.Count > 0 && pathNodes.Count > 0)
                    {
                        // The markers are recorded under the index of the block they precede.
                        Boolean isEmpty = emptyPathLines.Contains(i);

                        // We determine how many columns represents a trip and how many trips we have
                        // In some cases we might have a trip for  in one column while the trips in others columns are down, so we need to check the whole data for the possibility of two or more trips
                        Int32 numberOfParsedRows = pathData.Count;
                        // The column count is taken from the block's first row. A later row with
                        // fewer fields throws IndexOutOfRangeException at pathData[k][j], and that
                        // exception is returned.
                        Int32 numberOfColumns = pathData[0].Count();

                        // Reuses a path already in the network for the same node sequence. Only
                        // when none exists are durations derived from the time grid.
                        Path path = CreatePathByColumn(glDocument, pathNodes, pathData, numberOfColumns, isEmpty);

                        // Create the path in the line
                        if (!isEmpty)
                            line.CreateLinePath(path, (Int32)PathOrientation.Go);

                        // Each time column can produce one trip, and all trips in the block share
                        // the same path.
                        for (int j = 1; j < numberOfColumns; j++)
                        {
                            //  SKIP the first column because it represents the Node
                            // Lets check each row (path Node)
                            Boolean createTrip = false;
                            for (int k = 0; k < numberOfParsedRows; k++)
                            {
                                String timeData = pathData[k][j];
                                // A column with no times at all creates no trip. This covers the
                                // empty last field that a trailing separator produces, as in
                                // "A;8:00;".
                                if (timeData != String.Empty) { createTrip = true; }
                            }

                            if (createTrip)
                            {
                                Trip trip = glDocument.Schedule.CreateTrip();
                                trip.IsEmpty = isEmpty;
                                trip.Line = line;
                                trip.Path = path;
                                for (int k = 0; k < numberOfParsedRows; k++)
                                {
                                    IntTimeConverter intTimeConverter = new IntTimeConverter();

                                    String timeData = pathData[k][j];
                                    // A blank cell still adds a passing time for that node, with
                                    // no time and the flag false, so every trip lists each node of
                                    // its path in order.
                                    if (timeData == String.Empty)
                                    {
                                        Node n1 = pathNodes[k];
                                        trip.CreatePassingTime(n1, null, false, n1.IsReliefPoint);
                                    }
                                    else
                                    {
                                        // A filled cell becomes the converted time, with the flag
                                        // true. Both branches pass on the node's IsReliefPoint
                                        // value.
                                        int? timeInt = intTimeConverter.ConvertTimeToInt(timeData, "hh:mm");
                                        Node n2 = pathNodes[k];
                                        trip.CreatePassingTime(n2, timeInt, true, n2.IsReliefPoint);
                                    }
                                }
                            }
                        }
                    }

                }

                // Commits all nodes, paths, line paths and trips from this import in one call.
                glDocument.World.ConfirmChanges();
            }
            catch (System.Exception exc)
            {
                return exc;
            }

            return null;
        }
        
        #endregion

        #region Schedule Trip

        /// <summary>
        /// Imports trip blocks into the schedule, where each block's header chooses its line and
        /// orientation. The tag "[G]", "[R]" or "[C]" sets the orientation and "[Y]" marks the
        /// block as empty. For other headers, the text between the first "[" and the first "]" is
        /// taken as the line name. Blank lines do not end a block here.
        /// </summary>
        public static Exception ImportTripsToSchedule(string filePath, char separator, Encoding encoding, bool isNodeInColumn, GlDocument glDocument)
        {
            List<List<String[]>> parsedDataSeparatedByPath = new List<List<String[]>>();
            List<String[]> parsedData = new List<String[]>();
            List<List<Node>> nodesSeparatedByPath = new List<List<Node>>();
            List<Node> nodes = new List<Node>();
            // These four lists and lineDictionary are keyed by block index, which is rowPathNumber
            // at the moment the header is read.
            List<int> emptyPathLines = new List<int>();
            List<int> goingPathLines = new List<int>();
            List<int> returnPathLines = new List<int>();
            List<int> circularPathLines = new List<int>();

            // Maps a block index to the line found or created for it. Blocks under a "[Y]" header
            // get no entry.
            Dictionary<int, Line> lineDictionary = new Dictionary<int, Line>();

            // Since there is no order of the information, lets create some control structures
            int rowPathNumber = 0;

            if(encoding == null) {
                encoding = Encoding.Default;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath, encoding))
                { 
                    String fileLine = null;

                    while ((fileLine = sr.ReadLine()) != null)
                    {
                        // The index the block after this line gets: the block still being read,
                        // if any, is stored first.
                        rowPathNumber = parsedDataSeparatedByPath.Count + ((parsedData.Count > 0 && nodes.Count > 0) ? 1 : 0);

                        // A header with no rows after it labels no block: the next header replaces
                        // its tags and its line name.
                        if (fileLine.Contains("["))
                        {
                            // Clearing all the tags for this index first means that, of several
                            // headers in a row, only the last one applies.
                            emptyPathLines.Remove(rowPathNumber);
                            goingPathLines.Remove(rowPathNumber);
                            returnPathLines.Remove(rowPathNumber);
                            circularPathLines.Remove(rowPathNumber);
                            lineDictionary.Remove(rowPathNumber);
                        }

                        // The orientation tags are checked in the order G, R, C, so a header
                        // containing several of them keeps only the first match.
                        if (fileLine.Contains("[G]"))
                        {
                            goingPathLines.Add(rowPathNumber);
                        }
                        else if (fileLine.Contains("[R]"))
                        {
                            returnPathLines.Add(rowPathNumber);
                        }
                        else if (fileLine.Contains("[C]"))
                        {
                            circularPathLines.Add(rowPathNumber);
                        }

                        // A header containing "[Y]" never reaches the name branch below, so its
                        // block has no line.
                        if (fileLine.Contains("[Y]"))
                        {
                            emptyPathLines.Add(rowPathNumber);

                            // Save the parsed data from the previous line
                            if (parsedData.Count > 0 && nodes.Count > 0)
                            {
                                parsedDataSeparatedByPath.Add(parsedData);
                                parsedData = new List<string[]>();

                                nodesSeparatedByPath.Add(nodes);
                                nodes = new List<Node>();
                            }
                        }
                        else if (fileLine.Contains("["))
                        {
                            // This is the line in the schedule
                            var start = fileLine.IndexOf("[") + 1;
                            // The name lies between the first "[" and the first "]". Example:
                            // "Line [L1]" gives start 6, end 8, name "L1".
                            var end = fileLine.IndexOf("]");
                            // If the header has no "]", or the first "]" comes before the first
                            // "[", the length is negative. Substring then throws, and the
                            // exception is returned.
                            string name = fileLine.Substring(start, end - start);

                            // Dictionary.Add throws on a duplicate key. The key is the index of the
                            // block that follows, and an earlier header's name for that block was
                            // removed above, so the keys stay unique.
                            lineDictionary.Add(rowPathNumber, CreateLineByName(glDocument, name));
                            // Save the parsed data from the previous line
                            if (parsedData.Count > 0 && nodes.Count > 0)
                            {
                                parsedDataSeparatedByPath.Add(parsedData);
                                parsedData = new List<string[]>();

                                nodesSeparatedByPath.Add(nodes);
                                nodes = new List<Node>();
                            }
                        }
                        else if (fileLine != String.Empty)
                        {
                            String[] parsedLine = fileLine.Split(separator);
                            parsedData.Add(parsedLine);

                            // Create the node described in the first column
                            Node node = CreateNode(glDocument, parsedLine[0]);

                            if (node != null)
                            {
                                nodes.Add(node);
                            }
                        }
                    }
                }

                // Save the parse data from the previous line
                if (parsedData.Count > 0 && nodes.Count > 0)
                {
                    parsedDataSeparatedByPath.Add(parsedData);
                    nodesSeparatedByPath.Add(nodes);
                }

                // Lets work now with the structures created
                for (int i = 0; i < parsedDataSeparatedByPath.Count; i++)
                {
                    List<String[]> pathData = parsedDataSeparatedByPath[i];
                    List<Node> pathNodes = nodesSeparatedByPath[i];

                    // Empty path is for connection between lines that the user might add
                    if (pathData.Count > 0 && pathNodes.Count > 0)
                    {
                        // The tags are recorded under the index of the block they precede.
                        Boolean isEmpty = emptyPathLines.Contains(i);
                        // A block with no orientation tag keeps 0, and that 0 is passed to
                        // CreateLinePath and to the trips.
                        Int32 orientation = 0;
                        if (goingPathLines.Contains(i))              { orientation = (Int32)PathOrientation.Go; }
                        else if (returnPathLines.Contains(i))        { orientation = (Int32)PathOrientation.Return; }
                        else if (circularPathLines.Contains(i))      { orientation = (Int32)PathOrientation.Round; }
                        
                        // We determine how many columns represents a trip and how many trips we have
                        // In some cases we might have a trip for  in one column while the trips in others columns are down, so we need to check the whole data for the possibility of two or more trips
                        Int32 numberOfParsedRows = pathData.Count;
                        // Column count comes from the block's first row. A shorter later row
                        // throws when it is indexed.
                        Int32 numberOfColumns = pathData[0].Count();

                        Path path = CreatePathByColumn(glDocument, pathNodes, pathData, numberOfColumns, isEmpty);
                        if (!isEmpty)
                            lineDictionary[i].CreateLinePath(path, orientation);

                        for (int j = 1; j < numberOfColumns; j++)
                        {
                            //  SKIP the first column because it represents the Node
                            // Lets check each row (path Node)
                            Boolean createTrip = false;
                            for (int k = 0; k < numberOfParsedRows; k++)
                            {
                                String timeData = pathData[k][j];
                                if (timeData != String.Empty) { createTrip = true; }
                            }

                            if (createTrip)
                            {
                                Trip trip = glDocument.Schedule.CreateTrip();
                                trip.IsEmpty = isEmpty;
                                // Empty blocks have no dictionary entry, so their trips get a null
                                // Line.
                                trip.Line = lineDictionary.ContainsKey(i) ? lineDictionary[i] : null;
                                trip.Path = path;
                                // The trips copy the block's orientation, so they match the line
                                // path created above.
                                trip.Orientation = orientation;

                                for (int k = 0; k < numberOfParsedRows; k++)
                                {
                                    IntTimeConverter intTimeConverter = new IntTimeConverter();

                                    String timeData = pathData[k][j];
                                    if (timeData == String.Empty)
                                    {
                                        Node n1 = pathNodes[k];
                                        // A blank cell still adds the node with no time, so the
                                        // trip keeps the full node sequence of its path.
                                        trip.CreatePassingTime(n1, null, false, n1.IsReliefPoint);
                                    }
                                    else
                                    {
                                        int? timeInt = intTimeConverter.ConvertTimeToInt(timeData, "hh:mm");
                                        Node n2 = pathNodes[k];
                                        trip.CreatePassingTime(n2, timeInt, true, n2.IsReliefPoint);
                                    }
                                }
                            }
                        }
                    }

                }

                glDocument.World.ConfirmChanges();
            }
            catch (System.Exception exc)
            {
                return exc;
            }

            return null;
        }

        /// <summary>
        /// Returns the existing path for this node sequence, or builds one whose node durations
        /// come from the time grid. Row i-1 and row i are compared in each time column, and a pair
        /// where both cells are filled sets the duration. Because later columns overwrite earlier
        /// ones, the rightmost such column wins. Example: rows "A;8:00;8:03" and "B;8:08;8:11" give
        /// B the converted 8:11 minus the converted 8:03.
        /// </summary>
        private static Path CreatePathByColumn(GlDocument glDocument, List<Node> nodes, IList<String[]> parsedData, Int32 numberColumns, Boolean isEmpty)
        {
            // Node order matters in the lookup. The same nodes in reverse order are treated as a
            // different path.
            Path foundPath = glDocument.Network.FindPath(nodes);

            if (foundPath == null)
            {
                Path path = glDocument.Network.CreatePath();
                path.IsEmpty = isEmpty;

                // The first node has no predecessor, so it gets 0 duration.
                path.CreatePathNode(nodes[0], 0, 0);

                // Start in one
                for (int i = 1; i < nodes.Count; i++)
                {
                    Node node = nodes[i];

                    // -1 marks "no column has both times". When it is never replaced, the check
                    // below throws.
                    Int32 duration = -1;
                    for (int j = 1; j < numberColumns; j++)
                    {
                        String currentNodeTime = parsedData[i - 1][j];
                        String nextNodeTime = parsedData[i][j];

                        if ((currentNodeTime != string.Empty) && (nextNodeTime != string.Empty))
                        {
                            IntTimeConverter intTimeConverter = new IntTimeConverter();

                            Int32? currentNodeTimeInt = intTimeConverter.ConvertTimeToInt(currentNodeTime, "hh:mm");
                            Int32? nextNodeTimeInt = intTimeConverter.ConvertTimeToInt(nextNodeTime, "hh:mm");

                            // If either conversion returns null, the difference is null and the
                            // cast throws InvalidOperationException, which reaches the importer's
                            // catch.
                            duration = (Int32)(nextNodeTimeInt - currentNodeTimeInt);
                        }
                    }

                    // Also rejects a zero or negative difference, such as equal times or a later
                    // time earlier on the clock. Only the exception is returned, and no path is
                    // built from this block.
                    if (duration <= 0) { throw new System.Exception("Error importing data. There are paths where is not possible to determine the trip node duration." + "Please review the file."); }

                    // Later path nodes take null as the third argument, where the first node took
                    // 0.
                    path.CreatePathNode(node, duration, null);
                }

                return path;
            }

            return foundPath;

        }

        private static Path CreatePathByRow(GlDocument glDocument, List<Node> nodes, IList<String[]> parsedData, Int32 numberRows, Boolean isEmpty)
        {
            Path foundPath = glDocument.Network.FindPath(nodes);

            if (foundPath == null)
            {   
                Path path = glDocument.Network.CreatePath();
                path.IsEmpty = isEmpty;

                path.CreatePathNode(nodes[0], 0, 0);

                // Start in one
                for (int i = 1; i < nodes.Count; i++)
                {
                    Node node = nodes[i];

                    Int32 duration = -1;
                    for (int j = 0; j < numberRows; j++)
                    {
                        String currentNodeTime = parsedData[j][i-1];
                        String nextNodeTime    = parsedData[j][ i ];

                        if ((currentNodeTime != string.Empty) && (nextNodeTime != string.Empty))
                        {
                            IntTimeConverter intTimeConverter = new IntTimeConverter();

                            Int32? currentNodeTimeInt = intTimeConverter.ConvertTimeToInt(currentNodeTime, "hh:mm");
                            Int32? nextNodeTimeInt = intTimeConverter.ConvertTimeToInt(nextNodeTime, "hh:mm");

                            duration = (Int32)(nextNodeTimeInt - currentNodeTimeInt);
                        }
                    }

                    if (duration <= 0) { throw new System.Exception("Error importing data. There are paths where is not possible to determine the trip node duration." + "Please review the file."); }

                    path.CreatePathNode(node, duration, null);
                }

                return path;
            }

            return foundPath;

        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// Uses overwrite true, so this overload always returns a node, either the existing match
        /// or a new one.
        /// </summary>
        private static Node CreateNode(GlDocument glDocument, String nodeName)
        {
            return CreateNode(glDocument, nodeName, true);
        }

        /// <summary>
        /// Returns the first node whose trimmed, upper-cased name equals the trimmed, upper-cased
        /// nodeName. For that match it returns the node, or null when overwrite is false. Otherwise
        /// it creates a new node.
        /// </summary>
        private static Node CreateNode(GlDocument glDocument, String nodeName, Boolean overwrite)
        {
            foreach (Node n in glDocument.Network.Nodes)
            {
                if (n.Name.ToUpper().Trim() == nodeName.ToUpper().Trim())
                {   
                    return overwrite ? n : null;
                }
            }

            Node newNode = glDocument.Network.CreateNode();
            // The new node keeps nodeName untrimmed, cut to 40 characters. The short name is cut
            // to 10, so "CENTRAL PARK" gets the short name "CENTRAL PA".
            newNode.Name = nodeName.Length > 40 ? nodeName.Substring(0, 40) : nodeName;
            newNode.ShortName = nodeName.Length > 10 ? nodeName.Substring(0, 10) : nodeName;

            return newNode;
        }

        /// <summary>
        /// Finds a line by the same trimmed, case-insensitive rule, or creates one. A new line's
        /// name is cut to 40 characters, and its brush color comes from Utils.GetNewColor.
        /// </summary>
        private static Line CreateLineByName(GlDocument glDocument, String lineName)
        {
            foreach (Line l in glDocument.Network.Lines)
            {
                if (l.Name.ToUpper().Trim() == lineName.ToUpper().Trim())
                {
                    return l;
                }
            }

            Line newLine = glDocument.Network.CreateLine();
            newLine.Name = lineName.Length > 40 ? lineName.Substring(0, 40) : lineName;
            newLine.Color = new SolidColorBrush(Utils.GetNewColor());
            return newLine;
        }

        private static Parameter CreateDynamicParameter(GlDocument glDocument, String dynamicParameterName)
        {
            return null;
        }
        #endregion
    }
}
