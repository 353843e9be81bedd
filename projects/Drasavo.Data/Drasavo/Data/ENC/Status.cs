/*
 * Reads INFO/STATUS.LST under a given root, skips its first line and decodes each remaining
 * comma-separated line into a StatusRecord. Only lines that DecodeLine accepts are kept. Each
 * record can then be checked against an import-history query to see whether its base CD was
 * already imported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC
{
    public class Status
    {
        public Status(string path)
        {
            Records = new List<StatusRecord>();
            // A missing file leaves Records empty rather than null.
            string filePath = Path.Combine(path, "INFO", "STATUS.LST");
            if (File.Exists(filePath))
            {
                string[] lines = File.ReadAllLines(filePath);
                // Starts at index 1, so the first line of the file is never decoded.
                for (int i = 1; i < lines.Count(); i++)
                {
                    StatusRecord r = new StatusRecord();
                    if (r.DecodeLine(lines[i]))
                    {
                        Records.Add(r);
                    }
                }
            }
        }

        public List<StatusRecord> Records { get; private set; }
    }

    public class StatusRecord
    {
        public string BaseCDNumber
        {
            get;
            private set;
        }
        public string DataServerID
        {
            get;
            private set;
        }

        public string LatestBaseCDIssueDate
        {
            get;
            private set;
        }

        public string Text
        {
            get;
            private set;
        }

        public DateTime BaseCDIssueDate
        {
            get;
            private set;
        }

        public bool DecodeLine(string line)
        {
            bool output = false;

            try
            {
                // GB ,GB664001,"26-Jun-2008", AVCS DVD  Issue No. 1  (Base )              , 20080626
                string[] items = line.Split(",".ToCharArray()).Select(s => s.Trim()).ToArray();
                // Lines with fewer than four fields return false. Trim leaves the quote marks, so
                // LatestBaseCDIssueDate keeps them, for example "26-Jun-2008" with its quotes.
                if (items.Count() >= 4)
                {
                    DataServerID = items[0];
                    BaseCDNumber = items[1];
                    LatestBaseCDIssueDate = items[2];
                    Text = items[3];
                    DateTime d;
                    // The fifth field is optional. If it is missing or not yyyyMMdd,
                    // BaseCDIssueDate stays DateTime.MinValue, yet the line is still accepted.
                    if (items.Count() > 4 && DateTime.TryParseExact(items[4], "yyyyMMdd", null, System.Globalization.DateTimeStyles.AssumeLocal, out d))
                    {
                        BaseCDIssueDate = d;
                    }
                    output = true;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return output;
        }

        public bool BaseIsInstalled(IQueryable<IImportHistory> history)
        {
            string fileReference;
            IImportHistory record = null;
            string productTypeName = String.Empty;
            // Only GB and PM map to product names. Any other id leaves the name empty, so the
            // query can match only a product type with an empty name.
            if (String.Equals(DataServerID, "GB"))
            {
                productTypeName = "AVCS";
            }
            if (String.Equals(DataServerID, "PM"))
            {
                productTypeName = "PRIMAR";
            }

            // Only interested in first instance for where there are updates (e.g. 010...)
            int num;            
            // The second character of BaseCDNumber must be a digit, otherwise the method returns
            // false without querying. A number shorter than two characters throws.
            if (Int32.TryParse(BaseCDNumber.Substring(1, 1), out num))
            {
                // A digit of 1 gives "BASE 01 " followed by LatestBaseCDIssueDate exactly as read,
                // quotes included.
                fileReference = string.Format("BASE {0:00} {1}", num, LatestBaseCDIssueDate);

                // Both product name and file reference must match exactly, and evaluating
                // FirstOrDefault runs the query against the source.
                record = history.FirstOrDefault(h => h.ProductType.Name.Equals(productTypeName) && h.FileReference.Equals(fileReference));
            }
            return record != null;
        }

    }
}
