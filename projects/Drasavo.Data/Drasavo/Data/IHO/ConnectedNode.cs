/*
 * Defines a connected-node record, a Node built either from a raw identifier or from an encoding
 * number under RecordName.ConnectedNode.
 */
using Quamero.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Drasavo.IO.SHP;

namespace Drasavo.Data.IHO
{
    public class ConnectedNode : Node
    {
        public ConnectedNode(ulong identifier) : base(identifier) {
                
            
            
        }

        public ConnectedNode(uint encodingID): base(new VectorRecordID(RecordName.ConnectedNode, encodingID)) {

        }
	    	
    }
}
