using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Drasavo.Data.General;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// Reads a KML file (the counterpart of KMLWriter) into folders of placemarks. Placemarks that
    /// stand outside any Folder are collected in a folder named after the Document (or the file).
    /// Element names are matched without their namespace, so KML 2.1 and 2.2 files both read.
    /// </summary>
    public class KmlFileReader
    {
        public KmlFileReader(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public Dictionary<string, Folder> FoldersDictionary { get; private set; } = new Dictionary<string, Folder>();

        // ---------------------------------------------------------------------
        // Parsing

        public void ParseFile()
        {
            FoldersDictionary = new Dictionary<string, Folder>();

            XDocument xDoc = XDocument.Load(FileName);

            foreach (XElement placemarkElement in xDoc.Descendants().Where(e => e.Name.LocalName == "Placemark"))
            {
                PlaceMark placeMark = ReadPlaceMark(placemarkElement);
                if (placeMark == null)
                {
                    continue;
                }

                // The nearest enclosing Folder holds the placemark; without one it goes to the
                // document's folder.
                XElement folderElement = placemarkElement.Ancestors().FirstOrDefault(e => e.Name.LocalName == "Folder");
                string folderName = folderElement != null
                    ? ChildValue(folderElement, "name")
                    : ChildValue(xDoc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Document"), "name");

                if (string.IsNullOrEmpty(folderName))
                {
                    folderName = System.IO.Path.GetFileNameWithoutExtension(FileName);
                }

                if (!FoldersDictionary.TryGetValue(folderName, out Folder folder))
                {
                    folder = new Folder() { Name = folderName, Description = ChildValue(folderElement, "description") };
                    FoldersDictionary[folderName] = folder;
                }

                folder.PlaceMarkDictionary[placeMark.Name] = placeMark;
            }
        }

        private PlaceMark ReadPlaceMark(XElement placemarkElement)
        {
            try
            {
                // The first geometry of the placemark is read; a polygon by its outer ring.
                XElement geometry = placemarkElement.Descendants().FirstOrDefault(e => e.Name.LocalName == "Point" || e.Name.LocalName == "LineString" || e.Name.LocalName == "Polygon");
                XElement coordinates = geometry?.Descendants().FirstOrDefault(e => e.Name.LocalName == "coordinates");
                if (coordinates == null)
                {
                    return null;
                }

                string name = ChildValue(placemarkElement, "name") ?? (string)placemarkElement.Attribute("id") ?? string.Empty;

                return new PlaceMark()
                {
                    Name = name,
                    Description = ChildValue(placemarkElement, "description"),
                    GeometryType = geometry.Name.LocalName,
                    Points = ReadCoordinates(coordinates.Value),
                };
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, string.Format("Error reading placemark in {0}", FileName));
                return null;
            }
        }

        /// <summary>
        /// KML coordinates are "lon,lat[,alt]" tuples separated by white space.
        /// </summary>
        private static KMLPointCollection ReadCoordinates(string text)
        {
            var points = new KMLPointCollection();
            foreach (string tuple in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = tuple.Split(',');
                if (parts.Length < 2)
                {
                    continue;
                }

                double lon = double.Parse(parts[0], CultureInfo.InvariantCulture);
                double lat = double.Parse(parts[1], CultureInfo.InvariantCulture);
                points.Add(new Drasavo.Data.Point(lon, lat));
            }

            return points;
        }

        private static string ChildValue(XElement element, string localName)
        {
            return element?.Elements().FirstOrDefault(e => e.Name.LocalName == localName)?.Value.Trim();
        }
    }
}
