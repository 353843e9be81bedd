namespace Quamero.Data.IHO
{
 
    /// <summary>
    /// Topology relation of a pointer; 255 is the null value, which fits in one byte.
    /// </summary>
    public enum TopologyIndicator
    {
        BeginningNode = 1,
        EndNode = 2,
        LeftFace = 3,
        RightFace = 4,
        ContainingFace = 5,
        Null = 255,

        // --- other names the parts use for the two ends of an edge
        BeginningNodeOfArc = BeginningNode,
        EndNodeOfArc = EndNode,
        First = BeginningNode,
        Last = EndNode,
        From = BeginningNode,
        To = EndNode
    }
}
