/*
 * COM interop declarations for the Windows Image Mastering API v2 disc-burning interfaces. Enums
 * name the phases reported while writing data, raw CD or track-at-once discs, along with media
 * write-protect states, mode-page request kinds and track address kinds. Dispatch interfaces
 * describe progress items and their collection, write-speed descriptors and multisession state.
 * Small sequential structs mirror native 64-bit integers, connection-point data and file times so
 * they marshal with the expected layout.
 */
namespace IMAPI2.Interop;

using IMAPI2.MediaItem;
using System;
using System.Collections;

/// <summary>
/// Members take implicit values 0 through 7 in declared order, so reordering them changes the
/// numbers exchanged with COM.
/// </summary>
public enum IMAPI_FORMAT2_DATA_WRITE_ACTION
{
  IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED,
  IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING,
}

public enum IMAPI_FORMAT2_RAW_CD_DATA_SECTOR_TYPE
{
  /// <summary>
  /// Numbering starts at 1, so 0 is not a named sector type.
  /// </summary>
  IMAPI_FORMAT2_RAW_CD_SUBCODE_PQ_ONLY = 1,
  IMAPI_FORMAT2_RAW_CD_SUBCODE_IS_COOKED = 2,
  IMAPI_FORMAT2_RAW_CD_SUBCODE_IS_RAW = 3,
}

public enum IMAPI_FORMAT2_RAW_CD_WRITE_ACTION
{
  /// <summary>
  /// The TypeLibVar flag is metadata on the UNKNOWN member only; its value stays 0 and the
  /// following members are fixed at 1 to 3.
  /// </summary>
  [System.Runtime.InteropServices.TypeLibVar((short) 0x40)]
  IMAPI_FORMAT2_RAW_CD_WRITE_ACTION_UNKNOWN = 0,
  IMAPI_FORMAT2_RAW_CD_WRITE_ACTION_PREPARING = 1,
  IMAPI_FORMAT2_RAW_CD_WRITE_ACTION_WRITING = 2,
  IMAPI_FORMAT2_RAW_CD_WRITE_ACTION_FINISHING = 3,
}

public enum IMAPI_FORMAT2_TAO_WRITE_ACTION
{
  [System.Runtime.InteropServices.TypeLibVar((short) 0x40)]
  IMAPI_FORMAT2_TAO_WRITE_ACTION_UNKNOWN = 0,
  IMAPI_FORMAT2_TAO_WRITE_ACTION_PREPARING = 1,
  IMAPI_FORMAT2_TAO_WRITE_ACTION_WRITING = 2,
  IMAPI_FORMAT2_TAO_WRITE_ACTION_FINISHING = 3,
  IMAPI_FORMAT2_TAO_WRITE_ACTION_VERIFYING = 4,
}

/// <summary>
/// A dual, dispatchable interface whose DispId values identify each property for late-bound calls,
/// so they must stay as declared.
/// </summary>
[System.Runtime.InteropServices.Guid("2C941FD5-975B-59BE-A960-9A2A262853A5")]
[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible)]
public interface IProgressItem
{
  [System.Runtime.InteropServices.DispId(1)]
  string Description { get; }
  [System.Runtime.InteropServices.DispId(2)]
  uint FirstBlock { get; }
  [System.Runtime.InteropServices.DispId(3)]
  uint LastBlock { get; }
  [System.Runtime.InteropServices.DispId(4)]
  uint BlockCount { get; }
}

[System.Runtime.InteropServices.Guid("2C941FD7-975B-59BE-A960-9A2A262853A5")]
[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible)]
public interface IProgressItems
{
  /// <summary>
  /// DispId -4 is the COM identifier for a collection's enumerator, and the restricted,
  /// non-browsable flags keep GetEnumerator out of type browsers.
  /// </summary>
  [System.Runtime.InteropServices.DispId(-4)]
  [System.Runtime.InteropServices.TypeLibFunc(System.Runtime.InteropServices.TypeLibFuncFlags.FRestricted | System.Runtime.InteropServices.TypeLibFuncFlags.FNonBrowsable)]
  IEnumerator GetEnumerator();
  /// <summary>
  /// DispId 0 makes the indexer the default member of the dispatch interface.
  /// </summary>
  [System.Runtime.InteropServices.DispId(0)]
  IProgressItem this[int Index] { get; }
  [System.Runtime.InteropServices.DispId(1)]
  int Count { get; }
  [System.Runtime.InteropServices.DispId(2)]
  IProgressItem ProgressItemFromBlock(uint block);
  [System.Runtime.InteropServices.DispId(3)]
  IProgressItem ProgressItemFromDescription(string Description);
  [System.Runtime.InteropServices.DispId(4)]
  IEnumProgressItems EnumProgressItems { get; }
}

