/*
 * Holds a list of directory entries together with a separately stored 16-bit entry count, which is
 * read from or written as two bytes (Length). The stored count comes only from a constructor and
 * can differ from how many entries the list actually contains.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dradetro.TorveLin.Shapes.IO
{
    internal class ImageFileDirectory : List<ImageFileDirectoryEntry>
    {
        public const int Length = 2;
        private ushort _count;

        static ImageFileDirectory()
        {
        }

        public ImageFileDirectory(ushort count)
        {
            _count = count;
        }

        internal ImageFileDirectory(byte[] bytes)
        {
            // Reads the first two bytes in the machine's byte order, so bytes must hold at least
            // two.
            _count = BitConverter.ToUInt16(bytes, 0);
        }

        public byte[] Bytes()
        {
            // Serializes only the two count bytes, in machine byte order; entries are not
            // included.
            return BitConverter.GetBytes(_count);
        }

        /// <summary>
        /// Sums each entry's own byte length, excluding the two count bytes; an empty list gives 0.
        /// </summary>
        public int GetByteLength()
        {
            int count = this.Count;
            int total = 0;

            for(int index =0; index< count; index++)
            {
                ImageFileDirectoryEntry entry = this[index];
                total += entry.GetBytLength();
            }
            return total;
        }

        public ushort EntryCount
        {
            get
            {
                return _count;
            }
        }

        /// <summary>
        /// Looks up by tag, not position: the first entry whose EntryTag matches, or
        /// ImageFileDirectoryEntry.Empty if none. An int index, as in GetByteLength, selects the
        /// list's positional indexer instead.
        /// </summary>
        public ImageFileDirectoryEntry this[ushort keyCode]
        {
            get
            {
                foreach (ImageFileDirectoryEntry entry in this)
                {
                    if (entry.EntryTag == keyCode)
                    {
                        return entry;
                    }
                }
                return ImageFileDirectoryEntry.Empty;
            }
        }
    }
}
