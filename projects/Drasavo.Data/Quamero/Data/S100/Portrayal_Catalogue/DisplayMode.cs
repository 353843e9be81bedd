using System.Collections.Generic;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A display mode (Base, Standard, Other) and the viewing group layers it shows.
    /// </summary>
    public class DisplayMode
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> ViewingGroupLayerIds { get; set; } = new List<string>();
        public List<ViewingGroupLayer> ViewingGroupLayers { get; set; } = new List<ViewingGroupLayer>();
    }
}
