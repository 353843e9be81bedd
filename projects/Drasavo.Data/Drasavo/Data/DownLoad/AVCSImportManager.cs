/*
 * Imports an AVCS XML catalogue into the database. ParseAVCSCatalogue creates a reader that
 * enumerates cell shapes and calls WriteShapesToDb with each batch. That callback joins the
 * batch's shapes to the database's AVCS cells by name and groups them per cell. It copies title
 * and bounds from the first shape's metadata onto the cell and passes the geometry to the database
 * manager without saving. Saves happen every saveMax cells, on the reader's final call and after
 * enumeration ends, and progress goes both to this class's event and to the database manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using XMLtoSHP;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using AbstractSQLDBManager = Drasavo.Data.ENC.SQLDB.AbstractSQLDBManager;


namespace Drasavo.Data.DownLoad
{
    /// <summary>
    /// Pairs a catalogue shape with the database cell whose CellName matched the shape's metadata
    /// Name; built as the join result in WriteShapesToDb.
    /// </summary>
    public class ShapeCellMapping
    {
        public ShapeCellMapping(IO.SHP.Shape shape, IS57ENC enc)
        {
            this.Shape = shape;
            this.ENC = enc;
        }

        public IO.SHP.Shape Shape
        {
            get;
            set;
        }

        public IS57ENC ENC
        {
            get;
            set;
        }
    }

    public class AVCSImportManager
    {
        #region ' Fields '

        private readonly IENCSQLDBManager dbManager;

        /// <summary>
        /// Set for the duration of ParseAVCSCatalogue and cleared in its finally block;
        /// WriteShapesToDb reads CellCount from it to compute percentages, so the callback only
        /// works during a parse.
        /// </summary>
        private AVCSXMLReaderSlim reader;

        /// <summary>
        /// Cells processed so far in the current parse, reset to zero at the start; drives both the
        /// reported percentage and the periodic save.
        /// </summary>
        private int savedCount;

        /// <summary>
        /// Number of cells written between intermediate saves, so a save follows the 1000th cell,
        /// the 2000th cell and so on.
        /// </summary>
        private readonly int saveMax = 1000;
        #endregion ' Fields '

        #region ' Constructors '

        public AVCSImportManager(IENCSQLDBManager dbManager)
        {
            this.dbManager = dbManager;
        }
        #endregion ' Constructors '

        #region ' Events '

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged for local subscribers and also relays the same arguments to the
        /// database manager when one was supplied.
        /// </summary>
        public void NotifyProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(sender, e);
            }

            if (this.dbManager != null)
            {
                this.dbManager.NotifyProgressChanged(sender, e);

            }
        }
        #endregion '

        #region ' Public Methods '

        /// <summary>
        /// Does nothing when the file does not exist. Any exception during enumeration or saving is
        /// passed to ExceptionHandler and not rethrown, so the caller gets no failure signal.
        /// </summary>
        public void ParseAVCSCatalogue(string catalogueFilename)
        {
            if (File.Exists(catalogueFilename))
            {
                try
                {
                    this.reader = new AVCSXMLReaderSlim();

                    this.savedCount = 0;
                    // The callback and the value 100 are passed through to the reader's
                    // enumeration; each callback invocation receives one batch of shapes.
                    this.reader.EnumerateENCShapes(catalogueFilename, this.WriteShapesToDb, 100);

                    // Flushes any changes still pending after enumeration returns.
                    dbManager.SaveChanges();
                    if (reader.CatalogueTimeStamp.Ticks != 0)
                    {
                        dbManager.SaveChanges();
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler handler = new ExceptionHandler(ex);
                }
                finally
                {
                    this.reader = null;
                }
            }
        }
        #endregion ' Public Methods '

        #region ' Private Methods '

        /// <summary>
        /// Called by the reader for each batch. Shapes whose name matches no AVCS cell are dropped
        /// by the inner join.
        /// </summary>
        private void WriteShapesToDb(AVCSXMLReaderSlim.EnumerationProgress progressDetails)
        {
            var cellShapeMappings = from s 
                                      in progressDetails.Shapes 
                                    join cell
                                      in this.dbManager.AVCS on
                                         ((AVCSXMLReaderSlim.ShapeMeta)s.Tag).Name equals cell.CellName
                                    select new ShapeCellMapping(s, cell);

            // Groups shapes by cell, so a cell with several shapes in the batch gets a single
            // geometry update.
            var shapes = new Dictionary<IS57ENC, List<IO.SHP.Shape>>();

            foreach (ShapeCellMapping shapeMapping in cellShapeMappings)
            {
                List<IO.SHP.Shape> cellShapes;


                if (!shapes.TryGetValue(shapeMapping.ENC, out cellShapes))
                {
                    cellShapes = new List<IO.SHP.Shape>();
                    shapes[shapeMapping.ENC] = cellShapes;
                }

                shapes[shapeMapping.ENC].Add(shapeMapping.Shape);
            }

            foreach (KeyValuePair<IS57ENC, List<IO.SHP.Shape>> shapePair in shapes)
            {
                IS57ENC enc = shapePair.Key;
                List<IO.SHP.Shape> shapeList = shapePair.Value;

                // Title and bounds come from the first shape of the group only; the list is never
                // empty because it is created just before its first add.
                AVCSXMLReaderSlim.ShapeMeta meta = (AVCSXMLReaderSlim.ShapeMeta)shapeList[0].Tag;

                enc.Title = meta.Title;
                enc.NLat = (float)meta.Bounds.top;
                enc.SLat = (float)meta.Bounds.bottom;
                enc.WLong = (float)meta.Bounds.left;
                enc.ELong = (float)meta.Bounds.right;
                this.dbManager.UpdateGeomNoSave(enc, shapeList);

                enc.LastUpate = this.dbManager.TimeStamp;

                savedCount++;
                // Integer percentage of the reader's total cell count, e.g. 250 of 1000 cells
                // gives 25.
                int pct = (savedCount * 100) / this.reader.CellCount;
                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(pct, String.Format("Updating AVCS cell {0} from XML {1}% complete...", enc.CellName, pct)));

                // The intermediate save keeps the number of unsaved changes bounded during large
                // catalogues.
                if (savedCount % saveMax == 0)
                {
                    this.NotifyProgressChanged(this, new ProgressChangedEventArgs(pct, String.Format("Saving {0}% complete...", pct)));
                    this.dbManager.SaveChanges();
                }

            }

            // On the reader's last batch, 100% is reported and a final save is done, however many
            // cells this batch held.
            if (progressDetails.FinalCall)
            {
                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(100, String.Format("Saving 100% complete...")));
                this.dbManager.SaveChanges();
            }
        }
        #endregion ' Private Methods '
    }
}
