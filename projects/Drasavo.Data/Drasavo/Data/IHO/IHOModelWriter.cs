/*
 * Serialises an IHOENCDataModel into one binary file in the SENC subfolder, in the exact field
 * order IHOModelReader.Read expects. Save writes the version and header first. Each spatial and
 * feature then goes out as an int type tag followed by the record, which writes itself when Accept
 * calls back into Visit with the shared BinaryWriter. The two update identifier lists and the
 * hardware flag and id close the file. FileVersion picks the extension and is the first value
 * written.
 */
namespace Drasavo.Data.IHO
{
    using Drasavo.Data.General;
    using global::Quamero.Data.IHO.Model;
    using System;
    using System.IO;

    /// <summary>
    /// Saves the updated ENCS into a file for faster reading
    /// </summary>
    public class IHOModelWriter : global::Quamero.Data.IHO.Model.IHOModelVisitor
    {
        /// <summary>
        /// Base folder; output goes to its SENC subfolder.
        /// </summary>
        private readonly string rootFolder;

        /// <summary>
        /// Writes the imo model to JENC files for reading by DRASAVO client.
        /// </summary>
        public IHOModelWriter(string rootFolder, int fileVersion)
        {
            // The folder is created up front so that File.Open with FileMode.Create only has to
            // make the file.
            this.rootFolder = rootFolder;
            this.FileVersion = fileVersion;
            if (!Directory.Exists(WorkingFolder))
            {
                Directory.CreateDirectory(WorkingFolder);
            }
        }

