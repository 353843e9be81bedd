/*
 * Appends one comma-separated line per ENC update decision to Database/ENCUpdate.Log under the
 * root folder. The constructor creates that folder. Each Log call opens the file, appends and
 * closes it again, so lines from successive calls accumulate. Write errors are passed to
 * ExceptionHandler and not rethrown.
 */
using System;
using System.IO;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ENCUpdateLogger: IENCUpdateLogger
    {
        public ENCUpdateLogger(string rootFolder)
        {
            this.RootFolder = rootFolder;
            this.AssertFolder();
        }

        string RootFolder { get; set; }
        string FileName {
            get {
                return Path.Combine(RootFolder, "Database", "ENCUpdate.Log");
            }
        }
        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders of the Database
        /// folder.
        /// </summary>
        void AssertFolder()
        {
            FileInfo fi = new FileInfo(FileName);
            if (!Directory.Exists(fi.DirectoryName))
                Directory.CreateDirectory(fi.DirectoryName);
        }
        public void Log(string id, string msg, bool isManual, bool updateAccepted)
        {
            try
            {
                using (StreamWriter w = File.AppendText(FileName))
                {
                    string txt;
                    // For manual updates the msg argument is replaced by fixed text, and the mode
                    // column always reads Manual.
                    if (isManual) //Mariner Update 
                        txt = string.Format("{0} , {1} , {2} , {3} , {4} ", id, "Mariner Update", isManual ? "Manual" : "Automatic", updateAccepted ? "Accepted" : "Rejected", DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss"));
                    else
                        txt = string.Format("{0} , {1} , {2} , {3} , {4} ", id, msg, isManual ? "Manual" : "Automatic", updateAccepted ? "Accepted" : "Rejected", DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss"));
                    w.WriteLine(txt);
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHandler and swallowed, so a failed write
                // loses the line without the caller knowing.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Adds a recordName column after the id, and stamps the time as yyyyMMdd rather than the
        /// dd-MMM-yyyy used by the other overload.
        /// </summary>
        public void Log(string id, int recordName, string msg, bool isManual, bool updateAccepted)
        {
            try
            {
                using (StreamWriter w = File.AppendText(FileName))
                {
                    string txt;
                    txt = string.Format("{0} , {1} , {2} , {3} , {4}, {5} ", id, recordName, msg, isManual ? "Manual" : "Automatic", updateAccepted ? "Accepted" : "Rejected", DateTime.UtcNow.ToString("yyyyMMdd HH:mm:ss"));
                    w.WriteLine(txt);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

    }
}
