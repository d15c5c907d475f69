/*
 * Reads ESRI shapefile geometry from a stream, optionally with a dBASE table for labels, and turns
 * each record into markers, lines, polygons or layers of them. Every constructor chains into one
 * of two main constructors, which set up the binary reader, choose the label source and call
 * ReadHeader. ReadHeader picks, by record type and by whether coordinates are projected, the
 * delegates that ReadRecord, ReadCoordinate and ReadExtent then call for every record. The M and Z
 * readers reuse the plain readers and then skip extra arrays sized by a shared point-count field.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Permissions;
using Dradetro.TorveLin.Shapes.Common;
using System.Collections.Generic;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes.IO
{
    public sealed class EsriShapefile : GeographicDataSource
    {

        /// <summary>
        /// Holds the file name without its directory for a FileStream, otherwise the stream's type
        /// name; only ToString uses it.
        /// </summary>
        string _BaseFileName;
        /// <summary>
        /// Point count of the last record read by ReadPolygon, ReadPolyLine or ReadMultiPoint; the
        /// M and Z readers use it to size the skip that follows.
        /// </summary>
        int _CurrentRecordPointCount;
        DbaseReader _DbaseReader;
        BinaryReader _Reader;
        EsriShapeFileSummary _summary;


        /// <summary>
        /// Unless given, the stream overloads default to Encoding.Default, Projection.Default and
        /// the "Name" text column.
        /// </summary>
        public EsriShapefile(Stream stream) :
            this(stream, null, null, null, Encoding.Default, Projection.Default, "Name")
        { }

        /// <summary>
        /// The string-path constructors all end at the one that opens a read-only FileStream, so
        /// they get the sibling .DBF lookup.
        /// </summary>
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath) :
            this(filePath, null, null, null, Encoding.Default, Projection.Default, "Name")
        { }  

        public EsriShapefile(Stream stream, Projection projection) :
            this(stream, null, null, null, Encoding.Default, projection, "Name")
        { }

        public EsriShapefile(Stream stream, string textColumnName) :
            this(stream, null, null, null, Encoding.Default, Projection.Default, textColumnName)
        { }

               
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Projection projection) :
            this(filePath, null, null, null, Encoding.Default, projection, "Name")
        { }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, string textColumnName) :
            this(filePath, null, null, null, Encoding.Default, Projection.Default, textColumnName)
        { }


        public EsriShapefile(Stream stream, string textColumnName, Projection projection) :
            this(stream, null, null, null, Encoding.Default, projection, textColumnName)
        { }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, string textColumnName, Projection projection) :
            this(filePath, null, null, null, Encoding.Default, projection, textColumnName)
        { }

        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType) :
            this(stream, pointType, lineType, polygonType, Encoding.Default, Projection.Default, "Name")
        { }  

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType) :
            this(filePath, pointType, lineType, polygonType, Encoding.Default, Projection.Default, "Name")
        { }
   

        /// <summary>
        /// Unlike most overloads, this one passes an empty text column name instead of "Name".
        /// </summary>
        public EsriShapefile(Stream shpStream, Stream dbfStream, Type pointType, Type lineType, Type polygonType) :
            this(shpStream, dbfStream, pointType, lineType, polygonType, Encoding.Default, Projection.Default, string.Empty)
        { }

        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType, Projection projection) :
            this(stream, pointType, lineType, polygonType, Encoding.Default, projection, "Name")
        { }

        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType, string textColumnName) :
            this(stream, pointType, lineType, polygonType, Encoding.Default, Projection.Default, textColumnName)
        { }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType, Projection projection) :
            this(filePath, pointType, lineType, polygonType, Encoding.Default, projection, "Name")
        { }
  
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType, string textColumnName) :
            this(filePath, pointType, lineType, polygonType, Encoding.Default, Projection.Default, textColumnName)
        { }  

        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType, Projection projection, string textColumnName):
             this(stream, pointType, lineType, polygonType, Encoding.Default, projection, textColumnName)
        { }   
 
        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType, Encoding encoding, string textColumnName) :
            this(stream, pointType, lineType, polygonType, encoding, Projection.Default, textColumnName)
        { }   
     
        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType, Projection projection, string textColumnName) 
            : this(filePath, pointType, lineType, polygonType, Encoding.Default, projection, textColumnName)
        { }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType, Encoding encoding, string textColumnName)
            : this(filePath, pointType, lineType, polygonType, encoding, Projection.Default, textColumnName)
        { }

        public EsriShapefile(Stream stream, Type pointType, Type lineType, Type polygonType, Encoding encoding, Projection projection, string textColumnName)
            : base(stream, pointType, lineType, polygonType, encoding, projection)
        {
            // Receives the 12 bytes that ReadRecordType reads at the start of each record.
            buffer = new byte[12];
            FileStream file = stream as FileStream;
            if (file != null)
            {
                this._BaseFileName = Path.GetFileName(file.Name);
                // The table is looked for next to the shapefile, under the same base name with a
                // .DBF extension.
                string dbfPath = Path.GetDirectoryName(file.Name) + @"\" + Path.GetFileNameWithoutExtension(file.Name) + ".DBF";
                if (File.Exists(dbfPath))
                {
                    this._DbaseReader = new DbaseReader(dbfPath, encoding, textColumnName);
                    // When a table exists, labels come from it and any null shape type defaults to
                    // its labeled variant; otherwise the caller's types are left as they are.
                    this.ReadNextLabel = new ReadLabelDelegate(this.ReadDbaseLabel);
                    if (pointType == null)
                    {
                        this.SetMarkerType(typeof(LabeledMarker));
                    }

                    if (lineType == null)
                    {
                        this.SetLineType(typeof(LabeledLine));
                    }

                    if (polygonType == null)
                    {
                        this.SetPolygonType(typeof(LabeledPolygon));
                    }
                }
            }
            else
            {
                // Non-file streams have no path, so no table is looked for and labels are skipped.
                _BaseFileName = stream.GetType().ToString();
            }
            this._Reader = new BinaryReader(stream);
            if (this.ReadNextLabel == null)
            {
                this.ReadNextLabel = new ReadLabelDelegate(this.SkipLabel);
            }
            if (this._Reader.BaseStream.Length < 100L)
            {
                throw new InvalidDataException("This ESRI shapefile has less than the minimum number of bytes required for a valid file, 100.  Try re-creating the file and ensure that records are actually being exported.");
            }
            // Loading starts only when the summary reports data; an empty file is left with no
            // record reader chosen.
            this.ReadHeader();
            if (!_summary.IsEmpty)
            {
                this.BeginLoad();
            }
        }

        [FileIOPermission(SecurityAction.LinkDemand, AllFiles = FileIOPermissionAccess.Read)]
        public EsriShapefile(string filePath, Type pointType, Type lineType, Type polygonType, Encoding encoding, Projection projection, string textColumnName)
            : this(new FileStream(Path.GetFullPath(filePath), FileMode.Open, FileAccess.Read, FileShare.Read, 0x4000, false), pointType, lineType, polygonType, encoding, projection, textColumnName)
        { }

        public EsriShapefile(Stream shpStream, Stream dbfStream, Type pointType, Type lineType, Type polygonType, Encoding encoding, Projection projection, string textColumnName):
            base(shpStream, pointType, lineType, polygonType, encoding, projection)
        {
            buffer = new byte[12];
            // Both streams are required here; unlike the single-stream constructor, labels always
            // come from the table and null shape types always default to labeled variants.
            if (shpStream == null)
            {
                throw new ArgumentNullException("shpStream", "The shapefile stream cannot be null.");
            }
            if (dbfStream == null)
            {
                throw new ArgumentNullException("dbfStream", "The dBASE (.DBF) stream cannot be null.");
            }
            this._DbaseReader = new DbaseReader(dbfStream, encoding, textColumnName);
            this._Reader = new BinaryReader(shpStream);
            this.ReadNextLabel = new ReadLabelDelegate(this.ReadDbaseLabel);
            if (pointType == null)
            {
                this.SetMarkerType(typeof(LabeledMarker));
            }
            if (lineType == null)
            {
                this.SetLineType(typeof(LabeledLine));
            }
            if (polygonType == null)
            {
                this.SetPolygonType(typeof(LabeledPolygon));
            }
            if (this._Reader.BaseStream.Length < 100L)
            {
                throw new InvalidDataException("This ESRI shapefile has less than the minimum number of bytes required for a valid file, 100.  Try re-creating the file and ensure that records are actually being exported.");
            }
            this.ReadHeader();
            if (!_summary.IsEmpty)
            {
                this.BeginLoad();
            }
        }
  
        /// <summary>
        /// Releases the table reader and the binary reader, which closes the shapefile stream; the
        /// fields are nulled, so a second call skips them before calling base.Close.
        /// </summary>
        public override void Close()
        {
            if (_DbaseReader != null)
            {
                _DbaseReader.Dispose();
                _DbaseReader = null;
            }
            if (_Reader != null)
            {
                _Reader.Close();
                _Reader = null;
            }

            base.Close();
        }

       
        /// <summary>
        /// Both responses are copied into memory first, so the readers can seek within them.
        /// </summary>
        public static EsriShapefile Open(Uri shapefileUri, Uri dbfUri, Type pointType, Type lineType, Type polygonType)
        {
            // Uses the five-argument two-stream overload, so the default encoding and projection
            // apply and the text column name is empty.
            WebRequest shp = WebRequest.Create(shapefileUri);
            WebRequest dbf = WebRequest.Create(dbfUri);

            return new EsriShapefile(ReadResponse(shp), ReadResponse(dbf), pointType, lineType, polygonType);
        }

        /// <summary>
        /// Advances the table one row per call, so labels stay in step with records only if this
        /// runs once for every shape record.
        /// </summary>
        private string ReadDbaseLabel()
        {
            _DbaseReader.Read();
            return _DbaseReader.GetLabel();
        }  

        private RectangleF ReadGeographicExtent()
        {
            // The box is read as xmin, ymin, xmax, ymax; the upper-left corner pairs ymax with
            // xmin. For example, x -10..10 and y -5..5 give the corners (lat 5, lon -10) and (lat
            // -5, lon 10) before projection.
            Double xmin = _Reader.ReadDouble();
            Double ymin = _Reader.ReadDouble();
            Double xmax = _Reader.ReadDouble();
            Double ymax = _Reader.ReadDouble();
            PointF ul = Projection.ToPointF(new Position(new Latitude(ymax), new Longitude(xmin)));
            PointF lr = Projection.ToPointF(new Position(new Latitude(ymin), new Longitude(xmax)));
            return RectangleF.FromLTRB(ul.X, ul.Y, lr.X, lr.Y); 
        }
        
        private Position ReadGeographicPosition()
        {
            // X comes first in the file and is read as the longitude; C# evaluates arguments left
            // to right, so the first double goes to Longitude.
            return new Position(new Longitude(_Reader.ReadDouble()), new Latitude(_Reader.ReadDouble()));
        }    

        protected override void ReadHeader()
        {
            // Everything below depends on the summary built from the base stream; when it reports
            // empty, no delegates are set.
            _summary = new EsriShapeFileSummary(_Reader.BaseStream);

            if (_summary.IsEmpty)
            {
                return;
            }
            // Picks the per-record reader. A file typed as null shapes throws, multipatch throws
            // NotSupportedException, and Automatic gets a reader that returns null. A type with no
            // case here leaves ReadNextRecord unset.
            switch (_summary.RecordType)
            {
                case ShapefileRecordType.NullShape:
                    throw new InvalidOperationException("The ESRI Shapefile header indicates that the entire file contains null records.  Please re-export this file to have a proper header if this file contains actual geographic data.");

                case ShapefileRecordType.Point:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPoint);
                    break;

                case ShapefileRecordType.PolyLine:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolyLine);
                    break;

                case ShapefileRecordType.Polygon:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolygon);
                    break;

                case ShapefileRecordType.MultiPoint:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadMultiPoint);
                    break;

                case ShapefileRecordType.PointZ:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPointZ);
                    break;

                case ShapefileRecordType.PolyLineZ:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolyLineZ);
                    break;

                case ShapefileRecordType.PolygonZ:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolygonZ);
                    break;

                case ShapefileRecordType.MultiPointZ:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadMultiPointZ);
                    break;

                case ShapefileRecordType.PointM:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPointM);
                    break;

                case ShapefileRecordType.PolyLineM:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolyLineM);
                    break;

                case ShapefileRecordType.PolygonM:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadPolygonM);
                    break;

                case ShapefileRecordType.MultiPointM:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadMultiPointM);
                    break;

                case ShapefileRecordType.MultiPatch:
                    throw new NotSupportedException("Multi-patch shapes are not yet supported by the GIS.NET framework.");

                case ShapefileRecordType.Automatic:
                    this.ReadNextRecord = new ReadGeographicObjectDelegate(this.ReadUnknownRecordType);
                    break;
            }
            // Projected files pass raw X and Y through Projection.ToPosition and RectangleFHelper,
            // while geographic files take them directly as longitude and latitude.
            if (_summary.IsProjected)
            {
                this.ReadCoordinate = new ReadCoordinateDelegate(this.ReadProjectedPosition);
                this.ReadExtent = new ReadExtentDelegate(this.ReadProjectedExtent);
            }
            else
            {
                this.ReadCoordinate = new ReadCoordinateDelegate(this.ReadGeographicPosition);
                this.ReadExtent = new ReadExtentDelegate(this.ReadGeographicExtent);
            }
        }

        protected override string ReadLabel()
        {
            // Either reads the next table row or returns null, depending on which delegate the
            // constructor set.
            return this.ReadNextLabel();
        }

        /// <summary>
        /// Reads the 12-byte record header, then skips the 32-byte bounding box (0x20 bytes) and
        /// lands on the point count.
        /// </summary>
        private GeographicObject ReadMultiPoint()
        {
            ShapefileRecordType recordType = this.ReadRecordType();
            if (recordType == ShapefileRecordType.NullShape)
            {
                return GeographicObject.Empty;
            }
            base.BaseStream.Seek(0x20L, SeekOrigin.Current);
            this._CurrentRecordPointCount = this._Reader.ReadInt32();
            // The count is checked before allocation, with no parts and 16 bytes per point.
            this.CheckRecordCounts(0, this._CurrentRecordPointCount);
            // A null multipoint record has already been returned as empty above.
            List<GeographicObject> points = new List<GeographicObject>(this._CurrentRecordPointCount + 1);
            for (int index = 0; index < this._CurrentRecordPointCount; index++)
            {
                points.Add(this.CreateMarker(this.ReadCoordinate()));
            }
            // A single point is returned on its own; zero or several points become a Layer of
            // markers.
            if (points.Count == 1)
            {
                return points[0];
            }
            return new Layer(Projection, points);
        }

        private GeographicObject ReadMultiPointM()
        {
            GeographicObject returnValue = this.ReadMultiPoint();
            if (!(returnValue is GeographicNull))
            {
                // Skips the M range (2 doubles) plus one M per point, so 3 points skip 8 * 5 = 40
                // bytes.
                base.BaseStream.Seek(8 * (2 + this._CurrentRecordPointCount), SeekOrigin.Current);
            }
            return returnValue;
        }

        private GeographicObject ReadMultiPointZ()
        {
            GeographicObject returnValue = this.ReadMultiPoint();
            if (!(returnValue is GeographicNull))
            {
                // Skips the Z range and values and then the M range and values, so 3 points skip 8
                // * (5 + 5) = 80 bytes.
                base.BaseStream.Seek(8 * ((2 + this._CurrentRecordPointCount) + (2 + this._CurrentRecordPointCount)), SeekOrigin.Current);
            }
            return returnValue;
        }

        private void CheckRecordCounts(int partCount, int pointCount)
        {
            if (partCount < 0 || pointCount < 0)
            {
                throw new InvalidDataException("The ESRI shapefile contains a record with a negative part or point count.");
            }
            Stream stream = this._Reader.BaseStream;
            if (stream.CanSeek)
            {
                // On seekable streams each part offset needs 4 bytes and each X/Y point 16,
                // computed in long so large counts cannot overflow int; 2 parts and 10 points need
                // 168 bytes left. Non-seekable streams get only the sign check.
                long remaining = stream.Length - stream.Position;
                if (partCount * 4L + pointCount * 16L > remaining)
                {
                    throw new InvalidDataException("The ESRI shapefile contains a record whose part or point count exceeds the size of the file.");
                }
            }
        }

        private static void CheckPartOffsets(int[] parts, int pointCount)
        {
            // Offsets must be non-decreasing and no greater than the point count. With 9 points,
            // {0, 5, 3} fails at 3 and {0, 5, 9} passes; an empty array passes.
            int previous = 0;
            for (int index = 0; index < parts.Length; index++)
            {
                if (parts[index] < previous || parts[index] > pointCount)
                {
                    throw new InvalidDataException("The ESRI shapefile contains a record with an invalid part offset.");
                }
                previous = parts[index];
            }
        }

        private GeographicObject ReadNullShape()
        {  
            base.BaseStream.Seek(12L, SeekOrigin.Current);
            return GeographicObject.Empty;
        }

        private GeographicObject ReadPoint()
        {
            ShapefileRecordType recordType = this.ReadRecordType();
            if (recordType == ShapefileRecordType.NullShape)
            {
                return GeographicObject.Empty;
            }
            // ReadCoordinate is the geographic or projected reader chosen in ReadHeader.
            return this.CreateMarker(this.ReadCoordinate());

        }

        private GeographicObject ReadPointM()
        {
            GeographicObject returnValue = this.ReadPoint();
            if (!(returnValue is GeographicNull))
            {
                // Skips the one trailing double (8 bytes) after X and Y.
                base.BaseStream.Seek(8L, SeekOrigin.Current);
            }
            return returnValue;
        }

        private GeographicObject ReadPointZ()
        {
            GeographicObject returnValue = ReadPoint();
            if (!(returnValue is GeographicNull))
            {
                // Skips the two trailing doubles (16 bytes) after X and Y.
                base.BaseStream.Seek(16L, SeekOrigin.Current);
            }
            return returnValue;
        }
       

        private GeographicObject ReadPolygon()
        {
            ShapefileRecordType recordType = this.ReadRecordType();
            if (recordType == ShapefileRecordType.NullShape)
            {
                return GeographicObject.Empty;
            }
            // The fields come in file order: box, part count, point count, part offsets, then the
            // points of all parts together.
            RectangleF extent = this.ReadExtent();
            int partCount = this._Reader.ReadInt32();
            this._CurrentRecordPointCount = this._Reader.ReadInt32();
            this.CheckRecordCounts(partCount, this._CurrentRecordPointCount);
            int[] parts = new int[partCount];
            List<Position> points = new List<Position>(this._CurrentRecordPointCount + 1);
            for (int index = 0; index < partCount; index++)
            {
                parts[index] = this._Reader.ReadInt32();
            }
            CheckPartOffsets(parts, this._CurrentRecordPointCount);
            for (int index = 0; index < this._CurrentRecordPointCount; index++)
            {
                points.Add(this.ReadCoordinate());
            }
            // With one part, the polygon keeps the record's box, and a closing vertex equal to the
            // first is dropped.
            if (partCount == 1)
            {
                Polygon single = this.CreatePolygon(points);
                single.OverrideProjectedExtent(extent);
                Position start = single.Start;
                if (start.Equals(single.End))
                {
                    single.Remove(single.End);
                }
                return single;
            }
            // With several parts, the first part becomes the main polygon; for example, parts {0,
            // 5} with 9 points give it points 0-4 and leave 5-8 for the next part.
            Layer multiPart = new Layer(Projection, partCount + 1);
            Position[] positions = new Position[parts[1] - parts[0]];
            points.CopyTo(parts[0], positions, 0, positions.Length);
            Polygon poly = this.CreatePolygon(positions);
            multiPart.Add(poly);
            for (int index = 1; index < partCount; index++)
            {
                // The last part runs to the end of the point list, and every other part runs to
                // the next offset.
                if (index == (partCount - 1))
                {
                    positions = new Position[this._CurrentRecordPointCount - parts[index]];
                }
                else
                {
                    positions = new Position[parts[index + 1] - parts[index]];
                }
                points.CopyTo(parts[index], positions, 0, positions.Length);
                Polygon additionalPart = this.CreatePolygon(positions);
                if (additionalPart.Start.Equals(additionalPart.End))
                {
                    additionalPart.Remove(additionalPart.End);
                }
                // Clockwise rings become separate polygons in the layer; any other ring is added
                // as a hole of the first part's polygon, not of the latest clockwise one.
                if (Polygon.IsClockwise(additionalPart))
                {
                    multiPart.Add(additionalPart);
                }
                else
                {
                    poly.AddHole(additionalPart);
                }
            }
            // If every extra part became a hole, the lone polygon is returned instead of a
            // one-item layer.
            if (multiPart.Count == 1)
            {
                return multiPart[0];
            }
            return multiPart;        
        }

        private GeographicObject ReadPolygonM()
        {
            GeographicObject returnValue = this.ReadPolygon();
            if (!(returnValue is GeographicNull))
            {
                // Same M skip as ReadMultiPointM, sized by this polygon's total point count across
                // all parts.
                base.BaseStream.Seek(8 * (2 + this._CurrentRecordPointCount), SeekOrigin.Current);
            }
            return returnValue;
        }

        private GeographicObject ReadPolygonZ()
        {
            GeographicObject returnValue = this.ReadPolygon();
            if (!(returnValue is GeographicNull))
            {
                // Same Z and M skip as ReadMultiPointZ, sized by the total point count.
                base.BaseStream.Seek(8 * ((2 + this._CurrentRecordPointCount) + (2 + this._CurrentRecordPointCount)), SeekOrigin.Current);
            }
            return returnValue;          
        }

        private GeographicObject ReadPolyLine()
        {
            ShapefileRecordType recordType = this.ReadRecordType();
            if (recordType == ShapefileRecordType.NullShape)
            {
                return GeographicObject.Empty;
            }
            RectangleF extent = this.ReadExtent();
            int partCount = this._Reader.ReadInt32();
            this._CurrentRecordPointCount = this._Reader.ReadInt32();
            this.CheckRecordCounts(partCount, this._CurrentRecordPointCount);
            int[] parts = new int[partCount];
            List<Position> points = new List<Position>(this._CurrentRecordPointCount + 1);
            for (int index = 0; index < partCount; index++)
            {
                parts[index] = this._Reader.ReadInt32();
            }
            CheckPartOffsets(parts, this._CurrentRecordPointCount);
            for (int index = 0; index < this._CurrentRecordPointCount; index++)
            {
                points.Add(this.ReadCoordinate());
            }
            // A single-part line keeps the record's box; a multi-part record gives one Line per
            // part in a Layer, with no closing-vertex removal.
            if (partCount == 1)
            {
                Line single = this.CreateLine(points);
                single.OverrideProjectedExtent(extent);
                return single;
            }
            Layer multiPart = new Layer(Projection, partCount);
            for (int index = 0; index < partCount; index++)
            {
                Position[] array;
                if (index == (partCount - 1))
                {
                    array = new Position[this._CurrentRecordPointCount - parts[index]];
                }
                else
                {
                    array = new Position[parts[index + 1] - parts[index]];
                }
                points.CopyTo(parts[index], array, 0, array.Length);
                multiPart.Add(this.CreateLine(array));
            }
            return multiPart;
        }

        private GeographicObject ReadPolyLineM()
        {
            GeographicObject returnValue = this.ReadPolyLine();
            if (!(returnValue is GeographicNull))
            {
                // Same M skip as the other M readers, using the line's total point count.
                base.BaseStream.Seek(8 * (2 + this._CurrentRecordPointCount), SeekOrigin.Current);
            }
            return returnValue;
        }

        private GeographicObject ReadPolyLineZ()
        {
            GeographicObject returnValue = this.ReadPolyLine();
            if (!(returnValue is GeographicNull))
            {
                // Same Z and M skip as the other Z readers.
                base.BaseStream.Seek(8 * ((2 + this._CurrentRecordPointCount) + (2 + this._CurrentRecordPointCount)), SeekOrigin.Current);
            }
            return returnValue;
        }

        private RectangleF ReadProjectedExtent()
        {
            // Arguments are evaluated left to right, so the four doubles arrive in the same order
            // ReadGeographicExtent reads them.
            return RectangleFHelper.ToRasterRectangle(this.Projection, this._Reader.ReadDouble(), this._Reader.ReadDouble(), this._Reader.ReadDouble(), this._Reader.ReadDouble());
        }

        private Position ReadProjectedPosition()
        {
            // Raw X and then Y go to the projection, which returns a geographic position.
            return this.Projection.ToPosition(this._Reader.ReadDouble(), this._Reader.ReadDouble());
        }

        protected override GeographicObject ReadRecord()
        {
            // Calls the reader chosen in ReadHeader; for Automatic files this yields null.
            return this.ReadNextRecord();
        }

        private ShapefileRecordType ReadRecordType()
        {
            // Reads the record's 8-byte header and the 4-byte shape type in one call, and decodes
            // only the int at offset 8.
            this.BaseStream.Read(buffer, 0, 12);
            return (ShapefileRecordType) BitConverter.ToInt32(buffer, 8);
        }

        /// <summary>
        /// Reader for Automatic files, so no object is built for them.
        /// </summary>
        private GeographicObject ReadUnknownRecordType()
        {  
            return null;
        }

        /// <summary>
        /// Defaults to an automatic record type and unprojected output.
        /// </summary>
        public static void Save(Layer layer, string fileName)
        {
            EsriShapefileWriter.Write(layer, fileName, ShapefileRecordType.Automatic, false);
        }

        public static void Save(Layer layer, string fileName, bool isProjected)
        {
            EsriShapefileWriter.Write(layer, fileName, ShapefileRecordType.Automatic, isProjected);
        }

        public static void Save(Layer layer, string fileName, ShapefileRecordType recordType, bool isProjected)
        {
            EsriShapefileWriter.Write(layer, fileName, recordType, isProjected);
        }

        /// <summary>
        /// Label source when no table was found, so every label is null.
        /// </summary>
        private string SkipLabel()
        {
            return null;
        }   

        public override string ToString()
        {
            return "ESRI® Shapefile (" + _BaseFileName + ")";
        }
        public override string Description
        {
            get
            {
                StringBuilder output = new StringBuilder();
                // The summary writes its text into the builder through a StringWriter.
                SummaryData.Summarize(new StringWriter(output));
                return output.ToString();
            }
        }

        /// <summary>
        /// Set by ReadHeader during construction.
        /// </summary>
        public EsriShapeFileSummary SummaryData
        {
            get
            {
                return _summary;
            }
        }

        /// <summary>
        /// One buffer serves every ReadRecordType call, so record reads must not overlap.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// The constructor sets ReadNextLabel and ReadHeader sets the other three; all four are
        /// then used for every record.
        /// </summary>
        private ReadCoordinateDelegate ReadCoordinate;
        private ReadExtentDelegate ReadExtent;
        private ReadLabelDelegate ReadNextLabel;
        private ReadGeographicObjectDelegate ReadNextRecord;

        private delegate Position ReadCoordinateDelegate();

        private delegate RectangleF ReadExtentDelegate();

        private delegate GeographicObject ReadGeographicObjectDelegate();

        private delegate string ReadLabelDelegate();
    }
}
