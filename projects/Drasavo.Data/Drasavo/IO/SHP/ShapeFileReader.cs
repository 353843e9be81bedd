/*
 * Reads shapefile geometry from a .shp stream and pairs it with attribute rows from a matching
 * dBASE file. The constructors read the 100-byte header once, then decode records one after
 * another. Point records go into Points and all other types into Shapes, and afterwards DBF rows
 * are attached to shapes by position. A second, selective mode keeps a stream open: OpenFile
 * stores a spatial index and reads the header, SelectRecord seeks to one indexed record and
 * decodes it, and Close or Dispose releases the stream. BuildIndex scans a whole file without
 * decoding geometry to produce those index entries.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.DBF;
using Drasavo.IO.Spatial;
using Drasavo.IO.SpatialIO;
using System;
using System.Collections.Generic;
using System.IO;

namespace Drasavo.IO.SHP
{
    public class ShapeFileReader : ShapeFileAbstract, IDisposable
    {
        /// <summary>
        /// Set only by OpenFile. SelectRecord(int) needs it to map a record number to a word
        /// offset, and Close refuses to run without it.
        /// </summary>
        ISpatialIndex spatialIndex;
        /// <summary>
        /// Stream kept open between OpenFile and Close/Dispose for random-access reads. Null means
        /// no file is open, which SelectRecord(offset, size) and Close check.
        /// </summary>
        Stream selectiveStream;

        /// <summary>
        /// Counts records passed through ReadRecord, whether read sequentially or by SelectRecord.
        /// </summary>
        int recordIndex;
        /// <summary>
        /// Passed to each non-point Shape as it is decoded, so it must be set before records are
        /// read. Only the constructor taking a projection sets it before reading.
        /// </summary>
        public IProjection Projection { get; set; }

        /// <summary>
        /// Null until a DBF file or stream has been read; Data exposes it.
        /// </summary>
        DbaseFileReader dbfReader;

        /// <summary>
        /// Leaves everything empty. BuildIndex uses it just to call ReadHeader and
        /// ReadRecordHeader, and OpenFile can be called on it for selective reading.
        /// </summary>
        public ShapeFileReader()
        { }

        /// <summary>
        /// Reads the header and all records from the given stream, starting wherever it stands, and
        /// leaves the stream open for the caller. No attribute data is loaded.
        /// </summary>
        public ShapeFileReader(Stream fs)
        {
            // The running word count must start at zero because ReadRecords stops once it reaches
            // FileLength minus the 50 words (100 bytes) of header.
            readLengthWords = 0;
            ReadHeader(fs);
            ReadRecords(fs);
        }

        /// <summary>
        /// Works like the single-stream constructor, then loads DBF rows from the second stream.
        /// Records must be read first so the DBF row count can be compared with Shapes.
        /// </summary>
        public ShapeFileReader(Stream shpStream, Stream dbfStream)
        {
            readLengthWords = 0;
            ReadHeader(shpStream);
            ReadRecords(shpStream);
            ReadDBFFile(dbfStream);
        }

        /// <summary>
        /// Projection is assigned before any record is decoded so that each Shape receives it. If
        /// the path does not exist, the reader stays empty and no exception is thrown.
        /// </summary>
        public ShapeFileReader(string shapeFileName, IProjection projection)
        {
            Projection = projection;
            if (File.Exists(shapeFileName))
            {
                // FileShare.Read lets other readers open the file meanwhile. The stream is closed
                // before the DBF lookup.
                using (FileStream fs = new FileStream(shapeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    readLengthWords = 0;
                    ReadHeader(fs);
                    ReadRecords(fs);
                }

                // Looks for a .dbf with the same path and base name.
                ReadDBFFile(shapeFileName);
            }
        }

        public ShapeFileReader(string shapeFileName)
        {
            if (File.Exists(shapeFileName))
            {
                using (FileStream fs = new FileStream(shapeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    readLengthWords = 0;
                    ReadHeader(fs);
                    ReadRecords(fs);
                }

                ReadDBFFile(shapeFileName);
            }
        }

        /// <summary>
        /// toRead caps how many records are attempted, including ones whose exception ReadRecords
        /// swallows.
        /// </summary>
        public ShapeFileReader(string shapeFileName, int toRead)
        {
            if (File.Exists(shapeFileName))
            {
                using (FileStream fs = new FileStream(shapeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    readLengthWords = 0;
                    ReadHeader(fs);
                    ReadRecords(fs, toRead);
                }

                ReadDBFFile(shapeFileName);
            }
        }

        /// <summary>
        /// DecodeRecord adds each non-point record here.
        /// </summary>
        List<Shape> shapes = new List<Shape>();
        public List<Shape> Shapes
        {
            get { return shapes; }
        }

        /// <summary>
        /// DecodeRecord adds Point records here, as plain coordinates without attribute rows.
        /// </summary>
        List<GPoint> points = new List<GPoint>();
        public List<GPoint> Points
        {
            get { return points; }
            set { points = value; }
        }

        public DbaseFileReader Data
        {
            get { return dbfReader; }
            // The setter discards its value, so dbfReader changes only through ReadDBFFile.
            private set { }
        }

        /// <summary>
        /// Row i is attached to shape i only when the DBF row count equals Shapes.Count. On a
        /// mismatch the reader is still kept in Data, but no shape gets a record. Because point
        /// records go to Points, a point file matches only when the DBF has no rows.
        /// </summary>
        public void ReadDBFFile(string shapeFileName)
        {
            string dbfFile = Path.ChangeExtension(shapeFileName, "dbf");
            if (File.Exists(dbfFile))
            {
                dbfReader = new DbaseFileReader(dbfFile);
                if (dbfReader.DBase.Records.Count == Shapes.Count)
                {
                    for (int i = 0; i < Shapes.Count; i++)
                    {
                        shapes[i].DbaseRecord = dbfReader.DBase.Records[i];
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first field whose name, with NUL characters removed, equals colName exactly,
        /// and returns that field of the given row, trimmed. Returns an empty string when no DBF is
        /// loaded or no field matches. row must be a valid record index.
        /// </summary>
        public string GetDataByRowAndColName(int row, string colName)
        {
            string result = "";

            if (this.Data != null)
            {
                var field0 = this.Data.DBase.FieldDescriptor[0];
                var fieldName = field0.FieldName.Trim();
                fieldName = field0.FieldName.Replace("\0", "");
                var data1 = this.Data.DBase.Records[0].FieldValues[0].Trim();

                for (int i = 0; i < this.Data.DBase.FieldDescriptor.Count; i++)
                {
                    // Only NUL characters are stripped from the stored name before the comparison,
                    // so surrounding spaces still have to match colName.
                    if (this.Data.DBase.FieldDescriptor[i].FieldName.Replace("\0", "") == colName)
                    {
                        result = this.Data.DBase.Records[row].FieldValues[i].Trim();
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Stream form of the DBF loader, with the same count rule. A null stream leaves Data
        /// unchanged.
        /// </summary>
        public void ReadDBFFile(Stream fs)
        {
            if (fs != null)
            {
                dbfReader = new DbaseFileReader(fs);
                if (dbfReader.DBase.Records.Count == Shapes.Count)
                {
                    for (int i = 0; i < Shapes.Count; i++)
                    {
                        shapes[i].DbaseRecord = dbfReader.DBase.Records[i];
                    }
                }
            }
        }

        #region Spatial Index methods

        /// <summary>
        /// Opens a shape file for reading.
        /// </summary>
        /// <param name="index">A valid Spatial Index for the Shape file.</param>
        /// <param name="shapePath">
        /// The full file pathname for the Shape File
        /// (from the root directory). For example:
        /// "LOCATION/filename.SHP".</param>
        /// <exception cref="System.ArgumentNullException">
        /// If the specified <paramref name="index"/> is null.</exception>
        public void OpenFile(ISpatialIndex index, string shapePath)
        {
            if (index == null)
                throw new ArgumentNullException("index");

            // Only the header is read here. No record is decoded until SelectRecord is called.
            spatialIndex = index;
            selectiveStream = new FileStream(shapePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            ReadHeader(selectiveStream);
        }

        /// <summary>
        /// Closes the associated file.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// If no file is open or no index is specified.</exception>
        public void Close()
        {
            if (selectiveStream == null)
                throw new InvalidOperationException("File is not open");

            if (spatialIndex == null)
                throw new InvalidOperationException("No index defined");

            // Releases only the selective stream; decoded Shapes and Points remain.
            Dispose(true);
        }

        /// <summary>
        /// Reads a record from the associated file by a zero based record index number.
        /// </summary>
        /// <param name="recordIndex">A zero based index in the range 0 to (record count - 1)</param>
        /// <exception cref="System.InvalidOperationException">
        /// If no index is set.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// If the specified <paramref name="recordIndex"/> is not in the valid range.</exception>
        public void SelectRecord(int recordIndex)
        {
            // FAILURE CONDITIONS

            if (spatialIndex == null)
                throw new InvalidOperationException("No index defined");

            // BuildIndex numbers entries from zero in file order, so recordIndex maps straight to
            // an entry.
            if ((recordIndex < 0) || (recordIndex >= spatialIndex.Entries.Length))
                throw new ArgumentOutOfRangeException("recordIndex", "Must be in range 0 to (record count - 1)");

            // GOOD
            SelectRecord(spatialIndex.Entries[recordIndex].offset, spatialIndex.Entries[recordIndex].size);
        }

        /// <summary>
        /// Reads a record from the associated file by offset and size.
        /// </summary>
        /// <param name="offset">The zero based record offset in the Shape file.</param>
        /// <param name="size">The number of bytes in the record.</param>
        /// <exception cref="System.InvalidOperationException">
        /// If the file is closed.</exception>
        public void SelectRecord(int offset, int size)
        {
            // FAILURE CONDITIONS

            if (selectiveStream == null)
                throw new InvalidOperationException("File is not open");

            // GOOD
            selectiveStream.Seek((2 * offset) - selectiveStream.Position, SeekOrigin.Current);

            // The seek above is relative to the current position by 2 × offset minus Position, so
            // it lands at absolute byte 2 × offset. For example, offset 50 gives byte 100, the
            // first record after the header. The decoded record is appended to Points or Shapes,
            // so repeated selections accumulate.
            ReadRecord(selectiveStream);
        }

        /// <summary>
        /// Builds a Spatial Index for a Shape file.
        /// </summary>
        /// <param name="shapeFile">The path to a Shape File.</param>
        public static SpatialIndex BuildIndex(string shapeFile)
        {
            ContentInfo info = new ContentInfo();
            List<IndexEntry> entries = new List<IndexEntry>();

            // Open the file
            using (FileStream shpfs = File.OpenRead(shapeFile))
            {
                // Read shape file header
                ShapeFileReader reader = new ShapeFileReader();
                reader.ReadHeader(shpfs);

                // Header bounds are four doubles at bytes 36, 44, 52 and 60, in the order xmin,
                // ymin, xmax, ymax.
                double xmin = BitConverter.ToDouble(reader.FileHeader, 36);
                double ymin = BitConverter.ToDouble(reader.FileHeader, 44);
                double xmax = BitConverter.ToDouble(reader.FileHeader, 52);
                double ymax = BitConverter.ToDouble(reader.FileHeader, 60);

                info.ContentBounds = new GBounds(xmin, ymin, xmax, ymax);

                // Only point, line and polygon types supported
                SpatialType spatialType = SpatialType.Point;
                // The file-level shape type decides the kind stored in each entry. MultiPoint is
                // indexed as Point, and any other type makes BuildIndex return null before any
                // record is read.
                switch ((ShapeType)reader.shapeType)
                {
                    case ShapeType.MultiPoint:
                        spatialType = SpatialType.Point;
                        break;

                    case ShapeType.PolyLine:
                        spatialType = SpatialType.PolyLine;
                        break;

                    case ShapeType.Polygon:
                        spatialType = SpatialType.Polygon;
                        break;

                    case ShapeType.Point:
                        spatialType = SpatialType.Point;
                        break;

                    default:
                        return null;
                }

                // Read in the index
                ulong id = 0;
                // Loops until the accumulated word count reaches FileLength less the 50-word
                // header. ReadRecordHeader adds 4 header words plus each content length, and it
                // throws InvalidDataException on a bad length, which leaves this method.
                while (reader.readLengthWords < (reader.FileLength - 50))
                {
                    // record (16-bit) offset = stream position / 2 (integer division by 2)
                    // We use 16-bit offsets for compatibility with other regular formats.
                    int offset = (int)(shpfs.Position / 2);

                    // Read record header
                    reader.ReadRecordHeader(shpfs);

                    // Read record length
                    int length = reader.recordLengthWords;

                    // Read record bounds: Shpe Type + minX, minY, maxX and maxY (each double), or Shape Type + X and Y for points
                    bool isPoint = (ShapeType)reader.shapeType == ShapeType.Point;
                    // Reads the start of the record content: a 4-byte type, then two doubles for
                    // points (20 bytes) or four bounding doubles (36 bytes). The choice follows
                    // the file header type, not each record's own type.
                    byte[] contentBounds = new byte[isPoint ? 20 : 36];
                    shpfs.Read(contentBounds, 0, contentBounds.Length);

                    xmin = BitConverter.ToDouble(contentBounds, 4);
                    ymin = BitConverter.ToDouble(contentBounds, 12);
                    // A point gets a zero-size box at its own coordinate.
                    xmax = isPoint ? xmin : BitConverter.ToDouble(contentBounds, 20);
                    ymax = isPoint ? ymin : BitConverter.ToDouble(contentBounds, 28);

                    GBounds bounds = new GBounds(xmin, ymin, xmax, ymax);

                    // id counts from 0, matching the index used by SelectRecord(int). offset and
                    // length stay in 16-bit words.
                    entries.Add(new IndexEntry(id++, xmin, ymin, xmax, ymax, offset, length, (int)spatialType));

                    // Update stream position.
                    int seekBytes = (reader.recordLengthWords * 2) - contentBounds.Length;
                    // Skips the rest of the content. For a 128-word polygon record, 256 bytes
                    // minus the 36 already read leaves a 220-byte seek to the next record header.
                    shpfs.Seek(seekBytes, SeekOrigin.Current);
                }

                info.GeometryCount = entries.Count; // geometry == RECORD count
            }

            return new SpatialIO.SpatialIndex(info, entries.ToArray());
        }

        #endregion

        /// <summary>
        /// Reads the fixed 100-byte header from the stream's current position. The file code at
        /// byte 0 and the length at byte 24 are big-endian, while version, type and bounds from
        /// byte 28 on are read with BitConverter. Returns whether the code matches the signature
        /// constant; the fields are set either way.
        /// </summary>
        public bool ReadHeader(Stream fs)
        {
            fs.Read(FileHeader, 0, 100);
            fileCode = ReadBigEndian32BitInt(FileHeader, 0);
            fileLengthWords = ReadBigEndian32BitInt(FileHeader, 24);
            fileVersion = BitConverter.ToInt32(FileHeader, 28);
            shapeType = BitConverter.ToInt32(FileHeader, 32);
            minX = BitConverter.ToDouble(FileHeader, 36);
            minY = BitConverter.ToDouble(FileHeader, 44);
            maxX = BitConverter.ToDouble(FileHeader, 52);
            maxY = BitConverter.ToDouble(FileHeader, 60);

            return fileCode == cShapeFileSignature;
        }

        /// <summary>
        /// Stops when the word count reaches FileLength less 50, or when a record header reports an
        /// impossible length. Any other exception from one record is swallowed, and the next read
        /// starts wherever the stream is. recno ends the loop only if it overflows int.
        /// </summary>
        private void ReadRecords(Stream fs)
        {
            for (int recno = 1; recno > 0; recno++)
            {
                if (readLengthWords >= (FileLength - 50))
                {
                    return;
                }
                try
                {
                    ReadRecord(fs);
                }
                catch (InvalidDataException)
                {
                    return;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same stop rules as ReadRecords(Stream), plus a limit of toRead attempts; zero or a
        /// negative value reads nothing.
        /// </summary>
        private void ReadRecords(Stream fs, int toRead)
        {
            for (int recno = 1; recno <= toRead; recno++)
            {
                if (readLengthWords >= (FileLength - 50))
                {
                    return;
                }
                try
                {
                    ReadRecord(fs);
                }
                catch (InvalidDataException)
                {
                    return;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Order matters: the header sets recordLengthWords, which sizes the content buffer, which
        /// DecodeRecord then parses.
        /// </summary>
        public void ReadRecord(Stream fs)
        {
            ReadRecordHeader(fs);
            ReadRecordContent(fs);
            DecodeRecord();
            recordIndex++;
        }

        private void ReadRecordHeader(Stream fs)
        {
            fs.Read(recordHeader, 0, 8);
            recordNumber = ReadBigEndian32BitInt(recordHeader, 0);
            recordLengthWords = ReadBigEndian32BitInt(recordHeader, 4);

            // Rejects negative lengths, lengths above FileLength and, for seekable streams,
            // content longer than the bytes left. The long cast keeps the doubling from
            // overflowing int.
            if (recordLengthWords < 0 || recordLengthWords > FileLength ||
                (fs.CanSeek && (long)recordLengthWords * 2 > fs.Length - fs.Position))
            {
                throw new InvalidDataException("Invalid shape record length.");
            }

            // Progress is tracked in 16-bit words. The 8-byte header is 4 words, so a 10-word
            // record adds 14.
            readLengthWords = readLengthWords + 4 + recordLengthWords;
        }

        private void ReadRecordContent(Stream fs)
        {
            int recordLengthBytes = recordLengthWords * 2;
            // A fresh buffer is allocated for each record; a record length of 10 words gives 20
            // bytes.
            recordContent = new byte[recordLengthBytes];
            fs.Read(recordContent, 0, recordLengthBytes);
        }

        private void DecodeRecord()
        {
            // The first 4 content bytes hold this record's own type.
            ShapeType thisShapeType = (ShapeType)BitConverter.ToInt32(recordContent, 0);

            if (thisShapeType == ShapeType.Point)
            {
                GPoint point = DecodePointRecord(recordContent);
                points.Add(point);
                return;
            }
            else
            {
                // The full content and the current Projection are handed to Shape for decoding.
                var shape = new Shape(thisShapeType, recordContent, this.Projection);
                Shapes.Add(shape);
            }
        }

        /// <summary>
        /// Point content is a 4-byte type followed by x at byte 4 and y at byte 12.
        /// </summary>
        private Drasavo.IO.Spatial.GPoint DecodePointRecord(byte[] recordContent)
        {
            int startBytePosition = 0;
            int shapeType = BitConverter.ToInt32(recordContent, startBytePosition);

            startBytePosition = startBytePosition + 4;

            double x = 0;
            double y = 0;

            x = BitConverter.ToDouble(recordContent, startBytePosition);
            startBytePosition = startBytePosition + 8;
            y = BitConverter.ToDouble(recordContent, startBytePosition);
            startBytePosition = startBytePosition + 8;


            return new GPoint(x, y);
        }

        #region IDisposable Members

        /// <summary>
        /// The finalizer passes false, so it closes nothing. The stream is closed only through
        /// Dispose() or Close().
        /// </summary>
        ~ShapeFileReader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Nulling the field makes a repeated Dispose a no-op and lets SelectRecord report the
            // file as closed.
            if (disposing && selectiveStream != null)
            {
                selectiveStream.Close();
                selectiveStream = null;
            }
        }

        #endregion
    }
}
