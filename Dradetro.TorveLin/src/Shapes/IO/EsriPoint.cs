using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Represents the shapefile record data structure as describe in the Esri ShapefileInputOutputOperations technical specification.
    /// </summary>
    /// <version version="2.2.0">New class.</version>
    internal class EsriPoint : ShapeRecord
    {
        private double _m;
        private int _pointSize;
        private double _x;
        private double _y;
        private double _z;

        /// <overloads>
        /// Initializes a new instance of the <see cref="EsriPoint" /> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="EsriPoint" /> class.
        /// </summary>
        /// <param name="recordNumber">The record number.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <version version="2.2.0">New constructor.</version>
        public EsriPoint(int recordNumber, double x, double y)
            : base(recordNumber, ShapefileRecordType.Point)
        {
            _x = x;
            _y = y;
            // Point size is in words. X and Y are two doubles of 4 words each, so 8.
            _pointSize = 8;
        }

        public EsriPoint(int recordNumber, double x, double y, double m)
            : base(recordNumber, ShapefileRecordType.PointM)
        {
            _x = x;
            _y = y;
            _m = m;
            // X, Y and M are three doubles, so 12 words.
            _pointSize = 12;
        }

        /// <summary>
        /// The parameter order is x, y, z, m. The bytes are also written with Z before M.
        /// </summary>
        public EsriPoint(int recordNumber, double x, double y, double z, double m)
            : base(recordNumber, ShapefileRecordType.PointZ)
        {
            _x = x;
            _y = y;
            _z = z;
            _m = m;
            // X, Y, Z and M are four doubles, so 16 words.
            _pointSize = 16;
        }

        /// <summary>
        /// Appends the coordinates after the 12-byte record start: X and Y always, then M for
        /// PointM, or Z followed by M for PointZ. Empty arrays keep the offsets valid for types
        /// that lack Z or M.
        /// </summary>
        public override byte[] GetBytes()
        {
            Byte[] recordBytes = base.GetBytes();
            Byte[] xBytes = BitConverter.GetBytes(_x);
            Byte[] yBytes = BitConverter.GetBytes(_y);
            Byte[] zBytes = new Byte[0];
            Byte[] mBytes = new Byte[0];
            if (ShapeType == ShapefileRecordType.PointM)
                mBytes = BitConverter.GetBytes(_m);
            else if (ShapeType == ShapefileRecordType.PointZ)
            {
                zBytes = BitConverter.GetBytes(_z);
                mBytes = BitConverter.GetBytes(_m);
            }
            byte[] bytes = new Byte[recordBytes.Length + xBytes.Length + yBytes.Length + zBytes.Length + mBytes.Length];
            recordBytes.CopyTo(bytes, 0);
            xBytes.CopyTo(bytes, recordBytes.Length);
            yBytes.CopyTo(bytes, recordBytes.Length + xBytes.Length);
            zBytes.CopyTo(bytes, recordBytes.Length + xBytes.Length + yBytes.Length);
            mBytes.CopyTo(bytes, recordBytes.Length + xBytes.Length + yBytes.Length + zBytes.Length);
            return bytes;
        }

        public override string ToString()
        {
            // Z and M print as 0 for record types that never set them.
            return string.Format("{0}: x={1}, y={2}, z={3}, m={4}", base.ToString(), _x, _y, _z, _m);
        }

        /// <version version="2.2.0">Overridden property.</version>
        public override int ContentLength
        {
            // Adds the coordinate words to the 2-word shape type. For a PointZ this is 2 + 16 = 18
            // words, which is 44 bytes per RecordLength.
            get { return base.ContentLength + _pointSize; }
        }
    }
}
