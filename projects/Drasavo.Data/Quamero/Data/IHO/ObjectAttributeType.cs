using System;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The RDTYP soft-coded enumeration values.
    /// </summary>
    public enum ObjectAttributeType : int
    {
        /// <summary>
        /// Meta Object (M-object)
        /// </summary>
        MetaObject = 1,

        /// <summary>
        /// Cartographic Object (C-object)
        /// </summary>
        CartographicObject = 2,

        /// <summary>
        /// Geo Object (G-object)
        /// </summary>
        GeoObject = 3,

        /// <summary>
        /// Collection Object (CO-object)
        /// </summary>
        CollectionObject = 4,

        /// <summary>
        /// Feature Attribute (A-object)
        /// </summary>
        FeatureAttribute = 5,

        /// <summary>
        /// Feature National Attribute (N-object)
        /// </summary>
        FeatureNationalAttribute = 6,

        /// <summary>
        /// Spatial Attribute (S-attribute)
        /// </summary>
        SpatialAttribute = 7
    }
}
