/*
 * Holds the 8-byte TIFF file header: a two-byte byte-order mark, the constant 42, and a four-byte
 * offset to the first image directory. The byte-array constructor parses an existing header, Bytes
 * serialises one, and IsTiff and IsBigEndian check the parsed values.
 */
using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    internal struct TiffFileHeader
    {
        public const ushort BigEndian = 0x4d4d, LittleEndian = 0x4949, TiffConstant = 42;
        public const int Length = 8;
        private ushort _formatCode;     // 2
        private ushort _tiffConstant;   // 2
        private uint _offsetIFD;        // 4

        public TiffFileHeader(uint offset)
        {
            // New headers are marked little-endian, so Bytes writes every field in BitConverter's
            // machine order.
            _formatCode = LittleEndian;
            _tiffConstant = TiffConstant;
            _offsetIFD = offset;
        }

        internal TiffFileHeader(byte[] bytes)
        {
            // Both byte-order marks repeat one byte, so reading the mark in either order gives the
            // same value.
            bool isBigEndian = BitConverter.ToInt16(bytes, 0) == BigEndian;

            _formatCode = BitConverter.ToUInt16(bytes, 0);
            // The clone keeps the caller's array unchanged when the big-endian fields are reversed
            // in place.
            byte[] data = (byte[])bytes.Clone();
            if (isBigEndian)
            {
                Array.Reverse(data, 2, 2);
                Array.Reverse(data, 4, 4);
            }

            _tiffConstant = BitConverter.ToUInt16(data, 2);
            _offsetIFD = BitConverter.ToUInt32(data, 4);
        }

        /// <summary>
        /// The layout is bytes 0–1 for the mark, 2–3 for the constant and 4–7 for the offset.
        /// </summary>
        public byte[] Bytes()
        {
            byte[] formatBytes = BitConverter.GetBytes(_formatCode);
            byte[] constBytes = BitConverter.GetBytes(_tiffConstant);
            byte[] offsetBytes = BitConverter.GetBytes(_offsetIFD);
            byte[] returnValue = new byte[formatBytes.Length + constBytes.Length + offsetBytes.Length];

            formatBytes.CopyTo(returnValue, 0);
            constBytes.CopyTo(returnValue, formatBytes.Length);
            offsetBytes.CopyTo(returnValue, formatBytes.Length + constBytes.Length);

            return returnValue;
        }

        public uint DirectoryOffset
        {
            get { return _offsetIFD; }
            set { _offsetIFD = value; }
        }

        public bool IsBigEndian
        {
            get { return _formatCode == BigEndian; }
        }

        public bool IsTiff
        {
            get { return ((_formatCode == BigEndian || _formatCode == LittleEndian) & _tiffConstant == TiffConstant); }
        }
    }
}
