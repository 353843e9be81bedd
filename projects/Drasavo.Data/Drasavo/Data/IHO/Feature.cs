/*
 * Represents a chart feature object with its attributes, its links to spatial records, its child
 * features and the set of attribute keys marked national. A feature comes from one of two paths.
 * The identification-record constructor fills the live spatials and children lists while data is
 * built. The identifier-only constructor followed by Read fills SpatialLinks and ChildFeatureID
 * with bare identifiers. Write and Read share one fixed field order, so any change to one must be
 * matched in the other. Shapes are built lazily through IHOENCDataModel and then cached.
 */
using System;
using Quamero.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using System.Collections.Generic;
using Quamero.Data.IHO.Model;
using Drasavo.IO.SHP;
using System.IO;
using System.Diagnostics;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.IHO
{
    
    public class Feature : IHOObject, IFeature, ICellFeature
    {
        /// <summary>
        /// Live links to spatial records. Spatials and IsLocatedBy both return this same list.
        /// </summary>
        private List<SpatialLink> spatials;
        private List<Feature> childFeatures;
        /// <summary>
        /// Keys of the attributes treated as national. Their values are set through SetAttribute
        /// like any other attribute.
        /// </summary>
        private HashSet<IHOAttribute> nationals;
        public int DisplayPriority;



        /// <summary>
        /// Cache for the Shapes property; null until it is first read.
        /// </summary>
        Shape[] shapes;

        public HashSet<object> GShapes = new HashSet<object>();

        /// <summary>
        /// Copies both identification records into new wrapper objects and takes the primitive,
        /// label, group and update instruction from the record. SpatialLinks and ChildFeatureID are
        /// not created on this path and stay null.
        /// </summary>
        public Feature (IObjectIdentification objectID, IFeatureRecordId recordID) : base(objectID.ObjectIdentifier) {

            this.RecordIdentifier = new FeatureRecordID(recordID);
            this.ObjectIdentifier = new ObjectID(objectID);

            spatials = new List<SpatialLink>();
            childFeatures = new List<Feature>();
            nationals = new HashSet<IHOAttribute>();

            



            this.GeometricPrimitive = recordID.ObjectGeometricPrimitive;
            this.GeoObjectLabel     = (GeoObjectLabel)recordID.ObjectLabel;
            this.FeatureGroup       = recordID.FeatureGroup;
            this.UpdateInstruction  = recordID.RecordUpdateInstruction;
        }


        public List<Feature> Children {get {return childFeatures;}}

        public int AddedByUpdateNumber {get;set;}
        
        public List<SpatialLink> Spatials {get {return spatials;}}
        
        /// <summary>
        /// Produces a feature with new identifiers but the same spatial links and child references.
        /// The lists are new, but the child Feature objects in them are shared. Every attribute and
        /// the national set are copied. The shape cache, GShapes, DisplayPriority and
        /// AddedByUpdateNumber are not copied.
        /// </summary>
        public Feature Clone (IObjectIdentification objectId, IFeatureRecordId recordId) {

            
            
            var n = new Feature (objectId, recordId);
            n.spatials = new List<SpatialLink>(spatials);
            n.childFeatures= new List<Feature>(childFeatures);


            
            foreach (IHOAttribute m in AttributeKeys) {
                n.SetAttribute (m, this.GetAttribute((int)m));
            }



            n.nationals = new HashSet<IHOAttribute> (this.nationals);
            
            return n;
        }
        
        /// <summary>
        /// Sets the value and records the key as national, so Write stores it in the nationals
        /// section.
        /// </summary>
        public void AddNationalAttribute (IHOAttribute name, String value) {
            this.SetAttribute (name, value);
            this.nationals.Add (name);
        }
        
        /// <summary>
        /// Removes both the value and the national marking. The int key is cast to IHOAttribute for
        /// the set.
        /// </summary>
        public void RemoveNationalAttribute (int key) {
            this.RemoveAttribute (key);
            this.nationals.Remove ((IHOAttribute)key);
        }
        
        public bool IsNationalAttribute(IHOAttribute name) {
            return this.nationals.Contains (name);
        }

        public List<SpatialLink> IsLocatedBy {
            get { return spatials; }
        }
        
        public ObjectID ObjectIdentifier { get; private set; }
        public FeatureRecordID RecordIdentifier {get; private set; }
        
        public GeometricPrimitive GeometricPrimitive { get; set; }
        
        public GeoObjectLabel GeoObjectLabel { get; set; }
        public int FeatureGroup { get; set; }
        
        public RecordName RecordName { get { return RecordIdentifier.RecordName; } set { RecordIdentifier.RecordName = value; } }
        public uint RecordIdentificationNumber { get { return RecordIdentifier.RecordIdentificationNumber; } set {RecordIdentifier.RecordIdentificationNumber = value; } }
        public int RecordVersion { get {return RecordIdentifier.RecordVersion; } set {RecordIdentifier.RecordVersion = value; } }
        
        
        public UpdateInstruction UpdateInstruction { get; set; }
        
        
        public void AddChild (Feature feature) {
            childFeatures.Add (feature);
        }
        
        /// <summary>
        /// Registers this feature on the spatial record first, then appends a link. By default the
        /// link is forward, masked and of Geo usage.
        /// </summary>
        public void AddSpatialReference( Spatial spatial,  bool isForward = true, 
				          bool  isMasked = true, 
				          UsageIndicator usage = UsageIndicator.Geo)
		{
            spatial.AddFeatureReference(this);
            IsLocatedBy.Add (new SpatialLink (spatial, isMasked: isMasked, isForward: isForward, usage: usage));

		}

        public override string ToString() {
            return GeometricPrimitive.ToString() + " " + GeoObjectLabel.ToString() + " " + ObjectIdentifier.ToString();
        }
        
        
        public Shape[] Shapes {
		get { 
                // Built once. Later changes to the links or the primitive do not rebuild the
                // cached array.
                if (shapes == null) {
                    
                    var builtShapes = new List <Shape>();


                    // Point and area features get a single shape derived from the feature as a
                    // whole.
                    if (this.GeometricPrimitive == GeometricPrimitive.Point ||
                        this.GeometricPrimitive == GeometricPrimitive.Area) {
                        var n = IHOENCDataModel.GetShape(this);
                        if (n != null ) {
                            
                            n.CalcExtents();
                        }


                        builtShapes.Add (n);
                        
                        
                    } else if (this.GeometricPrimitive == GeometricPrimitive.Line) {
                        
                        this.IsLocatedBy.ForEach ( (link) => {


                            var n = IHOENCDataModel.GetShape(link);
                            
                            
                            if (n != null) {
                                n.CalcExtents();
                                builtShapes.Add (n);

                            }
                            
                            
                        
                        });
                        
                        
                    }
                    
                    shapes = builtShapes.ToArray();
                }
                return shapes; 
            }
	    }




        /// <summary>
        /// Used before Read. The identifiers start at zero and at RecordName.Feature, and Read
        /// overwrites them. Both the live lists and the identifier lists are created empty.
        /// </summary>
        public Feature (ulong identifier) : base(identifier) {

            ObjectIdentifier = new ObjectID(0, 0, 0);
            RecordIdentifier = new FeatureRecordID(RecordName.Feature, 0);

            spatials = new List<SpatialLink>();
            childFeatures = new List<Feature>();
            nationals = new HashSet<IHOAttribute>();

            SpatialLinks = new List<SpatialLink> ();
            ChildFeatureID = new List<ulong> ();
        }

        public List<SpatialLink> SpatialLinks  { get; private set; }
        public List<ulong> ChildFeatureID {get; private set; }
        public HashSet<IHOAttribute> Nationals {get {return nationals;}}
        
        
        /// <summary>
        /// Layout after the base record: primitive, label, group, record name, number, version,
        /// update instruction and update number, then the four object identifier fields, each
        /// written as the integer width of its cast. Three counted sections follow: national keys,
        /// spatial links and child identifiers.
        /// </summary>
        public override void Write(BinaryWriter w) {
            base.Write(w);

            w.Write ((Int32)GeometricPrimitive);
            w.Write ((Int32)GeoObjectLabel);
            w.Write (FeatureGroup);
            
            w.Write ((Int32)RecordName);
            w.Write (RecordIdentificationNumber);
            w.Write (RecordVersion);
            w.Write ((Int32)UpdateInstruction);
            w.Write (AddedByUpdateNumber);
            
            w.Write (ObjectIdentifier.FeatureIdentificationNumber);
            w.Write ((Int32)ObjectIdentifier.FeatureIdentificationSubdivision);
            w.Write (ObjectIdentifier.ObjectIdentifier);
            w.Write ((Int32)ObjectIdentifier.ProducingAgency);
            
			int count = nationals.Count;
            w.Write  (count);

            foreach (var n in nationals) {
                w.Write((Int32)n);
            }
            



            
            count = spatials.Count;

		
            w.Write(count);
            // Each link is written as the spatial's identifier, the direction flag, the mask flag
            // and the usage as Int32. The spatial must be non-null here.
            foreach (var n in spatials) {
                w.Write(n.spatial.Identifier);
                w.Write(n.isForward);
                w.Write(n.isMasked);
                w.Write((Int32)n.usage);
            }




            
            // Only non-null children are written, and the count covers just those, so it matches
            // the identifiers that follow.
            count = childFeatures.FindAll(c => c != null).Count;
            w.Write(count);
            foreach (var f in this.Children) {
                
                if (f != null){
                    w.Write(f.Identifier);
                }
            }
            

            
        }
        
        /// <summary>
        /// Reads the fields in exactly the order Write uses. Links and children are kept only as
        /// identifiers in SpatialLinks and ChildFeatureID; spatials and Children stay empty.
        /// </summary>
        public override void Read (BinaryReader r) {
            base.Read (r);
            GeometricPrimitive = (GeometricPrimitive)r.ReadInt32();
            GeoObjectLabel     = (GeoObjectLabel) r.ReadInt32();
            FeatureGroup       = r.ReadInt32();

            RecordName = (RecordName)r.ReadInt32();
            RecordIdentificationNumber = r.ReadUInt32();
            RecordVersion = r.ReadInt32();

            UpdateInstruction = (UpdateInstruction)r.ReadInt32();
            AddedByUpdateNumber = r.ReadInt32();
            

            // Ties the record identifier to the identifier that base.Read just read.
            RecordIdentifier.RecordIdentifier = this.Identifier;
            
            ObjectIdentifier.FeatureIdentificationNumber = r.ReadUInt32();
            ObjectIdentifier.FeatureIdentificationSubdivision = (ushort)r.ReadInt32();
            ObjectIdentifier.ObjectIdentifier = r.ReadUInt64();
            ObjectIdentifier.ProducingAgency = (ushort)r.ReadInt32();
            
            
            var count = r.ReadInt32();
            
            for  ( int i = 0; i < count; i++ ) {
                Nationals.Add ((IHOAttribute) r.ReadInt32());
            }
            

            count = r.ReadInt32();
            for  ( int i = 0; i < count; i++ ) {
                // Only spatialID is set, and the link's spatial object is left unset. Usage is
                // read as UInt32, which covers the same four bytes written as Int32.
                SpatialLink l = default(SpatialLink);
                l.spatialID = r.ReadUInt64();
                l.isForward = r.ReadBoolean();
                l.isMasked = r.ReadBoolean();
                l.usage = (UsageIndicator) r.ReadUInt32();
                SpatialLinks.Add (l);
            }
            
            count = r.ReadInt32();
            for  ( int i = 0; i < count; i++ ) {
                ChildFeatureID.Add (r.ReadUInt64());
            }
            


        }


        /// <summary>
        /// Applies the values through UpdateAttributes, then marks every updated label as national,
        /// so a label that was not national becomes one.
        /// </summary>
        public void UpdateNationalAttributes (ICollection <IHOAttrValue> updates) {
            this.UpdateAttributes (updates);

            foreach (var n in updates) {
                if (!this.Nationals.Contains ((IHOAttribute)n.Label)) {
                    this.nationals.Add ((IHOAttribute)n.Label);
                }
            }


        }

        [Conditional ("DEBUG")]
        public void Dump () {
            foreach (var l in this.AttributeKeys) {
            }
        }


        /// <summary>
        /// Compiled only in DEBUG builds; calls to it are removed otherwise. Prints ToString, the
        /// identifier and one tab-indented key=value line for each attribute.
        /// </summary>
        [Conditional ("DEBUG")]
        public void Dump (TextWriter writer) {


            
            writer.WriteLine (String.Format("{0}", this));
            writer.WriteLine (String.Format("UID: {0}", this.Identifier));
            foreach (var l in this.AttributeKeys) {
                 writer.WriteLine (String.Format("\t{0}={1}", (IHOAttribute)l, this.GetStringAttribute ((IHOAttribute)l, null)));
            }
        }

        /// <summary>
        /// Explicit interface member that returns the inherited Identifier.
        /// </summary>
        ulong IFeature.Identifier => Identifier;
    }
}