        /// <summary>
        /// Returns the path it built; that path is returned even when writing fails partway, and an
        /// empty string comes back when both names are null or when the failure came before the
        /// path was built.
        /// </summary>
        public string Save(IHOENCDataModel model, string name = "")
        {
            string path = string.Empty;

            // name defaults to "", so this early exit is taken only when null is passed
            // explicitly.
            if (null == name && null == model.DataSetName)
            {
                return "";
            }

            try
            {
                string ext;

                // Version 4 and below use .jenc and later versions .senc, matching the reader's
                // lookup.
                if (FileVersion <= 4)
                {
                    ext = ".jenc";
                }
                else
                {
                    ext = ".senc";
                }
                // An explicit name wins over DataSetName, and either way its extension is stripped
                // first: a name of "CELL1.000" becomes "CELL1.senc" at version 6.
                if (string.IsNullOrWhiteSpace(name))
                {
                    path = Path.Combine(WorkingFolder, Path.GetFileNameWithoutExtension(model.DataSetName) + ext);
                }
                else
                {
                    path = Path.Combine(WorkingFolder, Path.GetFileNameWithoutExtension(name) + ext);
                }

                // FileMode.Create overwrites an existing file of the same name.
                using (Stream stream = File.Open(path, FileMode.Create))
                {
                    this.BinaryWriter = new BinaryWriter(stream);
                    try
                    {
                        // The version must come first, because IHOModelReader reads it before
                        // anything else and uses it to decide whether a header follows.
                        BinaryWriter.Write(this.FileVersion);

                        // write out the metadata for the datamodel
                        BinaryWriter.Write(model.DataSetName);
                        BinaryWriter.Write(model.ProducingAgency);
                        // Stored as a string; the reader parses it back with int.Parse.
                        BinaryWriter.Write(model.EditionNumber.ToString());
                        BinaryWriter.Write(model.BaseCellUpdateNumber);
                        BinaryWriter.Write(model.LastUpdateNumberApplied);
                        BinaryWriter.Write(model.UsageBand);
                        BinaryWriter.Write(model.CompilationScale);
                        BinaryWriter.Write(model.CoordinateMultiplicationFactor);
                        BinaryWriter.Write(model.SoundingMultiplicationFactor);

                        BinaryWriter.Write(model.MaxObjectIdentifier);
                        BinaryWriter.Write(model.MaxRecordIdentier);
                        BinaryWriter.Write((int)model.VerticalDatum);
                        BinaryWriter.Write((int)model.HorizontalDatum);
                        BinaryWriter.Write((int)model.SoundingDatum);

                        BinaryWriter.Write(model.UnitsOfDepth);
                        BinaryWriter.Write(model.UnitsOfHeight);

                        // write out the spatial records
                        int count = model.Spatials.Count;
                        // The count is written before the records and does not change if a record
                        // throws inside the loop.
                        BinaryWriter.Write(count);

                        int s = 0;
                        foreach (Spatial spatial in model.Spatials)
                        {
                            try
                            {
                                // The first matching test decides the tag, so the order of tests
                                // matters; an IsolatedNode derives from Node, so it is tagged Node
                                // and read back as a plain Node.
                                if (spatial is ConnectedNode)
                                {
                                    BinaryWriter.Write((int)IHOSpatialType.ConnectedNode);
                                }
                                else if (spatial is Node)
                                {
                                    BinaryWriter.Write((int)IHOSpatialType.Node);
                                }
                                else if (spatial is Edge)
                                {
                                    BinaryWriter.Write((int)IHOSpatialType.Edge);
                                }
                                else
                                {
                                    // The reader turns a None tag into a plain Spatial.
                                    BinaryWriter.Write((int)IHOSpatialType.None);
                                }

                                spatial.Accept(this);
                            }
                            catch (Exception e)
                            {
                                // A failing record is reported and the loop goes on with the next
                                // one.
                                new ExceptionHandler(e);
                            }

                            s++;
                        }
                        count = model.Features.Count;
                        BinaryWriter.Write(count);
                        foreach (Feature feature in model.Features)
                        {
                            try
                            {
                                // Tags are chosen the same way as for spatials; an unmatched
                                // feature gets IHOFeatureType.None, which the reader turns into a
                                // plain Feature.
                                if (feature is Geo)
                                {
                                    BinaryWriter.Write((int)IHOFeatureType.Geo);
                                }
                                else if (feature is Meta)
                                {
                                    BinaryWriter.Write((int)IHOFeatureType.Meta);
                                }
                                else if (feature is Collection)
                                {
                                    BinaryWriter.Write((int)IHOFeatureType.Collection);
                                }
                                else
                                {
                                    BinaryWriter.Write((int)IHOFeatureType.None);
                                }

                                feature.Accept(this);
                            }
                            catch (Exception e)
                            {
                                new ExceptionHandler(e);
                            }

                            s++;
                        }
                        // write out the meta data
                        count = model.AutoUpdateFeatures.Count;
                        // Automatic updates are written as the identifiers of the resolved feature
                        // objects.
                        BinaryWriter.Write(count);
                        foreach (Feature f in model.AutoUpdateFeatures)
                        {
                            BinaryWriter.Write(f.Identifier);
                        }

                        foreach (Feature f in model.ManualFeatures)
                        {
                            // Manual feature identifiers are merged into the model's
                            // ManualUpdatesHashtable, so Save changes the model it is given; the
                            // merged collection is what gets written.
                            model.ManualUpdatesHashtable.Add(f.Identifier);
                        }
                        count = model.ManualUpdatesHashtable.Count;
                        BinaryWriter.Write(count);
                        foreach (var id in model.ManualUpdatesHashtable)
                        {
                            BinaryWriter.Write(id);
                        }
                        // The closing pair the reader checks from version 2 on: the flag and this
                        // machine's S63ProtectionScheme.HWID.
                        BinaryWriter.Write(model.IsHWIDRequired);
                        BinaryWriter.Write(Drasavo.Data.ENC.OEMProcesses.S63ProtectionScheme.HWID);

                    }
                    finally
                    {
                        // Disposing the writer flushes and closes the stream under it.
                        BinaryWriter?.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported through ExceptionHandler rather than thrown to the caller.
                new ExceptionHandler(e);
            }

            return path;
        }

        public string WorkingFolder
        {
            get
            {
                return Path.Combine(this.rootFolder, "SENC");
            }
        }

        public BinaryWriter BinaryWriter
        {
            get;
            private set;
        }


        /// <summary>
        /// Called back by Accept; each record writes its own fields to the open BinaryWriter.
        /// </summary>
        public void Visit(global::Quamero.Data.IHO.Data.IHOObject o)
        {
            o.Write(BinaryWriter);
        }

        /// <summary>
        /// Set once in the constructor and written as the file's first value.
        /// </summary>
        public int FileVersion
        {
            get;
            private set;
        }

    }
}
