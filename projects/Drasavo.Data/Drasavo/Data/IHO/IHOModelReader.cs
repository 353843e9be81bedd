/*
 * Loads a chart cell saved by IHOModelWriter and rebuilds an IHOENCDataModel from it. Read picks
 * the .senc or .jenc file in the SENC subfolder and reads the header fields. It then reads the
 * typed spatial and feature records; each record parses itself when Accept routes it back to Visit
 * with the shared BinaryReader. Last come the two update identifier lists, and IHOModelLinker then
 * resolves identifiers into object references. The field order must match IHOModelWriter.Save
 * exactly, and FileVersion is overwritten by each file's stored version, so it also steers the
 * extension choice of the next Read call.
 */
using System;
using System.Diagnostics;

using System.Linq;
using System.IO;
using Drasavo.Data.ENC.OEMProcesses;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using Drasavo.Data.General;

namespace Drasavo.Data.IHO
{
    using Drasavo.Data.IHO;

    /// <summary>
    /// Reads an ENC data model
    /// </summary>
    public class IHOModelReader : global::Quamero.Data.IHO.Model.IHOModelVisitor
    {
        /// <summary>
        /// Base folder; files are looked up in its SENC subfolder (see WorkingFolder).
        /// </summary>
        private readonly string rootFolder;

        /// <summary>
        /// The working folder is created here so that later reads and any upgrade write have a
        /// directory to use; fileVersion only decides the file extension until a file has been
        /// read.
        /// </summary>
        public IHOModelReader(string rootFolder, int fileVersion)
        {

            this.rootFolder = rootFolder;

            if (!Directory.Exists(WorkingFolder))
            {
                Directory.CreateDirectory(WorkingFolder);
            }

            this.FileVersion = fileVersion;
        }

