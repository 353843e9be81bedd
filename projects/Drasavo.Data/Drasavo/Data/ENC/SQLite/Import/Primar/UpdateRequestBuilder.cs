/*
 * Builds the XML text of an update request. The request root holds an UPDATE operation and an
 * ecdis element with the user permit. The ecdis element also carries a status list of on-board
 * cells with their edition and the latest update number found on disk. An update list names the
 * requested cells. BuildUpdateRequest creates a new document on each call, and with the empty
 * constructor all inputs are null, so the status and update lists come out empty.
 */
using System;
using Drasavo.Data.ENC.SQLDB;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;

namespace Drasavo.Data.ENC.SQLite.Import.Primar
{
    public class UpdateRequestBuilder
    {
        #region ' Constructors '

        /// <summary>
        /// Empty constructor
        /// </summary>
        public UpdateRequestBuilder()
        {
            //Do nothing
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dbmanager"></param>
        /// <param name="userPermit"></param>
        /// <param name="encs"></param>
        /// <param name="updateENCs"></param>
        public UpdateRequestBuilder(IENCSQLDBManager dbmanager, string userPermit, IEnumerable<IS57ENC> encs, IEnumerable<IS57ENC> updateENCs)
        {
            this.DbManager = dbmanager;
            this.UserPermit = userPermit;
            this.ENCs = encs;
            this.UpdateENCs = updateENCs;

        }
        #endregion

        #region ' Properties '

        public IEnumerable<IS57ENC> ENCs
        {
            get;
            private set;

        }

        public IEnumerable<IS57ENC> UpdateENCs
        {
            get;
            private set;

        }

        public string UserPermit
        {
            get;
            private set;

        }

        public XmlDocument Document
        {
            get;
            private set;
        }

        public XmlElement RequestElement
        {
            get;
            private set;
        }

        public IENCSQLDBManager DbManager
        {
            get;
            private set;
        }

        #endregion

        #region ' Public Methods '
        /// <summary>
        /// The call order sets the child order: operation, then ecdis, then update. InnerXml of the
        /// document includes the XML declaration.
        /// </summary>
        public string BuildUpdateRequest()
        {
            this.Document = new XmlDocument();
            var xmlNode = this.Document.CreateXmlDeclaration("1.0", "UTF-8", null);
            this.Document.AppendChild(xmlNode);

            Request();
            this.UpdateOperation(this.RequestElement);
            this.Ecdis(this.RequestElement);
            this.AddUpdate(this.RequestElement);

            return this.Document.InnerXml;
        }

        void Request()
        {
            this.RequestElement = this.Document.CreateElement("request");
            this.Document.AppendChild(this.RequestElement);
        }

        void UpdateOperation(XmlElement parentElement)
        {
            var updateOperation = this.Document.CreateElement("operation");
            updateOperation.InnerText = "UPDATE";
            parentElement.AppendChild(updateOperation);
        }

        void ExcludeCachableFiles(XmlElement parentElement)
        {
            var excludeCells = this.Document.CreateElement("exclude-cacheable-files");
            this.Document.AppendChild(excludeCells);
        }

        /// <summary>
        /// The ecdis element carries fixed type and version attributes and wraps the permit and
        /// status children.
        /// </summary>
        void Ecdis(XmlElement parentElement)
        {
            if (this.Document != null)
            {
                var ecdis = this.Document.CreateElement("ecdis");

                var type = this.Document.CreateAttribute("type");
                type.Value = "Quamero PP";
                ecdis.Attributes.Append(type);

                var version = this.Document.CreateAttribute("version");
                version.Value = "1";
                ecdis.Attributes.Append(version);

                this.AddUserPermit(ecdis);
                this.AddStatus(ecdis);
                parentElement.AppendChild(ecdis);
            }
        }

        void AddUserPermit(XmlElement parentElement)
        {
            var userPermit = this.Document.CreateElement("userpermit");
            userPermit.InnerText = this.UserPermit;
            parentElement.AppendChild(userPermit);
        }

        void AddStatus(XmlElement parentElement)
        {
            var status = this.Document.CreateElement("status");
            if (ENCs != null)
            {
                foreach (var enc in ENCs)
                {
                    this.AddCellStatus(status, enc);
                }
            }

            parentElement.AppendChild(status);
        }

        /// <summary>
        /// Only cells flagged as on board are reported. The edition comes from parsing the cell's
        /// permit string, and updn from the highest numeric folder on disk.
        /// </summary>
        void AddCellStatus(XmlElement parentElement, IS57ENC enc)
        {
            if (enc.IsOnBoard)
            {
                var cell = this.Document.CreateElement("cell");

                var attribute = this.Document.CreateAttribute("id");
                attribute.Value = enc.CellName;
                cell.Attributes.Append(attribute);

                var encPermit = new ENCPermit(enc.Permit.PermitString);
                attribute = this.Document.CreateAttribute("edtn");
                attribute.Value = Convert.ToString(encPermit.Edition);
                cell.Attributes.Append(attribute);

                int updn = FindLatestUpdateOnDisk(enc);
                attribute = this.Document.CreateAttribute("updn");
                attribute.Value = updn.ToString();
                cell.Attributes.Append(attribute);

                parentElement.AppendChild(cell);
            }
        }

        /// <summary>
        /// Returns the subdirectory names that parse as integers, in ascending order, e.g. folders
        /// 0, 2, 1 and tmp give 0, 1, 2.
        /// </summary>
        List<int> NumericDirNames(string directory)
        {
            var directories = Directory.GetDirectories(directory)
                                        .Select(dir => new { dir, dirName = Path.GetFileName(dir) })
                                        .Where(a => { int ignored; return int.TryParse(a.dirName, out ignored); })
                                        .Select(a => int.Parse(a.dirName));
            var sorted = new List<int>(directories);
            sorted.Sort();
            return sorted;
        }

        /// <summary>
        /// Looks for the cell folder at the product folder, then ENC_ROOT, then the first two
        /// letters of the cell name, then the cell name. Returns 0 when that folder is missing. Any
        /// exception is swallowed and also yields 0, including the one Max throws when no numeric
        /// subfolders exist.
        /// </summary>
        int FindLatestUpdateOnDisk(IS57ENC enc)
        {
            int latestUpdate = 0;
            string path = this.DbManager.VolumeLoader.GetProductFolder((ProductTypeEnum)enc.Product.ID);
            try {
                string cellPath = System.IO.Path.Combine(path, "ENC_ROOT", enc.CellName.Substring(0, 2), enc.CellName);
                if (!Directory.Exists(cellPath))
                    return 0;
                latestUpdate = NumericDirNames(cellPath).Max();
            }
            catch { }
            return latestUpdate;
        }


        /// <summary>
        /// Each UpdateENCs cell becomes a cell element carrying only its id.
        /// </summary>
        void AddUpdate(XmlElement parentElement)
        {
            var update = this.Document.CreateElement("update");
            if (ENCs != null)
            {
                foreach (var enc in UpdateENCs)
                {
                    this.AddCell(update, enc);
                }
            }

            parentElement.AppendChild(update);
        }

        void AddCell(XmlElement parentElement, IS57ENC enc)
        {
            var cell = this.Document.CreateElement("cell");

            var attribute = this.Document.CreateAttribute("id");
            attribute.Value = enc.CellName;
            cell.Attributes.Append(attribute);

            parentElement.AppendChild(cell);
        }
        #endregion
    }
}
