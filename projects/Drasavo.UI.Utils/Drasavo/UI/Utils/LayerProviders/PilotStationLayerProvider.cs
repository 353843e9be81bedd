/*
 * Supplies pilot station positions to the globe, read from PilotStations.xml in the Database
 * folder under the data root. Deploy copies that file there from the folder of the running
 * assembly. The constructor loads the positions from the target copy, creates a point presenter
 * and stores itself in the static TheProvider field. AddLayers adds nothing, and IsVisible
 * forwards its value to the layer field only when that field is set.
 */
using System;
using System.IO;
using System.Reflection;

using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.Data;
using Drasavo.Data.General;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.Utils;

namespace Drasavo.UI.Utils.LayerProviders;

/// <summary>
/// Provides the pilot station positions
/// </summary>
public class PilotStationLayerProvider : LayerProviderBase
{
    /// <summary>
    /// Set at the end of the constructor, so it refers to the instance most recently constructed.
    /// </summary>
    public static PilotStationLayerProvider TheProvider;

    /// <summary>
    /// The view scale at which the layer is minimally visible
    /// </summary>
    protected int minViewScale;

    /// <summary>
    /// The view scale as which the layer is maximally displayed
    /// </summary>
    protected int maxViewScale = 1000000000;

    private GlobeData globeData;

    public GeogPositionCollection GeogPostions { get; set; }

    /// <summary>
    /// Creates the target folder if it is missing and overwrites any existing target file. Any
    /// exception is handed to ExceptionHandler instead of propagating to the caller.
    /// </summary>
    public static void Deploy()
    {
        try
        {
            string source = GetSourcePath();
            string target = GetTargetPath();

            FileInfo targetFile = new FileInfo(target);
            if (!Directory.Exists(targetFile.DirectoryName))
            {
                Directory.CreateDirectory(targetFile.DirectoryName);
            }

            File.Copy(source, target, true);
        }
        catch (Exception ex)
        {
            new ExceptionHandler(ex);
        }
    }

    /// <summary>
    /// Resolves to the folder that holds the executing assembly, not to the data folder.
    /// </summary>
    public static string GetSourcePath()
    {
        string database = Path.Combine(AppConfig.Current.RootDataFolder, "Database");

        //get the source path which is a Xml file distributed with the App
        string fileName = "PilotStations.xml";
        FileInfo assembly = new(Assembly.GetExecutingAssembly().Location);
        return Path.Combine(assembly.DirectoryName, fileName);
    }

    public static string GetTargetPath()
    {
        string database = Path.Combine(AppConfig.Current.RootDataFolder, "Database");

        //get the target path of the Xml file in the database folder
        string fileName = "PilotStations.xml";
        return Path.Combine(database, fileName);
    }

    public PilotStationLayerProvider(GlobeViewer globeViewer) :
        base(globeViewer)
    {
        globeData = globeViewer.GlobeController.TheGlobe;
        pilotStationsPresenter = new PilotLayerPresenter(globeViewer.GlobeController.GlobePresenter);
        GeogPostions = new GeogPositionCollection();
        // Reads from the Database copy, not the bundled file, so Deploy must have placed it there
        // for any stations to load.
        GeogPostions.LoadFromFile(GetTargetPath());
        TheProvider = this;
    }

    public int MinViewScale
    {
        get { return minViewScale; }
        set { minViewScale = value; }
    }

    public int MaxViewScale
    {
        get { return maxViewScale; }
        set { maxViewScale = value; }
    }

    public GlobeData GlobeData
    {
        get { return globeData; }
    }

    private PilotLayerPresenter pilotStationsPresenter;

    private bool visible;

    /// <summary>
    /// The property change is raised on every set, even when the value does not change.
    /// </summary>
    public bool IsVisible
    {
        get => visible;
        set
        {
            visible = value;
            if (layer != null)
            {
                layer.Visible = value;
            }

            NotifyPropertyChanged("IsVisible");
        }
    }
        

    /// <summary>
    /// Unused at present
    /// </summary>
    private GlobeData.Layer layer;

    public override void AddLayers()
    {
    }
}

/// <summary>
/// The presenter for the pilot station points.
/// </summary>
public class PilotLayerPresenter : GlobeTextPointPresenter
{
    public PilotLayerPresenter(GlobePresenter globePresenter)
    {
        GlobePresenter = globePresenter;
    }

    public GlobePresenter GlobePresenter { get; private set; }

    /// <summary>
    /// Returns true when no globe presenter is set; otherwise returns true only below zoom level 8.
    /// Example: zoom 7 gives true, zoom 8 gives false.
    /// </summary>
    public bool VisibilityTest()
    {
        bool result = true;
        if (GlobePresenter != null)
        {
            result = GlobePresenter.ZoomLevel < 8;
        }

        return result;
    }
}