        /// <summary>
        /// Set for the length of one Read or ReadFileVersion call and disposed at its end; Visit
        /// reads from it, so records can only be parsed while a read is in progress.
        /// </summary>
        public BinaryReader BinaryReader
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the constructor value until a file is opened, then the version stored in that
        /// file's first four bytes.
        /// </summary>
        public int FileVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads an S57 data model from the file system using the cell name.
        /// </summary>
        /// <param name="cellName"></param>
        /// <returns></returns>
        public IHOENCDataModel Read(string cellName, bool autoUpGrade = true, bool deleteJenc = false)
        {
            // Stays null when no file is found, when the hardware check fails or when a version 5
            // file is met during an upgrade.
            IHOENCDataModel model = null;

            try
            {
                string path = string.Empty;

                // Versions above 4 use .senc and older ones .jenc, the same split IHOModelWriter
                // uses when it picks an extension.
                if (FileVersion > 4)
                {
                    path = Path.Combine(WorkingFolder, cellName + ".senc");
                }
                else
                {
                    path = Path.Combine(WorkingFolder, cellName + ".jenc");
                }

                // Falls back to the .jenc file when the expected .senc is missing, so a cell that
                // has not been upgraded still loads; with both missing, Read returns null.
                if (!File.Exists(path))
                {
                    path = Path.Combine(WorkingFolder, cellName + ".jenc");
                }

                Stopwatch t = new Stopwatch(); t.Start();
                // check exists then read in the model
                if (File.Exists(path))
                {
                    Stopwatch read = new Stopwatch();
                    read.Start();
                    model = new IHOENCDataModel();
                    using (Stream stream = File.Open(path, FileMode.Open))
                    {
                        this.BinaryReader = new BinaryReader(stream);
                        try
                        {
                            // The stored version replaces the constructor value, so every version
                            // test below follows the file rather than the caller.
                            this.FileVersion = BinaryReader.ReadInt32();

                            // fetch the agency data.
                            if (FileVersion >= 4)
                            {
                                // The header is present only from version 4 on; for versions 2 and
                                // 3 the next value read is the hardware flag.
                                model.DataSetName = BinaryReader.ReadString();

                                model.ProducingAgency = BinaryReader.ReadInt32();
                                // The writer stores the edition number as a string; a non-numeric
                                // value makes int.Parse throw, and the outer catch logs it.
                                model.EditionNumber = int.Parse(BinaryReader.ReadString());
                                model.BaseCellUpdateNumber = BinaryReader.ReadInt32();
                                model.LastUpdateNumberApplied = BinaryReader.ReadInt32();

                                model.UsageBand = BinaryReader.ReadInt32();
                                model.CompilationScale = BinaryReader.ReadInt32();
                                model.CoordinateMultiplicationFactor = BinaryReader.ReadDouble();
                                model.SoundingMultiplicationFactor = BinaryReader.ReadDouble();

                                // fetch the datums
                                model.MaxObjectIdentifier = BinaryReader.ReadUInt32();
                                model.MaxRecordIdentier = BinaryReader.ReadUInt32();
                                model.VerticalDatum = (VERDAT)BinaryReader.ReadInt32();
                                model.HorizontalDatum = (HORDAT)BinaryReader.ReadInt32();
                                model.SoundingDatum = (VERDAT)BinaryReader.ReadInt32();

                                // fetch the units
                                model.UnitsOfDepth = BinaryReader.ReadInt32();
                                model.UnitsOfHeight = BinaryReader.ReadInt32();
                                // Stopping here means the traced read time covers only opening the
                                // file and parsing the header, not the records.
                                read.Stop();

                                Stopwatch spatialTimer = new Stopwatch();
                                spatialTimer.Start();

                                // fetch the spatial
                                int spatialCount = BinaryReader.ReadInt32();
                                // Each record starts with an int type tag written by
                                // IHOModelWriter.Save, followed by the record's own fields.
                                for (int i = 0; i < spatialCount; i++)
                                {
                                    IHOSpatialType type = (IHOSpatialType)BinaryReader.ReadInt32();

                                    Spatial spatial;
                                    switch (type)
                                    {
                                        case IHOSpatialType.ConnectedNode:
                                            // Objects are created with a placeholder identifier of
                                            // 0; the record read through Accept then supplies the
                                            // stored data, and an unrecognised tag falls to a
                                            // plain Spatial.
                                            spatial = new IHO.ConnectedNode(0);
                                            break;
                                        case IHOSpatialType.Node:
                                            spatial = new IHO.Node(0);
                                            break;
                                        case IHOSpatialType.Edge:
                                            spatial = new IHO.Edge(0);
                                            break;
                                        default:
                                            spatial = new IHO.Spatial(0);
                                            break;
                                    }
                                    
                                    // read in the record
                                    spatial.Accept(this);

                                    // add to the data model
                                    model.AddSpatial(spatial);
                                }

                                // fetch the array of feature records
                                int featureCount = BinaryReader.ReadInt32();
                                for (int i = 0; i < featureCount; i++)
                                {
                                    // Features follow the same pattern as spatials: a type tag,
                                    // then the record read through Accept, with an unknown tag
                                    // giving a plain Feature.
                                    IHOFeatureType fType = (IHOFeatureType)BinaryReader.ReadInt32();

                                    Feature feature;
                                    switch (fType)
                                    {
                                        case IHOFeatureType.Geo:
                                            feature = new Geo(0);
                                            break;
                                        case IHOFeatureType.Meta:
                                            feature = new Meta(0);
                                            break;
                                        case IHOFeatureType.Collection:
                                            feature = new IHO.Collection(0);
                                            break;
                                        default:
                                            feature = new Feature(0);
                                            break;
                                    }
                                    // read in the record
                                    feature.Accept(this);

                                    // add to the data model
                                    model.AddFeature(feature);
                                }

                                // fetch the updates
                                featureCount = BinaryReader.ReadInt32();
                                for (int i = 0; i < featureCount; i++)
                                {
                                    // Identifiers of automatically updated features;
                                    // IHOModelLinker later looks each one up and fills
                                    // AutoUpdateFeatures.
                                    ulong updateId = BinaryReader.ReadUInt64();
                                    model.AutomaticUpdatesHashtable.Add(updateId);
                                }

                                featureCount = BinaryReader.ReadInt32();
                                for (int i = 0; i < featureCount; i++)
                                {
                                    // Identifiers of manually updated features; after both lists,
                                    // the linker's constructor wires feature children and spatial
                                    // references and resolves these into ManualFeatures, so the
                                    // linker instance itself is not kept.
                                    ulong updateId = BinaryReader.ReadUInt64();
                                    model.ManualUpdatesHashtable.Add(updateId);
                                }

                                // link the objects together
                                var linker = new IHOModelLinker(model, FileVersion);
                            }

                            // From version 2 on, the file ends with a hardware flag and id; when
                            // the flag is set and the stored id differs, ignoring case, from
                            // S63ProtectionScheme.HWID, the model is dropped and Read returns
                            // null.
                            if (FileVersion >= 2)
                            {
                                model.IsHWIDRequired = BinaryReader.ReadBoolean();
                                var hardware = BinaryReader.ReadString();
                                if (model.IsHWIDRequired && !string.Equals(S63ProtectionScheme.HWID, hardware,StringComparison.OrdinalIgnoreCase))
                                {
                                    model = null;
                                }
                            }
                        }
                        finally
                        {
                            BinaryReader?.Dispose();
                        }
                    }

                    // Traced only when a file was found.
                    Trace.Write("Drasavo read time: " + read.ElapsedMilliseconds);
                }

                t.Stop();


                // The upgrade runs only for a stored version from 1 up to one below
                // IHOENCDataModel.FileVersion, with autoUpGrade set and a model that passed the
                // hardware check.
                if (FileVersion > 0 && FileVersion < IHOENCDataModel.FileVersion && autoUpGrade && null != model)
                {
                    // A version 5 file is not rewritten; the loaded model is dropped, so the
                    // caller gets null.
                    if (FileVersion == 5)
                    {
                        model = null;
                    }
                    else
                    {
                        // up grade the file
                        var aWriter = new IHOModelWriter(rootFolder, IHOENCDataModel.FileVersion);
                        // Rewrites the cell at the current version under the name read from the
                        // header; since Save picks .senc above version 4, the new file lands
                        // beside the old .jenc.
                        aWriter.Save(model, model.DataSetName);
                    }

                    // This also runs for version 5 files, even though their model was dropped
                    // above.
                    if (deleteJenc)
                    {
                        try
                        {
                            // delete the old file so it will not roam around causing problems.
                            path = Path.Combine(WorkingFolder, cellName + ".jenc");
                            // Only the .jenc copy is deleted, whichever file was read.
                            if (File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed delete is reported but does not stop Read from returning
                            // the model.
                            new Data.General.ExceptionHandler(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading is logged and swallowed; model keeps whatever was
                // assigned before the throw, so a failure after the file was opened returns a
                // partly filled model rather than null.
                string msg = "Exception: " + e.Message + " for cell: " + cellName + " - dropping back to S57";
                Trace.WriteLine(msg);

                new ExceptionHandler(e, msg);
            }

            return model;
        }

        /// <summary>
        /// Fetches the file version from the file without initializing the file system.
        /// 
        /// <para>
        /// <para>
        /// This method is a method that should be used by clients that only want to check the file version and is not fully wanting 
        /// to load the cell
        /// </para>
        /// </para>
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public int ReadFileVersion(string fileName)
        {
            // Reads only the leading four-byte version and leaves FileVersion and any model
            // untouched; -1 means the file does not exist, and a file shorter than four bytes
            // makes ReadInt32 throw EndOfStreamException to the caller.
            if (File.Exists(fileName))
            {
                using (Stream stream = File.Open(fileName, FileMode.Open))
                {
                    this.BinaryReader = new BinaryReader(stream);
                    try
                    {
                        return BinaryReader.ReadInt32();
                    }
                    finally
                    {
                        BinaryReader?.Dispose();
                    }
                }
            }

            return -1;
        }

        public string WorkingFolder
        {
            get
            {
                // Same folder rule as IHOModelWriter.WorkingFolder, which the upgrade in Read
                // relies on to write beside the file it read.
                return Path.Combine(this.rootFolder, "SENC");
            }
        }

        /// <summary>
        /// Called back by Accept on each spatial and feature record; only valid while BinaryReader
        /// is open inside Read.
        /// </summary>
        public void Visit(global::Quamero.Data.IHO.Data.IHOObject o)
        {
            o.Read(BinaryReader);
        }
    }
}
