/*
 * Declares the COM types that managed code needs to drive the Windows disc-mastering and
 * file-system-image APIs. Enums mirror the native constants. Each creatable object has an
 * interface marked with CoClass and a class whose extern members the runtime forwards to the COM
 * object, so writing new on the interface creates the object. Each of the two event interfaces is
 * wired to the object's connection point by a small provider that passes the event interface's
 * GUID and the member's dispatch id to ComEventsHelper. A typical flow builds a file system image,
 * takes its result stream and hands that to a data writer bound to a recorder.
 */
namespace IMAPI2.Interop;

// The IMAPI2 (disc mastering) and IMAPI2FS (file system image) COM interfaces that
// UpdateCDBurnManager calls. They are Windows components (imapi2.dll, imapi2fs.dll) with no
// package: the interfaces are declared as dispatch interfaces, so each call is bound by member
// name at run time; the events come through the objects' connection points.

using System;
using System.Collections;
using System.Runtime.InteropServices;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

// ---------------------------------------------------------------------------------------------
public enum IMAPI_MEDIA_PHYSICAL_TYPE
{
  /// <summary>
  /// The values must equal the native constants, because a media type reported by the API is cast
  /// straight to this enum.
  /// </summary>
  IMAPI_MEDIA_TYPE_UNKNOWN = 0,
  IMAPI_MEDIA_TYPE_CDROM = 1,
  IMAPI_MEDIA_TYPE_CDR = 2,
  IMAPI_MEDIA_TYPE_CDRW = 3,
  IMAPI_MEDIA_TYPE_DVDROM = 4,
  IMAPI_MEDIA_TYPE_DVDRAM = 5,
  IMAPI_MEDIA_TYPE_DVDPLUSR = 6,
  IMAPI_MEDIA_TYPE_DVDPLUSRW = 7,
  IMAPI_MEDIA_TYPE_DVDPLUSR_DUALLAYER = 8,
  IMAPI_MEDIA_TYPE_DVDDASHR = 9,
  IMAPI_MEDIA_TYPE_DVDDASHRW = 10,
  IMAPI_MEDIA_TYPE_DVDDASHR_DUALLAYER = 11,
  IMAPI_MEDIA_TYPE_DISK = 12,
  IMAPI_MEDIA_TYPE_DVDPLUSRW_DUALLAYER = 13,
  IMAPI_MEDIA_TYPE_HDDVDROM = 14,
  IMAPI_MEDIA_TYPE_HDDVDR = 15,
  IMAPI_MEDIA_TYPE_HDDVDRAM = 16,
  IMAPI_MEDIA_TYPE_BDROM = 17,
  IMAPI_MEDIA_TYPE_BDR = 18,
  IMAPI_MEDIA_TYPE_BDRE = 19,
}

/// <summary>
/// The values are bit flags and combine: ISO9660 | Joliet is 3.
/// </summary>
[Flags]
public enum FsiFileSystems
{
  FsiFileSystemNone = 0,
  FsiFileSystemISO9660 = 1,
  FsiFileSystemJoliet = 2,
  FsiFileSystemUDF = 4,
}

