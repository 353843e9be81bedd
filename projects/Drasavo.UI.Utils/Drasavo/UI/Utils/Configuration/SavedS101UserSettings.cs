/*
 * Lists the saved S-101 display profiles found as XML files in the S101 folder. It can load one
 * into the active settings, rename one or delete one. Errors while listing or deleting go to
 * ExceptionHandler instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Drasavo.Data.General;

namespace Drasavo.UI.Utils.Configuration
{
	/// <summary>
	/// The saved S-101 display profiles: every settings file in the S101 folder under the
	/// configuration folder.
	/// </summary>
	public class SavedS101UserSettings : ObservableCollection<S101UserControlSettings>
	{
		// ---------------------------------------------------------------------------------------
		public static string S101Folder
		{
			get { return Path.Combine(UserControlSettings.ConfigFolder, "S101"); }
		}

		public SavedS101UserSettings()
		{
			try
			{
				// With no S101 folder yet, the list stays empty.
				if (!Directory.Exists(S101Folder))
				{
					return;
				}

				foreach (string file in Directory.GetFiles(S101Folder, "*.XML"))
				{
					this.Add(new S101UserControlSettings(file));
				}
			}
			catch (Exception ex)
			{
				// Profiles added before the failure stay in the list.
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, "Error reading the saved S-101 user settings.");
			}
		}

		// ---------------------------------------------------------------------------------------
		/// <summary>
		/// Makes the profile the active display settings and saves them.
		/// </summary>
		public void Load(S101UserControlSettings settings)
		{
			if (settings == null)
			{
				return;
			}

			var current = AppConfig.Current.CurrentUserControlSettings;
			// The profile is copied into the active settings object, not made active itself;
			// OnSave, when set, then saves it.
			current.LoadFromFile(settings.FileName);
			current.OnSave?.Invoke();
		}

		public void Rename(S101UserControlSettings settings, string name)
		{
			if (settings == null || string.IsNullOrWhiteSpace(name))
			{
				return;
			}

			settings.Name = name;
			settings.SaveToFile();
		}

		public void Delete(S101UserControlSettings settings)
		{
			if (settings == null)
			{
				return;
			}

			try
			{
				// The entry leaves the list only once its file is deleted or was already missing;
				// if deleting throws, it stays listed.
				if (File.Exists(settings.FileName))
				{
					File.Delete(settings.FileName);
				}

				this.Remove(settings);
			}
			catch (Exception ex)
			{
				ExceptionHandler exceptionHandler = new ExceptionHandler(ex, "Error deleting the saved S-101 user settings.");
			}
		}
	}
}
