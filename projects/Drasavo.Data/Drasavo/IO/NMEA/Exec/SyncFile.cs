using System.IO;

namespace Drasavo.IO.NMEA.Exec
{
	/// <summary>
	/// Sync File
	/// </summary>
	public class SyncFile
	{
		/// <summary>
		/// Both values are fixed at construction and cannot be set afterwards.
		/// </summary>
		public SyncFile(string filePath, SyncType syncType)
		{
			FilePath = filePath;
			SyncType = syncType;
		}

		/// <summary>
		/// File path
		/// </summary>
		public string FilePath { get; private set; }

		/// <summary>
		/// <see cref="Drasavo.IO.NMEA.Exec.SyncType"/>
		/// </summary>
		public SyncType SyncType { get; private set; }
	}
}
