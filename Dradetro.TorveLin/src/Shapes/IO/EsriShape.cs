/*
 * Builds one shapefile record for a multipoint, polyline or polygon shape and turns it into bytes.
 * Callers add points in one of two ways: a whole part at once from positions or projected
 * coordinates, or one point at a time with z and m values after calling AddPart to open a part.
 * Each part is stored only as the index of its first point. GetBytes builds the record from the
 * base header, the bounding box and the sections the shape type needs, and ContentLength gives the
 * same size in two-byte units. The bounding box is set at construction and is not changed by added
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dradetro.TorveLin.Shapes.IO
{
    internal sealed class EsriShape : ShapeRecord
    {
        // Fields
        private RectangleD _boundingBox;
        /// <summary>
        /// Start index of each part in _points, in the order the parts were opened.
        /// </summary>
        private List<int> _indices;
        private double _mMax;
        private double _mMin;
        private List<double> _mValues;
        private List<EsriPoint> _points;
        private double _zMax;
        private double _zMin;
        private List<double> _zValues;
        // Constructors
        public EsriShape(int recordNumber, ShapefileRecordType shapeType, RectangleD boundingBox) : base(recordNumber, shapeType)
        {
            // The minimums start at MaxValue and the maximums at MinValue, so the first Add with z
            // and m sets both ends of each range.
            this._zMin = double.MaxValue;
            this._zMax = double.MinValue;
            this._mMin = double.MaxValue;
            this._mMax = double.MinValue;
            this._points = new List<EsriPoint>();
            this._indices = new List<int>();
            this._zValues = new List<double>();
            this._mValues = new List<double>();
            this._boundingBox = boundingBox;
        }
        // Methods
        public void Add(IList<Position> items)
        {
            // The new part starts at the current point count. For example, after a first part of 3
            // points, the second part records index 3.
            this._indices.Add(this._points.Count);
            foreach (Position position in items)
            {
                // X is the longitude and Y the latitude. No z or m values are stored on this path.
                this._points.Add(new EsriPoint(base.RecordNumber, position.Longitude.DecimalDegrees, position.Latitude.DecimalDegrees));
            }
        }
        public void Add(IList<ProjectedCoordinate> items)
        {
            this._indices.Add(this._points.Count);
            foreach (ProjectedCoordinate coordinate in items)
            {
                this._points.Add(new EsriPoint(base.RecordNumber, coordinate.EastingValue, coordinate.NorthingValue));
            }
        }
        /// <summary>
        /// Adds one point to the part that is currently open without starting a new part. Call
        /// AddPart first to begin each part.
        /// </summary>
        public void Add(double x, double y, double z, double m)
        {
            if (z > this._zMax)
            {
                this._zMax = z;
            }
            if (z < this._zMin)
            {
                this._zMin = z;
            }
            if (m > this._mMax)
            {
                this._mMax = m;
            }
            if (m < this._mMin)
            {
                this._mMin = m;
            }
            this._zValues.Add(z);
            this._mValues.Add(m);
            this._points.Add(new EsriPoint(base.RecordNumber, x, y));
        }
        public void AddPart()
        {
            this._indices.Add(this._points.Count);
        }
        /// <summary>
        /// The bounding box is not reset here.
        /// </summary>
        public void Clear()
        {
            this._indices.Clear();
            this._points.Clear();
            this._zValues.Clear();
            this._mValues.Clear();
            this._zMin = double.MaxValue;
            this._zMax = double.MinValue;
            this._mMin = double.MaxValue;
            this._mMax = double.MinValue;
        }
        public override byte[] GetBytes()
        {
            int count = this._points.Count;
            byte[] header = base.GetBytes();
            // Four doubles at 8-byte steps, in the order Left, Top, Right, Bottom.
            byte[] box = new byte[0x20];
            byte[] partCount = new byte[0];
            byte[] pointCount = BitConverter.GetBytes(count);
            byte[] parts = new byte[0];
            byte[] points = new byte[count * 0x10];
            byte[] zMin = new byte[0];
            byte[] zMax = new byte[0];
            byte[] zValues = new byte[0];
            byte[] mMin = new byte[0];
            byte[] mMax = new byte[0];
            byte[] mValues = new byte[0];
            BitConverter.GetBytes(this._boundingBox.Left).CopyTo(box, 0);
            BitConverter.GetBytes(this._boundingBox.Top).CopyTo(box, 8);
            BitConverter.GetBytes(this._boundingBox.Right).CopyTo(box, 0x10);
            BitConverter.GetBytes(this._boundingBox.Bottom).CopyTo(box, 0x18);
            for (int i = 0; i < count; i++)
            {
                // Skips the first 12 bytes of each point's own byte form and takes the next 16,
                // which are two doubles.
                Array.Copy(this._points[i].GetBytes(), 12, points, i * 0x10, 0x10);
            }
            // Only the M types get m sections. The loop reads _mValues at every point index, so
            // each point must have been added with an m value.
            if (((this.ShapeType == ShapefileRecordType.MultiPointM) || (this.ShapeType == ShapefileRecordType.PolygonM)) || (this.ShapeType == ShapefileRecordType.PolyLineM))
            {
                mMin = BitConverter.GetBytes(this._mMin);
                mMax = BitConverter.GetBytes(this._mMax);
                mValues = new byte[count * 8];
                for (int j = 0; j < count; j++)
                {
                    BitConverter.GetBytes(this._mValues[j]).CopyTo(mValues, j * 8);
                }
            }
            // Z sections are written only for Z types, with the same need for one z value per
            // point.
            if (((this.ShapeType == ShapefileRecordType.MultiPointZ) || (this.ShapeType == ShapefileRecordType.PolygonZ)) || (this.ShapeType == ShapefileRecordType.PolyLineZ))
            {
                zMin = BitConverter.GetBytes(this._zMin);
                zMax = BitConverter.GetBytes(this._zMax);
                zValues = new byte[count * 8];
                for (int k = 0; k < count; k++)
                {
                    BitConverter.GetBytes(this._zValues[k]).CopyTo(zValues, k * 8);
                }
            }
            // Only polygons and polylines write the part count and part indices. For multipoints,
            // partCount and parts stay empty and add no bytes.
            if ((((this.ShapeType == ShapefileRecordType.Polygon) || (this.ShapeType == ShapefileRecordType.PolygonM)) || (this.ShapeType == ShapefileRecordType.PolygonZ)) || ((((this.ShapeType == ShapefileRecordType.PolyLine) || (this.ShapeType == ShapefileRecordType.PolyLineM)) || (this.ShapeType == ShapefileRecordType.PolyLineZ))))
            {
                // count is reused here only after the point, m and z sections have used it.
                count = this._indices.Count;
                partCount = BitConverter.GetBytes(count);
                parts = new byte[count * 4];
                for (int m = 0; m < count; m++)
                {
                    BitConverter.GetBytes(this._indices[m]).CopyTo(parts, m * 4);
                }
            }

            // sections in the order they are written to the record
            byte[][] sections = new byte[][] { header, box, partCount, pointCount, parts, points, zMin, zMax, zValues, mMin, mMax, mValues };

            // Empty sections add nothing to the length. For example, a polygon with 2 parts and 5
            // points takes 32 + 4 + 4 + 8 + 80 = 128 bytes after the header.
            int totalLength = 0;
            foreach (byte[] section in sections)
            {
                totalLength += section.Length;
            }

            byte[] result = new byte[totalLength];
            int offset = 0;
            foreach (byte[] section in sections)
            {
                section.CopyTo(result, offset);
                offset += section.Length;
            }
            return result;
        }
        public override string ToString()
        {
            return string.Format("{0}: XMin={1}, XMax={2}, YMin={3}, YMax={4}, ZMin={5}, ZMax={6}, MMin={7}, MMax={8}", new object[] { base.ToString(), this._boundingBox.Left, this._boundingBox.Bottom, this._boundingBox.Right, this._boundingBox.Top, this._zMin, this._zMax, this._mMin, this._mMax });
        }

        // Properties
        public override int ContentLength
        {
            get
            {
                // This counts in two-byte units. 0x10 covers the 32-byte box and 2 covers the
                // 4-byte point count.
                int contentLength = base.ContentLength;
                contentLength += 0x10;
                contentLength += 2;
                if ((((this.ShapeType == ShapefileRecordType.Polygon) || (this.ShapeType == ShapefileRecordType.PolygonM)) || (this.ShapeType == ShapefileRecordType.PolygonZ)) || ((((this.ShapeType == ShapefileRecordType.PolyLine) || (this.ShapeType == ShapefileRecordType.PolyLineM)) || (this.ShapeType == ShapefileRecordType.PolyLineZ))))
                {
                    // The 4-byte part count plus 4 bytes per part index. For the 2-part, 5-point
                    // polygon this gives 2 + 4.
                    contentLength += 2;
                    contentLength += this._indices.Count * 2;
                }
                // Each point is 16 bytes, which is 8 units. With 5 points the total is base + 16 +
                // 2 + 6 + 40 = base + 64 units, matching the 128 bytes that GetBytes writes.
                contentLength += ((this._points.Count * 4) * 2);
                if (((this.ShapeType == ShapefileRecordType.MultiPointZ) || (this.ShapeType == ShapefileRecordType.PolygonZ)) || (this.ShapeType == ShapefileRecordType.PolyLineZ))
                {
                    // The 8 units cover the two 8-byte range values, and each stored value adds 4
                    // units.
                    contentLength += 8;
                    contentLength += this._zValues.Count * 4;
                }
                if (((this.ShapeType != ShapefileRecordType.MultiPointM) && (this.ShapeType != ShapefileRecordType.PolygonM)) && (this.ShapeType != ShapefileRecordType.PolyLineM))
                {
                    return contentLength;
                }
                // The M sections use the same size rule as the Z sections.
                return (contentLength + (8 + (this._mValues.Count * 4)));
            }
        }
    }
}
