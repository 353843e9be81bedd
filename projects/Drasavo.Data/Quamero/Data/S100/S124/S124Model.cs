/*
 * Holds decoded S-124 data. A navigation warning carries its dataset identification, one preamble,
 * parts keyed by GML id and a set of references. Each part holds its restriction, feature name,
 * warning text, date ranges, geometries keyed by GML id and area-affected entries keyed by GML id.
 * Each area-affected entry carries its own geometries. Code-list values are kept as plain
 * integers, and the decoder leaves 0 where a code was absent or unreadable.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100.S124
{
    /// <summary>
    /// Navigational Warning data set model.
    /// </summary>
    public class S124NavigationWarning
    {
        // DatasetIdentifierInformation
        public S100_DatasetIdentificationInformation S100_DatasetIdentificationInformation { get; set; }
        // NAVWARN preamble feature.
        public NavWarningPreamble NavWarningPreamble {get; set;}
        // Features
        public Dictionary<string, NavWarningPart> NavWarningParts {get; set;} = new();
        /// <summary>
        /// Filled by the decoder's references pass, and initialized so it is never null.
        /// </summary>
        public HashSet<Reference> References {get; set;} = new();

        /// <summary>
        /// Both accessors throw NotSupportedException, so no update callback can be attached to a
        /// warning.
        /// </summary>
        public Action OnUpdate { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    }


    public class NavWarningPreamble : IGMLItem, ICellFeature
    {
        // mandatory
        public Locality Locality { get; set; }
        // mandatory
        public MessageSeriesIdentifier MessageSeriesIdentifier {get; set;}
        // optional
        public bool IntService {get; set;}
        /// <summary>
        /// Code taken from the attribute of the general type element; 0 when absent.
        /// </summary>
        public int NavWarningTypeGeneral { get; set; }
        /// <summary>
        /// default(DateTime) when the decoder finds no parsable publication time.
        /// </summary>
        public DateTime PublicationTime { get; set;}
        /// <summary>
        /// Raw link text, not resolved to objects.
        /// </summary>
        public string TheReferences { get; set; }
        // optional
        public string TheWarningPart { get; set; }


        // mandatory
        public string GMLID {get; set;} = string.Empty;
        public HashSet<GeneralArea> GeneralAreas { get; set;} = new();
    }


    public class NavWarningPart : IGMLFeature, ICellFeature
    {
        // optional
        public string CellName {get; set;}
        /// <summary>
        /// Null when the part has no restriction, and the dataset then writes no restriction
        /// element.
        /// </summary>
        public Restriction Restriction { get; set; }
        // optional
        public FeatureName FeatureName {get; set;}
        // mandatory
        public WarningInformation WarningInformation { get; set; }

        // optional, multipple
        public HashSet<FixedDateRange> FixedDateRanges { get; set; }

        public string Header {get; set;}

        // mandatory 
        public string GMLID {get; set;} = string.Empty;

        /// <summary>
        /// Keyed by geometry GML id; S124DataSet looks geometries up by these keys.
        /// </summary>
        public Dictionary<string, IGM_Object> Geometries { get; set; } = new();
        // from S124, NavwarnAreaAffected
        public Dictionary<string, NavwarnAreaAffected> Impacts {get; set;} = new();

        /// <summary>
        /// Keeps FixedDateRanges non-null for parts built outside the decoder, which assigns its
        /// own set.
        /// </summary>
        public NavWarningPart()
        {
            FixedDateRanges = new();
        }
    }

    /// <summary>
    /// from S124 data
    /// </summary>
    public class NavwarnAreaAffected : IGMLFeature, ICellFeature
    {
        public string CellName { get; set; }
        // reference URI of the impacts link
        public string Impacts { get; set;}

        // mandatory 
        public string GMLID {get; set;} = string.Empty;
        /// <summary>
        /// Geometries of this affected area, kept apart from the owning part's Geometries.
        /// </summary>
        public Dictionary<string, IGM_Object> Geometries { get; set; } = new();
    }


    /// <summary>
    /// Message series identifier attribute for S-124
    /// </summary>
    public class MessageSeriesIdentifier
    {
        public string AgencyResponsibleForProduction { get; set; }
        public string NameOfSeries { get; set; }
        public int WarningNumber { get; set; }
        public int WarningType { get; set; }
        public int Year { get; set; }
    }


    public class GeneralArea
    {
        public LocationName LocationName {get; set;}
    }

    public class Locality
    {
        public LocationName LocationName {get; set;}
    }

    public class LocationName
    {
        public string Language { get; set;}
        public string Text { get; set;}
    }   

    public class WarningInformation
    {
        public Information Information {get; set;}

        /// <summary>
        /// Code from NAV_WARN_TYPE_DETAILS_CODELIST
        /// </summary>
        public int NavwarnTypeDetails { get; set; }
    }   

    /// <summary>
    /// Reuses Language and Text. The decoder fills Text from the name element and leaves NameUsage
    /// unset.
    /// </summary>
    public class FeatureName : LocationName
    {
        public string NameUsage { get; set;}
    }
    
    public class Information
    {
        public string Language { get; set;}
        public string Text { get; set;}
    }

    public class FixedDateRange
    {
        /// <summary>
        /// Date plus time of day; DateTime.MinValue plus any parsed time when no date was given.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class Reference : IGMLItem, ICellFeature
    {
        // mandatory, multipled
        public HashSet<MessageSeriesIdentifier> MessageSeriesIdentifiers {get; set;} = new();

        // optional
        public bool NoMessageOnHand {get; set;}
        // code, see REFERENCE_CATEGORY_CODELIST
        public int ReferenceCategory {get; set;}
        // optional
        public string theWarning { get; set; }

        // mandatory 
        public string GMLID {get; set;} = string.Empty;
    }

    public class Restriction
    {
        // code, see RESTRICTION_CODELIST
        public int Code {get; set;}
        public string Text {get; set;}
    }

}
