/*
 * A WPF user control that lists the machine's drives, filtered by the DriveSelectorDisplay option,
 * and lets the user eject CD-ROM media from a context menu. On load it fills the list through
 * RefreshDevices and starts a WMI watcher whose events refresh the list again on the UI thread. On
 * unload it stops and disposes that watcher. Selection changes in the inner list are re-raised as
 * this control's own bubbling routed event, and each refresh raises ContentUpdated. Ejecting opens
 * the drive as a device through kernel32 and sends it a storage eject request.
 */
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.General;

namespace Drasavo.UI.Components
{
	#region Using Directives
	using System;
	using System.IO;

	#endregion

	public partial class DriveSelector : UserControl
	{
		/// <summary>
		/// The default value, AllRemovableDrives, has no case of its own in RefreshDevices, so it
		/// falls to the default branch there. The property-changed callback does nothing, so a new
		/// value only shows in the list on the next RefreshDevices call.
		/// </summary>
		public static readonly DependencyProperty DriveSelectorDisplayProperty = DependencyProperty.Register("DriveSelectorDisplay", typeof(DriveSelectorDisplayOption), typeof(DriveSelector), new UIPropertyMetadata(DriveSelectorDisplayOption.AllRemovableDrives, DriveSelectorDisplayPropertyChangedCallback));
		public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChangedEvent", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DriveSelector));
		public static readonly RoutedEvent ContentUpdatedEvent = EventManager.RegisterRoutedEvent("ContentUpdatedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DriveSelector));
		/// <summary>
		/// These are Win32 values passed to CreateFile and DeviceIoControl in EjectDisk.
		/// INVALID_HANDLE is compared with the handle CreateFile returns.
		/// </summary>
		private const uint GENERICREAD = 0x80000000;
		private const uint OPENEXISTING = 3;
		private const uint IOCTL_STORAGE_EJECT_MEDIA = 0x2d4808;
		private const int INVALID_HANDLE = -1;
		/// <summary>
		/// These are static, so all instances share them; only EjectDisk uses them, and
		/// returnedBytes receives DeviceIoControl's byte count by ref.
		/// </summary>
		private static IntPtr fileHandle;
		private static uint returnedBytes;
		/// <summary>
		/// This is created in UserControl_Loaded and released and nulled in UserControl_Unloaded,
		/// so a later Loaded starts a fresh watcher.
		/// </summary>
		private ManagementEventWatcher watcher;

		public DriveSelector()
		{
			this.InitializeComponent();
		}

		public DriveInfo SelectedDrive
		{
			get
			{
				// The selected item is returned only if listing the root's directories does not
				// throw. For example, if that listing throws, the exception goes to
				// ExceptionHandler and null is returned. Each read of this property repeats the
				// check.
				DriveInfo driveInfo = (DriveInfo)this.uiDeviceList.SelectedItem;

				if (this.uiDeviceList.SelectedItem != null)
				{
					string strDrive = ((DriveInfo)this.uiDeviceList.SelectedItem).Name;

					try
					{
						Directory.EnumerateDirectories(strDrive);
					}
					catch (Exception ex)
					{
						new ExceptionHandler(ex);
						driveInfo = null;
					}
				}

				return driveInfo;
			}
		}

		public int DriveCount
		{
			// This counts the items currently in the list, as they stood after the last
			// RefreshDevices.
			get { return this.uiDeviceList.Items.Count; }
		}

		public DriveSelectorDisplayOption DriveSelectorDisplay
		{
			get { return (DriveSelectorDisplayOption)GetValue(DriveSelectorDisplayProperty); }
			set { SetValue(DriveSelectorDisplayProperty, value); }
		}

		private static void DriveSelectorDisplayPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
		{
		}

		#region Events

		#region Selection Changed Event
		/// <summary>Called when [selection changed routed event].</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		public event SelectionChangedEventHandler SelectionChanged
		{
			add { this.AddHandler(SelectionChangedEvent, value); }
			remove { this.RemoveHandler(SelectionChangedEvent, value); }
		}
		#endregion

		#region Folder Content Updated Event
		/// <summary>Called when [folder content updated routed event].</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		public event RoutedEventHandler ContentUpdated
		{
			add { this.AddHandler(ContentUpdatedEvent, value); }
			remove { this.RemoveHandler(ContentUpdatedEvent, value); }
		}
		#endregion

		#endregion

		#region Control Button Events
		/// <summary>Called when the control is loaded.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// In the designer no drives are enumerated and no watcher is started.
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				this.RefreshDevices();
				// WMI is used only on Windows. PlatformNotSupportedException is ignored silently,
				// while any other failure is reported and leaves the list without automatic
				// refresh.
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					try
					{
						this.watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2"));
						this.watcher.EventArrived += this.watcher_EventArrived;
						this.watcher.Start();
					}
					catch (PlatformNotSupportedException)
					{
					}
					catch (Exception ex)
					{
						new ExceptionHandler(ex);
					}
				}
			}
		}

		/// <summary>
		/// Stop comes before Dispose, and nulling the field lets a repeated Unloaded do nothing.
		/// </summary>
		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this.watcher != null)
			{
				this.watcher.Stop();
				this.watcher.Dispose();
				this.watcher = null;
			}
		}
		#endregion

		#region Misc Routed Events
		/// <summary>
		/// The event args carry the inner list's removed and added items unchanged; only the routed
		/// event identity changes to SelectionChangedEvent.
		/// </summary>
		private void uiDeviceList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// We can convert the drasavo selection change to a WPF event now...
			this.RaiseEvent(new System.Windows.Controls.SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
		}

		private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
		{
			// EventArrived is raised off the UI thread, so the refresh, which touches
			// uiDeviceList, is run through the Dispatcher. Invoke blocks the watcher's thread
			// until the refresh is done.
			this.Dispatcher.Invoke(
				new Action(
					delegate
					{
						// Do it...
						this.RefreshDevices();
					}));
		}

		private void uiEjectMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Ejecting happens only when the selected drive's root was readable and the drive is a
			// CD-ROM. Otherwise the click does nothing.
			if (this.SelectedDrive != null && this.SelectedDrive.DriveType == DriveType.CDRom)
			{
				this.EjectDisk(this.SelectedDrive.Name);
			}
		}

		private void uiDeviceList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// Only eject CD's not usb drives
			if (this.SelectedDrive != null && this.SelectedDrive.DriveType != DriveType.CDRom)
			{
				// Dont show the menu
				e.Handled = true;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>Refreshes the devices.</summary>
		public void RefreshDevices()
		{
			System.Collections.Generic.IEnumerable<DriveInfo> drives;
			// Each case picks drive types from one DriveInfo.GetDrives() array taken now. The
			// where filter is deferred, so DriveType is read when the list enumerates the result.
			switch (this.DriveSelectorDisplay)
			{
				case DriveSelectorDisplayOption.AllAvailableDrives:
					drives = DriveInfo.GetDrives();
					break;
				case DriveSelectorDisplayOption.CDandUSBDrives:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.CDRom | d.DriveType == DriveType.Removable select d;
					break;
				case DriveSelectorDisplayOption.CDDrivesOnly:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.CDRom select d;
					break;
				case DriveSelectorDisplayOption.DrivesAndNetwork:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.Removable || d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network select d;
					break;
				case DriveSelectorDisplayOption.LocalDrivesOnly:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.Fixed select d;
					break;
				default:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.Removable || d.DriveType == DriveType.CDRom select d;
					break;
				case DriveSelectorDisplayOption.USBandLocalDrives:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable select d;
					break;
				case DriveSelectorDisplayOption.USBDrivesOnly:
					drives = from d in DriveInfo.GetDrives() where d.DriveType == DriveType.Removable select d;
					break;
			}

			// Assigning the query as DataContext is what repopulates the list. ContentUpdated is
			// raised after that assignment, so handlers see the new list.
			this.uiDeviceList.DataContext = drives;
			// Raise content updated event
			this.RaiseEvent(new RoutedEventArgs(ContentUpdatedEvent));
		}
		#endregion

		#region Private Static Methods
		[DllImport("kernel32", SetLastError = true)]
		private static extern IntPtr CreateFile(
			string fileName,
			uint desiredAccess,
			uint shareMode,
			IntPtr attributes,
			uint creationDisposition,
			uint flagsAndAttributes,
			IntPtr templateFile);

		[DllImport("kernel32", SetLastError = true)]
		private static extern int CloseHandle(IntPtr driveHandle);

		[DllImport("kernel32", SetLastError = true)]
		private static extern bool DeviceIoControl(
			IntPtr driveHandle,
			uint IoControlCode,
			IntPtr lpInBuffer,
			uint inBufferSize,
			IntPtr lpOutBuffer,
			uint outBufferSize,
			ref uint lpBytesReturned,
			IntPtr lpOverlapped);

		/// <summary>Ejects the disk.</summary>
		/// <param name="driveLetter">The drive letter.</param>
		private void EjectDisk(string driveLetter)
		{
			try
			{
				// A root such as "E:\" loses its backslash to become "E:", giving the device path
				// "\\.\E:".
				driveLetter = string.Format(@"\\.\{0}", driveLetter.Replace("\\", string.Empty));
				// The drive is opened for reading with share mode 0 and only if it already exists.
				fileHandle = CreateFile(driveLetter, GENERICREAD, 0, IntPtr.Zero, OPENEXISTING, 0, IntPtr.Zero);

				if (fileHandle != (IntPtr)INVALID_HANDLE)
				{
					// The eject request is sent with no input or output buffers.
					DeviceIoControl(fileHandle, IOCTL_STORAGE_EJECT_MEDIA, IntPtr.Zero, 0, IntPtr.Zero, 0, ref returnedBytes, IntPtr.Zero);
				}
			}
			catch
			{
				// Any managed exception here is replaced by one whose message is the last Win32
				// error code.
				int err = Marshal.GetLastWin32Error();
				throw new Exception(err.ToString());
			}
			finally
			{
				// The handle is closed whether or not the eject succeeded, and the shared static
				// is reset to IntPtr.Zero.
				CloseHandle(fileHandle);
				fileHandle = IntPtr.Zero;
			}
		}
		#endregion

		private void uiDeviceList_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
		}
	}
}
