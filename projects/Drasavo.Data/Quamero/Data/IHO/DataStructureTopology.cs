/*
 * Numbers four topology levels 1 to 4 and uses 255, the largest byte value, for Null.
 */
namespace Quamero.Data.IHO {
    public enum DataStructureTopology {
        CartographicSpaghetti = 1,
        ChainNode = 2,
        PlanarGraph = 3,
        FullTopology = 4,
        Null = 255
    }
}
