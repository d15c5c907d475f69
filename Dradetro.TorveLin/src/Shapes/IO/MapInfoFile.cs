#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Text;

using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
  
#endregion

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Represents a data source containing <b>MapInfo® MIF</b> data.
    /// </summary>
    public sealed class MapInfoFile : GeographicDataSource
    {
        #region Fields

        /// <summary>
        /// The name of the input file without the file path information.
        /// </summary>
        private String _BaseFileName;

        /// <summary>
        /// The current line read from the file.
        /// </summary>
        private String _CurrentLine;

        /// <summary>
        /// The current data record read from the *.mid file.
        /// </summary>
        private String _CurrentRecord;

        /// <summary>
        /// A data table containing the column names (fields) of the collection
        /// of geographic objects.
        /// </summary>
        private DataTable _Fields;

        /// <summary>
        /// A delegate method used to parse coordinates in a *.mif file.
        /// </summary>
        private ReadCoordinateDelegate ReadCoordinate;

        /// <summary>
        /// A value indicating whether style is applied to the objects in a
        /// layer.
        /// </summary>
        private static Boolean _IsStyleApplied;

        /// <summary>
        /// The file data stream (ASCII format).
        /// </summary>
        private StreamReader _Reader;

        /// <summary>
        /// The associated record data file.
        /// </summary>
        private MapInfoMidReader _MidStream;

        /// <summary>
        /// A summary of the input file.
        /// </summary>
        private MapInfoFileSummary _Summary;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" /> class
        /// using the specified stream.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream" /> object that represents a file on disk or 
        /// another input source.
        /// </param>
        public MapInfoFile(Stream stream)
            : this(stream, null, null, null,
            Encoding.Default, "Name")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" /> class
        /// using the specified file path.
        /// </summary>
        /// <param name="filePath">
        /// A <see cref="String"/> value that contains the path of the file to
        /// open.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>filePath</b> parameter is <b>null</b>.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file cannot be found, such as when <b>mode</b> is <b>Truncate</b>
        /// or <b>Open</b>, and the file specified by <b>path</b> does not
        /// exist.The file must already exist in these modes.
        /// </exception>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public MapInfoFile(String filePath)
            : this(filePath, null, null, null, Encoding.Default, "Name")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" /> class.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream" /> object that represents a file on disk or
        /// another input source.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        public MapInfoFile(Stream stream, String textColumnName)
            : this(stream, null, null, null,
            Encoding.Default, textColumnName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" /> class.
        /// </summary>
        /// <param name="filePath">
        /// A <see cref="String"/> value that contains the path of the file to
        /// open.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>filePath</b> parameter is <b>null</b>.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file cannot be found, such as when <b>mode</b> is <b>Truncate</b>
        /// or <b>Open</b>, and the file specified by <b>path</b> does not
        /// exist.  The file must already exist in these modes.
        /// </exception>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public MapInfoFile(String filePath, String textColumnName)
            : this(filePath, null, null, null,
            Encoding.Default, textColumnName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" />
        /// class using the specified stream and types.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream" /> object that represents a file on disk or 
        /// another input source.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        public MapInfoFile(Stream stream, Type pointType, Type lineType,
            Type polygonType)
            : this(stream, pointType, lineType, polygonType,
            Encoding.Default, "Name")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" /> class
        /// using the specified file path and types.
        /// </summary>
        /// <param name="filePath">
        /// A <see cref="String"/> value that contains the path of the file to
        /// open.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>filePath</b> parameter is <b>null</b>.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file cannot be found, such as when <b>mode</b> is <b>Truncate</b>
        /// or <b>Open</b>, and the file specified by <b>path</b> does not
        /// exist. The file must already exist in these modes.
        /// </exception>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public MapInfoFile(String filePath, Type pointType, Type lineType,
            Type polygonType)
            : this(filePath, pointType, lineType, polygonType,
            Encoding.Default, "Name")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" />
        /// class using the specified stream and type.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream" /> object that represents a file on disk or 
        /// another input source.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        public MapInfoFile(Stream stream, Type pointType, Type lineType,
            Type polygonType, String textColumnName)
            : this(stream, pointType, lineType, polygonType,
            Encoding.Default, textColumnName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" />
        /// class using the specified file path and types.
        /// </summary>
        /// <param name="filePath">
        /// A <see cref="String"/> value that contains the path of the file to
        /// open.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>filePath</b> parameter is <b>null</b>.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file cannot be found, such as when <b>mode</b> is <b>Truncate</b>
        /// or <b>Open</b>, and the file specified by <b>path</b> does not
        /// exist. The file must already exist in these modes.
        /// </exception>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public MapInfoFile(String filePath, Type pointType, Type lineType,
            Type polygonType, String textColumnName)
            : this(filePath, pointType, lineType, polygonType,
            Encoding.Default, textColumnName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" />
        /// class using the specified stream, types, encoding, and text 
        /// column name.
        /// </summary>
        /// <param name="stream">
        /// A <see cref="Stream" /> object that represents a file on disk or 
        /// another input source.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        /// <param name="encoding">
        /// An object that encodes and decodes character data.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        public MapInfoFile(Stream stream, Type pointType, Type lineType,
            Type polygonType, Encoding encoding, String textColumnName)
            : base(stream, pointType, lineType, polygonType, encoding)
        {
            FileStream fileStream = stream as FileStream;

            if (fileStream != null)
            {
                _BaseFileName = Path.GetFileName(fileStream.Name);
                String midFile = Path.GetDirectoryName(fileStream.Name)
                    + "\\" + Path.GetFileNameWithoutExtension(fileStream.Name)
                    + ".MID";

                if (File.Exists(midFile))
                {
                    _MidStream = new MapInfoMidReader(midFile, encoding, textColumnName);

                    if (pointType == null)
                        SetMarkerType(typeof(LabeledMarker));

                    if (lineType == null)
                        SetLineType(typeof(LabeledLine));

                    if (polygonType == null)
                        SetPolygonType(typeof(LabeledPolygon));

                }
            }
            else
                _BaseFileName = stream.GetType().ToString();

            _Reader = new StreamReader(stream);
            ReadHeader();
            BeginLoad();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapInfoFile" />
        /// class using the specified file path and types.
        /// </summary>
        /// <param name="filePath">
        /// A <see cref="String"/> value that contains the path of the file to
        /// open.
        /// </param>
        /// <param name="pointType">
        /// A type that inherits from <see cref="Marker" />.
        /// </param>
        /// <param name="lineType">
        /// A type that inherits from <see cref="Line" />.
        /// </param>
        /// <param name="polygonType">
        /// A type that inherits from <see cref="Polygon" />.
        /// </param>
        /// <param name="encoding">
        /// An object that encodes and decodes character data.
        /// </param>
        /// <param name="textColumnName">
        /// The name of the data column to use when representing features in a
        /// user interface.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// The <b>filePath</b> parameter is <b>null</b>.
        /// </exception>
        /// <exception cref="System.IO.FileNotFoundException">
        /// The file cannot be found, such as when <b>mode</b> is <b>Truncate</b>
        /// or <b>Open</b>, and the file specified by <b>path</b> does not
        /// exist. The file must already exist in these modes.
        /// </exception>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public MapInfoFile(String filePath, Type pointType, Type lineType,
            Type polygonType, Encoding encoding, String textColumnName)
            : this(new FileStream(Path.GetFullPath(filePath), FileMode.Open,
            FileAccess.Read, FileShare.Read, 8192),
            pointType, lineType, polygonType, encoding, textColumnName)
        { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Closes the associated streams, thereby releasing any system 
        /// resources.
        /// </summary>
        public override void Close()
        {
            if (_Reader != null)
                try
                {
                    _Reader.Close();
                }
                catch
                { }
                finally
                {
                    _Reader = null;
                }

            if (_MidStream != null)
                try
                {
                    _MidStream.Close();
                }
                catch
                { }
                finally
                {
                    _MidStream = null;
                }

            if (_Fields != null)
            {
                _Fields.Clear();
                _Fields = null;
            }

            _CurrentLine = null;
            _BaseFileName = null;

            base.Close();
        }

        /// <summary>
        /// Reads the brush associated with a geographic object.
        /// </summary>
        private SolidBrush ReadBrush()
        {
            String[] tokens = _CurrentLine.Replace(" ,", "").Replace(", ", "")
                .Substring(_CurrentLine.IndexOf("(")).Replace("(", "").Replace(")", "")
                .Split(',');

            return DisposalManager.SolidBrush(Color.FromArgb(Convert.ToInt32(tokens[1])));
        }

        /// <summary>
        /// Reads a record from the specified <b>MapInfo .mif</b> file.
        /// </summary>
        private void ReadDataRecord()
        {
            StringBuilder builder = new StringBuilder(
                MapInfoFileSummary.KeyWordsData.Length * 32);

            Boolean dataLineFound = false;

            // Loop through the lines of the file until the end is reached.
            while ((_CurrentLine = _Reader.ReadLine()) != null)
            {
                foreach (String line in MapInfoFileSummary.KeyWordsData)
                    if (_CurrentLine.Trim().ToUpper(CultureInfo.InvariantCulture).StartsWith(line))
                    {
                        // Found one of the keywords.
                        if (!dataLineFound)
                        {
                            // The data we're looking for is on the next line
                            dataLineFound = true;
                            break;
                        }

                        // Strip trailing spaces.
                        _CurrentRecord = builder.ToString()
                            .ToUpper(CultureInfo.InvariantCulture).Trim();

                        // Reset for next iteration.
                        builder.Remove(0, builder.Length);

                        return;
                    }

                builder.Append(_CurrentLine);
            }
        }

        /// <summary>
        /// Reads a geographic position from the specified strings.
        /// </summary>
        /// <param name="longitude">
        /// The longitude portion of the geographic location.
        /// </param>
        /// <param name="latitude">
        /// The latitude portion of the geographic location.
        /// </param>
        /// <returns>
        /// A new instance of the <see cref="Position" /> class containing the
        /// specified coordinates.
        /// </returns>
        private Position ReadGeographicPosition(String longitude, String latitude)
        {
            return new Position(new Longitude(longitude, CultureInfo.InvariantCulture),
                new Latitude(latitude, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads and parses the entire header of the specified <b>MapInfo .mif</b> file.
        /// </summary>
        protected override void ReadHeader()
        {
            _Summary = new MapInfoFileSummary(_Reader);

            switch (_Summary.CharacterSet)
            {
                case "WindowsLatin1":
                    SetEncoding(GeographicDataSource.WindowsLatin1);
                    break;
                case "IsoLatin1":
                    SetEncoding(GeographicDataSource.IsoLatin1);
                    break;
                case "IsoLatin9":
                    SetEncoding(GeographicDataSource.IsoLatin9);
                    break;
                case "Neutral":
                    SetEncoding(Encoding.Unicode);
                    break;
            }

            if (_Summary.Projection != null)
            {
                Projection = _Summary.Projection;
                ReadCoordinate = new ReadCoordinateDelegate(ReadProjectedPosition);
            }
            else
                ReadCoordinate = new ReadCoordinateDelegate(ReadGeographicPosition);

            if (_Summary.ColumnCount > 0)
            {
                // Assemble a data table that describes the columns
                // of the geographic objects that are being read.
                _Fields = new DataTable();

                for (Int32 i = 0; i < _Summary.ColumnCount; i++)
                {
                    DataColumn column = new DataColumn(_Summary.ColumnNames[i]);

                    switch (_Summary.ColumnTypes[i])
                    {
                        case "INTEGER":
                            column.DataType = typeof(Int32);
                            break;
                        case "SMALLINT":
                            column.DataType = typeof(Int32);
                            break;
                        case "FLOAT":
                            column.DataType = typeof(Double);
                            break;
                        case "DATE":
                            column.DataType = typeof(DateTime);
                            break;
                        case "LOGICAL":
                            column.DataType = typeof(Boolean);
                            break;
                        case "CHAR":
                            column.DataType = typeof(String);
                            column.MaxLength = _Summary.ColumnPrecision[i, 1];
                            break;
                        case "DECIMAL":
                            column.DataType = typeof(Decimal);
                            break;
                    }

                    _Fields.Columns.Add(column);
                }

                if (_MidStream != null)
                {
                    _MidStream.Delimiter = _Summary.DataRecordDelimiter;
                    _MidStream.SetSchema(_Fields);
                }
            }

            ReadLine();
        }

        /// <summary>
        /// Reads the label of a geographic object.
        /// </summary>
        protected override String ReadLabel()
        {
            if (_MidStream != null)
            {
                _MidStream.Read();
                return _MidStream.GetLabel();
            }

            return null;
        }

        /// <summary>
        /// Reads a line from the specified <b>MapInfo .mif</b> file.
        /// </summary>
        private void ReadLine()
        {
            _CurrentLine = _Reader.ReadLine();
        }

        /// <summary>
        /// Reads the pen associated with a geographic object.
        /// </summary>
        private Pen ReadPen()
        {
            String[] tokens = _CurrentLine.Replace(" ,", "").Replace(", ", "")
                .Substring(_CurrentLine.IndexOf("(")).Replace("(", "").Replace(")", "")
                .Split(',');

            return DisposalManager.Pen(Color.FromArgb(Convert.ToInt32(tokens[2])),
                Convert.ToSingle(tokens[0]));
        }

        /// <summary>
        /// Reads a geographic position from the specified strings.
        /// </summary>
        /// <param name="easting">
        /// The east to west portion of the projected location.
        /// </param>
        /// <param name="northing">
        /// The north to south portion of the projected location.
        /// </param>
        /// <returns>
        /// A new instance of the <see cref="Position" /> class containing the
        /// specified coordinates.
        /// </returns>
        private Position ReadProjectedPosition(String easting, String northing)
        {
            return Projection.ToPosition(
                Double.Parse(easting, CultureInfo.InvariantCulture),
                Double.Parse(northing, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads a geographic object contained in the specified MapInfo .mif
        /// file.
        /// </summary>
        /// <returns>
        /// A <see cref="GeographicObject" /> containing the geographic features
        /// in the .mif file; or an empty object if the current line does not
        /// start a supported object.
        /// </returns>
        protected override GeographicObject ReadRecord()
        {
            String[] tokens;
            Int32 linesCreated;
            Int32 numberOfLines;
            Layer layer = null;
            List<Position> locations;
            Pen pen = null;
            SolidBrush brush = null;

            while (!_Reader.EndOfStream && !IsRecordStart)
            {
                ReadLine();
            }

            tokens = _CurrentLine.Split(new Char[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);

            switch (tokens[0].ToUpper(CultureInfo.InvariantCulture))
            {
                // Marker (Point) Objects
                case "POINT":
                    Marker marker = CreateMarker(ReadCoordinate(tokens[1], tokens[2]));

                    while (!_Reader.EndOfStream)
                    {
                        ReadLine();

                        if (IsRecordStart)
                            return marker;

                        if (_IsStyleApplied)
                            switch (_CurrentLine.Split(new Char[] { ' ' })[0]
                                .ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "SYMBOL":
                                    marker.Style = ReadSymbol();
                                    break;
                            }
                    }

                    return marker;

                // Line Objects
                case "LINE":
                    GeographicPath line = CreateLine(new Position[]
                            { ReadCoordinate(tokens[1], tokens[2]),
                            ReadCoordinate(tokens[3], tokens[4]) });

                    while (!_Reader.EndOfStream)
                    {
                        ReadLine();

                        if (IsRecordStart)
                            break;

                        if (_IsStyleApplied)
                            switch (_CurrentLine.Split(new Char[] { ' ' })[0]
                                .ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "PEN":
                                    pen = ReadPen();
                                    break;
                                case "BRUSH":
                                    brush = ReadBrush();
                                    break;
                            }
                    }

                    if (_IsStyleApplied)
                        if (brush != null && pen != null)
                            line.Style = new OutlinedFilledStyle(pen, brush);
                        else if (brush != null && pen == null)
                            line.Style = new FilledStyle(brush);
                        else if (brush == null && pen != null)
                            line.Style = new OutlinedStyle(pen);

                    return line;

                // Polyline Objects
                case "PLINE":
                    String[] header = _CurrentLine.Split(new Char[] { ' ' });

                    Int32 sections = 1;
                    numberOfLines = 0;
                    GeographicPath polyline = null;

                    if (header.Length == 2)
                    {
                        ReadLine();
                        tokens = _CurrentLine.Split(new Char[] { ' ' });

                        if (tokens.Length != 1)
                        {
                            // A single section whose first coordinate is on
                            // the current line.
                            numberOfLines = Convert.ToInt32(header[1]);

                            locations = new List<Position>();
                            locations.Add(ReadCoordinate(tokens[0], tokens[1]));

                            for (linesCreated = 1; linesCreated < numberOfLines; linesCreated++)
                            {
                                ReadLine();
                                tokens = _CurrentLine.Split(new Char[] { ' ' });
                                locations.Add(ReadCoordinate(tokens[0], tokens[1]));
                            }

                            polyline = CreateLine(locations);

                            while (!_Reader.EndOfStream)
                            {
                                ReadLine();

                                if (IsRecordStart)
                                    return polyline;

                                if (_IsStyleApplied)
                                    switch (_CurrentLine.Split(new Char[] { ' ' })[0]
                                        .ToUpper(CultureInfo.InvariantCulture))
                                    {
                                        case "PEN":
                                            polyline.Style = new OutlinedStyle(ReadPen());
                                            break;
                                        case "SMOOTH":
                                            Line line1 = polyline as Line;

                                            if (line1 != null)
                                                line1.Smoothing = Percent.OneHundredPercent;

                                            break;
                                    }

                            }

                            return polyline;
                        }
                        else
                        {
                            numberOfLines = Convert.ToInt32(tokens[0]);
                            sections = Convert.ToInt32(header[1]);
                        }
                    }
                    else if (header.Length == 3)
                        sections = Convert.ToInt32(tokens[2]);

                    if (sections > 1)
                        layer = new Layer(Projection, sections);

                    for (Int32 i = 0; i < sections; i++)
                    {
                        // Process multiple sections
                        ReadLine();
                        numberOfLines = Convert.ToInt32(_CurrentLine);
                        locations = new List<Position>();

                        for (Int32 j = 0; j < numberOfLines; j++)
                        {
                            ReadLine();
                            tokens = _CurrentLine.Split(new Char[] { ' ' });
                            locations.Add(ReadCoordinate(tokens[0], tokens[1]));
                        }

                        polyline = CreateLine(locations);

                        if (sections > 1)
                            layer.Add(polyline);
                    }

                    while (!_Reader.EndOfStream)
                    {
                        ReadLine();

                        if (IsRecordStart)
                            break;

                        switch (_CurrentLine.Split(new Char[] { ' ' })[0]
                            .ToUpper(CultureInfo.InvariantCulture))
                        {
                            case "PEN":
                                if (_IsStyleApplied )
                                {
                                    Style pen1 = new OutlinedStyle(ReadPen());

                                    if (sections == 1)
                                        polyline.Style = pen1;
                                    else
                                        foreach (GeographicPath line1 in layer)
                                            line1.Style = pen1;
                                }

                                break;
                            case "SMOOTH":
                                if (_IsStyleApplied)
                                    if (sections == 1)
                                    {
                                        Line line1 = polyline as Line;

                                        if (line1 != null)
                                            line1.Smoothing = Percent.OneHundredPercent;
                                    }
                                    else
                                        foreach (GeographicPath line1 in layer)
                                        {
                                            Line line2 = line1 as Line;

                                            if (line2 != null)
                                                line2.Smoothing = Percent.OneHundredPercent;
                                        }

                                break;
                        }
                    }

                    if (sections == 1)
                        return polyline;
                    else
                        return layer;

                // Polygon Objects
                case "REGION":
                    numberOfLines = Convert.ToInt32(tokens[1]);
                    Polygon tempPolygon = null;
                    Polygon polygon = null;

                    if (numberOfLines > 1)
                        layer = new Layer(Projection, numberOfLines);

                    for (linesCreated = 0; linesCreated < numberOfLines; linesCreated++)
                    {
                        ReadLine();
                        Int32 points = Convert.ToInt32(_CurrentLine);
                        locations = new List<Position>();

                        for (Int32 k = 0; k < points; k++)
                        {
                            ReadLine();
                            tokens = _CurrentLine.Split(new Char[] { ' ' });
                            locations.Add(ReadCoordinate(tokens[0], tokens[1]));
                        }

                        polygon = CreatePolygon(locations);

                        if (numberOfLines > 1)
                            if (tempPolygon == null)
                            {
                                tempPolygon = polygon;
                                layer.Add(polygon);
                            }
                            else
                                if (Polygon.IsClockwise(polygon))
                                    layer.Add(polygon);
                                else
                                    tempPolygon.AddHole(polygon);
                    }

                    while (!_Reader.EndOfStream)
                    {
                        ReadLine();

                        if (IsRecordStart)
                            break;

                        if (_IsStyleApplied)
                            switch (_CurrentLine.Split(new Char[] { ' ' })[0].ToUpper(CultureInfo.InvariantCulture))
                            {
                                case "PEN":
                                    pen = ReadPen();
                                    break;
                                case "BRUSH":
                                    brush = ReadBrush();
                                    break;
                            }
                    }

                    if (_IsStyleApplied)
                        if (brush != null && pen != null)
                            polygon.Style = new OutlinedFilledStyle(pen, brush);
                        else if (brush != null && pen == null)
                            polygon.Style = new FilledStyle(brush);
                        else if (brush == null && pen != null)
                            polygon.Style = new OutlinedStyle(pen);

                    if (numberOfLines == 1)
                        return polygon;
                    else
                        return layer;

                default:
                    ReadLine();
                    break;
            }

            return GeographicObject.Empty;
        }

        /// <summary>
        /// Reads the symbol style of a geographic object.
        /// </summary>
        private Style ReadSymbol()
        {
            String[] tokens = _CurrentLine.Replace(" ,", "").Replace(", ", "")
                .Substring(_CurrentLine.IndexOf("(")).Replace("(", "").Replace(")", "")
                .Split(',');

            if (tokens.Length == 3)
                return null;
            else
                return Style.Default;
        }

        /// <summary>
        /// Returns a <see cref="String" /> representation of the 
        /// <see cref="MapInfoFile" />.
        /// </summary>
        public override String ToString()
        {
            return "MapInfo® MIF File (" + _BaseFileName + ")";
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the description of the file's contents.
        /// </summary>
        /// <value>
        /// General information describing the contents of the stream instance.
        /// </value>
        public override String Description
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                SummaryData.Summarize(new StringWriter(builder));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current line read indicates the
        /// start of a geographic object.
        /// </summary>
        /// <value>
        /// A value of <b>true</b> if the current line read indicates the start
        /// of a geographic object; otherwise, a value of <b>false</b>.
        /// </value>
        private Boolean IsRecordStart
        {
            get
            {
                switch (_CurrentLine.Split(new Char[] { ' ' })[0].ToUpper(CultureInfo.InvariantCulture))
                {
                    case "SYMBOL":
                    case "PEN":
                    case "BRUSH":
                    case "SMOOTH":
                    case "CENTER":
                    case "SPACING":
                    case "JUSTIFY":
                    case "ANGLE":
                    case "LABEL":
                        return false;
                    case "POINT":
                    case "LINE":
                    case "PLINE":
                    case "REGION":
                    case "RECT":
                    case "ROUNDRECT":
                    case "ELLIPSE":
                    case "ARC":
                    case "TEXT":
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether style is applied to the
        /// objects in a layer.
        /// </summary>
        /// <value>
        /// A value of <b>true</b> if style is applied to the objects in a
        /// layer; otherwise a value of <b>false</b>.
        /// </value>
        public static Boolean IsStyleApplied
        {
            get { return _IsStyleApplied; }
            set { _IsStyleApplied = value; }
        }

        /// <summary>
        /// Gets the header information of the current file.
        /// </summary>
        /// <value>
        /// A <see cref="MapInfoFileSummary" /> object that describes the
        /// current object.
        /// </value>
        public MapInfoFileSummary SummaryData
        {
            get { return _Summary; }
        }

        #endregion Properties

        #region Nested Types

        /// <summary>
        /// Converts a pair of coordinate strings into a position.
        /// </summary>
        private delegate Position ReadCoordinateDelegate(String x, String y);

        #endregion Nested Types
    }
}
