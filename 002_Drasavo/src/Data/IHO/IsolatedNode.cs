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
    }

}
