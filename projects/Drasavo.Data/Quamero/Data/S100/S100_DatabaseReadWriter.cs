/*
 * Reads and writes binary database files whose first four bytes are an int version number.
 * Instance Save and Load work on a DatabaseSegment at dbPath. They stamp or check the version and
 * hand it to the segment before its body is written or read, so version-dependent layouts line up.
 * Static Save and TryLoad do the same for a single IDBItem, and Load(string, ...) builds an
 * S101ENCDataModel from a feature catalogue. Static helpers pack float arrays as raw bytes, and
 * the visitor methods delegate straight to each item's own Write or Read.
 */
using System.IO;
using System.IO.Compression;
using System;
using Drasavo.Data.General;
using Quamero.Data.S100.S100;
using Drasavo.Data.ENC;
using PureHDF;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using System.Threading.Tasks;

namespace Quamero.Data.S100
{
    public class S100_DatabaseReadWriter : IDBVisitor
    {
        private string dbPath;
        /// <summary>
        /// Stays 1 until Save or Load replaces it with the version actually written or read.
        /// </summary>
        private int fileVersion = 1;

        /// <summary>
        /// Creates the parent directory up front; a failure goes to ExceptionHandler instead of
        /// being thrown, so construction always completes. For a bare file name the directory is
        /// empty, CreateDirectory throws, and that exception is handled the same way.
        /// </summary>
        public S100_DatabaseReadWriter(string dbPath)
        {
            this.dbPath = dbPath;
            var dir = Path.GetDirectoryName(dbPath);
            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch(Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        public int FileVersion => fileVersion;

        #region DB IO
        
        /// <summary>
        /// Widens each float to double. The values keep only float precision, so a double written
        /// with WriteAsFloat does not come back exactly.
        /// </summary>
        public static double[] ReadFloatAsDoubleBlocks(BinaryReader r, int count)
        {
            var floatArray = ReadFloatAsBlock(r, count);
            double[] result = new double[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = floatArray[i];
            }
            return result;
        }

        /// <summary>
        /// Copies the floats' memory as bytes with no count prefix, so a reader must know the
        /// count; for example, 3 floats become 12 bytes.
        /// </summary>
        public static void WriteFloatAsBlock(BinaryWriter w, float[] fArray)
        {
            byte[] byteArray = new byte[fArray.Length * 4];
            Buffer.BlockCopy(fArray, 0, byteArray, 0, byteArray.Length);
            w.Write(byteArray);
        }

        public static float[] ReadFloatAsBlock(BinaryReader r, int count)
        {
            // The array length follows the bytes actually returned, in whole floats, so a stream
            // that ends early yields fewer than count values.
            byte[] byteArray = r.ReadBytes(count * 4);
            float[] floatArray = new float[byteArray.Length / 4];
            Buffer.BlockCopy(byteArray, 0, floatArray, 0, byteArray.Length);
            return floatArray;
        }

        public static double ReadFloatAsDouble(BinaryReader r)
        {
            return r.ReadSingle();
        }
        
        /// <summary>
        /// Narrowing to float keeps about seven significant digits; ReadFloatAsDouble reads it
        /// back.
        /// </summary>
        public static void WriteAsFloat(double dValue, BinaryWriter w)
        {
            float f = (float)dValue;
            w.Write(f);
        }

        #endregion DB IO

        /// <summary>
        /// FileMode.Create overwrites any existing file. The segment is told the version before
        /// Write so its nested items choose the matching layout.
        /// </summary>
        public void Save(DatabaseSegment db)
        {
            using (var fstream = new FileStream(dbPath, FileMode.Create))
            {
                using (var w =new BinaryWriter(fstream))
                {
                    fileVersion = S100_DB.ReaderVersion;
                    w.Write(fileVersion);
                    db.SetFileVersion(fileVersion);
                    db.Write(w);

                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. A missing file leaves the segment untouched. A header
        /// outside MinFileVersion..ReaderVersion throws InvalidDataException, which surfaces when
        /// the returned task is awaited.
        /// </summary>
        public async Task Load(DatabaseSegment dbSegment)
        {
            await Task.Run(() =>
            {
                if (File.Exists(dbPath))
                {
                    using (var fstream = FileOpener.Read(dbPath))
                    {
                        using (var r = new BinaryReader(fstream))
                        {
                            int fileVersion = r.ReadInt32();
                            if (fileVersion < S100_DB.MinFileVersion || fileVersion > S100_DB.ReaderVersion)
                            {
                                throw (new InvalidDataException(string.Format("Unable to parse DB file of version {0}.", fileVersion)));
                            }
                            this.fileVersion = fileVersion;
                            dbSegment.SetFileVersion(fileVersion);
                            dbSegment.Read(r);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Creates the directory if needed and writes the ReaderVersion header, then the item. Any
        /// exception is passed to ExceptionHandler instead of reaching the caller.
        /// </summary>
        public static void Save(IDBItem dbItem, string fileName)
        {
            var path = fileName;
            try
            {
                FileInfo fi = new FileInfo(path);
                if (!Directory.Exists(fi.DirectoryName))
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }
                using (var fstream = new FileStream(path, FileMode.Create))
                {
                    using (var w = new BinaryWriter(fstream))
                    {
                        w.Write(S100_DB.ReaderVersion);
                        dbItem.Write(w);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns true when the file does not exist as well as after a good read, and false only
        /// when opening or reading throws. PostRead runs only after Read completes.
        /// </summary>
        public static bool TryLoad(string filePath, IDBItem dbItem)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    using (var fstream = new FileStream(filePath, FileMode.Open))
                    {
                        using (var r = new BinaryReader(fstream))
                        {
                            // Read only to step past the header; the version is not checked and is
                            // not passed to the item.
                            int fileVersion = r.ReadInt32();
                            dbItem.Read(r);
                            if (dbItem is IDBItemPostRead idbRead)
                                idbRead.PostRead();
                        }
                    }
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null if the file is missing or opening or reading it fails; a read error is
        /// passed to ExceptionHandler as an opening failure is.
        /// </summary>
        public S101ENCDataModel Load(string filePath,  S100FeatureCatalogue fc)
        {
            S101ENCDataModel model = null;
            if (File.Exists(filePath))
            {
                try
                {
                    using (var fstream = new FileStream(filePath, FileMode.Open))
                    {
                        using (var r = new BinaryReader(fstream))
                        {
                            try
                            {
                                // The header is skipped without a range check, and the model is
                                // built from the supplied catalogue before reading its body.
                                int fileVersion = r.ReadInt32();
                                model = new S101ENCDataModel(fc);
                                model.Read(r);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    model = null;
                    new ExceptionHandler(ex);
                }
            }
            return model;
        }

        /// <summary>
        /// Visitor entry points: they add nothing beyond calling the item's own Write or Read.
        /// </summary>
        public void WriteVisit(IDBItem item, BinaryWriter w)
        {
            item.Write(w);
        }

        public void ReadVisit(IDBItem item, BinaryReader r)
        {
            item.Read(r);
        }

    }
}
