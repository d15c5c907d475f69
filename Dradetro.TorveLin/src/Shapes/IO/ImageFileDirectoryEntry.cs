using System;
using System.Collections.Generic;
using System.Text;

namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// Structure describing an individual TIFF Image File Directory Entry.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This structure describes an individual TIFF Image File Directory Entry.
    /// </para>
    /// </remarks>
    struct ImageFileDirectoryEntry
    {
        #region Constants

        /// <summary>
        /// The length in bytes of a stored directory entry.
        /// </summary>
        public const int Length = 12;

        #endregion

        #region Private Fields

        private ushort _entryTag;
        private ushort _fieldType;
        private uint _fieldCount;
        private uint _valueOffset;
        /// <summary>
        /// Holds value data separately; it is never read from or written into the 12 stored bytes.
        /// </summary>
        private byte[] _value;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// Represents an empty (unset) structure.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This field is readonly.
        /// </para>
        /// </remarks>
        public static readonly ImageFileDirectoryEntry Empty;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Initializes the structure.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Default static constuctor that initializes the readonly static fields.
        /// </para>
        /// </remarks>
        static ImageFileDirectoryEntry()
        {
            // All four fields are zero, so IsEmpty is true for this value and also for
            // default(ImageFileDirectoryEntry).
            Empty = new ImageFileDirectoryEntry(0, 0, 0, 0);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of a TIFF Image File Directory Entry structure.
        /// </summary>
        /// <param name="entryTag">The TIFF field ID.</param>
        /// <param name="fieldType">One of the values of <see cref="TiffFieldType"/> describing the field type constained in the entry.</param>
        /// <remarks>
        /// <para>
        /// Use this constructor with care when the value stored in the Value Offset will not fit in the local TIFF structure.
        /// See <see cref="IsLocal"/> for more information.
        /// </para>
        /// </remarks>
        public ImageFileDirectoryEntry(ushort entryTag, ushort fieldType)
            : this(entryTag, fieldType, 0, 0)
        { }

        /// <summary>
        /// Creates a new instance of a TIFF Image File Directory Entry structure.
        /// </summary>
        /// <param name="entryTag">The TIFF field ID.</param>
        /// <param name="fieldType">One of the values of <see cref="TiffFieldType"/> describing the field type constained in the entry.</param>
        /// <param name="count">The number of items of the specified field type stored in the entry.</param>
        /// <param name="valueOffset">The stored value-offset field.</param>
        /// <remarks>
        /// <para>
        /// Use this constructor with care when the value stored in the Value Offset will not fit in the local TIFF structure.
        /// See <see cref="IsLocal"/> for more information.
        /// </para>
        /// </remarks>
        public ImageFileDirectoryEntry(ushort entryTag, ushort fieldType, uint count, uint valueOffset)
        {
            _entryTag = entryTag;
            _fieldType = fieldType;
            _fieldCount = count;
            _valueOffset = valueOffset;
            _value = null;
        }

        /// <summary>
        /// Creates a new instance of a TIFF Image File Directory Entry structure from the specified array of values.
        /// </summary>
        /// <param name="bytes">A byte array containing the <see cref="ImageFileDirectoryEntry"/> values.</param>
        internal ImageFileDirectoryEntry(byte[] bytes)
        {
            // The layout is tag at 0, type at 2, count at 4 and value-offset at 8, which needs at
            // least 12 bytes. BitConverter reads in the machine's byte order, so this only matches
            // little-endian files on little-endian hosts.
            _entryTag = BitConverter.ToUInt16(bytes, 0);
            _fieldType = BitConverter.ToUInt16(bytes, 2);
            _fieldCount = BitConverter.ToUInt32(bytes, 4);
            _valueOffset = BitConverter.ToUInt32(bytes, 8);
            _value = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Checks if all the entry value can fit in the local directory entry.
        /// </summary>
        /// <value><c>true</c> if the value can be stored in the local directory entry.</value>
        /// <remarks>
        /// <para>
        /// If the value length is longer than 4 bytes then the DWORD Value-Offset field will contain
        /// a pointer to the value data stored outside the structure.
        /// </para>
        /// </remarks>
        public bool IsLocal
        {
            get
            {
                // Items whose total length exceeds 4 bytes are treated as not local; smaller sets,
                // such as two UShorts, fit in the value-offset field.
                if (GetBytLength() > 4)
                    return false;
                else
                    switch (FieldType)
                    {
                        // These types take 8 bytes per item, so even a single item is larger than
                        // the 4-byte value-offset field.
                        case TiffFieldType.URational:
                        case TiffFieldType.Rational:
                        case TiffFieldType.Double:
                            return false;
                        default:
                            return true;
                    }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts the ImageFileDirectoryEntry to a byte array.
        /// </summary>
        public byte[] Bytes()
        {
            // BitConverter gives 2 + 2 + 4 + 4 bytes, so the result is always Length (12) bytes,
            // in the same order the byte-array constructor reads.
            byte[] byt1 = BitConverter.GetBytes(_entryTag);
            byte[] byt2 = BitConverter.GetBytes(_fieldType);
            byte[] byt3 = BitConverter.GetBytes(_fieldCount);
            byte[] byt4 = BitConverter.GetBytes(_valueOffset);

            // Each field is copied in at the running sum of the earlier lengths: offsets 0, 2, 4
            // and 8.
            byte[] bytes = new byte[byt1.Length + byt2.Length + byt3.Length + byt4.Length];

            byt1.CopyTo(bytes, 0);
            byt2.CopyTo(bytes, byt1.Length);
            byt3.CopyTo(bytes, byt1.Length + byt2.Length);
            byt4.CopyTo(bytes, byt1.Length + byt2.Length + byt3.Length);

            return bytes;
        }

        /// <summary>
        /// Returns the length in bytes of the stored value
        /// </summary>
        public int GetBytLength()
        {
            // Returns the item size times the count. For example, 3 Rational items give 3 * 8 = 24
            // bytes. Unknown types fall back to 1 byte per item.
            switch (FieldType)
            {
                case TiffFieldType.Byte:
                case TiffFieldType.ASCII:
                case TiffFieldType.SByte:
                case TiffFieldType.Undefined:
                    return FieldCount;
                case TiffFieldType.UShort:
                case TiffFieldType.Short:
                    return FieldCount * 2;
                case TiffFieldType.ULong:
                case TiffFieldType.Long:
                case TiffFieldType.Float:
                    return FieldCount * 4;
                case TiffFieldType.URational:
                case TiffFieldType.Rational:
                case TiffFieldType.Double:
                    return FieldCount * 8;
                default:
                    return FieldCount;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The TIFF TAG ID.
        /// </summary>
        public ushort EntryTag
        {
            get { return _entryTag; }
        }

        /// <summary>
        /// Gets the field type
        /// </summary>
        public TiffFieldType FieldType
        {
            get { return (TiffFieldType)_fieldType; }
        }

        /// <summary>
        /// Gets/sets the number of fields
        /// </summary>
        /// <value>The number of fields</value>
        public int FieldCount
        {
            // A stored count above int.MaxValue wraps to a negative value here, and GetBytLength
            // would then return a negative length.
            get { return (int)_fieldCount; }
            set { _fieldCount = (uint)value; }
        }

        /// <summary>
        /// Gets/Sets the value offset
        /// </summary>
        public uint ValueOffset
        {
            get { return _valueOffset; }
            set { _valueOffset = value; }
        }

        /// <summary>
        /// Gets/Sets the tag value
        /// </summary>
        public byte[] Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Determines whether this is an empty (not set) item.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// <para>
        /// If the entry is not set, the method will return <see langword="true"/> and the structure
        /// will keep the <see cref="Empty"/> value.
        /// </para>
        /// </remarks>
        public bool IsEmpty
        {
            get
            {
                // The Value array is not part of this test, so an entry carrying value data but
                // with all four fields zero still counts as empty.
                return _entryTag == 0 && _fieldCount == 0 && _fieldType == 0 && _valueOffset == 0;
            }
        }

        #endregion

    }
}
