/*
 * Loads a catalogue from a path or an open stream through S57Decoder and indexes each resulting
 * CatalogRecord by its file path. Base cells also go into a second dictionary. Both dictionaries
 * live as long as the reader and are never cleared, so reading a second catalogue merges into the
 * same maps. Exceptions inside ReadCatalog are caught and passed to ExceptionHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Drasavo.Data.General;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// Reads an exchange set catalogue (CATALOG.031) into records keyed by their file path.
    /// </summary>
    public class S57CatalogReader
    {
        #region Class Fields
        /// <summary>
        /// Keys ignore case, so two paths that differ only in letter case share one entry.
        /// </summary>
        readonly Dictionary<string, CatalogRecord> records = new Dictionary<string, CatalogRecord>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, CatalogRecord> baseCells = new Dictionary<string, CatalogRecord>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Class Properties
        /// <summary>
        /// Every record, by FILE.
        /// </summary>
        public Dictionary<string, CatalogRecord> Dictionary => records;

        /// <summary>
        /// The base cells (.000), by FILE.
        /// </summary>
        public Dictionary<string, CatalogRecord> BaseCellDictionary => baseCells;
        #endregion

        #region Class Methods
        public void ReadCatalogFile(string filePath)
        {
            // Failures from File.OpenRead, such as a missing file, happen outside ReadCatalog's
            // try block and reach the caller.
            using (var stream = File.OpenRead(filePath))
            {
                ReadCatalog(stream);
            }
        }

        public void ReadCatalog(Stream stream)
        {
            try
            {
                var decoder = new S57Decoder();
                decoder.Decode(stream);
                foreach (var record in decoder.S57DataSet.CatalogRecordList)
                {
                    // The indexer replaces any earlier record with the same path instead of
                    // throwing on a duplicate key.
                    records[record.FilePath] = record;
                    if (record.IsBaseCell)
                    {
                        baseCells[record.FilePath] = record;
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
        #endregion
    }
}
