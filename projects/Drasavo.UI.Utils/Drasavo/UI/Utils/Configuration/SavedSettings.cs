using System;
using System.Collections.ObjectModel;
using System.IO;
using Drasavo.Data.General;

namespace Drasavo.UI.Utils.Configuration
{
	/// <summary>
	/// The saved chart display profiles: every settings file in the configuration folder except the
	/// active one. The user settings panel lists, loads and deletes them.
	/// </summary>
	public class SavedSettings : ObservableCollection<UserControlSettings>
	{
		// ---------------------------------------------------------------------------------------
		private const string ActiveFileName = "ActiveUserControlSettings.XML";

		public SavedSettings()
		{
			try
			{
				if (!Directory.Exists(UserControlSettings.ConfigFolder))
				{
					return;
				}

				foreach (string file in Directory.GetFiles(UserControlSettings.ConfigFolder, "*.XML"))
				{
					if (string.Equals(Path.GetFileName(file), ActiveFileName, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}

					var settings = new UserControlSettings(file);
					settings.SettingsCollection = this;
					this.Add(settings);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, "Error reading the saved user settings.");
			}
		}

		// ---------------------------------------------------------------------------------------
		/// <summary>
		/// Deletes the profile's file and takes it out of the list.
		/// </summary>
		public void Delete(UserControlSettings settings)
		{
			if (settings == null)
			{
				return;
			}

			try
			{
				if (File.Exists(settings.FileName))
				{
					File.Delete(settings.FileName);
				}

				this.Remove(settings);
			}
			catch (Exception ex)
			{
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, "Error deleting the saved user settings.");
			}
		}
	}
}