// ---------------------------------------------------------------------------------------------
[ComImport, Guid("2C941FD6-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IEnumProgressItems
{
  /// <summary>
  /// This interface is IUnknown-based, unlike the others, so its methods are called through the
  /// vtable in declaration order, and that order must match the native interface.
  /// </summary>
  void Next(uint celt, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IProgressItem[] rgelt, out uint pceltFetched);
  void Skip(uint celt);
  void Reset();
  IEnumProgressItems Clone();
}

[ComImport, Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IDiscMaster2
{
  /// <summary>
  /// -4 is the standard DISPID_NEWENUM, which lets foreach enumerate the collection.
  /// </summary>
  [DispId(-4)]
  IEnumerator GetEnumerator();
  int Count { get; }
  bool IsSupportedEnvironment { get; }
}

/// <summary>
/// The CoClass attribute lets code write new MsftDiscMaster2(). That creates MsftDiscMaster2Class
/// and returns it as this interface, which shares IDiscMaster2's GUID.
/// </summary>
[ComImport, Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E"), CoClass(typeof(MsftDiscMaster2Class))]
public interface MsftDiscMaster2 : IDiscMaster2
{
}

/// <summary>
/// The Guid of a ComImport class is the CLSID the runtime uses to create the COM object.
/// </summary>
[ComImport, Guid("2735412E-7F64-5B0F-8F00-5D77AFBE261E"), ClassInterface(ClassInterfaceType.None)]
public class MsftDiscMaster2Class
{
}

[ComImport, Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IDiscRecorder2
{
  void EjectMedia();
  /// <summary>
  /// The recorder has to be initialised with a recorder's unique id before its other members are
  /// used.
  /// </summary>
  void InitializeDiscRecorder([MarshalAs(UnmanagedType.BStr)] string recorderUniqueId);
  string ActiveDiscRecorder { [return: MarshalAs(UnmanagedType.BStr)] get; }
  object[] VolumePathNames { get; }
}

[ComImport, Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E"), CoClass(typeof(MsftDiscRecorder2Class))]
public interface MsftDiscRecorder2 : IDiscRecorder2
{
}

[ComImport, Guid("2735412D-7F64-5B0F-8F00-5D77AFBE261E"), ClassInterface(ClassInterfaceType.None)]
public class MsftDiscRecorder2Class : MsftDiscRecorder2
{
  /// <summary>
  /// These extern members have no body. Each call goes to the underlying COM object.
  /// </summary>
  public virtual extern void EjectMedia();
  public virtual extern void InitializeDiscRecorder([MarshalAs(UnmanagedType.BStr)] string recorderUniqueId);
  public virtual extern string ActiveDiscRecorder { [return: MarshalAs(UnmanagedType.BStr)] get; }
  public virtual extern object[] VolumePathNames { get; }
}

// ---------------------------------------------------------------------------------------------
[ComImport, Guid("2735413D-7F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IDiscFormat2DataEventArgs
{
  /// <summary>
  /// Progress figures reported during a write: the positions are in sectors and the times in
  /// seconds.
  /// </summary>
  int StartLba { get; }
  int SectorCount { get; }
  int LastReadLba { get; }
  int LastWrittenLba { get; }
  int TotalSystemBuffer { get; }
  int UsedSystemBuffer { get; }
  int FreeSystemBuffer { get; }
  int ElapsedTime { get; }
  int RemainingTime { get; }
  int TotalTime { get; }
  IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; }
}

[ComImport, Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IDiscFormat2Data
{
  bool MediaHeuristicallyBlank { get; }
  IDiscRecorder2 Recorder { set; get; }
  bool ForceMediaToBeClosed { set; get; }
  string ClientName { [param: MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] get; }
  object[] MultisessionInterfaces { get; }
  /// <summary>
  /// Write burns the given stream to the media of the assigned Recorder, raising Update events
  /// while it runs.
  /// </summary>
  void Write([MarshalAs(UnmanagedType.Interface)] IStream data);
  void CancelWrite();
}

/// <summary>
/// sender is the writer, and progress is an IDispatch object that can be cast to
/// IDiscFormat2DataEventArgs.
/// </summary>
public delegate void DiscFormat2Data_EventHandler([MarshalAs(UnmanagedType.IDispatch), In] object sender, [MarshalAs(UnmanagedType.IDispatch), In] object progress);

/// <summary>
/// The Update event of a data writer: raised by IMAPI2 through the DDiscFormat2DataEvents
/// connection point (dispatch id 0x200).
/// </summary>
[ComEventInterface(typeof(DDiscFormat2DataEvents), typeof(DiscFormat2Data_EventProvider))]
public interface DiscFormat2Data_Event
{
  /// <summary>
  /// The attribute above names the source interface and the provider type the runtime uses when a
  /// handler is added through this interface.
  /// </summary>
  event DiscFormat2Data_EventHandler Update;
}

[ComImport, Guid("2735413C-7F64-5B0F-8F00-5D77AFBE261E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface DDiscFormat2DataEvents
{
  /// <summary>
  /// This dispatch id must equal the one the provider passes to ComEventsHelper, or added handlers
  /// are never called.
  /// </summary>
  [DispId(0x200)]
  void Update([MarshalAs(UnmanagedType.IDispatch), In] object sender, [MarshalAs(UnmanagedType.IDispatch), In] object progress);
}

internal sealed class DiscFormat2Data_EventProvider : DiscFormat2Data_Event
{
  /// <summary>
  /// The COM object whose connection point the handlers are attached to.
  /// </summary>
  private readonly object source;

  public DiscFormat2Data_EventProvider(object source)
  {
    this.source = source;
  }

  public event DiscFormat2Data_EventHandler Update
  {
    // Combine attaches the delegate to the source object's event sink for this interface and
    // dispatch id, and Remove detaches it.
    add { ComEventsHelper.Combine(this.source, typeof(DDiscFormat2DataEvents).GUID, 0x200, value); }
    remove { ComEventsHelper.Remove(this.source, typeof(DDiscFormat2DataEvents).GUID, 0x200, value); }
  }
}

[ComImport, Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E"), CoClass(typeof(MsftDiscFormat2DataClass))]
public interface MsftDiscFormat2Data : IDiscFormat2Data, DiscFormat2Data_Event
{
}

/// <summary>
/// ComSourceInterfaces names the event interface by its full type name, so renaming the namespace
/// or that interface breaks event hookup.
/// </summary>
[ComImport, Guid("2735412A-7F64-5B0F-8F00-5D77AFBE261E"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("IMAPI2.Interop.DDiscFormat2DataEvents")]
public class MsftDiscFormat2DataClass : MsftDiscFormat2Data
{
  public virtual extern bool MediaHeuristicallyBlank { get; }
  public virtual extern IDiscRecorder2 Recorder { set; get; }
  public virtual extern bool ForceMediaToBeClosed { set; get; }
  public virtual extern string ClientName { [param: MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] get; }
  public virtual extern object[] MultisessionInterfaces { get; }
  public virtual extern void Write([MarshalAs(UnmanagedType.Interface)] IStream data);
  public virtual extern void CancelWrite();
  public virtual extern event DiscFormat2Data_EventHandler Update;
}

// ---------------------------------------------------------------------------------------------
[ComImport, Guid("2C941FD9-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFsiItem
{
  string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
  string FullPath { [return: MarshalAs(UnmanagedType.BStr)] get; }
}

[ComImport, Guid("2C941FDC-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFsiDirectoryItem
{
  void AddDirectory([MarshalAs(UnmanagedType.BStr)] string path);
  /// <summary>
  /// The file's content is supplied as a COM IStream and is placed at the given path inside the
  /// image.
  /// </summary>
  void AddFile([MarshalAs(UnmanagedType.BStr)] string path, [MarshalAs(UnmanagedType.Interface)] IStream fileData);
  void AddTree([MarshalAs(UnmanagedType.BStr)] string sourceDirectory, bool includeBaseDirectory);
}

[ComImport, Guid("2C941FD8-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFileSystemImageResult
{
  IStream ImageStream { [return: MarshalAs(UnmanagedType.Interface)] get; }
}

[ComImport, Guid("2C941FE1-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IFileSystemImage
{
  /// <summary>
  /// The top directory of the image, to which directories, files and trees are added before
  /// CreateResultImage.
  /// </summary>
  IFsiDirectoryItem Root { get; }
  string VolumeName { [param: MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] get; }
  FsiFileSystems FileSystemsToCreate { set; get; }
  /// <summary>
  /// When adding to a disc that already has sessions, set this from the writer's
  /// MultisessionInterfaces and call ImportFileSystem before adding files.
  /// </summary>
  object[] MultisessionInterfaces { set; get; }
  /// <summary>
  /// Sets the image's file systems and size limits to suit the media in the given recorder.
  /// </summary>
  void ChooseImageDefaults([MarshalAs(UnmanagedType.Interface)] IDiscRecorder2 discRecorder);
  FsiFileSystems ImportFileSystem();
  /// <summary>
  /// Builds the image from everything added. Its ImageStream is the stream the data writer's Write
  /// takes.
  /// </summary>
  IFileSystemImageResult CreateResultImage();
}

/// <summary>
/// currentFile is the file being added, and copiedSectors out of totalSectors gives how far the
/// image build has got.
/// </summary>
public delegate void DFileSystemImage_EventHandler([MarshalAs(UnmanagedType.IDispatch), In] object sender, [MarshalAs(UnmanagedType.BStr), In] string currentFile, [In] int copiedSectors, [In] int totalSectors);

/// <summary>
/// The Update event of a file system image: raised by IMAPI2FS through the
/// DFileSystemImageEvents connection point (dispatch id 0x100).
/// </summary>
[ComEventInterface(typeof(DFileSystemImageEvents), typeof(DFileSystemImage_EventProvider))]
public interface DFileSystemImage_Event
{
  event DFileSystemImage_EventHandler Update;
}

[ComImport, Guid("2C941FDF-975B-59BE-A960-9A2A262853A5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface DFileSystemImageEvents
{
  /// <summary>
  /// This dispatch id must equal the one the provider passes to ComEventsHelper.
  /// </summary>
  [DispId(0x100)]
  void Update([MarshalAs(UnmanagedType.IDispatch), In] object sender, [MarshalAs(UnmanagedType.BStr), In] string currentFile, [In] int copiedSectors, [In] int totalSectors);
}

internal sealed class DFileSystemImage_EventProvider : DFileSystemImage_Event
{
  private readonly object source;

  public DFileSystemImage_EventProvider(object source)
  {
    this.source = source;
  }

  public event DFileSystemImage_EventHandler Update
  {
    add { ComEventsHelper.Combine(this.source, typeof(DFileSystemImageEvents).GUID, 0x100, value); }
    remove { ComEventsHelper.Remove(this.source, typeof(DFileSystemImageEvents).GUID, 0x100, value); }
  }
}

[ComImport, Guid("2C941FE1-975B-59BE-A960-9A2A262853A5"), CoClass(typeof(MsftFileSystemImageClass))]
public interface MsftFileSystemImage : IFileSystemImage, DFileSystemImage_Event
{
}

/// <summary>
/// As with the data writer class, the event source interface is named by its full type name.
/// </summary>
[ComImport, Guid("2C941FC5-975B-59BE-A960-9A2A262853A5"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("IMAPI2.Interop.DFileSystemImageEvents")]
public class MsftFileSystemImageClass : MsftFileSystemImage
{
  public virtual extern IFsiDirectoryItem Root { get; }
  public virtual extern string VolumeName { [param: MarshalAs(UnmanagedType.BStr)] set; [return: MarshalAs(UnmanagedType.BStr)] get; }
  public virtual extern FsiFileSystems FileSystemsToCreate { set; get; }
  public virtual extern object[] MultisessionInterfaces { set; get; }
  public virtual extern void ChooseImageDefaults([MarshalAs(UnmanagedType.Interface)] IDiscRecorder2 discRecorder);
  public virtual extern FsiFileSystems ImportFileSystem();
  public virtual extern IFileSystemImageResult CreateResultImage();
  public virtual extern event DFileSystemImage_EventHandler Update;
}
