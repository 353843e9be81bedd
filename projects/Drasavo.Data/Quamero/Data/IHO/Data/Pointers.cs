namespace Quamero.Data.IHO.Data {
    /// <summary>
    /// Defaults describe a forward, exterior, shown link, so new SpatialPointer() gets those values
    /// rather than zeros with Null meanings.
    /// </summary>
    public struct SpatialPointer {

        /// <summary>
        /// Name defaults to 0; nothing here checks that it refers to an existing record.
        /// </summary>
        public SpatialPointer(ulong name = 0, Orientation orientation = Orientation.Forward,
            UsageIndicator usageIndicator = UsageIndicator.Exterior,
            MaskIndicator maskIndicator = MaskIndicator.Show) {

            Name = name;
            Orientation = orientation;
            UsageIndicator = usageIndicator;
            MaskIndicator = maskIndicator;
        }

        public ulong Name { get; set; }
        public Orientation Orientation { get; set; }
        public UsageIndicator UsageIndicator { get; set; }
        public MaskIndicator MaskIndicator { get; set; }
    }
}

namespace Quamero.Data.IHO.Data {
    /// <summary>
    /// S-57 (ed 3.1) 7.4.2.2h
    /// </summary>
    public struct VectorPointer {
        /// <summary>
        /// Vector record pointer constructor
        /// S-57 (ed 3.1) 7.4.2.2h
        /// ISO8211 7.10.3.3
        /// </summary>
        /// <param name="name">Record name</param>
        /// <param name="topology">S-57 updater information Topology indicator value</param>
        /// <param name="orientation">Orientation indcator</param>
        /// <param name="usage">S-57 updater Iinformation Usage indicator value: Interior or Exterior</param>
        /// <param name="mask">S-57 updater information Mask indicator value</param>
        public VectorPointer(ulong name, TopologyIndicator topology, Orientation orientation = Orientation.Null,
            UsageIndicator usage = UsageIndicator.Null, MaskIndicator mask = MaskIndicator.Null) {
            // Unlike SpatialPointer, orientation, usage and mask default to Null here, so the
            // caller states only what the record actually carries.
            Name = name;
            Orientation = orientation;
            UsageIndicator = usage;
            TopologyIndicator = topology;
            MaskIndicator = mask;
        }

        public ulong Name { get; set; }
        public Orientation Orientation { get; set; }
        public UsageIndicator UsageIndicator { get; set; }
        public TopologyIndicator TopologyIndicator { get; set; }
        public MaskIndicator MaskIndicator { get; set; }
    }
}
