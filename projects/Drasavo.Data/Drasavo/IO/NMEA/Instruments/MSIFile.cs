/*
 * Turns a parsed KML file into three name-keyed maps of maritime safety items. LoadFromFile walks
 * every folder's placemarks and skips those without coordinates. A "Point" placemark becomes an
 * MsiPoint; every other placemark becomes an MsiPolyLine, which goes to Areas when its geometry
 * type is "Polygon" and to Lines otherwise. The maps are never cleared, so loading a second file
 * merges into them, and a repeated name replaces the earlier item.
 */
using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer.GlobeView;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// The maritime safety information of one navigational warnings file (the NAVWARN KML that
    /// NavWarningsManager downloads): every placemark becomes a point, a line or a closed area,
    /// keyed by its name, with its description as the message.
    /// </summary>
    public class MSIFile
    {
        public Dictionary<string, IMsiPoint> Points { get; private set; } = new Dictionary<string, IMsiPoint>();

        public Dictionary<string, IMsiPolyLine> Lines { get; private set; } = new Dictionary<string, IMsiPolyLine>();

        public Dictionary<string, IMsiPolyLine> Areas { get; private set; } = new Dictionary<string, IMsiPolyLine>();

        // ---------------------------------------------------------------------
        // Loading

        public void LoadFromFile(string fileName)
        {
            var kmlFileReader = new KmlFileReader(fileName);
            kmlFileReader.ParseFile();

            foreach (Folder folder in kmlFileReader.FoldersDictionary.Values)
            {
                foreach (PlaceMark placeMark in folder.PlaceMarkDictionary.Values)
                {
                    // Placemarks with no coordinates are dropped, so every stored item has at
                    // least one position and Points[0] below is always in range.
                    if (placeMark.Points == null || placeMark.Points.Count == 0)
                    {
                        continue;
                    }

                    // KML points hold X longitude and Y latitude.
                    if (placeMark.GeometryType == "Point")
                    {
                        // Index assignment rather than Add, so a name seen twice, even in another
                        // folder, replaces the earlier point instead of throwing.
                        Points[placeMark.Name] = new MsiPoint()
                        {
                            Name = placeMark.Name,
                            Msg = placeMark.Description,
                            Position = new GeogPosition(placeMark.Points[0].Y, placeMark.Points[0].X),
                        };
                        continue;
                    }

                    // Any geometry type other than "Point" reaches this line, including
                    // unrecognised ones, which are then stored as open lines.
                    var line = new MsiPolyLine()
                    {
                        Name = placeMark.Name,
                        Msg = placeMark.Description,
                        IsCLosed = placeMark.GeometryType == "Polygon",
                    };

                    foreach (Drasavo.Data.Point point in placeMark.Points)
                    {
                        line.Positions.Add(new GeogPosition(point.Y, point.X));
                    }

                    if (line.IsCLosed)
                    {
                        Areas[placeMark.Name] = line;
                    }
                    else
                    {
                        Lines[placeMark.Name] = line;
                    }
                }
            }
        }
    }
}
