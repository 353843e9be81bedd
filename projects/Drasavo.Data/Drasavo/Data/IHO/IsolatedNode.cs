using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Base definition of a bounding node that represents a spot
    /// </summary>
    public class IsolatedNode : Node
    {
        public IsolatedNode(ulong identifier)
            : base(identifier)
        {
        }

        public IsolatedNode(IVectorRecordId encodingID) :
            base(encodingID)
        {
        }

        /// <summary>
        /// A new node for a manual update, numbered like the connected nodes and edges.
        /// </summary>
        public IsolatedNode(uint encodingID) :
            base(new VectorRecordID(RecordName.VectorIsolatedNode, encodingID))
        {
        }
    }

}
