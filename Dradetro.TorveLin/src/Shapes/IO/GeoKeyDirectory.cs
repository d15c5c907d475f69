/*
 * Holds a GeoTIFF key directory header as four 16-bit values, alongside the list of key entries it
 * inherits. The header is either parsed from a byte array or given directly. Bytes writes it back
 * in the same field order and byte layout, so parsing eight bytes and then calling Bytes returns
 * those same eight bytes.
 */
using System;
using System.Collections.Generic;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Represents the Geo Key Directory that is stored in the Geo Tiff v1 standard.
    /// </summary>
    /// <version version="2.1.0">New class.</version>
    internal class GeoKeyDirectory : List<GeoTiffKeyEntry>
    {
        /// <version version="2.2.0">Revised for enhanced TFW support.</version>
        public const int Length = 8;

        private ushort _keyDirectoryVersion;

        private ushort _keyRevision;

        private ushort _minorRevision;

        private ushort _numberOfKeys;

        /// <summary>
        /// Reads the four fields at byte offsets 0, 2, 4 and 6 in the platform's byte order. The
        /// array needs at least Length bytes, or BitConverter throws. The inherited list starts
        /// empty here.
        /// </summary>
        internal GeoKeyDirectory(byte[] bytes)
        {
            _keyDirectoryVersion = BitConverter.ToUInt16(bytes, 0);
            _keyRevision = BitConverter.ToUInt16(bytes, 2);
            _minorRevision = BitConverter.ToUInt16(bytes, 4);
            _numberOfKeys = BitConverter.ToUInt16(bytes, 6);
        }

        /// <summary>
        /// The key count is stored exactly as given and is not compared with the entries later
        /// added to the list.
        /// </summary>
        public GeoKeyDirectory(ushort keyDirectoryVersion, ushort keyRevision, ushort minorRevision, ushort numberOfKeys)
        {
            _keyDirectoryVersion = keyDirectoryVersion;
            _keyRevision = keyRevision;
            _minorRevision = minorRevision;
            _numberOfKeys = numberOfKeys;
        }

        /// <summary>
        /// Each two-byte field is copied directly after the previous one, at offsets 0, 2, 4 and 6,
        /// giving 8 bytes in total to match Length. Only the header fields are written; the list's
        /// entries are not included.
        /// </summary>
        public byte[] Bytes()
        {
            Byte[] bytes1 = BitConverter.GetBytes(_keyDirectoryVersion);
            Byte[] bytes2 = BitConverter.GetBytes(_keyRevision);
            Byte[] bytes3 = BitConverter.GetBytes(_minorRevision);
            Byte[] bytes4 = BitConverter.GetBytes(_numberOfKeys);
            Byte[] bytes = new Byte[bytes1.Length + bytes2.Length + bytes3.Length + bytes4.Length];
            bytes1.CopyTo(bytes, 0);
            bytes2.CopyTo(bytes, bytes1.Length);
            bytes3.CopyTo(bytes, bytes1.Length + bytes2.Length);
            bytes4.CopyTo(bytes, bytes1.Length + bytes2.Length + bytes3.Length);
            return bytes;
        }

        /// <version version="2.2.0">New property.</version>
        public ushort KeyDirectoryVersion
        {
            get { return _keyDirectoryVersion; }
        }

        /// <version version="2.2.0">New property.</version>
        public ushort KeyRevision
        {
            get { return _keyRevision; }
        }

        /// <version version="2.2.0">New property.</version>
        public ushort MinorRevision
        {
            get { return _minorRevision; }
        }

        /// <version version="2.2.0">New property.</version>
        public ushort NumberOfKeys
        {
            get { return _numberOfKeys; }
        }
    }
}
