using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;

namespace Drasavo.UI.Utils.LayerProviders
{
    /// <summary>
    /// The pilot station positions (PilotStationLayerProvider) read from PilotStations.xml, and the
    /// station nearest a port (PortLayerProvider).
    /// </summary>
    public static class GeogPositionCollectionExtensions
    {
        // --- loading

        /// <summary>
        /// Adds a position for every element of the file that carries a Latitude and a Longitude in
        /// decimal degrees, as attributes or as child elements. A missing file (Deploy not run)
        /// adds nothing.
        /// </summary>
        public static void LoadFromFile(this GeogPositionCollection positions, string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            try
            {
                foreach (XElement element in XDocument.Load(fileName).Descendants())
                {
                    string latitude = Value(element, "Latitude");
                    string longitude = Value(element, "Longitude");
                    if (latitude != null && longitude != null)
                    {
                        positions.Add(new GeogPosition(double.Parse(latitude, CultureInfo.InvariantCulture), double.Parse(longitude, CultureInfo.InvariantCulture)));
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, string.Format("Error reading {0}", fileName));
            }
        }

        private static string Value(XElement element, string name)
        {
            XAttribute attribute = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
            if (attribute != null)
            {
                return attribute.Value;
            }

            XElement child = element.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase) && !e.HasElements);
            return child?.Value;
        }

        // --- look-up

        /// <summary>
        /// The position at the shortest great-circle distance; the given position itself when the
        /// collection is empty, so the caller falls back to the port.
        /// </summary>
        public static GeogPosition Nearest(this GeogPositionCollection positions, GeogPosition position)
        {
            GeogPosition nearest = position;
            double shortest = double.MaxValue;
            foreach (GeogPosition candidate in positions)
            {
                double distance = candidate.GCDistTo(position);
                if (distance < shortest)
                {
                    shortest = distance;
                    nearest = candidate;
                }
            }

            return nearest;
        }
    }
}
