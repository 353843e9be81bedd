namespace PRIRORIO.TotalTide {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    ///A collection of tide events: each event consists of type and height, plus a date / time stamp
    ///</summary>
    [ComImport()]
    [Guid("B74B6581-130B-429F-833C-6E9F2271BE77")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface ITideEvents : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard DISPID_NEWENUM slot. The custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, so foreach works on the collection. The "new" modifier
        /// makes this COM member, not the inherited managed one, the target of
        /// IEnumerable.GetEnumerator.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

        [MethodImpl(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    ///A collection of tide heights: each height consists of a height value and a date / time stamp, plus a validity indicator
    ///</summary>
    [ComImport()]
    [Guid("89033FBD-FB09-4F05-ACF0-1B55B18BD916")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible)]
    public interface ITideHeights : System.Collections.IEnumerable {
        
        /// <summary>
        /// Same enumeration contract as ITideEvents. Changing the DispId or dropping the marshaler
        /// breaks foreach over the heights.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

        [MethodImpl(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    ///Class representing a Port
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5E765058-91BD-4C6F-9276-193043B95010")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class PortClass : IPort, Port {
        
        /// <summary>
        /// The window handle is passed as a 32-bit int, matching the signature in the type library.
        /// Keep this type unless the type library changes.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ShowProperties([In()] int hWnd);
        
        /// <summary>
        /// SpecialName marks this as the getter of a parameterized COM property. dDays sets the
        /// span of days the returned events cover.
        /// </summary>
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [SpecialName()]
        public virtual extern TideEvents get_TidalEvents([In()] double dDays);
        
        /// <summary>
        /// TypeLibFunc 64 marks the member as hidden in the type library. The stream is returned
        /// through an out parameter, and the caller owns the reference it receives.
        /// </summary>
        [DispId(1610809354)]
        [TypeLibFunc(((short)(64)))]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RemotePredictor([MarshalAs(UnmanagedType.Interface)] out IStream pVal);
        
        /// <summary>
        /// Heights come back as an IStream rather than a collection. nHours and nPoints are passed
        /// through unchanged, so any checking of their range happens inside the component.
        /// </summary>
        [DispId(1610809355)]
        [TypeLibFunc(((short)(64)))]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RemoteHeights([In()] System.DateTime dt, [In()] int nHours, [In()] int nPoints, [MarshalAs(UnmanagedType.Interface)] out IStream pVal);
    }
    
    /// <summary>
    ///Class representing a Station
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EE9B2725-9EF2-4B51-9EBC-9FE2F4A6D801")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class StationClass : IStation, Station {
        
        /// <summary>
        /// Same DispId as ShowProperties on PortClass and TidalStreamClass. The component
        /// dispatches by these numbers, so each must stay as declared.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ShowProperties([In()] int hWnd);
    }
    
    /// <summary>
    ///Class representing a Stations collection
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D0833F85-A6AE-4A21-9689-5FB04076A9B5")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class StationsClass : IStations, Stations, System.Collections.IEnumerable {
        
        /// <summary>
        /// Exposed as a class member so foreach works directly on a StationsClass instance. It uses
        /// the same DISPID_NEWENUM contract as the interfaces.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    ///A collection of TidalStreamRate: each StreamRate consists of a rate, compass bearing and date / time stamp, plus a validity indicator
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("39BB6708-8887-48C0-BEB3-CF916469F45F")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class StreamRatesClass : IStreamRates, StreamRates, System.Collections.IEnumerable {
        
        /// <summary>
        /// Enumerates stream rates through the same DISPID_NEWENUM marshaling as the other
        /// collections.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    ///Class representing a TidalStream
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("17B45EED-6B2E-42FF-96E0-165544176B79")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class TidalStreamClass : ITidalStream, TidalStream {
        
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ShowProperties([In()] int hWnd);
        
        /// <summary>
        /// Parameterized property getter. dDays is the span of days to search for maximum ebb and
        /// flood rates.
        /// </summary>
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [SpecialName()]
        public virtual extern StreamRates get_MaxEbbFlood([In()] double dDays);
        
        /// <summary>
        /// Parameterized property getter returning slack water times over dDays days.
        /// </summary>
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [SpecialName()]
        public virtual extern StreamRates get_SlackWater([In()] double dDays);
    }
    
    /// <summary>
    ///A collection of tide events: each event consists of type and height, plus a date / time stamp
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9C24F41B-6C69-4AF9-9080-605E41880B51")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class TideEventsClass : ITideEvents, TideEvents, System.Collections.IEnumerable {
        
        /// <summary>
        /// Class-level enumerator, so foreach binds to the COM collection without a cast to
        /// ITideEvents.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }
    
    /// <summary>
    ///A collection of tide heights: each height consists of a height value and a date / time stamp, plus a validity indicator
    ///</summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1D5A19CC-FB91-40F1-84F5-0E3B5BDB0405")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FHidden)]
    public class TideHeightsClass : ITideHeights, TideHeights, System.Collections.IEnumerable {
        
        /// <summary>
        /// Class-level enumerator for tide heights, using the same marshaling as TideEventsClass.
        /// </summary>
        [DispId(-4)]
        [TypeLibFunc(((short)(1)))]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    ///Simple structure for marshalling FILETIME structures required by OLE standard IStorage
    ///Note: This is not a true FILETIME structure but duplicates one
    ///</summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _FILETIME {
        
        /// <summary>
        /// Low 32 bits of the 64-bit time value. The field order low then high must match the
        /// native layout.
        /// </summary>
        public uint dwLowDateTime;
        
        /// <summary>
        /// With Pack=4 the struct is 8 bytes with 4-byte alignment, which keeps its offsets inside
        /// tagSTATSTG the same as in native code.
        /// </summary>
        public uint dwHighDateTime;
    }
    
    /// <summary>
    /// Source dispinterface for events raised by the application. Handlers are matched by DispId,
    /// not by name, so the numbers must stay as declared.
    /// </summary>
    [ComImport()]
    [Guid("1208F2D0-01C2-4412-9BD8-CD015E9105FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IApplication2Events {
        
        /// <summary>
        /// Raised with a latitude and longitude in the component's own units. No range is enforced
        /// here.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ScrollToPosition([In()] double lat, [In()] double lon);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDataChanged();
    }
    
    /// <summary>
    /// Not visible to COM because it exists only for managed event wiring against
    /// _IApplication2Events.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IApplication2Events_OnDataChangedEventHandler();
    
    /// <summary>
    /// Parameters mirror ScrollToPosition so the event sink can forward them unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IApplication2Events_ScrollToPositionEventHandler([In()] double lat, [In()] double lon);

    /// <summary>
    ///Simple structure for marshalling LARGE_INTEGER structures required by OLE standard IStorage
    ///Note: This is not a true LARGE_INTEGER structure but duplicates one
    ///</summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _LARGE_INTEGER {
        
        /// <summary>
        /// One 64-bit signed field. Pack=8 keeps 8-byte alignment, as the native union requires.
        /// </summary>
        public long QuadPart;
    }

    /// <summary>
    ///Simple structure for marshalling ULARGE_INTEGER structures required by OLE standard IStorage
    ///Note: This is not a true ULARGE_INTEGER structure but duplicates one
    ///</summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _ULARGE_INTEGER {
        
        /// <summary>
        /// Unsigned counterpart used for sizes such as tagSTATSTG.cbSize.
        /// </summary>
        public ulong QuadPart;
    }
    
    /// <summary>
    /// The numeric values cross the COM boundary, so members must not be renumbered or reordered.
    /// </summary>
    public enum tagDataValidity {
        
        Invalid = 0,
        
        Valid = 1,
        
        Approximate = 2,
    }
    
    /// <summary>
    /// Metres2DP is a separate value from Metres, so the same metric unit can be requested at a
    /// different setting.
    /// </summary>
    public enum tagHeightUnits {
        
        HeightUnit_Metres = 0,
        
        HeightUnit_Feet = 1,
        
        HeightUnit_Metres2DP = 2,
    }
    
    /// <summary>
    /// Values are exchanged with the component as integers and must match the type library.
    /// </summary>
    public enum tagPortType {
        
        PortStandardHarmonic = 0,
        
        PortStandardNonHarmonic = 1,
        
        PortSecondaryHarmonic = 2,
        
        PortSecondaryNonHarmonic = 3,
        
        PortCustomHarmonic = 4,
        
        PortCustomNonHarmonic = 5,
        
        PortOther = 6,
    }
    
    public enum tagRateUnits {
        
        RateUnit_Knots = 0,
        
        RateUnit_MetresPerSecond = 1,
    }

    /// <summary>
    ///Based on the OLE standard STATSTG structure converted to C# type names:
    ///typedef struct tagSTATSTG
    ///{
    ///LPOLESTR pwcsName;
    ///DWORD type;
    ///ULARGE_INTEGER cbSize;
    ///FILETIME mtime;
    ///FILETIME ctime;
    ///FILETIME atime;
    ///DWORD grfMode;
    ///DWORD grfLocksSupported;
    ///CLSID clsid;
    ///DWORD grfStateBits;
    ///DWORD reserved;
    ///};
    ///Modified to include marshalling for the name field
    ///</summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct tagSTATSTG {
        
        /// <summary>
        /// Marshaled as a native wide-character string pointer, so the struct holds a pointer in
        /// native memory rather than inline characters.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        
        public uint type;
        
        /// <summary>
        /// Field order and types must follow the native STATSTG exactly. Inserting or reordering
        /// fields shifts every later offset.
        /// </summary>
        public _ULARGE_INTEGER cbSize;
        
        public _FILETIME mtime;
        
        public _FILETIME ctime;
        
        public _FILETIME atime;
        
        public uint grfMode;
        
        public uint grfLocksSupported;
        
        /// <summary>
        /// A 16-byte GUID matching the native CLSID field.
        /// </summary>
        public System.Guid clsid;
        
        public uint grfStateBits;
        
        /// <summary>
        /// Kept so the struct size matches native STATSTG, even though no shown code reads it.
        /// </summary>
        public uint reserved;
    }
    
    /// <summary>
    /// The integer values are passed to the component and must stay as numbered.
    /// </summary>
    public enum tagSearchType {
        
        SearchFor_Ports = 0,
        
        SearchFor_Streams = 1,
        
        SearchFor_Both = 2,
    }
    
    /// <summary>
    /// Values cross the COM boundary. Keep the numbers matched to the type library.
    /// </summary>
    public enum tagStationType {
        
        PortHarmonic = 0,
        
        PortNonHarmonic = 1,
        
        StreamHarmonic = 2,
        
        StreamNonHarmonic = 3,
    }
    
    /// <summary>
    /// The numeric values are interpreted by the component, so new members must not take existing
    /// numbers.
    /// </summary>
    public enum tagTidalStreamType {
        
        TidalStreamHarmonicMain = 0,
        
        TidalStreamHarmonicSubordinate = 1,
        
        TidalStreamNonHarmonic = 2,
        
        TidalStreamCustomHarmonicLinear = 3,
        
        TidalStreamCustomHarmonicRotary = 4,
        
        TidalStreamCustomNonHarmonic = 5,
    }
    
    /// <summary>
    /// Selects the time zone the component uses for date and time stamps. The values must match the
    /// type library.
    /// </summary>
    public enum tagTimeZone {
        
        TimeZone_UTC = 0,
        
        TimeZone_System = 1,
        
        TimeZone_ATT = 2,
    }
}
