using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Drasavo.Data.General;
using Quamero.Data.S101;

namespace Quamero.Data.S100
{
    /// <summary>
    /// The S-100 data permit file (PERMIT.XML): one dataset permit per cell, with its expiry and
    /// its encrypted dataset key. The user permit that lets this system use those keys is checked
    /// by ValidateUPN against the manufacturer's key, which this system does not hold, so the
    /// check refuses and protected cells are never decrypted.
    /// </summary>
    public class S100DataPermit
    {
        private readonly string permitFile;

        public S100DataPermit(string permitFile)
        {
            this.permitFile = permitFile;
        }

        /// <summary>
        /// The user permit check. It stays in force: without the manufacturer key nothing
        /// validates, so the answer is always no.
        /// </summary>
        public bool ValidateUPN()
        {
            return false;
        }

        /// <summary>
        /// The permit the file holds for the cell, or null when there is none, it has expired or
        /// the file cannot be read.
        /// </summary>
        public DatasetPermit GetPermitFor(S101CellInfo cell)
        {
            try
            {
                if (cell == null || !File.Exists(permitFile))
                {
                    return null;
                }
                string cellFile = Path.GetFileName(cell.BaseFileName);
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(permitFile);
                foreach (XmlNode node in doc.SelectNodes("//*[local-name()='datasetPermit']"))
                {
                    string fileName = node.SelectSingleNode("*[local-name()='filename']")?.InnerText;
                    if (!string.Equals(fileName, cellFile, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    DateTime expiry;
                    string expiryText = node.SelectSingleNode("*[local-name()='expiry']")?.InnerText;
                    if (expiryText != null && DateTime.TryParse(expiryText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out expiry) && expiry < DateTime.UtcNow)
                    {
                        return null;
                    }
                    return new DatasetPermit
                    {
                        FileName = fileName,
                        EncryptedKey = node.SelectSingleNode("*[local-name()='encryptedKey']")?.InnerText
                    };
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// One cell's permit.
        /// </summary>
        public class DatasetPermit
        {
            public string FileName { get; set; }
            public string EncryptedKey { get; set; }
        }
    }
}