/// <summary>
/// The values are distinct powers of two, so states can be combined bitwise: 1 | 8 gives 9, meaning
/// protected until power-down and by software.
/// </summary>
public enum IMAPI_MEDIA_WRITE_PROTECT_STATE
{
  IMAPI_WRITEPROTECTED_UNTIL_POWERDOWN = 1,
  IMAPI_WRITEPROTECTED_BY_CARTRIDGE = 2,
  IMAPI_WRITEPROTECTED_BY_MEDIA_SPECIFIC_REASON = 4,
  IMAPI_WRITEPROTECTED_BY_SOFTWARE_WRITE_PROTECT = 8,
  IMAPI_WRITEPROTECTED_BY_DISC_CONTROL_BLOCK = 0x10,
  IMAPI_WRITEPROTECTED_READ_ONLY_MEDIA = 0x4000,
}

public enum IMAPI_MODE_PAGE_REQUEST_TYPE
{
  IMAPI_MODE_PAGE_REQUEST_TYPE_CURRENT_VALUES,
  IMAPI_MODE_PAGE_REQUEST_TYPE_CHANGEABLE_VALUES,
  IMAPI_MODE_PAGE_REQUEST_TYPE_DEFAULT_VALUES,
  IMAPI_MODE_PAGE_REQUEST_TYPE_SAVED_VALUES,
}

public enum IMAPI_READ_TRACK_ADDRESS_TYPE
{
  IMAPI_READ_TRACK_ADDRESS_TYPE_LBA,
  IMAPI_READ_TRACK_ADDRESS_TYPE_TRACK,
  IMAPI_READ_TRACK_ADDRESS_TYPE_SESSION,
}

/// <summary>
/// ComImport marks this as an existing COM interface reached through its GUID rather than
/// implemented here.
/// </summary>
[System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("27354144-7F64-5B0F-8F00-5D77AFBE261E"), System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
public interface IWriteSpeedDescriptor
{
  [System.Runtime.InteropServices.DispId(257)]
  IMAPI_MEDIA_PHYSICAL_TYPE MediaType { get; }
  [System.Runtime.InteropServices.DispId(258)]
  bool RotationTypeIsPureCAV { get; }
  [System.Runtime.InteropServices.DispId(259)]
  int WriteSpeed { get; }
}

/// <summary>
/// Declared dispatchable without FDual, unlike IWriteSpeedDescriptor.
/// </summary>
[System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("27354150-7F64-5B0F-8F00-5D77AFBE261E"), System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
public interface IMultisession
{
  [System.Runtime.InteropServices.DispId(256)]
  bool IsSupportedOnCurrentMediaState { get; }
  [System.Runtime.InteropServices.DispId(257)]
  bool InUse { get; set; }
  [System.Runtime.InteropServices.DispId(258)]
  MsftDiscRecorder2 ImportRecorder { get; }
}

/// <summary>
/// Sequential layout with 8-byte packing keeps the single 64-bit field laid out as native code
/// expects.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
public struct _LARGE_INTEGER
{
  public long QuadPart;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
public struct _ULARGE_INTEGER
{
  public ulong QuadPart;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
public struct tagCONNECTDATA
{
  /// <summary>
  /// Marshalled as a raw IUnknown pointer rather than a typed interface.
  /// </summary>
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
  public object pUnk;
  public uint dwCookie;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
public struct _FILETIME
{
  /// <summary>
  /// FILETIME splits a 64-bit count of 100-nanosecond intervals since 1601 into two halves: value =
  /// (high &lt;&lt; 32) | low, so high 1 and low 0 give 4294967296.
  /// </summary>
  public uint dwLowDateTime;
  public uint dwHighDateTime;
}
