using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    /// <summary>
    /// Internal Index of shapefile for ease of access.
    /// </summary>
    public class ShapeFileIndex
    {
        /// <summary>
        /// The fields hold raw shape index values in 16-bit words, even though the field comments
        /// speak of bytes.
        /// </summary>
        public struct Entry
        {
            /// <summary>
            /// Byte offset in the file of the given record
            /// </summary>
            public Int64 offset;
            /// <summary>
            /// Length of the given record, in bytes
            /// </summary>
            public Int32 length;

            public Entry(Int32 offset, Int32 length)
            {
                this.offset = offset;
                this.length = length;
            }
        }

        // store file pointers and length for quick access
        private List<Entry> indexEntries = new List<Entry>();
        private ShapeFileReader reader;

        public Int32 Count
        {
            get { return indexEntries.Count; }
        }

        public ShapeFileIndex()
        {
        }

        /// <summary>
        /// Process given reader to extract index details
        /// </summary>
        /// <param name="reader"></param>
        public ShapeFileIndex(ShapeFileReader reader)
        {
            // Rebuilds the entries from the shapes already read, assuming the records lie back to
            // back after the 100-byte header.
            indexEntries.Clear();
            Int32 fp = 0;
            Int32 headerLength = 8;
            this.reader = reader;
            fp += 100; //skip the file header
            Entry entry;
            Byte[] headBuff;
            Int32 offsetWords, lengthWords;
            foreach (Shape shape in reader.Shapes)
            {
                headBuff = new byte[headerLength];
                // Offsets and lengths are kept in 16-bit words. The first record gives offset 50,
                // and a 120-byte record gives length 60, so the next offset is (100 + 8 + 120) / 2
                // = 114.
                offsetWords = fp / 2;
                lengthWords = shape.CalculateRecordSize() / 2; //loses last byte if odd length, but shp files should always be word aligned.
                fp += lengthWords * 2 + headerLength; //increment the pre-record file pointer ready for the next record
                entry = new Entry(offsetWords, lengthWords);
                indexEntries.Add(entry);
            }
        }

        /// <summary>
        /// Gets the Index Entry for the Shape with given Record Index
        /// </summary>
        /// <remarks>The given Record Index should be correctly offset to reflect the
        /// true position of the Shape in the .shp file.</remarks>
        /// <param name="i"></param>
        /// <returns></returns>
        public ShapeFileIndex.Entry this[int i]
        {
            get { return indexEntries[i]; }
        }

        /// <summary>
        /// Adds an entry that has been generated outside of this class
        /// </summary>
        /// <remarks>
        /// Intended to support ShapeFileFeatureReader
        /// </remarks>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        internal void AddEntry(Int32 offset, Int32 length)
        {
            indexEntries.Add(new Entry(offset, length));
        }

        /// <summary>
        /// The path is tried as given, then with ".shx" appended, then with its extension replaced
        /// by ".shx" in the same folder. The last form covers an index whose name differs only in
        /// the case of the extension.
        /// </summary>
        public void LoadFromFile(string path)
        {
            string indexFileName = path;

            //Is given path to index file?
            if (!File.Exists(path))
            {
                indexFileName = path + ".shx"; //try adding extension:
                if (!File.Exists(indexFileName))
                {
                    //fall-back , as there is no guarantee the capitalisation of the data
                    //file extension will be replicated in the index file name
                    indexFileName = Path.GetFileNameWithoutExtension(path) + ".shx";
                    indexFileName = Path.Combine(Path.GetDirectoryName(path), indexFileName);
                    if (!File.Exists(indexFileName))
                    {
                        throw new FileNotFoundException("No index file found", path);
                    }
                }
            }

            try
            {
                Int32 offsetWords, lengthWords;
                Int32 bytesRead;
                Byte bytes;
                bool cont = true;
                Byte[] entryBuff;
                bytes = 8;
                entryBuff = new Byte[bytes];
                using (FileStream indexStream = new FileStream(indexFileName, FileMode.Open, FileAccess.Read))
                {
                    // Skips the 100-byte index header. Each entry after it is a pair of big-endian
                    // word counts, offset then length.
                    indexStream.Seek(100, SeekOrigin.Begin);
                    while (cont)
                    {
                        UInt32 totalBytesRead = 0;
                        do
                        {
                            bytesRead = indexStream.Read(entryBuff, 0, bytes);
                            if (bytesRead == 0)
                                break;
                            totalBytesRead += (UInt32)bytesRead;
                        } while (totalBytesRead < 8);
                        // A trailing partial entry, or the end of the file, ends the read without
                        // adding an entry.
                        if (totalBytesRead < 8)
                            break;

                        offsetWords = ShapeFileAbstract.ReadBigEndian32BitInt(entryBuff, 0);
                        lengthWords = ShapeFileAbstract.ReadBigEndian32BitInt(entryBuff, 4);

                        indexEntries.Add(new Entry(offsetWords, lengthWords));

                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes a header copied from the reader, then one 8-byte big-endian entry per record.
        /// This needs the instance to have been built from a reader, because reader is otherwise
        /// null.
        /// </summary>
        public void SaveIndexFile(string path)
        {
            Int32 bytes = 8;
            string fileName = path;
            FileStream path_fs = null;
            try
            {
                path_fs = new FileStream(fileName, FileMode.Create);
                //Write the file header (just copy the header from original file)
                WriteHeader(path_fs);
                foreach (Entry entry in indexEntries)
                {
                    Byte[] entryBuff = new Byte[bytes];
                    // The offset is narrowed from Int64 to Int32 to fit the 4-byte field.
                    ShapeFileAbstract.WriteBigEndian32BitInt(entryBuff, 0, (Int32)entry.offset);
                    ShapeFileAbstract.WriteBigEndian32BitInt(entryBuff, 4, entry.length);
                    path_fs.Write(entryBuff, 0, bytes);
                }
            }
            finally
            {
                if (path_fs != null)
                {
                    path_fs.Close();
                    path_fs.Dispose();
                }
            }
        }

        private void WriteHeader(FileStream fs)
        {
            fs.Write(reader.FileHeader, 0, ByteLengths.FileHeader);
        }

    }
}
