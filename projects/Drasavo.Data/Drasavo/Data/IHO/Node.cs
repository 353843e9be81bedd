namespace Drasavo.Data.IHO
{
    using global::Quamero.Data.IHO.Model;

    /// <summary>
    /// Base definition of a bounding node that represents a spot
    /// </summary>
    public class Node : Spatial
    {
        public Node(ulong identifier)
            : base(identifier)
        {
        }

        protected Node(IVectorRecordId encodingID)
            : base(encodingID)
        {
        }
    }
}
