namespace Quamero.Data.S101
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Quamero.Data.S100;

    /// <summary>
    /// An S-101 attribute
    /// </summary>
    public class S101Attribute : IDBItem
    {
        public S101Attribute()
        {
            this.SubAttributes = new List<S101Attribute>();
        }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        /// <param name="attributeIndex">Attribute index</param>
        /// <param name="numericFeatureCatalogueCode">Numeric feature code</param>
        /// <param name="featureCatalogueCode">Feature catalogue code</param>
        /// <param name="value">Value</param>
        /// <param name="parentIndex">
        /// Parent attribute index (0 for a top level attribute, > 0 for a subattribute of a complex attribute)
        /// </param>
        public S101Attribute(int attributeIndex, int numericFeatureCatalogueCode, string featureCatalogueCode, string value, int parentIndex = 0)
        {
            this.Index = attributeIndex;
            this.ParentIndex = parentIndex;
            this.NumericFeatureCatalogueCode = numericFeatureCatalogueCode;
            this.FeatureCatalogueCode = featureCatalogueCode;
            this.Value = value;
            this.SubAttributes = new List<S101Attribute>();
        }

        /// <summary>
        /// Attribute index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Parent attribute index (0 for a top level attribute, > 0 for a subattribute of a complex attribute)
        /// </summary>
        public int ParentIndex { get; set; }

        /// <summary>
        /// Numeric feature catalgue code
        /// </summary>
        public int NumericFeatureCatalogueCode { get; set; }

        /// <summary>
        /// Feature catalogue code
        /// </summary>
        public string FeatureCatalogueCode { get; set; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Parent attribute
        /// </summary>
        public S101Attribute Parent { get; set; }

        /// <summary>
        /// Subattributes
        /// </summary>
        public List<S101Attribute> SubAttributes { get; set; }

        /// <summary>
        /// Attribute information
        /// </summary>
        public Quamero.Data.S100.FC_Attribute AttributeInfo { get; set; }

        /// <summary>
        /// Builds "code:index", prefixed by the parent's path and a semicolon for each level. For a
        /// subattribute with index 2 whose parent is at index 1 the result is
        /// "parentCode:1;code:2".
        /// </summary>
        public string GetPath()
        {
            var path = string.Format("{0}:{1}", this.FeatureCatalogueCode, this.Index);
            var parentPath = string.Empty;
            if (this.Parent != null)
            {
                parentPath = Parent.GetPath();
                if (parentPath != string.Empty)
                {
                    parentPath += ";";
                }
            }
            path = parentPath + path;
            return path;
        }

        /// <summary>
        /// Complex attributes show their subattributes inside "{ [ ] }". With no attribute info the
        /// result is an empty string.
        /// </summary>
        public string GetInfoString()
        {
            var info = "";
            if (this.AttributeInfo != null)
            {
                var complexAttributeInfo = this.AttributeInfo as Quamero.Data.S100.FC_ComplexAttribute;
                if (complexAttributeInfo != null)
                {
                    info += string.Format("{0}:{1} ", this.AttributeInfo.Code, this.Index);
                    info += "{ [";
                    foreach (var a in this.SubAttributes)
                    {
                        info += a.GetInfoString() + " ";
                    }
                    info += "] }";
                }
                else
                {
                    info += this.AttributeInfo.Code + " ";
                    info += "= " + this.Value;
                }
            }
            return info;
        }

        /// <summary>
        /// Parent, subattributes and attribute info are not stored; only these five fields
        /// round-trip, in this order.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.Index = r.ReadInt32();
            this.ParentIndex = r.ReadInt32();
            this.NumericFeatureCatalogueCode = r.ReadInt32();
            this.FeatureCatalogueCode = r.ReadString();
            this.Value = r.ReadString();
        }

        public void Write(BinaryWriter w)
        {
            w.Write(this.Index);
            w.Write(this.ParentIndex);
            w.Write(this.NumericFeatureCatalogueCode);
            w.Write(this.FeatureCatalogueCode);
            w.Write(this.Value);
        }

        public Action OnUpdate { get; set; }
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        public override string ToString()
        {
            return this.GetInfoString();
        }
    }
}
