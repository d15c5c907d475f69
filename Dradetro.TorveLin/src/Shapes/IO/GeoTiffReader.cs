/*
 * Reads a TIFF header, its first image file directory and, when present, the GeoTIFF key directory
 * from a stream. The constructor runs ReadKeys at once: it parses the 8-byte header, follows its
 * directory offset to the entries, and looks up tag 34735, whose value offset locates the key
 * directory. The stream is then rewound to 0, and callers fetch tag values through ReadValue and
 * ReadValues, which seek to absolute offsets. Directory fields and ReadValue results are
 * byte-swapped on big-endian files; ReadValues returns raw bytes.
 */
using System;
using System.IO;

namespace Dradetro.TorveLin.Shapes.IO {
    internal class GeoTiffReader : BinaryReader {
        /// <summary>
        /// Must be set before any other read, since every byte-swap test reads it.
        /// </summary>
        private TiffFileHeader _fileHeader;
        /// <summary>
        /// Stays null unless the tag 34735 entry is present.
        /// </summary>
        private GeoKeyDirectory _GKD;
        private ImageFileDirectory _IFD;
        private bool _isGeoTiff;

        /// <summary>
        /// Throws IOException for an unreadable stream and for a non-TIFF header. The stream must
        /// also be seekable, because every read seeks first.
        /// </summary>
        public GeoTiffReader(Stream stream) : base(stream) {
            if (!stream.CanRead) {
                throw new IOException("Stream not readable");
            }

            ReadKeys();

            Seek(0);
        }

        /// <summary>
        /// The reader owns the FileStream it opens, and disposing the reader closes it, as
        /// BinaryReader does by default.
        /// </summary>
        public GeoTiffReader(string path, FileMode mode)
            : this(new FileStream(path, mode, FileAccess.Read)) {
        }

        public ImageFileDirectoryEntry GetImageDirectoryEntry(GeoTiffTag tagID) {
            return _IFD[(ushort) tagID];
        }

        /// <summary>
        /// Valid only when IsGeoTiff is true; otherwise _GKD is null.
        /// </summary>
        public GeoTiffKeyEntry GetKeyEntry(GeoTiffKeyType keyID) {
            return _GKD[(int) keyID];
        }

        /// <summary>
        /// Layout: an 8-byte header holding the key count, then that many 8-byte entries read back
        /// to back.
        /// </summary>
        private GeoKeyDirectory ReadGeoKeyDirectory(uint offset) {
            Seek(offset);

            byte[] bytes = ReadBytes(8);
            // On big-endian files each of the four 16-bit fields is swapped in place, so
            // GeoKeyDirectory reads them at their own offsets.
            if (_fileHeader.IsBigEndian) for (int i = 0; i < 8; i += 2) Array.Reverse(bytes, i, 2);
            var directory = new GeoKeyDirectory(bytes);

            // A count of zero yields an empty directory.
            int count = directory.NumberOfKeys;

            for(int i = 0;i < count;++i) {
                GeoTiffKeyEntry entry = ReadGeoKeyDirectoryEntry();
                directory.Add(entry);
            }

            return directory;
        }

        private GeoTiffKeyEntry ReadGeoKeyDirectoryEntry() {
            byte[] bytes = ReadBytes(8);
            if (_fileHeader.IsBigEndian) for (int i = 0; i < 8; i += 2) Array.Reverse(bytes, i, 2);

            return new GeoTiffKeyEntry(bytes);
        }

        /// <summary>
        /// A 2-byte entry count is followed by 12-byte entries, so n entries take 2+12n bytes; for
        /// example, 10 entries take 122 bytes.
        /// </summary>
        private ImageFileDirectory ReadImageFileDirectory(uint offset) {
            Seek(offset);

            byte[] bytes = ReadBytes(2);

            // The count is one 2-byte field, so reversing the whole array swaps it.
            if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
            var directory = new ImageFileDirectory(bytes);

            int count = directory.EntryCount;

            for(int i = 0;i < count;++i) {
                ImageFileDirectoryEntry entry = ReadImageFileDirectoryEntry();
                directory.Add(entry);
            }

            return directory;
        }

        private ImageFileDirectoryEntry ReadImageFileDirectoryEntry() {
            byte[] bytes = ReadBytes(12);

            // On big-endian files the tag, type, count and value fields are each swapped in place,
            // so ImageFileDirectoryEntry reads them at their own offsets.
            if (_fileHeader.IsBigEndian) { Array.Reverse(bytes, 0, 2); Array.Reverse(bytes, 2, 2); Array.Reverse(bytes, 4, 4); Array.Reverse(bytes, 8, 4); }

            return new ImageFileDirectoryEntry(bytes);
        }

