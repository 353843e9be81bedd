using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.IO;
namespace PRIRORIO.TotalTide
{
	/// <summary>
	/// Event sink for _IApplication2Events. FHidden keeps it out of type-library browsing, and
	/// ClassInterfaceType.None means COM sees only the event interface it implements. Its
	/// constructor is internal, so only code in this assembly can create sinks.
	/// </summary>
	[TypeLibType (TypeLibTypeFlags.FHidden), ClassInterface (ClassInterfaceType.None)]
	public sealed class _IApplication2Events_SinkHelper : PRIRORIO.TotalTide._IApplication2Events
	{
		/// <summary>
		/// Target for ScrollToPosition events. Null means no handler is attached, and the event is
		/// dropped.
		/// </summary>
		public PRIRORIO.TotalTide._IApplication2Events_ScrollToPositionEventHandler m_ScrollToPositionDelegate;
		/// <summary>
		/// Target for OnDataChanged events. It follows the same null rule as the scroll delegate.
		/// </summary>
		public PRIRORIO.TotalTide._IApplication2Events_OnDataChangedEventHandler m_OnDataChangedDelegate;
		/// <summary>
		/// Holds the connection cookie for this sink. The constructor sets it to 0; nothing in the
		/// code shown assigns another value.
		/// </summary>
		public int m_dwCookie;
		
		/// <summary>
		/// Called from the COM side with the two coordinates. They are passed unchanged to the
		/// stored delegate, or ignored when that delegate is null.
		/// </summary>
		public void ScrollToPosition (double latitude, double longitude)
		{
			if (m_ScrollToPositionDelegate != null)
				m_ScrollToPositionDelegate (latitude, longitude);
		}
		
		/// <summary>
		/// Has no arguments. It calls the stored delegate when one is set and does nothing
		/// otherwise.
		/// </summary>
		public void OnDataChanged ()
		{
			if (m_OnDataChangedDelegate != null)
				m_OnDataChangedDelegate ();
		}
		
		/// <summary>
		/// Starts with no cookie and no handlers, so events that arrive before delegates are
		/// assigned are ignored.
		/// </summary>
		internal _IApplication2Events_SinkHelper ()
		{
			m_dwCookie = 0;
			m_ScrollToPositionDelegate = null;
			m_OnDataChangedDelegate = null;
		}
	}

