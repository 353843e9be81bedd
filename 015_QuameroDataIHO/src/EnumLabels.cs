using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// Every value is set explicitly, so members can be reordered in source without changing any
    /// number. Changing a value changes what a stored or exchanged number means. Three bands sit
    /// apart: chart feature types from 1 to 163, metadata types from 300 to 312, and mariner and
    /// overlay types from 0x2001 upward. The underlying type is int. A_EPRL (121386) does not fit
    /// in 16 bits, so narrowing a label to short or ushort would corrupt it.
    /// </summary>
    public enum GeoObjectLabel {
        /// <summary>
        /// META_NULL and META_MIN share the value 0. Parsing either name gives 0, but turning 0
        /// back into a name returns only one of the two, so don't rely on which. Neither carries a
        /// display string, so 0 has no readable label.
        /// </summary>
        META_NULL = 0,
        /// <summary>
        /// This is the lower bound for range checks. No real feature type uses 0, so a bound check
        /// alone cannot tell "unset" apart from a valid label.
        /// </summary>
        META_MIN = 0,

        [EnumDisplayString(DisplayString = "Administration Area (Named)")]
        ADMARE = 1,
        [EnumDisplayString(DisplayString = "Airport/airfield")]
        AIRARE = 2,
        [EnumDisplayString(DisplayString = "Anchor Berth")]
        ACHBRT = 3,
        [EnumDisplayString(DisplayString = "Anchor Area")]
        ACHARE = 4,
        [EnumDisplayString(DisplayString = "Beacon Cardinal")]
        BCNCAR = 5,
        [EnumDisplayString(DisplayString = "Beacon Isolated Danger")]
        BCNISD = 6,
        [EnumDisplayString(DisplayString = "Beacon Lateral")]
        BCNLAT = 7,
        [EnumDisplayString(DisplayString = "Beacon Safety Water")]
        BCNSAW = 8,
        [EnumDisplayString(DisplayString = "Beacon Special Purpose")]
        BCNSPP = 9,
        [EnumDisplayString(DisplayString = "Berth")]
        BERTHS = 10,
        [EnumDisplayString(DisplayString = "Bridge")]
        BRIDGE = 11,
        [EnumDisplayString(DisplayString = "Building, single")]
        BUISGL = 12,
        [EnumDisplayString(DisplayString = "Built-up area")]
        BUAARE = 13,
        [EnumDisplayString(DisplayString = "Buoy, cardinal")]
        BOYCAR = 14,
        [EnumDisplayString(DisplayString = "Buoy, installation")]
        BOYINB = 15,
        [EnumDisplayString(DisplayString = "Buoy, isolated danger")]
        BOYISD = 16,
        [EnumDisplayString(DisplayString = "Buoy, lateral")]
        BOYLAT = 17,
        [EnumDisplayString(DisplayString = "Buoy, safe water")]
        BOYSAW = 18,
        [EnumDisplayString(DisplayString = "Buoy, special purpose/general")]
        BOYSPP = 19,
        [EnumDisplayString(DisplayString = "Cable area")]
        CBLARE = 20,
        [EnumDisplayString(DisplayString = "Cable, overhead")]
        CBLOHD = 21,
        [EnumDisplayString(DisplayString = "Cable, submarine")]
        CBLSUB = 22,
        [EnumDisplayString(DisplayString = "Canal")]
        CANALS = 23,
        [EnumDisplayString(DisplayString = "Canal bank")]
        CANBNK = 24,
        [EnumDisplayString(DisplayString = "Cargo transhipment area")]
        CTSARE = 25,
        [EnumDisplayString(DisplayString = "Causeway")]
        CAUSWY = 26,
        [EnumDisplayString(DisplayString = "Caution area")]
        CTNARE = 27,
        [EnumDisplayString(DisplayString = "Checkpoint")]
        CHKPNT = 28,
        [EnumDisplayString(DisplayString = "Coastguard station")]
        CGUSTA = 29,
        [EnumDisplayString(DisplayString = "Coastline")]
        COALNE = 30,
        [EnumDisplayString(DisplayString = "Contiguous zone")]
        CONZNE = 31,
        [EnumDisplayString(DisplayString = "Continental shelf area")]
        COSARE = 32,
        [EnumDisplayString(DisplayString = "Control point")]
        CTRPNT = 33,
        [EnumDisplayString(DisplayString = "Conveyor")]
        CONVYR = 34,
        [EnumDisplayString(DisplayString = "Crane")]
        CRANES = 35,
        [EnumDisplayString(DisplayString = "Current - non-gravitational")]
        CURENT = 36,
        [EnumDisplayString(DisplayString = "Custom zone")]
        CUSZNE = 37,
        [EnumDisplayString(DisplayString = "Dam")]
        DAMCON = 38,
        [EnumDisplayString(DisplayString = "Daymark")]
        DAYMAR = 39,
        [EnumDisplayString(DisplayString = "Deep water route centerline")]
        DWRTCL = 40,
        [EnumDisplayString(DisplayString = "Deep water route part")]
        DWRTPT = 41,
        [EnumDisplayString(DisplayString = "Depth area")]
        DEPARE = 42,
        [EnumDisplayString(DisplayString = "Depth contour")]
        DEPCNT = 43,
        [EnumDisplayString(DisplayString = "Distance mark")]
        DISMAR = 44,
        [EnumDisplayString(DisplayString = "Dock area")]
        DOCARE = 45,
        [EnumDisplayString(DisplayString = "Dredged area")]
        DRGARE = 46,
        [EnumDisplayString(DisplayString = "Dry dock")]
        DRYDOC = 47,
        [EnumDisplayString(DisplayString = "Dumping ground")]
        DMPGRD = 48,
        [EnumDisplayString(DisplayString = "Dyke")]
        DYKCON = 49,
        [EnumDisplayString(DisplayString = "Exclusive economic zone")]
        EXEZNE = 50,
        [EnumDisplayString(DisplayString = "Fairway")]
        FAIRWY = 51,
        [EnumDisplayString(DisplayString = "Fence/wall")]
        FNCLNE = 52,
        [EnumDisplayString(DisplayString = "Ferry route")]
        FERYRT = 53,
        [EnumDisplayString(DisplayString = "Fishery zone")]
        FSHZNE = 54,
        [EnumDisplayString(DisplayString = "Fishing facility")]
        FSHFAC = 55,
        [EnumDisplayString(DisplayString = "Fishing ground")]
        FSHGRD = 56,
        [EnumDisplayString(DisplayString = "Floating dock")]
        FLODOC = 57,
        [EnumDisplayString(DisplayString = "Fog signal")]
        FOGSIG = 58,
        [EnumDisplayString(DisplayString = "Fortified structure")]
        FORSTC = 59,
        [EnumDisplayString(DisplayString = "Free port area")]
        FRPARE = 60,
        [EnumDisplayString(DisplayString = "Gate")]
        GATCON = 61,
        [EnumDisplayString(DisplayString = "Gridiron")]
        GRIDRN = 62,
        [EnumDisplayString(DisplayString = "Harbour area (administrative)")]
        HRBARE = 63,
        [EnumDisplayString(DisplayString = "Harbour facility")]
        HRBFAC = 64,
        [EnumDisplayString(DisplayString = "Hulk")]
        HULKES = 65,
        [EnumDisplayString(DisplayString = "Ice area")]
        ICEARE = 66,
        [EnumDisplayString(DisplayString = "Incineration area")]
        ICNARE = 67,
        [EnumDisplayString(DisplayString = "Inshore traffic zone")]
        ISTZNE = 68,
        [EnumDisplayString(DisplayString = "Lake")]
        LAKARE = 69,
        [EnumDisplayString(DisplayString = "Lake shore")]
        LAKSHR = 70,
        [EnumDisplayString(DisplayString = "Land area")]
        LNDARE = 71,
        [EnumDisplayString(DisplayString = "Land elevation")]
        LNDELV = 72,
        [EnumDisplayString(DisplayString = "Land region")]
        LNDRGN = 73,
        [EnumDisplayString(DisplayString = "Landmark")]
        LNDMRK = 74,
        [EnumDisplayString(DisplayString = "Light")]
        LIGHTS = 75,
        [EnumDisplayString(DisplayString = "Light float")]
        LITFLT = 76,
        [EnumDisplayString(DisplayString = "Light vessel ")]
        LITVES = 77,
        [EnumDisplayString(DisplayString = "Local magnetic anomaly")]
        LOCMAG = 78,
        [EnumDisplayString(DisplayString = "Lock basin")]
        LOKBSN = 79,
        [EnumDisplayString(DisplayString = "Log pond")]
        LOGPON = 80,
        [EnumDisplayString(DisplayString = "Magnetic variation")]
        MAGVAR = 81,
        [EnumDisplayString(DisplayString = "Marine farm/culture")]
        MARCUL = 82,
        [EnumDisplayString(DisplayString = "Military practice area")]
        MIPARE = 83,
        [EnumDisplayString(DisplayString = "Mooring/Warping facility")]
        MORFAC = 84,
        [EnumDisplayString(DisplayString = "Navigation line")]
        NAVLNE = 85,
        [EnumDisplayString(DisplayString = "Obstruction")]
        OBSTRN = 86,
        [EnumDisplayString(DisplayString = "Offshore platform")]
        OFSPLF = 87,
        [EnumDisplayString(DisplayString = "Offshore production area")]
        OSPARE = 88,
        [EnumDisplayString(DisplayString = "Oil barrier")]
        OILBAR = 89,
        [EnumDisplayString(DisplayString = "Pile")]
        PILPNT = 90,
        [EnumDisplayString(DisplayString = "Pilot boarding place")]
        PILBOP = 91,
        [EnumDisplayString(DisplayString = "Pipeline area")]
        PIPARE = 92,
        [EnumDisplayString(DisplayString = "Pipeline, overhead")]
        PIPOHD = 93,
        [EnumDisplayString(DisplayString = "Pipeline, submarine/on land")]
        PIPSOL = 94,
        [EnumDisplayString(DisplayString = "Pontoon")]
        PONTON = 95,
        [EnumDisplayString(DisplayString = "Precautionary area")]
        PRCARE = 96,
        [EnumDisplayString(DisplayString = "Production/storage area")]
        PRDARE = 97,
        [EnumDisplayString(DisplayString = "Pylon/bridge support")]
        PYLONS = 98,
        [EnumDisplayString(DisplayString = "Radar line")]
        RADLNE = 99,
        [EnumDisplayString(DisplayString = "Radar range")]
        RADRNG = 100,
        [EnumDisplayString(DisplayString = "Radar reflector")]
        RADRFL = 101,
        [EnumDisplayString(DisplayString = "Radar station")]
        RADSTA = 102,
        [EnumDisplayString(DisplayString = "Radar transponder beacon")]
        RTPBCN = 103,
        [EnumDisplayString(DisplayString = "Radio calling-in point")]
        RDOCAL = 104,
        [EnumDisplayString(DisplayString = "Radio station")]
        RDOSTA = 105,
        [EnumDisplayString(DisplayString = "Railway")]
        RAILWY = 106,
        [EnumDisplayString(DisplayString = "Rapids")]
        RAPIDS = 107,
        [EnumDisplayString(DisplayString = "Recommended route centerline")]
        RCRTCL = 108,
        [EnumDisplayString(DisplayString = "Recommended track")]
        RECTRC = 109,
        [EnumDisplayString(DisplayString = "Recommended traffic lane part")]
        RCTLPT = 110,
        [EnumDisplayString(DisplayString = "Rescue station")]
        RSCSTA = 111,
        [EnumDisplayString(DisplayString = "Restricted area")]
        RESARE = 112,
        [EnumDisplayString(DisplayString = "Retro-reflector")]
        RETRFL = 113,
        [EnumDisplayString(DisplayString = "River")]
        RIVERS = 114,
        [EnumDisplayString(DisplayString = "River bank")]
        RIVBNK = 115,
        [EnumDisplayString(DisplayString = "Road")]
        ROADWY = 116,
        [EnumDisplayString(DisplayString = "Runway")]
        RUNWAY = 117,
        [EnumDisplayString(DisplayString = "Sand waves")]
        SNDWAV = 118,
        [EnumDisplayString(DisplayString = "Sea area/named water area")]
        SEAARE = 119,
        [EnumDisplayString(DisplayString = "Sea-plane landing area")]
        SPLARE = 120,
        [EnumDisplayString(DisplayString = "Seabed area")]
        SBDARE = 121,
        [EnumDisplayString(DisplayString = "Shoreline construction")]
        SLCONS = 122,
        [EnumDisplayString(DisplayString = "Signal station, traffic")]
        SISTAT = 123,
        [EnumDisplayString(DisplayString = "Signal station, warning")]
        SISTAW = 124,
        [EnumDisplayString(DisplayString = "Silo/tank")]
        SILTNK = 125,
        [EnumDisplayString(DisplayString = "Slope topline")]
        SLOTOP = 126,
        [EnumDisplayString(DisplayString = "Sloping ground")]
        SLOGRD = 127,
        [EnumDisplayString(DisplayString = "Small craft facility")]
        SMCFAC = 128,
        [EnumDisplayString(DisplayString = "Sounding")]
        SOUNDG = 129,
        [EnumDisplayString(DisplayString = "Spring")]
        SPRING = 130,
        [EnumDisplayString(DisplayString = "Square")]
        SQUARE = 131,
        [EnumDisplayString(DisplayString = "Straight territorial sea baseline")]
        STSLNE = 132,
        [EnumDisplayString(DisplayString = "Submarine transit lane")]
        SUBTLN = 133,
        [EnumDisplayString(DisplayString = "Swept Area")]
        SWPARE = 134,
        [EnumDisplayString(DisplayString = "Territorial sea area")]
        TESARE = 135,
        [EnumDisplayString(DisplayString = "Tidal stream - flood/ebb")]
        TS_FEB = 160,
        [EnumDisplayString(DisplayString = "Tidal stream - harmonic prediction")]
        TS_PRH = 136,
        [EnumDisplayString(DisplayString = "Tidal stream - non-harmonic prediction")]
        TS_PNH = 137,
        [EnumDisplayString(DisplayString = "Tidal stream panel data")]
        TS_PAD = 138,
        [EnumDisplayString(DisplayString = "Tidal stream - time series")]
        TS_TIS = 139,
        [EnumDisplayString(DisplayString = "Tide - harmonic prediction")]
        T_HMON = 140,
        [EnumDisplayString(DisplayString = "Tide - non-harmonic prediction")]
        T_NHMN = 141,
        [EnumDisplayString(DisplayString = "Tide - time series")]
        T_TIMS = 142,
        [EnumDisplayString(DisplayString = "Tideway")]
        TIDEWY = 143,
        [EnumDisplayString(DisplayString = "Topmark")]
        TOPMAR = 144,
        [EnumDisplayString(DisplayString = "Traffic separation line")]
        TSELNE = 145,
        [EnumDisplayString(DisplayString = "Traffic separation scheme boundary")]
        TSSBND = 146,
        [EnumDisplayString(DisplayString = "Traffic separation scheme crossing")]
        TSSCRS = 147,
        [EnumDisplayString(DisplayString = "Traffic separation scheme lane part")]
        TSSLPT = 148,
        [EnumDisplayString(DisplayString = "Traffic separation scheme roundabout")]
        TSSRON = 149,
        [EnumDisplayString(DisplayString = "Traffic separation zone")]
        TSEZNE = 150,
        [EnumDisplayString(DisplayString = "Tunnel")]
        TUNNEL = 151,
        [EnumDisplayString(DisplayString = "Two-way route part")]
        TWRTPT = 152,
        [EnumDisplayString(DisplayString = "Underwater/awash rock")]
        UWTROC = 153,
        [EnumDisplayString(DisplayString = "Unsurveyed area")]
        UNSARE = 154,
        [EnumDisplayString(DisplayString = "Vegetation")]
        VEGATN = 155,
        [EnumDisplayString(DisplayString = "Water turbulence")]
        WATTUR = 156,
        [EnumDisplayString(DisplayString = "Waterfall")]
        WATFAL = 157,
        [EnumDisplayString(DisplayString = "Weed/Kelp ")]
        WEDKLP = 158,
        [EnumDisplayString(DisplayString = "Wreck")]
        WRECKS = 159,
        [EnumDisplayString(DisplayString = "Archipelagic Sea Lane")]
        ARCSLN = 161,
        [EnumDisplayString(DisplayString = "Archipelagic Sea Lane Axis")]
        ASLXIS = 162,
        /// <summary>
        /// NEWOBJ (163) is the highest chart feature value. Values 164 to 299 are unassigned, so a
        /// feature type added here must take 164 or above and stay below 300.
        /// </summary>
        [EnumDisplayString(DisplayString = "New Object")]
        NEWOBJ = 163,

        /// <summary>
        /// The metadata types run without gaps from 300 (M_ACCY) to 312 (M_VDAT).
        /// </summary>
        [EnumDisplayString(DisplayString = "Accuracy of data")]
        M_ACCY = 300,
        [EnumDisplayString(DisplayString = "Compilation scale of data")]
        M_CSCL = 301,
        [EnumDisplayString(DisplayString = "Coverage")]
        M_COVR = 302,
        [EnumDisplayString(DisplayString = "Horizontal datum of data")]
        M_HDAT = 303,
        [EnumDisplayString(DisplayString = "Horizontal datum shift parameters")]
        M_HOPA = 304,
        [EnumDisplayString(DisplayString = "Nautical publication information")]
        M_NPUB = 305,
        [EnumDisplayString(DisplayString = "Navigational system of marks")]
        M_NSYS = 306,
        [EnumDisplayString(DisplayString = "Production information")]
        M_PROD = 307,
        [EnumDisplayString(DisplayString = "Quality of data")]
        M_QUAL = 308,
        [EnumDisplayString(DisplayString = "Sounding datum")]
        M_SDAT = 309,
        [EnumDisplayString(DisplayString = "Survey reliability")]
        M_SREL = 310,
        [EnumDisplayString(DisplayString = "Units of measurement of data")]
        M_UNIT = 311,
        [EnumDisplayString(DisplayString = "Vertical datum of data")]
        M_VDAT = 312,

        /// <summary>
        /// META_MAX is one past M_VDAT. A check such as META_MIN &lt;= x &lt; META_MAX covers the
        /// chart feature and metadata bands. It rejects every mariner and overlay label below, even
        /// though those are valid members. This display string describes the bound rather than
        /// naming a feature type.
        /// </summary>
        [EnumDisplayString(DisplayString = "Defines the upper range of the GeoObjectLabel enumeration")]
        META_MAX = 313,

        /// <summary>
        /// The mariner and overlay types start at 0x2001 and run in steps of one to 0x2016. The
        /// trailing comments give the decimal value, for example 0x2001 = 8193. A new member added
        /// after indhlt would take 0x2017 = 8215. Keep each decimal comment in step with its hex
        /// value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Clearing line")]
        clrlin = 0x2001, //8193
        [EnumDisplayString(DisplayString = "On-screen cursor")]
        cursor = 0x2002, //8194
        [EnumDisplayString(DisplayString = "Transparent danger highlight")]
        dnghlt = 0x2003, //8195
        [EnumDisplayString(DisplayString = "Electronic bearing line")]
        ebline = 0x2004, //8196
        [EnumDisplayString(DisplayString = "Past track event")]
        events = 0x2005, //8197
        [EnumDisplayString(DisplayString = "Leg of planned route")]
        leglin = 0x2006, //8198
        [EnumDisplayString(DisplayString = "Mariners' feature")]
        marfea = 0x2007, //8199
        [EnumDisplayString(DisplayString = "Mariners' note")]
        marnot = 0x2008, //8200
        [EnumDisplayString(DisplayString = "Manufacturers' feature")]
        mnufea = 0x2009, //8201
        [EnumDisplayString(DisplayString = "Own ship")]
        ownshp = 0x200a, //8202
        [EnumDisplayString(DisplayString = "Past track")]
        pastrk = 0x200b, //8203
        [EnumDisplayString(DisplayString = "Planned position")]
        plnpos = 0x200c, //8204
        [EnumDisplayString(DisplayString = "Own ship position fix")]
        positn = 0x200d, //8205
        [EnumDisplayString(DisplayString = "Own ship position line")]
        poslin = 0x200e, //8206
        [EnumDisplayString(DisplayString = "Cursor reference point")]
        refpnt = 0x200f, //8207
        [EnumDisplayString(DisplayString = "Range rings")]
        rngrng = 0x2010, //8208
        [EnumDisplayString(DisplayString = "Tidal stream or current direction")]
        tidcur = 0x2011, //8209
        [EnumDisplayString(DisplayString = "Vessel other than own-ship")]
        vessel = 0x2012, //8210
        [EnumDisplayString(DisplayString = "Variable range marker")]
        vrmark = 0x2013, //8211
        [EnumDisplayString(DisplayString = "Waypoint")]
        waypnt = 0x2014, //8212
        [EnumDisplayString(DisplayString = "Wheel-over line")]
        wholin = 0x2015, //8213
        /// <summary>
        /// The display string ends in a trailing space. Any code that matches labels by exact text
        /// must include it. "Light vessel " and "Weed/Kelp " end the same way.
        /// </summary>
        [EnumDisplayString(DisplayString = "indication highlight for mariner's use ")]
        indhlt = 0x2016, //8214
        /// <summary>
        /// The A_ overlay types are written in decimal and do not follow the 0x2001 band. They take
        /// 21384, 21385 and 21386, which lie above the last hex value (0x2016 = 8214).
        /// </summary>
        [EnumDisplayString(DisplayString = "No information AIO overlay")]
        A_NINF = 21384,
        [EnumDisplayString(DisplayString = "Temporary notice AIO overlay")]
        A_TEMP = 21385,
        [EnumDisplayString(DisplayString = "Preliminary notice AIO overlay")]
        A_PREL = 21386,
        /// <summary>
        /// A_EPRL is A_PREL plus 100000 (21386 + 100000 = 121386). It is the only member above the
        /// 16-bit range.
        /// </summary>
        [EnumDisplayString(DisplayString = "ENC Preliminary notice AIO overlay")]
        A_EPRL = 121386,
    }

    /// <summary>
    /// This is the kind of geometry a chart feature has. Collection is 0, so
    /// default(GeometricPrimitive) and any field left unset read as Collection, not as Null. Code
    /// that needs "no geometry" must set Null explicitly.
    /// </summary>
    public enum GeometricPrimitive {
        Collection = 0,
        Point = 1,
        Line = 2,
        Area = 3,
        /// <summary>
        /// Null is 255 rather than the next value in sequence, so it still fits in one byte
        /// alongside 0 to 3. Any value from 4 to 254 is not a named member, and a range check of 0
        /// to 3 leaves Null out.
        /// </summary>
        Null = 255,
    }
}
