/*
 * Declares four option enums for UI components; each defaults to its first member.
 */
namespace Drasavo.UI.Components
{
	public enum ENCManualUpdateType
	{
		Add,
		Delete,
	}

	public enum FileBrowserDisplayOption
	{
		FilesAndFolders,
		FilesOnly,
		FoldersOnly,
	}

	public enum PhaseCheckListDisplay
	{
		Appraisal,
		Planning,
	}

	/// <summary>
	/// Plain sequential values, not flags, so mixed sets like CDandUSBDrives need own members.
	/// </summary>
	public enum DriveSelectorDisplayOption
	{
		AllAvailableDrives,
		AllRemovableDrives,
		CDDrivesOnly,
		USBDrivesOnly,
		LocalDrivesOnly, 
		USBandLocalDrives,
		CDandUSBDrives,
		DrivesAndNetwork,
	}
}
