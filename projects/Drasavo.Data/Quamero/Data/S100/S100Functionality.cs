/*
 * Enumerations for S-100 cell, support-file, catalogue, purpose and encoding codes; most start at
 * 1, and their catch-all members are set to 100.
 */
using System.Text.Json;

namespace Quamero.Data.S100
{
    /// <summary>
    /// There are no explicit values, so UserDefined is 0, S57Update 1 and S101Update 2.
    /// </summary>
    public enum CustomCellType
    {
        UserDefined,
        S57Update,
        S101Update
    }

    /// <summary>
    /// The members after New count on from 1, so Replacement is 2 and Deletion 3.
    /// </summary>
    public enum S100_SupportFileRevisionStatus
    {
        New = 1,
        Replacement,
        Deletion
    }
    public enum S100_SupportedFileFormat
    {//this is not from spec since spec file format is character string value as Text
        TXT_UTF8 = 1,
        JPEG2000,
        HTML,
        XML,
        XSLT,
        Video,
        TIFF,
        PDF,
        Lua,
        Other = 100
    }


    public enum S100_ProtectionSchem
    {
        S100P15 = 1
    }

    public enum S100_CatalogueScope
    {
        featureCatalogue = 1,
        portrayalCatalogue,
        interoperablityCatalogue
    }

    public enum S100_Purpose
    {
        newDataset = 1,
        newedition = 2,
        update = 3,
        reissue = 4,
        cancellation =5,
        deletion =6
    }

    public enum S100_NavigationlPurpose
    {
        Port = 1,
        Transit =2,
        Overview = 3
    }

    /// <summary>
    /// Undefined sits at 100, apart from the format codes 1 to 3.
    /// </summary>
    public enum S100_EncodingFormat
    {
        IEC8211 = 1,
        GML = 2,
        HDF5 = 3,
        Undefined = 100
    }
}
