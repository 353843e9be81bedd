#pragma warning disable CS1591, CS0108, CS0169, CS0649

namespace PRIRORIO.TotalTide
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Read-only descriptive properties of the server application. Each getter is InternalCall with
    /// no managed body, so the runtime forwards it to the COM object. Each string comes back as a
    /// BSTR and is marshaled to a managed string.
    /// </summary>
    [ComImport]
    [Guid("60A80AE7-163C-4E20-BA19-1265AB45DB7D")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IAppBase
    {
        [DispId(1)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(2)]
        string FullName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(3)]
        string Path
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(4)]
        string Version
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        /// <summary>
        /// No MarshalAs is given, so the COM DATE value is marshaled to DateTime by the runtime's
        /// default conversion.
        /// </summary>
        [DispId(5)]
        DateTime BuildDate
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            get;
        }
        
        [DispId(6)]
        string OperatingSystem
        {
            // FHidden only hides this getter from type-library browsers; callers can still read
            // it.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(7)]
        string Copyright
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Dual and dispatchable, so a call can go through the vtable or through IDispatch by DispId.
    /// With vtable binding, the order of members here must match the server's layout, so do not
    /// reorder them.
    /// </summary>
    [ComImport]
    [Guid("694DCC74-DBEA-4E1F-8750-BAB0003C1A55")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IApplication
    {
        /// <summary>
        /// Bounds are four separate doubles in north, south, east, west order. Swapping arguments
        /// still compiles because all four share the same type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void ZoomToExtent([In] double dNorth, [In] double dSouth, [In] double dEast, [In] double dWest);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void SelectAndShow([In] [MarshalAs(UnmanagedType.Interface)] Station pStation);
        
        /// <summary>
        /// Returns a live collection object rather than text. The search string crosses as a BSTR,
        /// and filter limits the kinds of station matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Stations StationsByName([In] [MarshalAs(UnmanagedType.BStr)] string sSearch, [In] tagSearchType filter);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Stations StationsInExtent([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest, [In] tagSearchType filter);
        
        /// <summary>
        /// Looks up one station by its number, passed as a string rather than an integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Station StationByNumber([In] [MarshalAs(UnmanagedType.BStr)] string sNumber);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        void RunLicenceKeyWizard();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void LoadCustomFile([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
    }

    /// <summary>
    /// Inherits the IAppBase properties and offers text-based versions of the IApplication
    /// searches. Stations are named by address strings and results come back as BSTR strings
    /// instead of interface pointers.
    /// </summary>
    [ComImport]
    [Guid("86B0E0B6-799E-4195-A0AF-39133CCCE87F")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IApplication2 : IAppBase
    {
        /// <summary>
        /// The window handle crosses as a 32-bit int, not IntPtr.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ShowProperties([In] [MarshalAs(UnmanagedType.BStr)] string address, [In] int hWnd);
        
        /// <summary>
        /// Same search as IApplication.StationsByName, but the result is a string. The extra
        /// respect_filter flag is passed straight to the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsByName([In] [MarshalAs(UnmanagedType.BStr)] string sSearch, [In] tagSearchType stationTypes, [In] bool respect_filter);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsInExtent([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest, [In] tagSearchType stationTypes, [In] bool respect_filter);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsDetails([In] [MarshalAs(UnmanagedType.BStr)] string xmlStationAddresses);
        
        /// <summary>
        /// The station-address XML produced by the search methods can be fed back in here. The
        /// range is given as two DateTime values plus an interval in minutes, so callers choose the
        /// sampling step.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsPredictions([In] [MarshalAs(UnmanagedType.BStr)] string xmlStationAddresses, [In] DateTime start, [In] DateTime end, int nIntervalPredictionsMinutes);
        
        /// <summary>
        /// The route arrives as XML, and the corridor width is in metres, as the parameter name
        /// states.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsOnRoute([In] [MarshalAs(UnmanagedType.BStr)] string xmlRoute, [In] double corridor_width_metres, [In] tagSearchType stationTypes);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StationsInArea([In] [MarshalAs(UnmanagedType.BStr)] string xmlGeoArea, [In] tagSearchType stationTypes);
        
        /// <summary>
        /// Both licence-area queries accept the same XML shapes as StationsOnRoute and
        /// StationsInArea, with no station-type filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string LicenceAreasOnRoute([In] [MarshalAs(UnmanagedType.BStr)] string xmlRoute, [In] double corridor_width_metres);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string LicenceAreasInArea([In] [MarshalAs(UnmanagedType.BStr)] string xmlArea);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void ZoomToExtent([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void SelectAndShow([In] [MarshalAs(UnmanagedType.BStr)] string address);
        
        /// <summary>
        /// LoadCustomFile, CustomFileAsXML and UnloadCustomFile each take the same file name. Use
        /// them as load, read, then unload.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        void LoadCustomFile([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string CustomFileAsXML([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        void UnloadCustomFile([In] [MarshalAs(UnmanagedType.BStr)] string FileName);
    }

    /// <summary>
    /// A collection exposed only for enumeration. DispId -4 is the standard COM new-enumerator
    /// member. The custom marshaler wraps the returned IEnumVARIANT as an IEnumerator so foreach
    /// works, and `new` hides IEnumerable.GetEnumerator with this marshaled version.
    /// </summary>
    [ComImport]
    [Guid("938643D8-7895-4F23-A05E-5AD62AA4A1EE")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IAreas : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Enumeration-only collection built the same way as IAreas.
    /// </summary>
    [ComImport]
    [Guid("FC43307A-87F1-457F-A98A-0D4D5C85F2D8")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICountries : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Changes a custom file in place: Add takes a settings object, and Delete removes an entry by
    /// port name.
    /// </summary>
    [ComImport]
    [Guid("5EE60250-2852-42C6-AD9C-3037305DCF74")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICustomFile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        void Add([In] [MarshalAs(UnmanagedType.Interface)] CustomPortSettings pSettings);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Delete([In] [MarshalAs(UnmanagedType.BStr)] string portName);
    }

    /// <summary>
    /// Enumeration-only collection built the same way as IAreas.
    /// </summary>
    [ComImport]
    [Guid("AD3C3A33-EDA9-4D65-A19C-468A00B149A5")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICustomFiles : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Extends ICustomPortSettings and restates SetPosition under the same DispId 4. A late-bound
    /// call by DispId therefore reaches the same member on any of the three settings interfaces.
    /// </summary>
    [ComImport]
    [Guid("14B8DC7E-ADAA-4EB7-A4E4-80D068C49DB7")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICustomHarmonicSettings : ICustomPortSettings
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetPosition([In] double lat, [In] double lon);
    }

    /// <summary>
    /// Declared exactly like ICustomHarmonicSettings, again with SetPosition at DispId 4.
    /// </summary>
    [ComImport]
    [Guid("59F2EE12-D98E-4905-A18F-707FF328F985")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICustomNonHarmonicSettings : ICustomPortSettings
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetPosition([In] double lat, [In] double lon);
    }

    [ComImport]
    [Guid("0A97221B-E6F6-4C86-B0A9-E87ACC7A96AE")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICustomPortSettings
    {
        /// <summary>
        /// Position is given as latitude then longitude in doubles. Calls that mix the order still
        /// compile.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetPosition([In] double lat, [In] double lon);
    }

    /// <summary>
    /// Unlike the other collections, this one can be changed as well as enumerated.
    /// </summary>
    [ComImport]
    [Guid("D41EAF18-E50E-40AC-99DE-2CB6215F6CD8")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IHarmonicConstants : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Add([In] [MarshalAs(UnmanagedType.Interface)] HarmonicConstant pHC);
        
        /// <summary>
        /// UnmanagedType.Struct on an object parameter marshals it as a VARIANT, so Index may be
        /// any type that COM can wrap in a VARIANT. The server decides how it is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Remove([In] [MarshalAs(UnmanagedType.Struct)] object Index);
    }

    /// <summary>
    /// A station with tide predictions. Its members are declared without `new`, and the CS0108
    /// warnings that follow are suppressed at the top of the file.
    /// </summary>
    [ComImport]
    [Guid("A0F2755E-49A9-4E2E-B72E-C41D51477D0B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPort : IStation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void ShowProperties([In] int hWnd);
        
        /// <summary>
        /// SpecialName with a get_ prefix exposes a COM property that takes an argument. C# cannot
        /// declare such a property, so callers invoke get_TidalEvents(days) as a method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(24)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TideEvents get_TidalEvents([In] double dDays);
        
        /// <summary>
        /// Hidden from browsers. It hands back an IStream through an out parameter, which the
        /// caller reads with the stream methods below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809354)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        void RemotePredictor([MarshalAs(UnmanagedType.Interface)] out IStream pVal);
        
        /// <summary>
        /// Takes a start time, a number of hours and a number of points. The result comes back as
        /// an IStream, not as a collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        [DispId(1610809355)]
        void RemoteHeights([In] DateTime dt, [In] int nHours, [In] int nPoints, [MarshalAs(UnmanagedType.Interface)] out IStream pVal);
    }

    /// <summary>
    /// Base interface for every station kind, with a single method. The hWnd is a 32-bit int, as in
    /// IApplication2.ShowProperties.
    /// </summary>
    [ComImport]
    [Guid("762F15B9-F134-4DCA-AFE5-CC81C168B01E")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IStation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void ShowProperties([In] int hWnd);
    }

    [ComImport]
    [Guid("EBE5C91D-F1E3-4EB3-911E-9471879B5F91")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IStations : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// IUnknown-based, not dual, so every call binds strictly by vtable slot. The two
    /// ISequentialStream methods are declared again first with `new` so that they fill the slots
    /// right after IUnknown. Reordering any member here would send calls to the wrong method.
    /// </summary>
    [ComImport]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream : ISequentialStream
    {
        #pragma warning disable 0108
        #pragma warning disable 0109
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        new void RemoteWrite([In] ref byte pv, [In] uint cb, out uint pcbWritten);
        
        /// <summary>
        /// A signed 64-bit offset plus an origin code. The resulting position comes back through
        /// the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteSeek([In] _LARGE_INTEGER dlibMove, [In] uint dwOrigin, out _ULARGE_INTEGER plibNewPosition);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSize([In] _ULARGE_INTEGER libNewSize);
        
        /// <summary>
        /// Copies into another IStream and reports bytes read and written separately through two
        /// out values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteCopyTo([In] [MarshalAs(UnmanagedType.Interface)] IStream pstm, [In] _ULARGE_INTEGER cb, out _ULARGE_INTEGER pcbRead, out _ULARGE_INTEGER pcbWritten);
        
        /// <summary>
        /// Commit and Revert each take at most a flags word, and the server interprets it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Commit([In] uint grfCommitFlags);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Revert();
        
        /// <summary>
        /// LockRegion and UnlockRegion take the same offset, length and lock-type arguments. An
        /// unlock is expected to match an earlier lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void LockRegion([In] _ULARGE_INTEGER libOffset, [In] _ULARGE_INTEGER cb, [In] uint dwLockType);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UnlockRegion([In] _ULARGE_INTEGER libOffset, [In] _ULARGE_INTEGER cb, [In] uint dwLockType);
        
        /// <summary>
        /// Fills a tagSTATSTG structure. grfStatFlag is passed through to the server unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stat(out tagSTATSTG pstatstg, [In] uint grfStatFlag);
        
        /// <summary>
        /// Returns a second IStream through the out parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out IStream ppstm);
        #pragma warning restore 0108
        #pragma warning restore 0109
    }

    /// <summary>
    /// The read/write base of IStream, also IUnknown-based. Its two methods must stay in this
    /// order, because IStream repeats them in the same slots.
    /// </summary>
    [ComImport]
    [Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISequentialStream
    {
        /// <summary>
        /// pv is passed as a single byte by reference, and cb gives the requested count. pcbRead
        /// returns how many bytes were actually transferred.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteRead(out byte pv, [In] uint cb, out uint pcbRead);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoteWrite([In] ref byte pv, [In] uint cb, out uint pcbWritten);
    }

    /// <summary>
    /// Enumeration-only collection of stream rates, returned by the ITidalStream getters.
    /// </summary>
    [ComImport]
    [Guid("A073655F-4A53-4756-A4E5-AD4C2F2AF0A8")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IStreamRates : System.Collections.IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// A tidal-stream station. Unlike IPort, it declares ShowProperties again with `new` under the
    /// same DispId 10.
    /// </summary>
    [ComImport]
    [Guid("07AD0977-969A-430E-9BC3-DB7FBA91D0E3")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ITidalStream : IStation
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        new void ShowProperties([In] int hWnd);
        
        /// <summary>
        /// A parameterized property getter called as a method with a span in days, like
        /// IPort.get_TidalEvents.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        StreamRates get_MaxEbbFlood([In] double dDays);
        
        /// <summary>
        /// Same pattern and return type as get_MaxEbbFlood, under DispId 23.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(23)]
        [return: MarshalAs(UnmanagedType.Interface)]
        StreamRates get_SlackWater([In] double dDays);
    }
}