        /// <summary>
        /// Order matters: the header decides byte order for everything after it, and the key
        /// directory can only be found through the image directory.
        /// </summary>
        private void ReadKeys() {
            _fileHeader = new TiffFileHeader(ReadBytes(8));

            if (!_fileHeader.IsTiff) {
                throw new IOException("File is not TIF (Tagged Image File) Format");
            }

            _IFD = ReadImageFileDirectory(_fileHeader.DirectoryOffset);

            // This entry decides whether the file is treated as GeoTIFF. An empty entry means no
            // key directory is read.
            ImageFileDirectoryEntry entry = _IFD[34735];
            _isGeoTiff = !entry.IsEmpty;

            if (_isGeoTiff) {
                _GKD = ReadGeoKeyDirectory(entry.ValueOffset);
            }
        }

        /// <summary>
        /// Reads one value at the current position. Unknown types return null without reading
        /// anything.
        /// </summary>
        private object ReadValue(TiffFieldType type) {
            byte[] bytes;
            switch(type) {
                case TiffFieldType.Byte:
                    return ReadByte();
                case TiffFieldType.ASCII:
                    return ReadChar();
                case TiffFieldType.UShort:
                    bytes = ReadBytes(2);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToUInt16(bytes, 0);
                case TiffFieldType.ULong:
                    bytes = ReadBytes(4);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToUInt32(bytes, 0);
                case TiffFieldType.URational:
                    // Rational types come back as one 64-bit integer holding both 32-bit parts,
                    // not as a fraction.
                    bytes = ReadBytes(8);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToUInt64(bytes, 0);
                case TiffFieldType.SByte:
                    return ReadSByte();
                case TiffFieldType.Undefined:
                    return ReadByte();
                case TiffFieldType.Short:
                    bytes = ReadBytes(2);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToInt16(bytes, 0);
                case TiffFieldType.Long:
                    bytes = ReadBytes(4);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToInt32(bytes, 0);
                case TiffFieldType.Rational:
                    bytes = ReadBytes(8);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToInt64(bytes, 0);
                case TiffFieldType.Float:
                    bytes = ReadBytes(4);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToSingle(bytes, 0);
                case TiffFieldType.Double:
                    bytes = ReadBytes(8);
                    if (_fileHeader.IsBigEndian) Array.Reverse(bytes);
                    return BitConverter.ToDouble(bytes, 0);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Seeks to the absolute offset first, so afterwards the position is just past the value.
        /// </summary>
        public object ReadValue(uint offset, TiffFieldType type) {
            Seek(offset);

            return ReadValue(type);
        }

        /// <summary>
        /// Reads the entry's values from the file position its value offset gives.
        /// </summary>
        public byte[] ReadValues(ImageFileDirectoryEntry entry) {
            Seek(entry.ValueOffset);

            return ReadBytes(entry.GetBytLength());
        }

        /// <summary>
        /// Reading starts at the given offset. Each type is sized by its width, e.g. 3 Long values
        /// read 12 bytes; unknown types are read as 2 bytes each.
        /// </summary>
        public byte[] ReadValues(uint offset, TiffFieldType type, int count) {
            Seek(offset);

            switch(type) {
                case TiffFieldType.Byte:
                case TiffFieldType.ASCII:
                case TiffFieldType.SByte:
                case TiffFieldType.Undefined:
                    return ReadBytes(count);
                case TiffFieldType.UShort:
                case TiffFieldType.Short:
                    return ReadBytes(count*2);
                case TiffFieldType.ULong:
                case TiffFieldType.Long:
                case TiffFieldType.Float:
                    return ReadBytes(count*4);
                case TiffFieldType.URational:
                case TiffFieldType.Rational:
                case TiffFieldType.Double:
                    return ReadBytes(count*8);
                default:
                    return ReadBytes(count*2);
            }
        }

        /// <summary>
        /// Offsets here always count from the start of the stream.
        /// </summary>
        private void Seek(uint offset) {
            Seek(offset, SeekOrigin.Begin);
        }

        /// <summary>
        /// The uint offset widens to long and cannot be negative, so a Current or End origin can
        /// only move forward.
        /// </summary>
        public void Seek(uint offset, SeekOrigin origin) {
            BaseStream.Seek(offset, origin);
        }

        public TiffFileHeader FileHeader {
            get {
                return _fileHeader;
            }
        }

        public GeoKeyDirectory GeoKeyDirectory {
            get {
                return _GKD;
            }
        }

        public ImageFileDirectory ImageFileDirectory {
            get {
                return _IFD;
            }
        }

        public bool IsGeoTiff {
            get {
                return _isGeoTiff;
            }
        }
    }
}
