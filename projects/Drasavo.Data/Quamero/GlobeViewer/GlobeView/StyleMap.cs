using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// A KML StyleMap: its id and the key (e.g. "normal", "highlight") to style URL pairs.
    /// </summary>
    public class StyleMap
    {
        public string Id { get; set; }
        public Dictionary<string, string> KeyValuePair { get; } = new Dictionary<string, string>();
    }
}
