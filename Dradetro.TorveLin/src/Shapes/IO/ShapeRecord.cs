using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Provides a basic data structure for use at a record level in Esri shapefiles.
    /// </summary>
    /// <version version="2.2.0">New class.</version>
    internal class ShapeRecord
    {
        /// <version version="2.2.0">New constant.</version>
        public const int DOUBLEWIDTH = 4;

        /// <version version="2.2.0">New constant.</version>
        public const int INTWIDTH = 2;

        private int _recordNumber;

        private ShapefileRecordType _shapeType;

        /// <overloads>
        /// Initializes a new instance of the <see cref="ShapeRecord" /> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeRecord" /> class.
        /// </summary>
        /// <param name="recordNumber">The record number.</param>
        /// <param name="shapeType">The shape type.</param>
        /// <version version="2.2.0">New constructor.</version>
        public ShapeRecord(int recordNumber, ShapefileRecordType shapeType)
        {
            _recordNumber = recordNumber;
            _shapeType = shapeType;
        }

        /// <summary>
        /// Writes the 12-byte record start: record number and content length, then the shape type.
        /// Subclasses append their coordinates after it.
        /// </summary>
        public virtual byte[] GetBytes()
        {
            Byte[] bytes1 = BitConverter.GetBytes(_recordNumber);
            Byte[] bytes2 = BitConverter.GetBytes(ContentLength);
            Byte[] bytes3 = BitConverter.GetBytes((int)_shapeType);
            byte[] bytes = new Byte[bytes1.Length + bytes2.Length + bytes3.Length];
            // Only the record number and content length are reversed. The shape type is written
            // unreversed in machine order, so do not reverse bytes3.
            Array.Reverse(bytes1); // big endian for shapefiles
            Array.Reverse(bytes2); // big endian for shapefiles
            bytes1.CopyTo(bytes, 0);
            bytes2.CopyTo(bytes, bytes1.Length);
            bytes3.CopyTo(bytes, bytes1.Length + bytes2.Length);
            return bytes;
        }

        public override string ToString()
        {
            return string.Format("#{0} - {1}", _recordNumber, _shapeType);
        }

        #region Properties

        /// <summary>
        /// Gets the length of the shape.
        /// </summary>
        /// <value>The length of the shape.</value>
        public virtual int ContentLength
        {
            // Content length is in words. The base record holds only the shape type, one int of 2
            // words.
            get { return ShapeRecord.INTWIDTH; } // for shape type
        }

        /// <summary>
        /// Gets the length of the shape.
        /// </summary>
        /// <value>The length of the shape.</value>
        public int RecordLength
        {
            // Converts words to bytes after adding 2 words each for the record number and content
            // length. For a plain point: (10 + 2 + 2) * 2 = 28 bytes.
            get { return (ContentLength + ShapeRecord.INTWIDTH + ShapeRecord.INTWIDTH) * INTWIDTH; } // plus 4 for record number and record length
        }

        /// <summary>
        /// Gets the record number.
        /// </summary>
        /// <value>The record number.</value>
        public int RecordNumber
        {
            get { return _recordNumber; }
        }

        /// <version version="2.2.0">New property.</version>
        public ShapefileRecordType ShapeType
        {
            get { return _shapeType; }
        }

        #endregion
    }
}
