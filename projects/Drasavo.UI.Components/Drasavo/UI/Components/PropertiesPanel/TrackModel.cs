/*
 * Holds one track point as plain settable properties: display text plus a DateTime. No logic ties
 * Date, Time, Timestamp and DateTime together.
 */
using System;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public class TrackModel
    {
        public string ID { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }

        public string Wind { get; set; }

        public string StormType { get; set; }

        public string TrackType { get; set; }

        public string Colour { get; set; }

        public string Timestamp { get; set; }

        public DateTime DateTime { get; set; }
    }
}
