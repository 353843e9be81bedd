/*
 * Copies the given records into a fresh S57ENCDataSet and raises progress while doing so. It then
 * encodes that set with CatalogueEncoder through a BinaryWriter that leaves the caller's stream
 * open.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// Writes catalogue records as an ISO 8211 CATALOG.031 through the CatalogueEncoder. The
    /// stream is left open for the caller.
    /// </summary>
    public class S57CatalogWriter
    {
        public event ProgressChangedEventHandler ProgressChanged;

        public void WriteCatalogFile(Stream stream, IList<CatalogRecord> records)
        {
            var dataSet = new S57ENCDataSet();
            int index = 0;
            foreach (var record in records)
            {
                index++;
                dataSet.CatalogRecordList.Add(record);
                // Progress is raised only on every tenth record, so a list of fewer than ten
                // raises no event. The percentage uses integer division: 30 of 45 gives 3000 / 45
                // = 66.
                if (ProgressChanged != null && index % 10 == 0)
                {
                    ProgressChanged(this, new ProgressChangedEventArgs(index * 100 / records.Count,
                        string.Format("Adding {0} to the catalogue...", record.FilePath)));
                }
            }
            // The final true is leaveOpen, so disposing the writer does not close the stream.
            // Flush pushes the encoded bytes out before the writer is disposed.
            using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                new CatalogueEncoder(dataSet).Encode(writer);
                writer.Flush();
            }
        }
    }
}
