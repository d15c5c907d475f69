/*
 * Writes TIFF image file directories and GeoTIFF key directories at chosen absolute offsets in a
 * stream. When the stream already has content, the header is taken by parsing it with a
 * GeoTiffReader over the same stream; an empty stream gets a new header. Each directory is written
 * as its own header bytes followed by each entry's bytes in enumeration order.
 */
using System.IO;

namespace Dradetro.TorveLin.Shapes.IO {
    internal class GeoTiffWriter : BinaryWriter {
        private TiffFileHeader _fileHeader;

        public GeoTiffWriter(FileStream fs) : this((Stream) fs) {
        }

        public GeoTiffWriter(Stream stream) : base(stream) {
            if (!stream.CanWrite) {
                throw new IOException("Stream not writeable");
            }

            if (stream.Length > 0) {
                // The reader parses through the shared BaseStream and seeks back to 0 when done.
                var reader = new GeoTiffReader(BaseStream);
                _fileHeader = reader.FileHeader;
            } else {
                _fileHeader = new TiffFileHeader();
            }
        }

        public GeoTiffWriter(string path, FileMode mode)
            : this(new FileStream(path, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite)) {
        }

        private void Seek(uint offset) {
            Seek(offset, SeekOrigin.Begin);
        }

        public void Seek(uint offset, SeekOrigin origin) {
            BaseStream.Seek(offset, origin);
        }

        public void WriteGeoKeyDirectory(GeoKeyDirectory directory, uint offset) {
            Seek(offset);

            Write(directory.Bytes()); // write GeoKey Directory Structure

            // Entries are enumerated under a lock on the directory, so code locking the same
            // object cannot change it mid-write.
            lock(directory) {
                foreach(GeoTiffKeyEntry entry in directory) // write GeoTiff Key Entries
                {
                    Write(entry.Bytes());
                }
            }
        }

        public void WriteImageFileDirectory(ImageFileDirectory directory, uint offset) {
            Seek(offset);

            Write(directory.Bytes()); // write Image File Directory Structure

            lock(directory) {
                foreach(ImageFileDirectoryEntry entry in directory) // write Image File Entries
                {
                    Write(entry.Bytes());
                }
            }

            // Four zero bytes end the directory chain, marking no further directory.
            Write(new byte[4]); // next IFD 4 bytes
        }

        public TiffFileHeader FileHeader {
            get {
                return _fileHeader;
            }
            set {
                _fileHeader = value;
            }
        }
    }
}
