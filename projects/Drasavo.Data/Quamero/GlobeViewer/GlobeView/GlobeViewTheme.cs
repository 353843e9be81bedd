/*
 * Keeps a dictionary of named theme settings and persists it as an XML list of ThemeSettings at
 * FullFilePath. It exposes the active theme's colours and pen widths as properties. The
 * constructor registers the new instance as the static ActiveTheme, seeds the dictionary with one
 * fresh ThemeSettings, and loads the file, writing it first if it is absent. It then activates the
 * theme named by the current setting. Activate copies matching settings into the BrushInfo and
 * float properties by reflection and raises ActiveThemeChanged. Load raises the event too, but
 * leaves the active setting as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Drasavo.Data.General;
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
    public class GlobeViewTheme
    {
        protected const string fileName = "GlobeViewTheme.cfg";
        /// <summary>
        /// Public, and replaced wholesale by AutoInitialise on every Load and Save, so a reference
        /// held to the earlier dictionary no longer follows changes.
        /// </summary>
        public Dictionary<string, IThemeSettings> ThemeSettings;
        protected IThemeSettings activeThemeSetting;

        public event ThemeChangeHandler ActiveThemeChanged;

        #region Active Scheme Properties

        public string Name
        {
            get { return activeThemeSetting.Name; }
        }

        public BrushInfo LandColour { get; private set; }

        public BrushInfo SeaColour { get; private set; }

        public BrushInfo IceColour { get; private set; }

        public BrushInfo RouteColour { get; private set; }

        public BrushInfo AlternativeRouteColour { get; private set; }

        public BrushInfo TextColour { get; private set; }

        public BrushInfo HighlightedColour { get; private set; }

        public BrushInfo MapPenColour { get; private set; }

        public float MapPenWidth { get; private set; }

        public float BorderPenWidth { get; private set; }

        public BrushInfo BorderColour { get; private set; }

        #endregion


        public ICollection<string> Themes
        {
            get { return ThemeSettings.Keys; }
        }

        public IThemeSettings Theme(string themeName)
        {
            // Throws KeyNotFoundException for an unknown name; check Themes first.
            return ThemeSettings[themeName];
        }


        public virtual ThemeSettings ActiveThemeSettings
        {
            // Throws InvalidCastException when the active setting is an IThemeSettings of another
            // type.
            get { return (ThemeSettings) activeThemeSetting; }
        }

        public virtual void Save(string path)
        {
            // Create a TextWriter to write the serialized data to a file
            var serializer = new XmlSerializer(typeof(List<ThemeSettings>));
            FileStream writer = null;
            try
            {
                var di = new DirectoryInfo(Path.GetDirectoryName(path));
                if (!di.Exists)
                    Directory.CreateDirectory(di.FullName);

                writer = new FileStream(path, FileMode.Create);
                // Only entries that are ThemeSettings are written. Other IThemeSettings
                // implementations drop out of the file and, through AutoInitialise, out of the
                // dictionary.
                var themeList = new List<ThemeSettings>();
                foreach (var theme in ThemeSettings.Values)
                {
                    var settings = theme as ThemeSettings;
                    if (settings != null)
                        themeList.Add(settings);
                }
                // Rebuilds ThemeSettings from the current themes, adding the default and night
                // themes if they are missing.
                AutoInitialise(themeList);
                serializer.Serialize(writer, themeList);
            }
            catch (Exception ex)
            {
                // Any failure, including a repeated theme name in AutoInitialise, is handed to
                // ExceptionHandler and not rethrown.
                new ExceptionHandler(ex, "Error saving map-view constants");
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        public virtual void Load(string path)
        {
            // When the file is missing, it is written from the current dictionary, so the default
            // and night themes reach disk on the first run.
            if (File.Exists(path))
            {
                var serializer = new XmlSerializer(typeof(List<ThemeSettings>));
                FileStream reader = null;
                try
                {
                    reader = new FileStream(path, FileMode.Open);
                    var themeList = (List<ThemeSettings>)serializer.Deserialize(reader);
                    AutoInitialise(themeList);

                    // Load only announces a name. It announces the active one if the loaded
                    // dictionary still has it, and otherwise default.
                    if (ThemeSettings.ContainsKey(activeThemeSetting.Name))
                        DoThemeChanged(activeThemeSetting.Name);
                    else
                        DoThemeChanged("default");

                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "Error loading map-view constants");
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }
            else
                Save(path);
        }

        private void AutoInitialise(List<ThemeSettings> themeList)
        {
            ThemeSettings = new Dictionary<string, IThemeSettings>();
            // Add throws ArgumentException on a repeated name, which leaves the new dictionary
            // partly filled.
            themeList.ForEach(t => ThemeSettings.Add(t.Name, t));

            // ensure a default theme exists
            if (!ThemeSettings.ContainsKey("default"))
            {
                var defaultTheme = new ThemeSettings();
                defaultTheme.InitialiseDefaults();
                ThemeSettings.Add("default", defaultTheme);
                themeList.Add(defaultTheme);
            }

            // ensure a night-time theme exists
            if (!ThemeSettings.ContainsKey("night"))
            {
                var nightTheme = new ThemeSettings();
                nightTheme.InitialiseNight();
                ThemeSettings.Add("night", nightTheme);
                themeList.Add(nightTheme);
            }
        }

        public void DoThemeChanged(string themeName)
        {
            // Copying the handler first means a subscriber removed on another thread between the
            // check and the call cannot cause a null reference.
            var themeChanged = ActiveThemeChanged;
            if (themeChanged != null)
                themeChanged(themeName);
        }

        protected string workingDirectory = string.Empty;

        public string WorkingDirectory
        {
            get
            {
                // Resolved lazily from the location of the calling assembly and then cached;
                // assigning an empty value later triggers resolution again.
                if (string.IsNullOrEmpty(workingDirectory))
                    workingDirectory = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
                return workingDirectory;
            }

            set { workingDirectory = value; }
        }

        public string FullFilePath {
            get 
            { 
                // Joins RootFolder, a GlobeViewTheme subfolder and the file name. Save creates
                // that folder when it is missing.
                return Path.Combine(RootFolder, "GlobeViewTheme", fileName);
            }
        }

        /// <summary>
        /// Static, so every instance shares one root. Set it before constructing a theme, because
        /// the constructor loads from it.
        /// </summary>
        private static string rootFolder = @"C:\VesselData";

        public static string RootFolder {
            get
            {
                return rootFolder;
            }
            set
            {
                rootFolder = value;
            }
        }

        protected static GlobeViewTheme activeTheme = null;

        public static GlobeViewTheme ActiveTheme
        {
            get { return activeTheme; }
        }

        public GlobeViewTheme()
        {
            activeTheme = this;

            activeThemeSetting = new ThemeSettings();
            ThemeSettings = new Dictionary<string, IThemeSettings>
                          {
                              { activeThemeSetting.Name, activeThemeSetting }
                          };

            Load(FullFilePath);
            // If the loaded dictionary lacks this name, Activate does nothing: every colour and
            // width property stays null or zero, and no event is raised.
            Activate(activeThemeSetting.Name);
        }

        public virtual void Activate(string themeName)
        {
            if (ThemeSettings.ContainsKey(themeName))
            {
                activeThemeSetting = ThemeSettings[themeName];

                var brushType = typeof(BrushInfo);
                var floatType = typeof(float);

                // Each public property of this class typed BrushInfo or float is matched by name
                // against the active setting, and names the setting lacks are skipped.
                foreach (var prop in typeof(GlobeViewTheme).GetProperties())
                {
                    if (prop.PropertyType == brushType)
                    {
                        var modeProp = activeThemeSetting.GetType().GetProperty(prop.Name);
                        if (modeProp != null)
                        {
                            // The setting's property must hold a string colour, or the cast
                            // throws; the BrushInfo is built from that string.
                            var color = (string)modeProp.GetValue(activeThemeSetting, null);
                            var brushInfo = new BrushInfo(color);
                            prop.SetValue(this, brushInfo, null);
                        }
                    }
                    else if(prop.PropertyType == floatType)
                    {
                        var modeProp = activeThemeSetting.GetType().GetProperty(prop.Name);
                        if (modeProp != null)
                        {
                            // Unboxing needs the setting's property to be exactly float; a double
                            // there throws InvalidCastException.
                            var val = (float)modeProp.GetValue(activeThemeSetting, null);
                            prop.SetValue(this, val, null);
                        }
                    }

                }

                DoThemeChanged(themeName);
            }
        }
    }
}
