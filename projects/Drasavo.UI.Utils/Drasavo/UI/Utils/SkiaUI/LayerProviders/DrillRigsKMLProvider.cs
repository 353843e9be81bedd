/*
 * Reads a KML file and merges the placemarks from every folder into one folder named "All drill
 * rigs". That folder is handed to the base provider's LoadFromFolder. Any exception is passed to
 * the exception handler instead of being rethrown.
 */
using Drasavo.Data.General;
using Quamero.GlobeViewer.GlobeView;
using System;
using System.Collections.Generic;

namespace Drasavo.UI.Utils.SkiaUI.LayerProviders
{
    public class DrillRigsKMLProvider : KMLLayerProvider
    {
        public DrillRigsKMLProvider(GlobeData globeData)
            : base(globeData)
        {

        }

        public override void LoadFromFile(string moduFilename)
        {
            try
            {
                var kmlFileReader = new KmlFileReader(moduFilename);

                kmlFileReader.ParseFile();

                var drillingMOUs = new Folder();

                drillingMOUs.PlaceMarkDictionary = new Dictionary<string, PlaceMark>();
                drillingMOUs.Name = "All drill rigs";

                foreach (var folder in kmlFileReader.FoldersDictionary.Values)
                {
                    foreach (var placeMark in folder.PlaceMarkDictionary.Values)
                        drillingMOUs.PlaceMarkDictionary[placeMark.Name] = placeMark;
                }
                
                LoadFromFolder(drillingMOUs);
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }
    }
}
