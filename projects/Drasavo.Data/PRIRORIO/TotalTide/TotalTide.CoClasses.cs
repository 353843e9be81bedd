/*
 * Declares COM interfaces for the TotalTide components, each extending its I-interface without
 * adding members. Through ComImport and CoClass, C# lets code write new Port() or new Stations(),
 * which creates the named class object (PortClass, StationsClass) and hands back the interface.
 * HarmonicConstant and IHarmonicConstant carry no such attributes, so they cannot be created that
 * way.
 */
namespace PRIRORIO.TotalTide
{
    using System.Runtime.InteropServices;

    // ---------------------------------------------------------------------------------------
    // The coclass interfaces the type library import names: each carries its default interface's
    // IID and points COM creation at its class.
    // ---------------------------------------------------------------------------------------

    [ComImport]
    [Guid("694DCC74-DBEA-4E1F-8750-BAB0003C1A55")]
    [CoClass(typeof(ApplicationClass))]
    public interface Application : IApplication
    {
    }

    /// <summary>
    /// Application2Class declares ScrollToPosition and OnDataChanged in its partial file; this
    /// interface itself exposes only the members of IApplication2.
    /// </summary>
    [ComImport]
    [Guid("86B0E0B6-799E-4195-A0AF-39133CCCE87F")]
    [CoClass(typeof(Application2Class))]
    public interface Application2 : IApplication2
    {
    }

    /// <summary>
    /// The Guid is used as the interface's IID when the runtime casts a COM object to Areas, so it
    /// must stay equal to the server's value; an edited Guid makes the cast fail with
    /// InvalidCastException.
    /// </summary>
    [ComImport]
    [Guid("938643D8-7895-4F23-A05E-5AD62AA4A1EE")]
    [CoClass(typeof(AreasClass))]
    public interface Areas : IAreas
    {
    }

    [ComImport]
    [Guid("FC43307A-87F1-457F-A98A-0D4D5C85F2D8")]
    [CoClass(typeof(CountriesClass))]
    public interface Countries : ICountries
    {
    }

    [ComImport]
    [Guid("5EE60250-2852-42C6-AD9C-3037305DCF74")]
    [CoClass(typeof(CustomFileClass))]
    public interface CustomFile : ICustomFile
    {
    }

    /// <summary>
    /// Creating CustomFiles with new needs the COM server registered for the CLSID of
    /// CustomFilesClass; without that registration the call throws COMException.
    /// </summary>
    [ComImport]
    [Guid("AD3C3A33-EDA9-4D65-A19C-468A00B149A5")]
    [CoClass(typeof(CustomFilesClass))]
    public interface CustomFiles : ICustomFiles
    {
    }

    [ComImport]
    [Guid("14B8DC7E-ADAA-4EB7-A4E4-80D068C49DB7")]
    [CoClass(typeof(CustomHarmonicSettingsClass))]
    public interface CustomHarmonicSettings : ICustomHarmonicSettings
    {
    }

    [ComImport]
    [Guid("59F2EE12-D98E-4905-A18F-707FF328F985")]
    [CoClass(typeof(CustomNonHarmonicSettingsClass))]
    public interface CustomNonHarmonicSettings : ICustomNonHarmonicSettings
    {
    }

    [ComImport]
    [Guid("0A97221B-E6F6-4C86-B0A9-E87ACC7A96AE")]
    [CoClass(typeof(CustomPortSettingsClass))]
    public interface CustomPortSettings : ICustomPortSettings
    {
    }

    [ComImport]
    [Guid("D41EAF18-E50E-40AC-99DE-2CB6215F6CD8")]
    [CoClass(typeof(HarmonicConstantsClass))]
    public interface HarmonicConstants : IHarmonicConstants
    {
    }

    [ComImport]
    [Guid("A0F2755E-49A9-4E2E-B72E-C41D51477D0B")]
    [CoClass(typeof(PortClass))]
    public interface Port : IPort
    {
    }

    [ComImport]
    [Guid("762F15B9-F134-4DCA-AFE5-CC81C168B01E")]
    [CoClass(typeof(StationClass))]
    public interface Station : IStation
    {
    }

    [ComImport]
    [Guid("EBE5C91D-F1E3-4EB3-911E-9471879B5F91")]
    [CoClass(typeof(StationsClass))]
    public interface Stations : IStations
    {
    }

    [ComImport]
    [Guid("A073655F-4A53-4756-A4E5-AD4C2F2AF0A8")]
    [CoClass(typeof(StreamRatesClass))]
    public interface StreamRates : IStreamRates
    {
    }

    [ComImport]
    [Guid("07AD0977-969A-430E-9BC3-DB7FBA91D0E3")]
    [CoClass(typeof(TidalStreamClass))]
    public interface TidalStream : ITidalStream
    {
    }

    [ComImport]
    [Guid("B74B6581-130B-429F-833C-6E9F2271BE77")]
    [CoClass(typeof(TideEventsClass))]
    public interface TideEvents : ITideEvents
    {
    }

    [ComImport]
    [Guid("89033FBD-FB09-4F05-ACF0-1B55B18BD916")]
    [CoClass(typeof(TideHeightsClass))]
    public interface TideHeights : ITideHeights
    {
    }

    /// <summary>
    /// One harmonic constant handed to HarmonicConstants.Add; the type library gives it no class,
    /// and nothing here reads its members.
    /// </summary>
    public interface IHarmonicConstant
    {
    }

    /// <summary>
    /// Without ComImport, Guid and CoClass this is an ordinary managed interface: new
    /// HarmonicConstant() does not compile, unlike the interfaces above.
    /// </summary>
    public interface HarmonicConstant : IHarmonicConstant
    {
    }
}
