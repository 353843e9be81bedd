using System;

namespace Drasavo.UI.Utils.Configuration
{
	/// <summary>
	/// A saved S-101 chart display profile: the same display settings as the S-57 profiles, kept
	/// in their own folder. The S-101 user settings panel lists, loads, renames and deletes them.
	/// </summary>
	[Serializable]
	public class S101UserControlSettings : UserControlSettings
	{
		// ---------------------------------------------------------------------------------------
		public S101UserControlSettings(string fileName)
			: base(fileName)
		{
		}
	}
}
