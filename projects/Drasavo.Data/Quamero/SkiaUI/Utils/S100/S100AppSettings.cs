namespace Quamero.SkiaUI.Utils.S100
{
    using Drasavo.Data;
    using Drasavo.Data.General;
    using Quamero.Data.S101;
    using Quamero.Data.S101.Portrayal_Catalogue;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// S100AppSettings
    /// </summary>
    public class S100AppSettings
    {
        /// <summary>
        /// The settings folder
        /// </summary>
        private static string settingsFolder = "S100";
        /// <summary>
        /// The settingsfile name
        /// </summary>
        private static string settingsfileName = "S100AppSettings.json";

        /// <summary>        
        /// Gets or sets a value indicating whether [route monitor show search region].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [route monitor show search region]; otherwise, <c>false</c>.
        /// </value>
        public bool RouteMonitorShowSearchRegion { get; set; } = true;

        /// <summary>
        /// Gets or sets the inter operability level.
        /// </summary>
        /// <value>
        /// The inter operability level.
        /// </value>
        public int InterOperabilityLevel { get; set; } = 2;

        /// <summary>
        /// Gets or sets the s102 display settings.
        /// </summary>
        /// <value>
        /// The s102 display settings.
        /// </value>
        public S102DisplaySettings S102DisplaySettings { get; set; } = new S102DisplaySettings();

        /// <summary>
        /// Gets or sets the s101 lua context parameters.
        /// </summary>
        /// <value>
        /// The s101 lua context parameters.
        /// </value>
        public List<ContextParameter> S101LuaContextParameters { get; set; } = new List<ContextParameter>();

        /// <summary>
        /// Initializes a new instance of the <see cref="S100AppSettings"/> class.
        /// </summary>
        /// <param name="workingFolder">The working folder.</param>
        public S100AppSettings(string workingFolder)
        {
            this.WorkingFolder = workingFolder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S100AppSettings"/> class.
        /// </summary>
        public S100AppSettings()
        {
        }

        /// <summary>
        /// Gets or sets the working folder.
        /// </summary>
        /// <value>
        /// The working folder.
        /// </value>
        public string WorkingFolder { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [S101 automatic load].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [S101 automatic load]; otherwise, <c>false</c>.
        /// </value>
        public bool S101AutoLoad { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [S102 automatic load].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [S102 automatic load]; otherwise, <c>false</c>.
        /// </value>
        public bool S102AutoLoad { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [S104 automatic load].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [S104 automatic load]; otherwise, <c>false</c>.
        /// </value>
        public bool S104AutoLoad { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [S111 automatic load].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [S111 automatic load]; otherwise, <c>false</c>.
        /// </value>
        public bool S111AutoLoad { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [use3 d bathymetry image].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use3 d bathymetry image]; otherwise, <c>false</c>.
        /// </value>
        public bool Use3DBathymetryImage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show S102 safety contour].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show S102 safety contour]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowS102SafetyContour { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is pre generate s102 WLA enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is pre generate s102 WLA enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsPreGenerateS102WLAEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is3 d view enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is3 d view enabled; otherwise, <c>false</c>.
        /// </value>
        public bool Is3dViewEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is water level adjustment enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is water level adjustment enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsWaterLevelAdjustmentEnabled { get; set; }

        /// <summary>
        /// Gets or sets the water level adjustment mode.
        /// </summary>
        /// <value>
        /// The water level adjustment mode.
        /// </value>
        public WaterLevelAdjustmentMode WaterLevelAdjustmentMode { get; set; }

       

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public void Load()
        {
            // WorkingFolder must be set before Load is called, for instance by the constructor
            // that takes it; otherwise Path.Combine throws, because that call is outside the try
            // block.
            var file = System.IO.Path.Combine(this.WorkingFolder, settingsFolder, settingsfileName);

            // If the file is missing, the current values, including the property defaults, are
            // kept.
            if (System.IO.File.Exists(file))
            {
                try
                {
                    var json = System.IO.File.ReadAllText(file);
                    this.SetJSON(json);
                }
                catch(Exception ex)
                {
                    // Read or parse errors are passed to ExceptionHandler and the current values
                    // are left in place.
                    var _ = new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
            try
            {
                // All public properties are serialized, WorkingFolder included, so a load later
                // replaces it with the folder stored in the file.
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                if (!string.IsNullOrEmpty(json))
                {
                    var path = System.IO.Path.Combine(this.WorkingFolder, settingsFolder);
                    if(!System.IO.Directory.Exists(path))
                    {
                        // The S100 subfolder is created on first save.
                        System.IO.Directory.CreateDirectory(path);
                    }
                    System.IO.File.WriteAllText(System.IO.Path.Combine(path, settingsfileName), json);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the inter operablity level setting.
        /// </summary>
        /// <returns></returns>
        public int GetInterOperablitlyLevelSetting()
        {
            return this.InterOperabilityLevel;
        }

        /// <summary>
        /// Sets the json.
        /// </summary>
        /// <param name="json">The json.</param>
        private void SetJSON(string json)
        {
            // Newtonsoft builds a new instance through the parameterless constructor, so
            // properties missing from the JSON keep their initializer defaults.
            var settings = (S100AppSettings)Newtonsoft.Json.JsonConvert.DeserializeObject(json, typeof(S100AppSettings));

            var type = settings.GetType();
            var properties = type.GetProperties();

            // Every public property is copied from the loaded instance onto this one,
            // WorkingFolder among them; a property added later without a public setter would make
            // SetValue throw.
            foreach (var property in properties)
            {
                var value = property.GetValue(settings);
                property.SetValue(this, value, null);
            }
        }

    }
}
