/*
 * Converts geographic objects into shapefile records and writes them as one binary stream. Each
 * Add builds a record through CreateRecord, which fixes the record type if it is still Automatic,
 * flattens a layer and its polygon holes into parts, and converts every vertex through GetXY.
 * Records are held in memory. Write(Layer) adds the layer's items, then inserts a header carrying
 * the total length and the layer bounds, and Flush emits the header and records in order. Close
 * must follow to release the BinaryWriter.
 */
namespace Dradetro.TorveLin.Shapes.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Dradetro.TorveLin;
    using Dradetro.TorveLin.Projections;
    using Dradetro.TorveLin.Shapes;

    sealed class EsriShapefileWriter
    {
        private string _fileName;
        private bool _isProjected;
        private Projection _projection;
        private ShapefileRecordType _recordType;
        /// <summary>
        /// Holds records in write order. The header is inserted at index 0 only after all items are
        /// added, so record numbers taken from Count + 1 start at 1.
        /// </summary>
        private List<ShapeRecord> _shapeRecords;
        private BinaryWriter _writer;

        #region Constructors

        public EsriShapefileWriter(Stream stream, ShapefileRecordType recordType, Projection projection)
        {
            if (!stream.CanWrite)
            {
                throw new ArgumentException("Stream not writable");
            }

            if (recordType == ShapefileRecordType.MultiPatch)
            {
                throw new ArgumentException(String.Format("The {0} record format is not supported.", recordType));
            }

            _projection = projection;
            // A null projection means coordinates and bounds are written in decimal degrees
            // instead of projected units.
            _isProjected = (projection != null);
            _recordType = recordType;

            if (stream is FileStream)
            {
                _fileName = ((FileStream)stream).Name;
            }

            _shapeRecords = new List<ShapeRecord>(1024);
            _writer = new BinaryWriter(stream);
        }

        public EsriShapefileWriter(string fileName, ShapefileRecordType recordType, Projection projection)
            : this(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read,
            0x4000, false), recordType, projection)
        {
        }

        #endregion

        #region Public members

        /// <summary>
        /// Plain 2D variant: the empty height and measure arrays give every vertex 0 for both. The
        /// three Add overloads differ only in which record-type family they accept.
        /// </summary>
        public void Add(GeographicObject item)
        {
            _shapeRecords.Add(CreateRecord(ShapefileRecordType.Point, ShapefileRecordType.PolyLine,
                ShapefileRecordType.Polygon, ShapefileRecordType.MultiPoint, item, new double[0], new double[0]));
        }

        public void Add(GeographicObject item, double[] measures)
        {
            _shapeRecords.Add(CreateRecord(ShapefileRecordType.PointM, ShapefileRecordType.PolyLineM,
                ShapefileRecordType.PolygonM, ShapefileRecordType.MultiPointM, item,
                new double[0], measures));
        }

        /// <summary>
        /// CreateRecord reads only the first height and the first measure, and applies them to
        /// every vertex of the item.
        /// </summary>
        public void Add(GeographicObject item, double[] heightValues, double[] measures)
        {
            _shapeRecords.Add(CreateRecord(ShapefileRecordType.PointZ, ShapefileRecordType.PolyLineZ,
                ShapefileRecordType.PolygonZ, ShapefileRecordType.MultiPointZ, item, heightValues,
                measures));
        }

        /// <summary>
        /// Must be called after all records are added, because it shifts every record down one
        /// slot; Flush then writes the header first.
        /// </summary>
        public void AddHeader(int length, RectangleD boundingBox, double zMin, double zMax, double mMin, double mMax)
        {
            _shapeRecords.Insert(0, new EsriFileHeader(length, _recordType, boundingBox, zMin, zMax, mMin, mMax));
        }

        /// <summary>
        /// Has a side effect: when the type is still Automatic, SetRecordType fixes it from this
        /// item before the check. MultiPoint-family files accept markers, polygons and lines.
        /// </summary>
        bool CanAdd(ShapefileRecordType pointType, ShapefileRecordType lineType, ShapefileRecordType polygonType,
            ShapefileRecordType multiType, GeographicObject item)
        {
            SetRecordType(item);

            if ((((_recordType == pointType) || (_recordType == multiType)) && (item is Marker)) ||
                (((_recordType == polygonType) || (_recordType == multiType)) && (item is Polygon)) ||
                (((_recordType == lineType) || (_recordType == multiType)) && (item is Line)) ||
                ((_recordType == ShapefileRecordType.NullShape) && (item is GeographicNull)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closing the BinaryWriter also closes the stream it wraps.
        /// </summary>
        public void Close()
        {
            _writer.Close();
        }

        /// <summary>
        /// Returns the record for item, wrapping a single non-layer item in a temporary layer so
        /// both cases share one path. The four type parameters name the family that the calling Add
        /// accepts.
        /// </summary>
        private ShapeRecord CreateRecord(ShapefileRecordType pointType, ShapefileRecordType lineType,
            ShapefileRecordType polygonType, ShapefileRecordType multiType, GeographicObject item,
            double[] z, double[] m)
        {
            Layer layer = item as Layer;

            if (layer == null)
            {
                layer = new Layer(item.Projection, 0);
                layer.Add(item);
            }
            else
            {
                if (layer.Count == 0)
                {
                    // An empty layer becomes a null-shape record, with no type check and no
                    // bounds.
                    return new ShapeRecord(_shapeRecords.Count + 1, ShapefileRecordType.NullShape);
                }
            }

            // Follows the first item down through nested layers until it reaches a non-layer
            // object, whose kind sets the file type. An empty layer on the way stops the search
            // and leaves the type Automatic.
            if (_recordType == ShapefileRecordType.Automatic)
            {
                Layer tempLayer = layer;

                while (tempLayer != null)
                {
                    if (tempLayer.Count <= 0)
                    {
                        break;
                    }

                    GeographicObject tempItem = tempLayer[0];
                    tempLayer = tempItem as Layer;

                    if (tempLayer == null)
                    {
                        SetRecordType(tempItem);
                    }
                }
            }

            // Bounds come from the whole layer, so the shape record's box covers all its parts.
            RectangleD box = GetBoundingBox(layer);
            EsriShape shape = new EsriShape(_shapeRecords.Count + 1, _recordType, box);

            // Appends each polygon's holes to a copy of the layer's items, so the caller's layer is
            // left as it was. The count is captured first, so holes added here are not rescanned by
            // this loop. The next loop reads Count again and therefore writes the holes as extra
            // parts.
            List<GeographicObject> items = new List<GeographicObject>(layer);

            for (int count = items.Count, index = 0; index < count; index++)
            {
                Polygon p = items[index] as Polygon;

                if ((p != null) && (p.Holes != null))
                {
                    foreach (Polygon logicalHole in p.Holes)
                    {
                        items.Add(logicalHole);
                    }
                }
            }

            for (int count = items.Count, index = 0; index < count; index++)
            {
                GeographicObject innerItem = items[index];

                // CanAdd can still fix an Automatic type here, from the first item whose kind it
                // recognises.
                if (!CanAdd(pointType, lineType, polygonType, multiType, innerItem))
                {
                    throw new ArgumentException(String.Format("Object {0} cannot be written to a file of type {1}",
                        item, _recordType));
                }

                Marker marker = innerItem as Marker;
                GeographicList list = innerItem as GeographicList;

                if (marker != null)
                {
                    // Returns the last marker of a point-family file as the point record the
                    // caller adds.
                    if ((index == count - 1) && ((_recordType == ShapefileRecordType.Point) ||
                        (_recordType == ShapefileRecordType.PointM) || (_recordType == ShapefileRecordType.PointZ)))
                    {
                        return GetPoint(marker.Location, z.Length == 0 ? 0 : z[0], m.Length == 0 ? 0 : m[0]);
                    }

                    // Every marker before the last becomes its own record, added straight to the
                    // list and numbered in order before the last one.
                    if (((_recordType == ShapefileRecordType.Point) || (_recordType == ShapefileRecordType.PointM)) ||
                        (_recordType == ShapefileRecordType.PointZ))
                    {
                        _shapeRecords.Add(GetPoint(marker.Location, z.Length == 0 ? 0 : z[0], m.Length == 0 ? 0 : m[0]));
                        continue;
                    }

                    double x;
                    double y;
                    GetXY(marker.Location, out x, out y);
                    shape.Add(x, y, z.Length == 0 ? 0 : z[0], m.Length == 0 ? 0 : m[0]);
                    continue;
                }

                // Anything that is neither a marker nor a list of positions cannot become
                // vertices.
                if (list == null)
                {
                    throw new ArgumentException(String.Format("Object {0} cannot be written to a file of type {1}",
                        item, _recordType));
                }

                // Each list, including each appended hole, opens a new part and adds its positions
                // in order.
                shape.AddPart();

                for (int count2 = list.Count, index2 = 0; index2 < count2; index2++)
                {
                    double x;
                    double y;
                    GetXY(list[index2], out x, out y);
                    shape.Add(x, y, z.Length == 0 ? 0 : z[0], m.Length == 0 ? 0 : m[0]);
                }
            }

            return shape;
        }

        /// <summary>
        /// Writes the records to the BinaryWriter in list order. Nothing reaches the stream before
        /// this runs, and repeated calls write the same records again.
        /// </summary>
        public void Flush()
        {
            for (int count = _shapeRecords.Count, index = 0; index < count; index++)
            {
                _writer.Write(_shapeRecords[index].GetBytes());
            }
        }

        private RectangleD GetBoundingBox(GeographicObject item)
        {
            if (_isProjected)
            {
                return RectangleFHelper.FromRasterRectangle(item.Projection, item.ProjectedExtent);
            }

            // Unprojected bounds are in decimal degrees, ordered X min, Y min, X max, Y max as the
            // header and shape records write them.
            GeographicRectangle rectangle = item.Extent.GeographicRectangle;

            return new RectangleD(rectangle.Left.DecimalDegrees, item.Extent.GeographicRectangle.Bottom.DecimalDegrees,
                item.Extent.GeographicRectangle.Right.DecimalDegrees, item.Extent.GeographicRectangle.Top.DecimalDegrees);
        }

        /// <summary>
        /// Z and M arrive boxed. The file's record type decides which are written: a PointZ file
        /// gets both, a PointM file only M, any other a plain point.
        /// </summary>
        private EsriPoint GetPoint(Position pos, object z, object m)
        {
            double x;
            double y;
            GetXY(pos, out x, out y);

            if (_recordType == ShapefileRecordType.PointZ)
            {
                return new EsriPoint(_shapeRecords.Count + 1, x, y, (double)z, (double)m);
            }

            if (_recordType == ShapefileRecordType.PointM)
            {
                return new EsriPoint(_shapeRecords.Count + 1, x, y, (double)m);
            }

            return new EsriPoint(_shapeRecords.Count + 1, x, y);
        }

        private void GetXY(Position pos, out double x, out double y)
        {
            if (_isProjected)
            {
                // Projected mode takes easting and northing from the writer's projection;
                // otherwise longitude is x and latitude y.
                ProjectedCoordinate coord = _projection.ToProjectedCoordinate(pos);

                x = coord.EastingValue;
                y = coord.NorthingValue;

                return;
            }

            x = pos.Longitude.DecimalDegrees;
            y = pos.Latitude.DecimalDegrees;
        }

        /// <summary>
        /// Only an Automatic type changes, and only to the plain 2D family; items of other kinds
        /// leave it Automatic. Once set, later items cannot change it.
        /// </summary>
        private void SetRecordType(GeographicObject item)
        {
            if (_recordType == ShapefileRecordType.Automatic)
            {
                if (item is Marker)
                {
                    _recordType = ShapefileRecordType.Point;
                }
                else
                {
                    if (item is Polygon)
                    {
                        _recordType = ShapefileRecordType.Polygon;
                    }
                    else
                    {
                        if (item is Line)
                        {
                            _recordType = ShapefileRecordType.PolyLine;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the byte lengths of all the records, halves them into 16-bit words and adds the 50
        /// words of the 100-byte header. For example, records totalling 200 bytes give a length of
        /// 150.
        /// </summary>
        public void Write(Layer layer)
        {
            try
            {
                int length = 0;
                int count = layer.Count;

                for (int index = 0; index < count; index++)
                {
                    Add(layer[index]);
                }

                foreach (ShapeRecord record in _shapeRecords)
                {
                    length += record.RecordLength;
                }

                length = (int)((length * 0.5) + 50);

                // The Z and M ranges are written as zero, and the bounds come from the layer as a
                // whole.
                AddHeader(length, GetBoundingBox(layer), 0, 0, 0, 0);
                Flush();
            }
            catch (ArgumentException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// isProjected chooses between the layer's own projection and unprojected degrees. The
        /// writer is closed after writing, which also closes the stream passed in.
        /// </summary>
        public static void Write(Layer layer, Stream stream, ShapefileRecordType recordType,
            bool isProjected)
        {
            EsriShapefileWriter writer = new EsriShapefileWriter(stream, recordType,
                 isProjected ? layer.Projection : null);
            writer.Write(layer);
            writer.Close();
        }

        public static void Write(Layer layer, string fileName, ShapefileRecordType recordType,
             bool isProjected)
        {
            EsriShapefileWriter writer = new EsriShapefileWriter(fileName, recordType,
                 isProjected ? layer.Projection : null);
            writer.Write(layer);
            writer.Close();
        }

        #endregion
    }
}
