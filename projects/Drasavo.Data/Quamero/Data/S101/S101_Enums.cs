namespace Quamero.Data.S101
{
    /// <summary>
    /// refer S10xFilePicker
    /// </summary>
    public enum DatasetTopicCategory
    {
        //note!!! Dataset topic category do not app in S101 and not exists any S-101 value in that codelist. Only S-100 values.
        UnKnown = 1,
        /// <summary>
        /// ENC has the value 2 and is relied on for building file paths.
        /// </summary>
        ENC //hard code for convert file path, do not do this for S128 and S124.
    }

    /// <summary>
    /// Unknown is 0, so the default value of a FieldTag is Unknown.
    /// </summary>
    public enum FieldTag
    {
        Unknown, DSID, DSSI, ATCS, ITCS, FTCS, IACS, FACS, ARCS, CSID, CRSH, CSAX, VDAT
        , ATTR, IRID, INAS, C2IL, C3IL, C2IT, C3IT, PRID, MRID, CRID, PTAS, SEGH, CCID
        , CUCO, SRID, RIAS, FRID, FOID, FASC, SPAS, MASK
    }

    /// <summary>
    /// For RecordHeader, refert to 7.5.1 Record structure in S101DCEGFC.
    /// </summary>
    public enum RecordName
    {
        /// <summary>
        /// Values are record name codes with gaps, so each must be kept explicit.
        /// </summary>
        DataSetIdentification = 10,
        CoordinateSystemReferenceIdentifier = 15,
        DataSetGeographicReference = 20,
        DataSetHistory = 30,
        DataSetAccuracy = 40,
        CatalogueDirectory = 50,
        CatalogueCrossReference = 60,

        DataDictionaryDefinition = 70,
        DataDictionaryDomain = 80,
        DataDictionarySchema = 90,

        Feature = 100,
        Point = 110,
        MultiPoint = 115,
        Curve = 120,
        CompositeCurve = 125,
        Surface = 130,
        VectorFace = 140,
        InformationType = 150,
    }

    /// <summary>
    /// Values start at 1, so 0 matches no member.
    /// </summary>
    public enum CRSComponent
    {
        Single = 1,
        Mutiple
    }

    public enum AttributeInstruction
    {
        Insert = 1,
        Delete,
        Modify
    }

    public enum RecordUpdateInstruction
    {
        Insert = 1,
        Delete,
        Modify
    }

    public enum CoordinateUpdateInstruction
    {
        Insert = 1,
        Delete,
        Modify
    }

    public enum CoordinateReferenceSystemType
    {
        /// <summary>
        /// The values 1 and 5 are codes, not sequence positions.
        /// </summary>
        Geographic2D = 1,
        Verticle = 5
    }

    public enum TopologyIndicator
    {
        Begining = 1,
        End = 2,
        BeginingAndEnd = 3
    }

    /// <summary>
    /// refer to S100CC7.3.5.5 Underlying Geometric Primitive Attribute
    /// </summary>
    public enum GeometricPrimitive
    {
        /// <summary>
        /// Zero-based, unlike most of the enums here, which start at 1.
        /// </summary>
        Point, PointSet, Curve, Surface,

        // --- the name 031's validation grouping uses for a feature with no geometry of its own
        Meta
    }

    /// <summary>
    /// C.3.14 Interpolation name
    /// </summary>
    public enum Interpolation
    {
        /// <summary>
        /// Values follow the numbered interpolation codes 1 to 11.
        /// </summary>
        Linear = 1,
        Arc3Points = 2,
        Geodic = 3,
        Loxodromic = 4,
        Elliptical = 5,
        Conic = 6,
        CircularArcCenterPointWithRadius = 7,
        polynomialSpline = 8,
        bezierSpline = 9,
        bSpline = 10,
        blendedParabolic = 11
    }

    public enum EllipsoidSecondParameterType
    {
        SemiMajorAxisMeters = 1,
        InverseFlattnening = 2
    }

    public enum ProjectionMethod
    {
        /// <summary>
        /// Values are codes 1 to 14. Member names are kept as they are spelled.
        /// </summary>
        AlbertEqualArea = 1,
        AzimuthalEqualArea = 2,
        AzimuthalEqualDistance = 3,
        Gnonomic = 4,
        HotineOblique = 5,
        LambertConformal = 6,
        LamberEqualArea = 7,
        Mercator = 8,
        ObliqueMercator = 9,
        Orthographic = 10,
        PolarSterioGraphic = 11,
        Polyconic = 12,
        TransverseMercator = 13,
        ObliqueSterioGraphic = 14
    }

    /// <summary>
    /// C.3.5 Axis type
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// A single code, 12, with no other members defined.
        /// </summary>
        GravityRelatedDepth = 12
    }

    /// <summary>
    /// C.3.3 Coordinate system type
    /// </summary>
    public enum CoordinateSystemType
    {
        Ellipsoid = 1,
        Cartesian = 2,
        Vertical = 3
    }

    /// <summary>
    /// C.3.6 Axis unit of measure
    /// </summary>
    public enum AxisUnitOfMeasure
    {
        Degree = 1,
        Grad,
        Radian,
        Meter,
        InternationalFoot,
        UsSurveyFoot
    }

    /// <summary>
    /// C.3.8 Datum name
    /// </summary>
    public enum DatumSource
    {
        /// <summary>
        /// OtherSource and NotApplicable sit at 254 and 255, separate from the sequential codes.
        /// </summary>
        IHO_CRS_Register = 1,//https://iho.int/iho_pubs/IHO_CRStoPROJ/CRS_Part_A.pdf
        FeatureCatalogue,
        EPSG,//3855: EGM2008 geoid height list  If CRS type is Geographic2d, datum source attribute shall have value “EPGS”.
        OtherSource = 254,
        NotApplicable = 255
    }

    /// <summary>
    /// C.3.4 Coordinate reference system source
    /// </summary>
    public enum CoordinateReferenceSystemSource
    {
        /// <summary>
        /// Follows the same 254 and 255 convention as DatumSource.
        /// </summary>
        IHO = 1,
        EPSG = 2,
        OtherSource = 254,
        NotApplicable = 255
    }


    public enum UsageIndicator
    {
        Exterior = 1,
        Interior
    }

    public enum Orientation
    {
        Forward = 1,
        Reverse,
        /// <summary>
        /// NULL is 255, the code for no orientation.
        /// </summary>
        NULL = 255
    }

    public enum NavigationPurpose
    {
        OceanPassage = 1,
        Coastal,
        PortEntry
    }

    /// <summary>
    /// Drawing command type
    /// </summary>
    public enum DrawingCommandType
    {
        /// <summary>
        /// Zero-based. The order fixes each value, so new members go at the end.
        /// </summary>
        NullInstruction,
        PointInstruction,
        LineInstruciton,
        LineInstructionUnsuppressed,
        ColourFill,
        AreaFillReference,
        PixmapFill,
        SymbolFill,
        HatchFill,
        TextInstruction,
        CoverageFill,
        // Named by the S-101 sounding presenter (028); no instruction parses to it.
        Sounding
    }

    /// <summary>
    /// Geometry command type
    /// </summary>
    public enum GeometryCommandType
    {
        /// <summary>
        /// Zero-based and order dependent, as are the command enums below.
        /// </summary>
        SpatialReference,
        AugmentedPoint,
        AugmentedRay,
        AugmentedPath,
        Polyline,
        Arc3Points,
        ArcByRadius,
        Annulus,
        ClearGeometry,
        // Named by the S-101 sounding presenter (028); no command parses to it.
        Point
    }

    /// <summary>
    /// visibility command type
    /// </summary>
    public enum VisibilityCommandType
    {
        DrawingPriority,
        ViewingGroup,
        DisplayPlane,
        ScaleMinimum,
        ScaleMaximum
    }

    /// <summary>
    /// Override command type
    /// </summary>
    public enum ColorOverrideCommandType
    {
        OverrideColor,
        OverrideAll,
        ClearOverride
    }

    /// <summary>
    /// Coverage command type
    /// </summary>
    public enum CoverageCommandType
    {
        NumericAnnotation,
        SymbolAnnotation,
        CoverageColor,
        LookupEntry
    }

    /// <summary>
    /// Text style command type
    /// </summary>
    public enum TextStyleCommandType
    {
        FontColor,
        FontColorBackGroundColor,
        FontSize,
        FontProportion,
        FontWeight,
        FontSlant,
        FontSerifs,
        FontUnderline,
        FontStrikethrough,
        FontUpperline,
        FontReference,
        TextAlignHorizontal,
        TextAlignVertical,
        TextVerticalOffset
    }

    /// <summary>
    /// Line style command type
    /// </summary>
    public enum LineStyleCommandType
    {
        Dash,LineSymbol, LineStyle,
        // Named by the S-101 line presenter (028) for a plain line; no command parses to it.
        Simple
    }

    /// <summary>
    /// Transformation command type
    /// </summary>
    public enum TransFormationCommandType
    {
        LocalOffset,
        LinePlacement,
        AreaPlacement,
        AreaCRS,
        Rotation,
        ScalFactor
    }

    /// <summary>
    /// A link from a feature to a spatial record.
    /// </summary>
    public interface IS101SpatialAssociation
    {
        /// <summary>
        /// It is used as row key of the concurrent dictionary in vector record manager
        /// </summary>
        string FeatureID { get; }

        string SpatialType { get; }

        string SpatiaID { get; }

        uint ScaleMaximum { get; set; }

        uint ScaleMinimum { get; set; }

        Orientation Orientation { get; set; }

        /// <summary>
        /// This defined as a FK in S-101 to link to S-101 spatial record
        /// In current implementation, it is also used as sub key of the concurrent dictionary in vector record manager 
        /// </summary>
        ulong Identifier { get; set; }

        string ID { get; }
    }

}
