/*
 * Wraps an IFeature and flattens it into three display strings for a properties panel. The strings
 * are filled from whichever of two concrete feature types the object turns out to be.
 */
using Drasavo.Data.IHO;
using Drasavo.UI.Utils.ValueConverters;
using Quamero.Data.S100;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public class FeatureResult
    {
        private IFeature feature;

        public FeatureResult(IFeature f)
        {
            this.feature = f;
            EnumToDisplayNameConverter enumconv = new EnumToDisplayNameConverter();

            // Feature is tried first. An object matching neither type leaves all three strings
            // null.
            Feature feature = f as Feature;
            if (feature != null)
            {
                this.GeometricPrimitive = enumconv.Convert(feature.GeometricPrimitive, typeof(string), null, null).ToString();
                this.GeoObjectLabel = enumconv.Convert(feature.GeoObjectLabel, typeof(string), null, null).ToString();
                // Priority comes from a tag lookup here, but from DisplayPriority for S101
                // features.
                this.Priority = feature.GetTag("Priority", null).ToString();
            }
            else
            {
                global::Quamero.Data.S101.S101Feature s101feature = f as global::Quamero.Data.S101.S101Feature;
                if (s101feature != null)
                {
                    this.GeometricPrimitive = enumconv.Convert(s101feature.GeometricPrimitive, typeof(string), null, null).ToString();
                    // The label is the feature type info's name rather than a converted enum
                    // value.
                    this.GeoObjectLabel = s101feature.FeatureTypeInfo.Name;
                    this.Priority = s101feature.DisplayPriority.ToString();
                }
            }
        }

        public string GeoObjectLabel { get; set; }
        public string GeometricPrimitive { get; set; }
        public string Priority { get; set; }

        /// <summary>
        /// Returns the object passed to the constructor, whichever branch ran.
        /// </summary>
        public IFeature Feature { get { return feature; } }
    }
}
