using System;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The product specification code values defined in the 
    /// S-101 Annex A, Part 1, Clause 2
    /// ProductSpecification (PSC). The case values uses 
    /// the international code as their descriptors and represent 
    /// those product specifications that are covered by this data product.
    /// </summary>
    public enum ProductSpecfication {
        /// <summary>
        /// ENC
        /// </summary>
        ENC = 1,
        /// <summary>
        /// Inland ENC 1
        /// </summary>
        InlandENC_1 = 2,
        /// <summary>
        /// Inland ENC 2
        /// </summary>
        InlandENC_2 = 10,
        /// <summary>
        /// AIO
        /// </summary>
        AIO = 80,
        /// <summary>
        /// Tidal heights and streams
        /// </summary>
        TidalHeightsAndStreams = 183,
        /// <summary>
        /// Ports and marinas
        /// </summary>
        PortsAndMarinas = 184,
        /// <summary>
        /// GMDSS areas
        /// </summary>
        GmdssAreas = 185,
        /// <summary>
        /// SAR regions
        /// </summary>
        SarRegions = 186,
        /// <summary>
        /// Land elevations
        /// </summary>
        LandElevations = 187,
        /// <summary>
        /// Roads and POI
        /// </summary>
        RoadsAndPOI = 188,
        /// <summary>
        /// Improved background and overview charts
        /// </summary>
        ImprovedBackgroundAndOverviewCharts = 189,
        /// <summary>
        /// Sea routes
        /// </summary>
        SeaRoutes = 190,
        /// <summary>
        /// NAVTEX areas
        /// </summary>
        NavtexAreas = 191,
        /// <summary>
        /// Satellite and aerial imagery
        /// </summary>
        SatelliteAndAerialImagery = 192,
        /// <summary>
        /// Terrain data - gridded
        /// </summary>
        TerrainDataGridded = 193,
        /// <summary>
        /// Bathymetric data
        /// </summary>
        BathymetricData = 194,
        /// <summary>
        /// Great barrier reef authority
        /// </summary>
        GreatBarrierReefMarineParkAuthority = 195,
        /// <summary>
        /// Digital publications
        /// </summary>
        DigitalPublications = 196,
        /// <summary>
        /// Local notices to mariners
        /// </summary>
        LocalNoticesToMariners = 197,
        /// <summary>
        /// Temporary and preliminary notices to mariners
        /// </summary>
        TemporaryAndPreliminaryNoticesToMariners = 198,
        /// <summary>
        /// Emissions control areas (Clean Air Act)
        /// </summary>
        EmissionControlAreas = 199,
        /// <summary>
        /// Inland ENC overlay data
        /// </summary>
        InlandENCOverlayData = 200,
        /// <summary>
        /// Time zones
        /// </summary>
        TimeZones = 220,
        /// <summary>
        /// CM3 - 3D digital elevation model
        /// </summary>
        CM3DDigitalElevationModel = 221,
        /// <summary>
        /// CM3 - 3D shaded relief map
        /// </summary>
        CM3DShadedReliefMap = 222,
        /// <summary>
        /// CM3 - 3D triangulated irregular network
        /// </summary>
        CM3DTriangulatedIrregularNetwork = 223,
        /// <summary>
        /// Place names (Yellow Labels)
        /// </summary>
        PlaceNamesYellowLabels = 224,
        /// <summary>
        /// River Stages 
        /// </summary>
        RiverStages = 225,
        /// <summary>
        /// Lock Conditions
        /// </summary>
        LockConditions = 226,
        /// <summary>
        /// Dyke Information
        /// </summary>
        DykeInformation = 227,
        /// <summary>
        /// Weather Data
        /// </summary>
        WeatherData = 228,
        /// <summary>
        /// Piracy Information
        /// </summary>
        PiracyInformation = 229,
        /// <summary>
        /// Mobile Offshore Drilling Units (MODU)
        /// </summary>
        MobileOffshoreDrillingUnits = 230,
        /// <summary>
        /// High Resolution Tidal Heights and Streams
        /// </summary>
        HighResolutionTidalHeightsAndStreams = 231,
        /// <summary>
        /// Maritime Routing Information
        /// </summary>
        MaritimeRoutingInformation = 232,
        /// <summary>
        /// Ocean Climatology
        /// </summary>
        OceanClimatology = 233,
        /// <summary>
        /// Free Sailing Zones
        /// </summary>
        FreeSailingZones = 234,
        /// <summary>
        /// Environmentally Sensitive Areas
        /// </summary>
        EnvironmentallySensitiveAreas = 235,
        /// <summary>
        /// Load Line Zones
        /// </summary>
        LoadLineZones = 236,
        /// <summary>
        /// Ocean Climatology - Wind
        /// </summary>
        OceanClimatologyWind = 237,
        /// <summary>
        /// Ocean Climatology - Waves
        /// </summary>
        OceanClimatologyWaves = 238,
        /// <summary>
        /// Ocean Climatology - Non-Gravitational Currents
        /// </summary>
        OceanClimatologyNonGravitationalCurrents = 239,
        /// <summary>
        /// Ocean Climatology - Temperature
        /// </summary>
        OceanClimatologyTemperature = 240,
        /// <summary>
        /// Ocean Climatology - Salinity
        /// </summary>
        OceanClimatologySalinity = 241,
        /// <summary>
        /// Ocean Climatology - Ice
        /// </summary>
        OceanClimatologyIce = 242,
        /// <summary>
        /// Buffer Zones
        /// </summary>
        BufferZones = 243,
        /// <summary>
        /// Navigational Warnings - NAVAREA
        /// </summary>
        NavigationalWarningsNAVAREA = 244,
    }
}
