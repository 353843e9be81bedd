using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Drasavo.Data.General;

namespace Quamero.Data.S100.S101.Portrayal_Catalogue
{
    /// <summary>
    /// The alert catalogue the portrayal catalogue names: each alert's id and description, looked
    /// up when a portrayal rule raises an alert.
    /// </summary>
    public class S101AlertCatalogue
    {
        private readonly string folder;

        public S101AlertCatalogue(string folder)
        {
            this.folder = folder;
        }

        public Dictionary<string, Alert> Alerts { get; } = new Dictionary<string, Alert>();

        /// <summary>
        /// Reads the alert elements of the file (relative to the portrayal catalogue folder); a
        /// missing file leaves the catalogue empty.
        /// </summary>
        public void Initialise(string fileName)
        {
            Alerts.Clear();
            string path = Path.Combine(folder, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);
                foreach (XmlNode node in doc.SelectNodes("//*[local-name()='alert'][@id]"))
                {
                    Alert alert = new Alert();
                    alert.Id = node.Attributes["id"].Value;
                    alert.Description = node.SelectSingleNode(".//*[local-name()='description']")?.InnerText;
                    Alerts[alert.Id] = alert;
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        public class Alert
        {
            public string Id { get; set; }
            public string Description { get; set; }
        }
    }
}
