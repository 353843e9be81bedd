/*
 * Models an edge between two connected nodes and stores it in binary form. Write emits the node
 * identifiers after the base record. Read restores them only as StartNodeID and EndNodeID, and
 * leaves the StartNode and EndNode objects for other code to link.
 */
using System.IO;
using Quamero.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Drasavo.IO.SHP;

namespace Drasavo.Data.IHO
{
    public class Edge : Spatial
    {
        /// <summary>
        /// Filled by Read. The node objects themselves are not set when reading.
        /// </summary>
        public ulong StartNodeID;
        public ulong EndNodeID;
        
        public Edge(ulong identifier) : base(identifier) {
                
            
            
        }

        public Edge(uint encodingID): base(new VectorRecordID(RecordName.VectorEdge, encodingID)) {

        }
        
        private ConnectedNode beginningNode;
        public ConnectedNode StartNode {
            get { return beginningNode; }
            set { beginningNode = value; }
        }
        
        private ConnectedNode endNode;
        public ConnectedNode EndNode {
            get { return endNode; }
            set { endNode = value; }
        }
        

        public override void Write(BinaryWriter w) {
            base.Write(w);


            
                        
            // From FileVersion 5 on, a boolean flag comes before the identifiers. It is true,
            // followed by both identifiers, only when both nodes are set; otherwise it is false
            // with nothing after it. Older versions write the two identifiers with no flag.
            if (FileVersion >= 5 ){
                var n1 = this.StartNode != null;
                var n2 = this.EndNode != null;

                if (n1 && n2){
                    w.Write(true);
                    w.Write(this.StartNode.Identifier);
                    w.Write(this.EndNode.Identifier);
                } else if (!(n1 && n2)){
                    w.Write(false);
                }

            } else 
            {
                w.Write(this.StartNode.Identifier);
                w.Write(this.EndNode.Identifier);
            }
            
       
        }
       
        public override void Read(BinaryReader r) {
            base.Read(r);
            // Must mirror Write. With a false flag nothing more is read, and both IDs keep their
            // earlier values.
            if (FileVersion >= 5 ){
                if (r.ReadBoolean()) {
                
                    StartNodeID = r.ReadUInt64();
                    EndNodeID = r.ReadUInt64();
                }
            } else 
            {
                StartNodeID = r.ReadUInt64();
                EndNodeID = r.ReadUInt64();
            }
        }
    }
    
}
