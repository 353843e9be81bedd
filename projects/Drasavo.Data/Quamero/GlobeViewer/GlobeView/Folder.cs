using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// One KML Folder: its placemarks keyed by name, so a later placemark of the same name
    /// replaces an earlier one.
    /// </summary>
    public class Folder
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Dictionary<string, PlaceMark> PlaceMarkDictionary { get; set; } = new Dictionary<string, PlaceMark>();
    }
}