	[ComImport, ClassInterface (ClassInterfaceType.None), TypeLibType ((short) 2), System.Runtime.InteropServices.ComSourceInterfaces ("PRIRORIO.TotalTide._IApplication2Events\0\0"), Guid ("C7CE24A7-2344-4761-9ED4-343AAC6CF8D7")] 
	public partial class Application2Class : object, PRIRORIO.TotalTide.IApplication2, PRIRORIO.TotalTide.Application2, PRIRORIO.TotalTide._IApplication2Events_Event, PRIRORIO.TotalTide.IAppBase
	{
		/// <summary>
		/// Application2Class returns station and licence-area queries as BSTR strings instead of
		/// COM objects. Several parameter names say that these strings hold XML. The DispId on each
		/// member selects the COM member called, so a wrong value would call a different method.
		/// </summary>
		[DispId(0x00000001), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void ShowProperties ([In, MarshalAs (UnmanagedType.BStr)] System.String address, [In] int hWnd);
		
		/// <summary>
		/// Takes a search string and a tagSearchType filter; respect_filter is passed through as
		/// given. The result comes back as one string.
		/// </summary>
		[DispId(0x00000005), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsByName ([In, MarshalAs (UnmanagedType.BStr)] System.String sSearch, [In] PRIRORIO.TotalTide.tagSearchType stationTypes, [In] bool respect_filter);
		
		/// <summary>
		/// Bounds are given as north, south, east, west, in that order. Callers must keep this
		/// order, because the parameters share one type and a swap would still compile.
		/// </summary>
		[DispId(0x00000006), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsInExtent ([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest, [In] PRIRORIO.TotalTide.tagSearchType stationTypes, [In] bool respect_filter);
		
		[DispId(0x00000008), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsDetails ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlStationAddresses);
		
		/// <summary>
		/// Takes a list of station addresses, a start and end DateTime, and a step in minutes.
		/// DateTime values cross as COM dates.
		/// </summary>
		[DispId(0x00000009), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsPredictions ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlStationAddresses, [In] System.DateTime start, [In] System.DateTime end, int nIntervalPredictionsMinutes);
		
		/// <summary>
		/// Takes a route string and a corridor width in metres. The unit is given by the parameter
		/// name.
		/// </summary>
		[DispId(0x0000000A), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsOnRoute ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlRoute, [In] double corridor_width_metres, [In] PRIRORIO.TotalTide.tagSearchType stationTypes);
		
		[DispId(0x0000000B), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String StationsInArea ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlGeoArea, [In] PRIRORIO.TotalTide.tagSearchType stationTypes);
		
		[DispId(0x0000000C), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String LicenceAreasOnRoute ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlRoute, [In] double corridor_width_metres);
		
		[DispId(0x0000000D), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String LicenceAreasInArea ([In, MarshalAs (UnmanagedType.BStr)] System.String xmlArea);
		
		/// <summary>
		/// Uses the same north, south, east, west order as StationsInExtent.
		/// </summary>
		[DispId(0x0000000F), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void ZoomToExtent ([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest);
		
		[DispId(0x00000010), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void SelectAndShow ([In, MarshalAs (UnmanagedType.BStr)] System.String address);
		
		/// <summary>
		/// LoadCustomFile, CustomFileAsXML and UnloadCustomFile each take a file name as a BSTR.
		/// </summary>
		[DispId(0x00000024), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void LoadCustomFile ([In, MarshalAs (UnmanagedType.BStr)] System.String FileName);
		
		[DispId(0x00000025), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.BStr)]
		public virtual extern  System.String CustomFileAsXML ([In, MarshalAs (UnmanagedType.BStr)] System.String FileName);
		
		[DispId(0x00000026), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void UnloadCustomFile ([In, MarshalAs (UnmanagedType.BStr)] System.String FileName);
		/// <summary>
		/// The IAppBase members are explicit interface implementations. They can be reached only
		/// through an IAppBase reference, not through an Application2Class variable.
		/// </summary>
		extern System.String PRIRORIO.TotalTide.IAppBase.Name
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.FullName
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Path
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Version
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		/// <summary>
		/// Unlike the string properties, this one has no BStr attribute. It returns a DateTime
		/// converted from the COM date.
		/// </summary>
		extern System.DateTime PRIRORIO.TotalTide.IAppBase.BuildDate
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.OperatingSystem
		{
			// TypeLibFunc value 64 is the FHidden flag, so this getter is hidden from type-library
			// browsers. It can still be called.
			[MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc (((short) 64))]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Copyright
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
	}

	/// <summary>
	/// This older application class returns COM objects such as Station and Stations instead of
	/// strings. TypeLibType 2 marks it as creatable.
	/// </summary>
	[ComImport, Guid ("842D9380-758B-4A55-8838-A885FF353B63"), TypeLibType (((short) 2)), ClassInterface (ClassInterfaceType.None)]
	public class ApplicationClass : object, PRIRORIO.TotalTide.IApplication, PRIRORIO.TotalTide.Application, PRIRORIO.TotalTide.IAppBase
	{
		/// <summary>
		/// Uses the same bound order as the other ZoomToExtent, but with different DispIds. The two
		/// classes' members cannot be swapped for each other.
		/// </summary>
		[DispId(0x00000011), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void ZoomToExtent ([In] double dNorth, [In] double dSouth, [In] double dEast, [In] double dWest);
		
		/// <summary>
		/// Takes a Station object marshalled as a COM interface pointer, not an address string as
		/// in Application2Class.
		/// </summary>
		[DispId(0x00000012), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void SelectAndShow ([In, MarshalAs (UnmanagedType.Interface)] PRIRORIO.TotalTide.Station pStation);
		
		/// <summary>
		/// Returns a Stations collection object marshalled as an interface, which can then be
		/// enumerated.
		/// </summary>
		[DispId(0x00000013), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.Interface)]
		public virtual extern  PRIRORIO.TotalTide.Stations StationsByName ([In, MarshalAs (UnmanagedType.BStr)] System.String sSearch, [In] PRIRORIO.TotalTide.tagSearchType filter);
		
		[DispId(0x00000014), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.Interface)]
		public virtual extern  PRIRORIO.TotalTide.Stations StationsInExtent ([In] double dNorth, [In] double dSouth, [In] double dEast, double dWest, [In] PRIRORIO.TotalTide.tagSearchType filter);
		
		/// <summary>
		/// The station number is passed as a string, not as an integer.
		/// </summary>
		[DispId(0x00000015), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.Interface)]
		public virtual extern  PRIRORIO.TotalTide.Station StationByNumber ([In, MarshalAs (UnmanagedType.BStr)] System.String sNumber);
		
		[DispId(0x00000016), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void RunLicenceKeyWizard ();
		
		[DispId(0x00000018), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void LoadCustomFile ([In, MarshalAs (UnmanagedType.BStr)] System.String FileName);
		extern System.String PRIRORIO.TotalTide.IAppBase.Name
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.FullName
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Path
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Version
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		/// <summary>
		/// Returns a DateTime converted from the COM date, with no BStr attribute on the getter.
		/// </summary>
		extern System.DateTime PRIRORIO.TotalTide.IAppBase.BuildDate
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.OperatingSystem
		{
			[MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc (((short) 64))]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
		extern System.String PRIRORIO.TotalTide.IAppBase.Copyright
		{
			[MethodImpl (MethodImplOptions.InternalCall)]
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}
	}

	/// <summary>
	/// TypeLibType 18 combines FCanCreate (2) and FHidden (16). Implementing IEnumerable lets
	/// foreach run over the COM collection.
	/// </summary>
	[ComImport, ClassInterface (ClassInterfaceType.None), TypeLibType (((short) 18)), Guid ("E3125C3F-A002-4F49-8352-C5B39D44117C")]
	public class AreasClass : object, PRIRORIO.TotalTide.IAreas, PRIRORIO.TotalTide.Areas, System.Collections.IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard COM id for a collection's enumerator, and TypeLibFunc 1 marks
		/// it restricted. The custom marshaler wraps the COM IEnumVARIANT as a managed IEnumerator.
		/// </summary>
		[DispId(-4), MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc (((short) 1))]
		[return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
			"CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
			"a3a")]
		public virtual extern System.Collections.IEnumerator GetEnumerator ();
	}

	[ComImport, ClassInterface (ClassInterfaceType.None), TypeLibType (((short) 18)), Guid ("9F561256-F916-42E4-84F1-DC75722045BA")]
	public class CountriesClass : object, PRIRORIO.TotalTide.ICountries, PRIRORIO.TotalTide.Countries, System.Collections.IEnumerable
	{
		/// <summary>
		/// Uses the same enumerator pattern as AreasClass: DispId -4 plus the
		/// EnumeratorToEnumVariantMarshaler.
		/// </summary>
		[DispId(-4), MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc (((short) 1))]
		[return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
			"CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
			"a3a")]
		public virtual extern System.Collections.IEnumerator GetEnumerator ();
	}

	[ComImport, ClassInterface (ClassInterfaceType.None), Guid ("D004DF89-466B-4C42-9A7F-EDADA2866385"), TypeLibType (((short) 18))]
	public class CustomFileClass : object, PRIRORIO.TotalTide.ICustomFile, PRIRORIO.TotalTide.CustomFile
	{
		/// <summary>
		/// Adds a port-settings object, passed as an interface pointer. Delete removes an entry by
		/// port name.
		/// </summary>
		[DispId(0x00000000), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Add ([In] [MarshalAs (UnmanagedType.Interface)] PRIRORIO.TotalTide.CustomPortSettings pSettings);
		
		[DispId(0x00000001), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Delete ([In, MarshalAs (UnmanagedType.BStr)] System.String portName);
	}

	[ComImport, TypeLibType (((short) 18)), Guid ("BEA4D05C-A06C-4EC6-8878-F31D5ABD21D6"), ClassInterface (ClassInterfaceType.None)]
	public class CustomFilesClass : object, PRIRORIO.TotalTide.ICustomFiles, PRIRORIO.TotalTide.CustomFiles, System.Collections.IEnumerable
	{
		/// <summary>
		/// Enumerates custom files through the same enumerator marshaler as the other collections.
		/// </summary>
		[DispId(-4), TypeLibFunc (((short) 1)), MethodImpl (MethodImplOptions.InternalCall)]
		[return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
			"CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
			"a3a")]
		public virtual extern System.Collections.IEnumerator GetEnumerator ();
	}

	[ComImport, Guid ("00D24E36-30D4-4CF9-88F9-5875F6FF8C89"), ClassInterface (ClassInterfaceType.None), TypeLibType (((short) 18))]
	public class CustomHarmonicSettingsClass : object, PRIRORIO.TotalTide.ICustomHarmonicSettings, PRIRORIO.TotalTide.CustomHarmonicSettings
	{
		/// <summary>
		/// All three custom settings classes declare SetPosition with DispId 4. Latitude comes
		/// before longitude.
		/// </summary>
		[DispId(0x00000004), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void SetPosition ([In] double lat, [In] double lon);
	}

	[ComImport, ClassInterface (ClassInterfaceType.None), Guid ("3688CF51-2283-40CF-B441-88F0DEB1D78A"), TypeLibType (((short) 18))]
	public class CustomNonHarmonicSettingsClass : object, PRIRORIO.TotalTide.ICustomNonHarmonicSettings, PRIRORIO.TotalTide.CustomNonHarmonicSettings
	{
		[DispId(0x00000004), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void SetPosition ([In] double lat, [In] double lon);
	}

	[ComImport, TypeLibType (((short) 18)), Guid ("EFA31B45-8F32-4483-9BE8-0855FFE64EDD"), ClassInterface (ClassInterfaceType.None)]
	public class CustomPortSettingsClass : object, PRIRORIO.TotalTide.ICustomPortSettings, PRIRORIO.TotalTide.CustomPortSettings
	{
		[DispId(0x00000004), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void SetPosition ([In] double lat, [In] double lon);
	}

	/// <summary>
	/// HarmonicConstantsClass can be enumerated and also edited through Add and Remove.
	/// </summary>
	[ComImport, Guid ("81C853C4-C01A-4CAC-85EE-EE73ABE75E56"), ClassInterface (ClassInterfaceType.None), TypeLibType (((short) 18))]
	public class HarmonicConstantsClass : object, PRIRORIO.TotalTide.IHarmonicConstants, PRIRORIO.TotalTide.HarmonicConstants, System.Collections.IEnumerable
	{
		[DispId(-4), MethodImpl (MethodImplOptions.InternalCall), TypeLibFunc (((short) 1))]
		[return: MarshalAs (UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, " +
			"CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50" +
			"a3a")]
		public virtual extern System.Collections.IEnumerator GetEnumerator ();
		
		/// <summary>
		/// Takes a HarmonicConstant object, passed as an interface pointer.
		/// </summary>
		[DispId(0x00000002), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Add ([In, MarshalAs (UnmanagedType.Interface)] PRIRORIO.TotalTide.HarmonicConstant pHC);
		
		/// <summary>
		/// Index is marshalled as a VARIANT (UnmanagedType.Struct). Any boxed value, such as an int
		/// position or a string, crosses as its own VARIANT type, and the COM side decides how to
		/// read it.
		/// </summary>
		[DispId(0x00000003), MethodImpl (MethodImplOptions.InternalCall)]
		public virtual extern void Remove ([In, MarshalAs (UnmanagedType.Struct)] System.Object Index);
	}

} // PRIRORIO.TotalTide
