using System.Collections.Generic;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A layer of viewing groups. ViewingGroupIds are read from the catalogue; ViewingGroups are
    /// linked once every group is known. A layer no display mode names is independent.
    /// </summary>
    public class ViewingGroupLayer
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsIndependent { get; set; }
        public List<string> ViewingGroupIds { get; set; } = new List<string>();
        public List<ViewingGroup> ViewingGroups { get; set; } = new List<ViewingGroup>();
    }
}
