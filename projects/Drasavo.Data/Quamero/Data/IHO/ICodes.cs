using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// Type of topmark/daymark/shapes.
    /// </summary>
    /// <remarks>
    /// S-101 10.5.2 TOPSHP (Topmarks and Daymarks).
    /// </remarks>
    public enum TOPSHP
    {
        /// <summary>
        /// Unset is -1 so that it cannot collide with any coded value, which all start at 1 in this
        /// list.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Cone, point up
        /// </summary>
        [EnumDisplayString(DisplayString = "Cone, point up")]
        ConePointUp = 1,
        /// <summary>
        /// Cone, point down
        /// </summary>
        [EnumDisplayString(DisplayString = "Cone, point down")]
        ConePointDown = 2,
        /// <summary>
        /// Sphere is coded value 3; the numbering follows the code list and must not be renumbered.
        /// </summary>
        [EnumDisplayString(DisplayString = "Sphere")]
        Sphere = 3,
        /// <summary>
        /// 2 spheres
        /// </summary>
        /// <remarks>
        /// There is no specification as to how the 2nd sphere is placed.
        /// </remarks>
        [EnumDisplayString(DisplayString = "2 spheres")]
        TwoSpheres = 4,
        /// <summary>
        /// Cylinder (can)
        /// </summary>
        [EnumDisplayString(DisplayString = "Cylinder (can)")]
        CylinderCan = 5,
        /// <summary>
        /// Board
        /// </summary>
        /// <remarks>
        /// The board is vertical.
        /// </remarks>
        [EnumDisplayString(DisplayString = "Board")]
        Board = 6,
        /// <summary>
        /// The numeric values are the coded values themselves, so reordering or renumbering members
        /// changes what gets read and written.
        /// </summary>
        [EnumDisplayString(DisplayString = "X-shape (St. Andrews cross)")]
        XShape = 7,
        /// <summary>
        /// The display string is what users see; the member name is the identifier used in code.
        /// </summary>
        [EnumDisplayString(DisplayString = "Upright cross (St Georges cross)")]
        UprightCross = 8,
        /// <summary>
        /// Cube, point up
        /// </summary>
        [EnumDisplayString(DisplayString = "Cube, point up")]
        CubePointUp = 9,
        /// <summary>
        /// 2 cones, point to point
        /// </summary>
        [EnumDisplayString(DisplayString = "2 cones, point to point")]
        TwoConesPointToPoint = 10,
        /// <summary>
        /// 2 cones, base to base
        /// </summary>
        [EnumDisplayString(DisplayString = "2 cones, base to base")]
        TwoConesBaseToBase = 11,
        /// <summary>
        /// Rhombus (diamond)
        /// </summary>
        [EnumDisplayString(DisplayString = "Rhombus (diamond)")]
        RhombusDiamond = 12,
        /// <summary>
        /// 2 cones (points upward).
        /// </summary>
        [EnumDisplayString(DisplayString = "2 cones (points upward)")]
        TwoConesPointsUpward = 13,
        /// <summary>
        /// 2 cones (points downward).
        /// </summary>
        [EnumDisplayString(DisplayString = "2 cones (points downward)")]
        TwoConesPointsDownward = 14,
        /// <summary>
        /// Besom, point up (broom or perch).
        /// </summary>
        [EnumDisplayString(DisplayString = "Besom, point up (broom or perch)")]
        BesomPointUp = 15,
        /// <summary>
        /// Besom, point down (broom or perch).
        /// </summary>
        [EnumDisplayString(DisplayString = "Besom, point down (broom or perch)")]
        BesomPointDownBroomOrPerch = 16,
        /// <summary>
        /// Flag.
        /// </summary>
        [EnumDisplayString(DisplayString = "Flag")]
        Flag = 17,
        /// <summary>
        /// Sphere over rhombus.
        /// </summary>
        [EnumDisplayString(DisplayString = "Sphere over rhombus")]
        SphereOverRhombus = 18,
        /// <summary>
        /// Square.
        /// </summary>
        [EnumDisplayString(DisplayString = "Square")]
        Square = 19,
        /// <summary>
        /// Rectangle, horizontal.
        /// </summary>
        [EnumDisplayString(DisplayString = "Rectangle, horizontal")]
        RectangleHorizontal = 20,
        /// <summary>
        /// Rectangle, vertical.
        /// </summary>
        [EnumDisplayString(DisplayString = "Rectangle, vertical")]
        RectangleVertical = 21,
        /// <summary>
        /// Trapezium, up.
        /// </summary>
        [EnumDisplayString(DisplayString = "Trapezium, up")]
        TrapeziumUp = 22,
        /// <summary>
        /// Trapezium, down.
        /// </summary>
        [EnumDisplayString(DisplayString = "Trapezium, down")]
        TrapeziumDown = 23,
        /// <summary>
        /// Triangle, point up.
        /// </summary>
        [EnumDisplayString(DisplayString = "Triangle, point up")]
        TrianglePointUp = 24,
        /// <summary>
        /// Triangle, point down.
        /// </summary>
        [EnumDisplayString(DisplayString = "Triangle, point down")]
        TrianglePointDown = 25,
        /// <summary>
        /// Circle.
        /// </summary>
        [EnumDisplayString(DisplayString = "Circle")]
        Circle = 26,
        /// <summary>
        /// 2 upright crosses (one over the other).
        /// </summary>
        [EnumDisplayString(DisplayString = "two upright crosses (one over the other)")]
        TwoUprightCrosses = 27,
        /// <summary>
        /// T-shape.
        /// </summary>
        [EnumDisplayString(DisplayString = "T-shape")]
        TShape = 28,
        /// <summary>
        /// Triangle pointing up over a circle.
        /// </summary>
        [EnumDisplayString(DisplayString = "Triangle pointing up over a circle")]
        TrianglePointingUpOverACircle = 29,
        /// <summary>
        /// Upright cross over a circle.
        /// </summary>
        [EnumDisplayString(DisplayString = "Upright cross over a circle")]
        UprightCrossOverACircle = 30,
        /// <summary>
        /// Rhombus over a circle
        /// </summary>
        [EnumDisplayString(DisplayString = "Rhombus over a circle")]
        RhombusOverACircle = 31,
        /// <summary>
        /// Circle over a triangle pointing up.
        /// </summary>
        [EnumDisplayString(DisplayString = "Circle over a triangle pointing up")]
        CircleOverATrianglePointingUp = 32,
        /// <summary>
        /// Other shape (see INFORM).
        /// </summary>
        [EnumDisplayString(DisplayString = "Other shape (see INFORM)")]
        OtherShape = 33,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Besom, point up (broom or perch)")]
        BESOM_POINT_UP = BesomPointUp,
        [EnumDisplayString(DisplayString = "Board")]
        BOARD = Board,
        [EnumDisplayString(DisplayString = "Circle")]
        CIRCLE = Circle,
        [EnumDisplayString(DisplayString = "Cone, point down")]
        CONE_POINT_DOWN = ConePointDown,
        [EnumDisplayString(DisplayString = "Cone, point up")]
        CONE_POINT_UP = ConePointUp,
        [EnumDisplayString(DisplayString = "Cube, point up")]
        CUBE_POINT_UP = CubePointUp,
        [EnumDisplayString(DisplayString = "Flag")]
        FLAG = Flag,
        [EnumDisplayString(DisplayString = "Rectangle, horizontal")]
        RECTANGLE_HORIZONTAL = RectangleHorizontal,
        [EnumDisplayString(DisplayString = "Rectangle, vertical")]
        RECTANGLE_VERTICAL = RectangleVertical,
        [EnumDisplayString(DisplayString = "Sphere")]
        SPHERE = Sphere,
        [EnumDisplayString(DisplayString = "Sphere over rhombus")]
        SPHERE_OVER_RHOMBUS = SphereOverRhombus,
        [EnumDisplayString(DisplayString = "Square")]
        SQUARE = Square,
        [EnumDisplayString(DisplayString = "Trapezium, down")]
        TRAPEZIUM_DOWN = TrapeziumDown,
        [EnumDisplayString(DisplayString = "Trapezium, up")]
        TRAPEZIUM_UP = TrapeziumUp,
        [EnumDisplayString(DisplayString = "Triangle, point down")]
        TRIANGLE_POINT_DOWN = TrianglePointDown,
        [EnumDisplayString(DisplayString = "Triangle, point up")]
        TRIANGLE_POINT_UP = TrianglePointUp,
        [EnumDisplayString(DisplayString = "2 cones, base to base")]
        TWO_CONES_BASE_TO_BASE = TwoConesBaseToBase,
        [EnumDisplayString(DisplayString = "2 cones, point to point")]
        TWO_CONES_POINT_TO_POINT = TwoConesPointToPoint,
        [EnumDisplayString(DisplayString = "2 spheres")]
        TWO_SPHERES = TwoSpheres,
        [EnumDisplayString(DisplayString = "two upright crosses (one over the other)")]
        TWO_UPRIGHT_CROSSES = TwoUprightCrosses,
        [EnumDisplayString(DisplayString = "T-shape")]
        T_SHAPE = TShape,
        [EnumDisplayString(DisplayString = "Upright cross (St Georges cross)")]
        UPRIGHT_CROSS = UprightCross,
        [EnumDisplayString(DisplayString = "X-shape (St. Andrews cross)")]
        X_SHAPE = XShape,
        [EnumDisplayString(DisplayString = "Besom, point down (broom or perch)")]
        BESOM_POINT_DOWN = BesomPointDownBroomOrPerch,
        [EnumDisplayString(DisplayString = "Circle over a triangle pointing up")]
        CIRCLE_OVER_TRIANGLE_UP = CircleOverATrianglePointingUp,
        [EnumDisplayString(DisplayString = "Cylinder (can)")]
        CYLINDER = CylinderCan,
        [EnumDisplayString(DisplayString = "Other shape (see INFORM)")]
        OTHER = OtherShape,
        [EnumDisplayString(DisplayString = "Rhombus (diamond)")]
        RHOMBUS = RhombusDiamond,
        [EnumDisplayString(DisplayString = "Rhombus over a circle")]
        RHOMBUS_OVER_CIRCLE = RhombusOverACircle,
        [EnumDisplayString(DisplayString = "Triangle pointing up over a circle")]
        TRIANGLE_UP_OVER_CIRCLE = TrianglePointingUpOverACircle,
        [EnumDisplayString(DisplayString = "2 cones (points downward)")]
        TWO_CONES_POINTS_DOWN = TwoConesPointsDownward,
        [EnumDisplayString(DisplayString = "2 cones (points upward)")]
        TWO_CONES_POINTS_UP = TwoConesPointsUpward,
        [EnumDisplayString(DisplayString = "Upright cross over a circle")]
        UPRIGHT_CROSS_OVER_CIRCLE = UprightCrossOverACircle,
    }

    /// <summary>
    /// Type of traffic flow.
    /// </summary>
    /// <remarks>
    /// S-101 10.5.3 TRAFIC (Traffic Flow Type)
    /// </remarks>
    public enum TRAFIC
    {
        /// <summary>
        /// Unset is -1, outside the coded range, marking a traffic flow that was not given.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        ///<summary>Inbound traffic flow.</summary>
        [EnumDisplayString(DisplayString = "Inbound")]
        Inbound = 1,
        ///<summary>Outbound traffic flow.</summary>
        [EnumDisplayString(DisplayString = "Outbound")]
        Outbound = 2,
        ///<summary>One-way traffic flow.</summary>
        [EnumDisplayString(DisplayString = "One-way")]
        OneWay = 3,
        ///<summary>Two-way traffic flow.</summary>
        [EnumDisplayString(DisplayString = "Two-way")]
        TwoWay = 4,
    }

    /// <summary>
    /// Accuracy of water level.
    /// </summary>
    /// <remarks>
    /// S-101 10.5.4 T_ACWL (Accuracy of Water Level).
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    public enum T_ACWL
    {
        /// <summary>
        /// Unset is -1, outside the coded range, for an accuracy that was not given.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Coded value 1 means the level is within both 0.1 m and 10 minutes; anything outside
        /// either limit is WorseThan.
        /// </summary>
        [EnumDisplayString(DisplayString = "Better than 0.1 m and 10 minutes")]
        BetterThan = 1,
        /// <summary>
        /// Worse than 0.1m and 10 minutes.
        /// </summary>
        [EnumDisplayString(DisplayString = "Worse than 0.1 m and 10 minutes")]
        WorseThan = 2,
    }

    /// <summary>
    /// Method of water levels.
    /// </summary>
    /// S-101 10.5.5 T_MTOD (Method of Water Levels).
    // ReSharper disable once InconsistentNaming
    public enum T_MTOD
    {
        /// <summary>
        /// Unset is -1, outside the coded range, for a method that was not given.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Simplified harmonic method of tidal prediction.
        /// </summary>
        [EnumDisplayString(DisplayString = "Simplified harmonic method of tidal prediction")]
        SimplifiedHarmonic = 1,
        /// <summary>
        /// Full harmonic method of tidal prediction.
        /// </summary>
        [EnumDisplayString(DisplayString = "Full harmonic method of tidal prediction")]
        FullHarmonic = 2,
        /// <summary>
        /// Time and height difference/non-harmonic method.
        /// </summary>
        [EnumDisplayString(DisplayString = "Time and height difference non-harmonic method")]
        TimeAndHeightDifference = 3,
    }

    /// <summary>
    /// The vertical datum of soundings, water levels or heights.
    /// </summary>
    /// <remarks>
    /// S-101 10.8.15 VERDAT (Vertical Datum).
    /// </remarks>
    public enum VERDAT
    {
        /// <summary>
        /// Unset is -1; coded datums run from 1 to 30, and the numbers carry meaning, so keep them
        /// as they are.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Datum values are read as coded integers; the numbering, not the declaration order, gives
        /// each datum its meaning.
        /// </summary>
        [EnumDisplayString(DisplayString = "Mean low water springs")]
        MeanLowWaterSprings = 1,
        [EnumDisplayString(DisplayString = "Mean lower low water springs")]
        MeanLowerLowWaterSprings = 2,
        [EnumDisplayString(DisplayString = "Mean sea level")]
        MeanSeaLevel = 3,
        [EnumDisplayString(DisplayString = "Lowest low water")]
        LowestLowWater = 4,
        [EnumDisplayString(DisplayString = "Mean low water")]
        MeanLowWater = 5,
        [EnumDisplayString(DisplayString = "Lowest low water springs")]
        LowestLowWaterSprings = 6,
        [EnumDisplayString(DisplayString = "Approximate mean low water springs")]
        ApproximateMeanLowWaterSprings = 7,
        [EnumDisplayString(DisplayString = "Indian spring low water")]
        IndianSpringLowWater = 8,
        [EnumDisplayString(DisplayString = "Low water springs")]
        LowWaterSprings = 9,
        [EnumDisplayString(DisplayString = "Approximate lowest astronomical tide")]
        ApproximateLowestAstronomicalTide = 10,
        [EnumDisplayString(DisplayString = "Nearly lowest low water")]
        NearlyLowestLowWater = 11,
        [EnumDisplayString(DisplayString = "Mean lower low water")]
        MeanLowerLowWater = 12,
        [EnumDisplayString(DisplayString = "Low water")]
        LowWater = 13,
        [EnumDisplayString(DisplayString = "Approximate mean low water")]
        ApproximateMeanLowWater = 14,
        [EnumDisplayString(DisplayString = "Approximate mean lower low water")]
        ApproximateMeanLowerLowWater = 15,
        [EnumDisplayString(DisplayString = "Mean high water")]
        MeanHighWater = 16,
        [EnumDisplayString(DisplayString = "Mean high water springs")]
        MeanHighWaterSprings = 17,
        [EnumDisplayString(DisplayString = "High water")]
        HighWater = 18,
        [EnumDisplayString(DisplayString = "Approximate mean sea level")]
        ApproximateMeanSeaLevel = 19,
        [EnumDisplayString(DisplayString = "High water springs")]
        HighWaterSprings = 20,
        [EnumDisplayString(DisplayString = "Mean higher high water")]
        MeanHigherHighWater = 21,
        [EnumDisplayString(DisplayString = "Equinoctial spring low water")]
        EquinoctialSpringLowWater = 22,
        [EnumDisplayString(DisplayString = "Lowest astronomical tide")]
        LowestAstronomicalTide = 23,
        /// <summary>
        /// LocalDatum has no fixed reference level of its own, so the actual level has to come from
        /// elsewhere.
        /// </summary>
        [EnumDisplayString(DisplayString = "Local datum")]
        LocalDatum = 24,
        [EnumDisplayString(DisplayString = "International Great Lakes Datum 1985")]
        InternationalGreatLakesDatum1985 = 25,
        [EnumDisplayString(DisplayString = "Mean water level")]
        MeanWaterLevel = 26,
        [EnumDisplayString(DisplayString = "Lower low water large tide")]
        LowerLowWaterLargeTide = 27,
        [EnumDisplayString(DisplayString = "Higher high water large tide")]
        HigherHighWaterLargeTide = 28,
        [EnumDisplayString(DisplayString = "Nearly highest high water")]
        NearlyHighestHighWater = 29,
        [EnumDisplayString(DisplayString = "Highest astronomical tide (HAT)")]
        HighestAstronomicalTideHat = 30,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Unset")]
        NA = Unset,
    }

    /// <summary>
    /// Water Level Effect.
    /// </summary>
    /// <remarks>
    /// S-101 10.5.31 WATLEV (Water Level Effect).
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    public enum WATLEV
    {
        /// <summary>
        /// Unset is -1, outside the coded range, for a water level effect that was not given.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        ///<summary>Partly submerged at high-water (Drying)</summary>
        [EnumDisplayString(DisplayString = "Partly submerged at high water")]
        PartlySubmergedAtHighWater = 1,
        /// <summary>
        /// Always dry – never under water/submerged
        /// </summary>
        [EnumDisplayString(DisplayString = "Always dry")]
        AlwaysDry = 2,
        [EnumDisplayString(DisplayString = "Always under water/submerged")]
        AlwaysSubmerged = 3,
        [EnumDisplayString(DisplayString = "Covers and uncovers")]
        CoversAndUncovers = 4,
        [EnumDisplayString(DisplayString = "Awash")]
        Awash = 5,
        ///<summary>
        /// Subject to inundation or flooding.
        /// </summary>
        [EnumDisplayString(DisplayString = "Subject to inundation or flooding")]
        SubjectToInundationOrFlooding = 6,
        [EnumDisplayString(DisplayString = "Floating")]
        Floating = 7,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Always dry")]
        ALWAYS_DRY = AlwaysDry,
        [EnumDisplayString(DisplayString = "Always under water/submerged")]
        ALWAYS_SUBMERGED = AlwaysSubmerged,
        [EnumDisplayString(DisplayString = "Awash")]
        AWASH = Awash,
        [EnumDisplayString(DisplayString = "Always under water/submerged")]
        AlwaysUnderWaterSubmerged = AlwaysSubmerged,
        [EnumDisplayString(DisplayString = "Covers and uncovers")]
        COVERS = CoversAndUncovers,
        [EnumDisplayString(DisplayString = "Partly submerged at high water")]
        PARTLY_SUBMERGED = PartlySubmergedAtHighWater,
    }

    /// <summary>
    /// Horizontal justification.
    /// </summary>
    /// <remarks>
    /// S-164 Annex C.
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    public enum _JUSTH
    {
        /// <summary>
        /// Unset is -1; the coded values 1 to 3 run centre, right, left.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Centre is 1 here, but CentreJustified in _JUSTV is 2, so the two enums cannot be cast
        /// into one another.
        /// </summary>
        [EnumDisplayString(DisplayString = "Centre justified")]
        CentreJustified = 1,
        [EnumDisplayString(DisplayString = "Right justified")]
        RightJustified = 2,
        [EnumDisplayString(DisplayString = "Left justified")]
        LeftJustified = 3,
    }

    /// <summary>
    /// Vertical justification.
    /// </summary>
    /// <remarks>
    /// S-164 Annex C.
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    public enum _JUSTV
    {
        /// <summary>
        /// Unset is -1; the coded values 1 to 3 run bottom, centre, top.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Bottom justified")]
        BottomJustified = 1,
        [EnumDisplayString(DisplayString = "Centre justified")]
        CentreJustified = 2,
        [EnumDisplayString(DisplayString = "Top justified")]
        TopJustified = 3,
    }

    /// <summary>
    /// Horizontal and vertical space characters.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public enum _SPACE
    {
        /// <summary>
        /// Unset is -1, outside the coded range of 1 to 2.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Expanded/condensed")]
        ExpandedCondensed = 1,
        [EnumDisplayString(DisplayString = "Standard")]
        Standard = 2,
    }

    /// <summary>
    /// Tint level.
    /// </summary>
    /// <remarks>
    /// S-164
    /// </remarks>
    // ReSharper disable once InconsistentNaming
    public enum _TINTS
    {
        /// <summary>
        /// Unset is -1; the tints run from 1 (darkest) to 3 (lightest).
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Darkest blue")]
        DarkestBlue = 1,
        [EnumDisplayString(DisplayString = "Medium blue")]
        MediumBlue = 2,
        [EnumDisplayString(DisplayString = "Lightest blue")]
        LightestBlue = 3,
    }

    /// <summary>
    /// S-101 10.5.6 catclr (Clearance category).
    /// </summary>
    public enum catclr
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Not more than [value].
        /// </summary>
        [EnumDisplayString(DisplayString = "Not more than")]
        NMT = 1,
        /// <summary>
        /// Not less than [value].
        /// </summary>
        [EnumDisplayString(DisplayString = "Not less than")]
        NLT = 2,
    }

    /// <summary>
    /// S-101 10.5.7 catcur (Category of currents).
    /// </summary>
    public enum catcur
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Predicted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Predicted")]
        Predicted = 1,
        /// <summary>
        /// Actual.
        /// </summary>
        [EnumDisplayString(DisplayString = "Actual")]
        Actual = 2,
    }

    /// <summary>
    /// S-101 10.5.8 catnot (Category of Note).
    /// </summary>
    public enum catnot
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Information note.
        /// </summary>
        [EnumDisplayString(DisplayString = "Information note")]
        Information = 1,
        /// <summary>
        /// Cautionary note.
        /// </summary>
        [EnumDisplayString(DisplayString = "Cautionary note")]
        caution = 2,
    }

    /// <summary>
    /// S-101 10.5.9 catpst (Category of pilot boarding station)
    /// </summary>
    public enum catpst
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Primary.
        /// </summary>
        [EnumDisplayString(DisplayString = "Primary")]
        Primary = 1,
        /// <summary>
        /// Secondary.
        /// </summary>
        [EnumDisplayString(DisplayString = "Secondary")]
        Secondary = 2,
    }

    /// <summary>
    /// S-101 10.5.12 cursty (Cursor style)
    /// </summary>
    public enum cursty
    {
        /// <summary>
        /// Solid cursor.
        /// </summary>
        [EnumDisplayString(DisplayString = "Solid cursor, style A")]
        Solid = 1,
        /// <summary>
        /// Open centred cursor.
        /// </summary>
        [EnumDisplayString(DisplayString = "Open centred cursor, style B")]
        OpenCentred = 2,
    }

    /// <summary>
    /// Leg character.
    /// </summary>
    public enum legchr
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Rhumb line.
        /// </summary>
        [EnumDisplayString(DisplayString = "Rhumb line")]
        RhumbLine = 1,
        /// <summary>
        /// Great circle (geodesic).
        /// </summary>
        [EnumDisplayString(DisplayString = "Great circle (geodesic)")]
        GreatCircle = 2,
    }

    /// <summary>
    /// S-101 10.5.23 pfmeth (Position fixing method).
    /// </summary>
    public enum pfmeth
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Dead reckoning.
        /// </summary>
        [EnumDisplayString(DisplayString = "Dead reckoning")]
        DeadReckoning = 1,
        /// <summary>
        /// Estimated.
        /// </summary>
        [EnumDisplayString(DisplayString = "Estimated")]
        Estimated = 2,
        /// <summary>
        /// Visual.
        /// </summary>
        [EnumDisplayString(DisplayString = "Visual")]
        Visual = 3,
        /// <summary>
        /// Astronomical.
        /// </summary>
        [EnumDisplayString(DisplayString = "Astronomical")]
        Astronomical = 4,
        /// <summary>
        /// RADAR.
        /// </summary>
        [EnumDisplayString(DisplayString = "RADAR")]
        RADAR = 5,
        /// <summary>
        /// Decca.
        /// </summary>
        [EnumDisplayString(DisplayString = "Decca")]
        Decca = 6,
        /// <summary>
        /// GPS.
        /// </summary>
        [EnumDisplayString(DisplayString = "GPS")]
        GPS = 7,
        /// <summary>
        /// GLONASS.
        /// </summary>
        [EnumDisplayString(DisplayString = "Glonass")]
        Glonass = 8,
        /// <summary>
        /// Loran / Tchaika.
        /// </summary>
        [EnumDisplayString(DisplayString = "Loran/Tchaika")]
        LoranTchaika = 9,
        /// <summary>
        /// MFDF.
        /// </summary>
        [EnumDisplayString(DisplayString = "MFDF")]
        MFDF = 10,
        /// <summary>
        /// Omega.
        /// </summary>
        [EnumDisplayString(DisplayString = "Omega")]
        Omega = 11,
        /// <summary>
        /// Transit/Tsikada.
        /// </summary>
        [EnumDisplayString(DisplayString = "Transit/Tsikada")]
        TransitTsikada = 12,
        /// <summary>
        /// dGPS.
        /// </summary>
        [EnumDisplayString(DisplayString = "dGPS")]
        dGPS = 13,
        /// <summary>
        /// dGLONASS.
        /// </summary>
        [EnumDisplayString(DisplayString = "dGlonass")]
        dGlonass = 14,
        /// <summary>
        /// dOmega.
        /// </summary>
        [EnumDisplayString(DisplayString = "dOmega")]
        dOmega = 15,
        /// <summary>
        /// dLoran.
        /// </summary>
        [EnumDisplayString(DisplayString = "dLoran")]
        dLoran = 16,
        /// <summary>
        /// dDecca.
        /// </summary>
        [EnumDisplayString(DisplayString = "Decca")]
        dDecca = 17,
        /// <summary>
        /// Hi-Fix.
        /// </summary>
        [EnumDisplayString(DisplayString = "Hi-fix")]
        HiFix = 18,
        /// <summary>
        /// Syledis.
        /// </summary>
        [EnumDisplayString(DisplayString = "Syledis")]
        Syledis = 19,
        /// <summary>
        /// Microwave.
        /// </summary>
        [EnumDisplayString(DisplayString = "Microwave")]
        Microwave = 20,
        /// <summary>
        /// Radar transponder.
        /// </summary>
        [EnumDisplayString(DisplayString = "Radar transponder")]
        RadarTransponder = 21,
    }

    /// <summary>
    /// S-101 10.5.32 select (Selected).
    /// </summary>
    public enum select
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Planned.
        /// </summary>
        [EnumDisplayString(DisplayString = "Planned")]
        Planned = 1,
        /// <summary>
        /// Alternate.
        /// </summary>
        [EnumDisplayString(DisplayString = "Alternate")]
        Alternate = 2,
    }

    /// <summary>
    /// S-101 10.5.34 transf (Transferred position)
    /// </summary>
    public enum transf
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Undefined")]
        Undefined = 0,
        /// <summary>
        /// Original position.
        /// </summary>
        [EnumDisplayString(DisplayString = "Original position")]
        Original = 1,
        /// <summary>
        /// Transferred position.
        /// </summary>
        [EnumDisplayString(DisplayString = "Transferred position")]
        Transferred = 2,
    }

    /// <summary>
    /// S-101 10.5.41 vecmrk (Time-marks on vectors)
    /// </summary>
    public enum vecmrk
    {
        /// <summary>
        /// Time-mark every minute, with a highlighted time-mark every six minutes.
        /// </summary>
        [EnumDisplayString(DisplayString = "Time-mark every minute, with a highlighted time-mark every six minutes.")]
        EveryMinute = 1,
        /// <summary>
        /// Only highlighted time-mark every six minutes.
        /// </summary>
        [EnumDisplayString(DisplayString = "Only highlighted time-mark every six minutes")]
        Onlyhighlighted = 2,
    }

    /// <summary>
    /// S-101 10.5.42 vecstb (Vector stablisation)
    /// </summary>
    public enum vecstb
    {
        /// <summary>
        /// Ground stabilised.
        /// </summary>
        [EnumDisplayString(DisplayString = "Ground stabilised")]
        Ground = 1,
        /// <summary>
        /// Water stabilised.
        /// </summary>
        [EnumDisplayString(DisplayString = "Water stabilised")]
        Water = 2,
    }

    /// <summary>
    /// S-101 10.5.43 Source of vessel data.
    /// </summary>
    public enum vesrce
    {
        /// <summary>
        /// ARPA target.
        /// </summary>
        [EnumDisplayString(DisplayString = "ARPA target")]
        ARPA = 1,
        /// <summary>
        /// AIS vessel report.
        /// </summary>
        [EnumDisplayString(DisplayString = "AIS vessel report")]
        AIS = 2,
        /// <summary>
        /// VTS report.
        /// </summary>
        [EnumDisplayString(DisplayString = "VTS report")]
        VTS = 3,
    }
    /// <summary>
    /// S-101 10.5.4.4 VESTAT
    /// </summary>
    public enum vestat
    {
        /// <summary>
        /// Target shown with large symbol plus vector, heading line and rate or direction of turn indication if available.
        /// </summary>
        [EnumDisplayString(DisplayString = "Target shown with large symbol plus vector, heading line and rate or direction of turn indication if available.")]
        Active = 1,
        /// <summary>
        /// Target shown by oriented small vessel symbol, indicating presence and orientation but no additional information
        /// </summary>
        [EnumDisplayString(DisplayString = "Target shown by oriented small vessel symbol, indicating presence and orientation but no additional information.")]
        Sleeping = 2,
        /// <summary>
        /// Selected manually for the display of detailed information in a separate data display area.
        /// </summary>
        [EnumDisplayString(DisplayString = "Selected manually for the display of detailed information in a separate data display area.")]
        Selected = 3,
        /// <summary>
        /// Target whose data contravenes pre-set CPA and/or TCPA limits.
        /// </summary>
        [EnumDisplayString(DisplayString = "Target whose data contravenes pre-set CPA and/or TCPA limits.")]
        Dangerous = 4,
        /// <summary>
        /// Symbol representing the last valid position of an AIS target before data reception was lost.
        /// </summary>
        [EnumDisplayString(DisplayString = "Symbol representing the last valid position of an AIS target before data reception was lost.")]
        Lost = 5,
    }
}
