// The dBASE (.DBF) attribute-table reader and the Esri shapefile header types of the library,
// which were not shipped with it. They are written from EsriShapefile, EsriShapefileWriter,
// DbaseColumn and TitleColumnResolver, following the published dBASE III and Esri shapefile
// layouts.
namespace Dradetro.TorveLin.Shapes.IO
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes a readable description of an object's header data.
    /// </summary>
    public interface IObjectSummary
    {
        void Summarize(TextWriter writer);
    }

    /// <summary>
    /// The field types of a dBASE table.
    /// </summary>
    public enum DbaseColumnType
    {
        Unknown,
        String,
        Number,
        Float,
        Boolean,
        Date,
        Memo
    }

    /// <summary>
    /// Reads the records of a dBASE III table one at a time; each record's label is the value of
    /// the title column (the named one, else the one <see cref="TitleColumnResolver"/> picks).
    /// </summary>
    internal sealed class DbaseReader : IDisposable
    {
        private BinaryReader _reader;
        private readonly Encoding _encoding;
        private readonly DataTable _table;
        private readonly DbaseColumn _titleColumn;
        private readonly int _recordCount;
        private readonly int _recordLength;
        private int _recordIndex;
        private byte[] _record;

        public DbaseReader(string filePath, Encoding encoding, string textColumnName)
            : this(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read), encoding, textColumnName)
        {
        }

        public DbaseReader(Stream stream, Encoding encoding, string textColumnName)
        {
            _encoding = encoding ?? Encoding.Default;
            _reader = new BinaryReader(stream);
            _reader.ReadByte(); // version
            _reader.ReadBytes(3); // date of last update
            _recordCount = _reader.ReadInt32();
            int headerLength = _reader.ReadInt16();
            _recordLength = _reader.ReadInt16();
            _reader.ReadBytes(20);

            _table = new DataTable();
            int offset = 1; // the deletion flag comes first in each record
            while (true)
            {
                byte first = _reader.ReadByte();
                if (first == 0x0D)
                {
                    break;
                }
                byte[] descriptor = new byte[32];
                descriptor[0] = first;
                _reader.Read(descriptor, 1, 31);
                string name = Encoding.ASCII.GetString(descriptor, 0, 11);
                int length = descriptor[16];
                int decimals = descriptor[17];
                var column = new DbaseColumn(name, ToColumnType((char)descriptor[11]), offset, length, decimals);
                _table.Columns.Add(column);
                offset += length;
            }

            if (_reader.BaseStream.CanSeek)
            {
                _reader.BaseStream.Seek(headerLength, SeekOrigin.Begin);
            }

            DataColumn title = null;
            if (!string.IsNullOrEmpty(textColumnName) && _table.Columns.Contains(textColumnName))
            {
                title = _table.Columns[textColumnName];
            }
            _titleColumn = (DbaseColumn)(title ?? TitleColumnResolver.Resolve(_table));
        }

        private static DbaseColumnType ToColumnType(char type)
        {
            switch (char.ToUpperInvariant(type))
            {
                case 'C':
                    return DbaseColumnType.String;
                case 'N':
                    return DbaseColumnType.Number;
                case 'F':
                    return DbaseColumnType.Float;
                case 'L':
                    return DbaseColumnType.Boolean;
                case 'D':
                    return DbaseColumnType.Date;
                case 'M':
                    return DbaseColumnType.Memo;
                default:
                    return DbaseColumnType.Unknown;
            }
        }

        public DataTable Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Moves to the next record; false past the last one.
        /// </summary>
        public bool Read()
        {
            if (_recordIndex >= _recordCount)
            {
                _record = null;
                return false;
            }
            _record = _reader.ReadBytes(_recordLength);
            _recordIndex++;
            return _record.Length == _recordLength;
        }

        /// <summary>
        /// The title column's text in the current record, or null.
        /// </summary>
        public string GetLabel()
        {
            if (_record == null || _titleColumn == null)
            {
                return null;
            }
            string text = _encoding.GetString(_record, _titleColumn.ByteOffset, _titleColumn.ByteLength).Trim(' ', '\0');
            return text.Length == 0 ? null : text;
        }

        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader = null;
            }
        }
    }

    /// <summary>
    /// The 100-byte header of an Esri shapefile.
    /// </summary>
    public sealed class EsriShapeFileSummary : IObjectSummary
    {
        private const int HeaderLength = 100;

        private readonly int _fileCode;
        private readonly int _fileLengthInWords;
        private readonly int _version;
        private readonly ShapefileRecordType _recordType;
        private readonly double _xMin, _yMin, _xMax, _yMax, _zMin, _zMax, _mMin, _mMax;
        private readonly long _streamLength;

        /// <summary>
        /// Reads the header from the start of the stream and leaves the stream at the first record.
        /// </summary>
        public EsriShapeFileSummary(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            _streamLength = stream.Length;
            _fileCode = ReadBigEndianInt32(reader);
            reader.ReadBytes(20);
            _fileLengthInWords = ReadBigEndianInt32(reader);
            _version = reader.ReadInt32();
            _recordType = (ShapefileRecordType)reader.ReadInt32();
            _xMin = reader.ReadDouble();
            _yMin = reader.ReadDouble();
            _xMax = reader.ReadDouble();
            _yMax = reader.ReadDouble();
            _zMin = reader.ReadDouble();
            _zMax = reader.ReadDouble();
            _mMin = reader.ReadDouble();
            _mMax = reader.ReadDouble();
        }

        private static int ReadBigEndianInt32(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(4);
            Array.Reverse(bytes);
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>
        /// True when the file holds no record after its header.
        /// </summary>
        public bool IsEmpty
        {
            get { return _streamLength <= HeaderLength; }
        }

        /// <summary>
        /// True when the bounding box lies outside the range of longitudes and latitudes, so the
        /// coordinates are projected values rather than degrees.
        /// </summary>
        public bool IsProjected
        {
            get
            {
                return Math.Abs(_xMin) > 180.0 || Math.Abs(_xMax) > 180.0 || Math.Abs(_yMin) > 90.0 || Math.Abs(_yMax) > 90.0;
            }
        }

        public ShapefileRecordType RecordType
        {
            get { return _recordType; }
        }

        public RectangleD BoundingBox
        {
            get { return new RectangleD(_xMin, _yMin, _xMax, _yMax); }
        }

        public void Summarize(TextWriter writer)
        {
            writer.WriteLine("File code: {0}", _fileCode);
            writer.WriteLine("File length: {0} words", _fileLengthInWords);
            writer.WriteLine("Version: {0}", _version);
            writer.WriteLine("Shape type: {0}", _recordType);
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "X: {0} to {1}", _xMin, _xMax));
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "Y: {0} to {1}", _yMin, _yMax));
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "Z: {0} to {1}", _zMin, _zMax));
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "M: {0} to {1}", _mMin, _mMax));
            writer.Flush();
        }
    }

    /// <summary>
    /// The 100-byte file header record written first by <see cref="EsriShapefileWriter"/>. The
    /// bounding box is written Left, Top, Right, Bottom as X min, Y min, X max, Y max.
    /// </summary>
    internal sealed class EsriFileHeader : ShapeRecord
    {
        private const int FileCode = 9994;
        private const int Version = 1000;

        private readonly int _fileLength;
        private readonly RectangleD _boundingBox;
        private readonly double _zMin, _zMax, _mMin, _mMax;

        public EsriFileHeader(int fileLength, ShapefileRecordType shapeType, RectangleD boundingBox, double zMin, double zMax, double mMin, double mMax)
            : base(0, shapeType)
        {
            _fileLength = fileLength;
            _boundingBox = boundingBox;
            _zMin = zMin;
            _zMax = zMax;
            _mMin = mMin;
            _mMax = mMax;
        }

        public override byte[] GetBytes()
        {
            byte[] bytes = new byte[100];
            byte[] code = BitConverter.GetBytes(FileCode);
            Array.Reverse(code); // big endian
            code.CopyTo(bytes, 0);
            byte[] length = BitConverter.GetBytes(_fileLength);
            Array.Reverse(length); // big endian
            length.CopyTo(bytes, 24);
            BitConverter.GetBytes(Version).CopyTo(bytes, 28);
            BitConverter.GetBytes((int)ShapeType).CopyTo(bytes, 32);
            BitConverter.GetBytes(_boundingBox.Left).CopyTo(bytes, 36);
            BitConverter.GetBytes(_boundingBox.Top).CopyTo(bytes, 44);
            BitConverter.GetBytes(_boundingBox.Right).CopyTo(bytes, 52);
            BitConverter.GetBytes(_boundingBox.Bottom).CopyTo(bytes, 60);
            BitConverter.GetBytes(_zMin).CopyTo(bytes, 68);
            BitConverter.GetBytes(_zMax).CopyTo(bytes, 76);
            BitConverter.GetBytes(_mMin).CopyTo(bytes, 84);
            BitConverter.GetBytes(_mMax).CopyTo(bytes, 92);
            return bytes;
        }

        /// <summary>
        /// The header is 100 bytes, 50 words; its record length comes out at 100 bytes minus the
        /// record-number and length words the base adds.
        /// </summary>
        public override int ContentLength
        {
            get { return 46; }
        }
    }

    /// <summary>
    /// Asks a handler for the geographic object type to build for a GML element.
    /// </summary>
    public class GeographicTypeEventArgs : EventArgs
    {
        private readonly string _elementName;

        public GeographicTypeEventArgs(string elementName)
        {
            _elementName = elementName;
        }

        public string ElementName
        {
            get { return _elementName; }
        }

        public Type Result { get; set; }
    }
}

namespace Dradetro.TorveLin
{
    using System;

    /// <summary>
    /// Carries an exception raised on a painting or loading thread.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        private readonly Exception _exception;

        public ExceptionEventArgs(Exception exception)
        {
            _exception = exception;
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}

namespace Dradetro.TorveLin.Drawing
{
    using System.Drawing;

    /// <summary>
    /// The extent a user action (pan, zoom) leads to, with why it is painted.
    /// </summary>
    public sealed class UserAction
    {
        private readonly RectangleF _projectedExtent;
        private readonly PaintReason _paintReason;

        public UserAction(RectangleF projectedExtent, PaintReason paintReason)
        {
            _projectedExtent = projectedExtent;
            _paintReason = paintReason;
        }

        public RectangleF ProjectedExtent
        {
            get { return _projectedExtent; }
        }

        public PaintReason PaintReason
        {
            get { return _paintReason; }
        }
    }
}
