/*
 * Represents one S-101 feature record: base object data plus geometry type, feature associations,
 * display settings and cached derived values. The shape, the scale minimum, the parsed drawing
 * instructions and the text drawing instruction are each computed on first access and then kept in
 * fields. Read and Write handle the record itself. The static ReadDrawingInstructions and
 * WriteDrawingInstructions handle drawing-instruction lists as a separate counted block, which the
 * portrayal cache stores per feature. CheckVisibility ties the feature to the global display
 * options through its viewing group.
 */
namespace Quamero.Data.S101
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Drasavo.Data.IHO;
    using Drasavo.IO.SHP;
    using Quamero.Data.S100;
    using Quamero.Data.S100.S101;

    /// <summary>
    /// An S-101 feature
    /// </summary>
    public class S101Feature : S101Object, IFeature, Quamero.Data.IHO.Model.ICellFeature
    {

        public S101Feature() : base()
        {
            this.SpatialAssoications = new List<S101SpatialAssociation>();
            this.AssociatedFeatures = new List<S101FeatureAssociation>();
            this.DisplayPriority = 0;
        }

        public S101Feature(string datasetID, uint id, int ntfc) : base(datasetID, id, ntfc)
        {
            this.SpatialAssoications = new List<S101SpatialAssociation>();
            this.AssociatedFeatures = new List<S101FeatureAssociation>();
            this.DisplayPriority = 0;
        }

        public string FeatureID
        {
            get
            {
                return this.ID;
            }
        }

        public bool HasPointInstruction;
        public int DisplayPriority { get; set; }
        public string ViewingGroup { get; set; }

        public GeometricPrimitive GeometricPrimitive { get; set; }
        public List<S101SpatialAssociation> SpatialAssoications { get; set; }
        public FC_FeatureTypeInfo FeatureTypeInfo { get; set; }
        public List<S101FeatureAssociation> AssociatedFeatures { get; set; }

        public HashSet<object> Shapes = new HashSet<object>();

        S101Attribute scaminAttrib;
        double scaminValue;

        public double ScamMin
        {
            get
            {
                // Both cache fields at their defaults mean no lookup has happened yet. With no
                // scaleMinimum attribute, the value becomes -1, so later calls skip the lookup.
                // When the attribute is found, the stored field stops later lookups even if
                // parsing left the value at 0.
                if (this.scaminAttrib == null && this.scaminValue == 0)
                {
                    this.scaminAttrib = this.Attributes.Find(a => a.FeatureCatalogueCode == "scaleMinimum");
                    if (this.scaminAttrib != null)
                    {
                        double.TryParse(this.scaminAttrib.Value, out this.scaminValue);
                    }
                    else
                    {
                        this.scaminValue = -1;
                    }
                }
                return this.scaminValue;
            }
        }

        public bool IsWaterLevelAdjusted { get; set; } = false;

        /// <summary>
        /// Uses the first attribute whose code matches key and parses its value with the invariant
        /// culture, so "12.5" reads as 12.5 on any machine. The result is left unchanged when the
        /// attribute is missing or does not parse.
        /// </summary>
        public bool TryGetDoubleAttribute(string key, ref double result)
        {
            var attr = this.Attributes.Find(a => a.FeatureCatalogueCode == key);
            double doubValue;

            if (attr != null && double.TryParse(attr.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out doubValue))
            {
                result = doubValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup as TryGetDoubleAttribute; NumberStyles.Number allows thousands
        /// separators, so "1,000" gives 1000, but a fractional value such as "2.5" fails.
        /// </summary>
        public bool TryGetIntAttribute(string key, ref int result)
        {
            var attr = this.Attributes.Find(a => a.FeatureCatalogueCode == key);
            int intValue;

            if (attr != null && int.TryParse(attr.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out intValue))
            {
                result = intValue;
                return true;
            }

            return false;
        }

        S101FeatureDrawingInstructions featureDrawingInstructions;

        public S101FeatureDrawingInstructions FeatureDrawingInstruction
        {
            get
            {
                // Built only when raw instructions exist; the DrawingInstructions setter clears
                // this cache, so the next read rebuilds it from the new list.
                if (this.featureDrawingInstructions == null && this.DrawingInstructions != null)
                {
                    this.featureDrawingInstructions = new S101FeatureDrawingInstructions(this.DrawingInstructions, this);
                }
                return this.featureDrawingInstructions;
            }
        }

        List<string> drawingInstructions;
        public List<string> DrawingInstructions { get => drawingInstructions; set { drawingInstructions = value; featureDrawingInstructions = null; } }

        S101TextDrawingInstruction textDrawingInstruction;

        public S101TextDrawingInstruction S101TextDrawingInstruction
        {
            get
            {
                // Built once, the first time parsed instructions exist: text style commands and
                // text drawing instructions from every list go into separate collections, and any
                // other item is ignored.
                if (this.FeatureDrawingInstruction != null && this.textDrawingInstruction == null)
                {
                    this.textDrawingInstruction = new S101TextDrawingInstruction();
                    foreach (var list in this.FeatureDrawingInstruction.DrawingInstructions.Values)
                    {
                        foreach (var item in list)
                        {
                            var textCommand = item as TextStyleCommand;
                            if (textCommand != null)
                            {
                                this.textDrawingInstruction.TextStyleCommands.Add(textCommand);
                            }
                            else
                            {
                                var textInstruction = item as TextDrawingInstruction;
                                if (textInstruction != null)
                                {
                                    this.textDrawingInstruction.DrawingInstructions.Add(textInstruction);
                                }
                            }
                        }
                    }
                }
                return this.textDrawingInstruction;
            }
        }

        Shape shape;
        public Shape Shape
        {
            get
            {
                if (this.shape == null)
                {
                    // S101ShapeBuilder builds the shape on first access, and later reads reuse it.
                    this.shape = S101ShapeBuilder.GetShape(this);
                }
                return this.shape;
            }
        }

        public bool CheckVisibility()
        {
            var viewGroupId = this.ViewingGroup;
            Quamero.Data.S100.S101.DisplayOptionEnabled displayOptionState = null;
            bool viewGroupEnabled;
            // A viewing group missing from the display options counts as enabled, so the feature
            // stays visible.
            if (Quamero.Data.S100.S101.S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary.TryGetValue(viewGroupId, out displayOptionState))
            {
                viewGroupEnabled = displayOptionState.IsEnabled;
            }
            else
            {
                viewGroupEnabled = true;
            }
            return viewGroupEnabled;
        }

        public void Read(BinaryReader r)
        {
            // The field order must match Write: base data, the geometric primitive as an int, then
            // the association count followed by each association. Drawing instructions are not
            // part of this record.
            base.Read(r);
            this.GeometricPrimitive = (GeometricPrimitive)r.ReadInt32();
            var nass = r.ReadInt32();
            for (int i = 0; i < nass; i++)
            {
                var fa = new S101FeatureAssociation();
                fa.Read(r);
                this.AssociatedFeatures.Add(fa);
            }
        }

        public static List<string> ReadDrawingInstructions(BinaryReader r)
        {
            var count = r.ReadInt32();
            var list = new List<string>();
            try
            {
                for (int i = 0; i < count; i++)
                {
                    var item = r.ReadString();
                    list.Add(item);
                }
            }
            catch
            {
                // If the stream ends or fails partway through the list, the strings read so far
                // are discarded and an empty list is returned. The count is read outside the try,
                // so a failure there propagates to the caller.
                list.Clear();
            }
            return list;
        }

        public void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write((int)this.GeometricPrimitive);
            w.Write(this.AssociatedFeatures.Count);
            for (int i = 0; i < this.AssociatedFeatures.Count; i++)
            {
                var fa = this.AssociatedFeatures[i];
                fa.Write(w);
            }
        }

        public static void WriteDrawingInstructions(BinaryWriter w, List<string> drawingInstructions = null)
        {
            if (drawingInstructions != null)
            {
                w.Write(drawingInstructions.Count);
                foreach (var drawingInstruction in drawingInstructions)
                {
                    w.Write(drawingInstruction);
                }
            }
            else
            {
                // A null list is written as a count of 0, which ReadDrawingInstructions reads back
                // as an empty list.
                w.Write(0);
            }
        }

        public override string ToString()
        {
            return this.FeatureCatalogueCode + " " + this.FeatureID;
        }
    }
}
