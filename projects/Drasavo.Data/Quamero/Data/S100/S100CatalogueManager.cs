/*
 * Creates an S100 folder under the working folder and, for each product key, builds a feature
 * catalogue rooted in that product's subfolder and a portrayal catalogue rooted in its
 * PortrayalCatalogue subfolder, storing both under the key. Loading runs once from the
 * constructor, and ReInitialise later refreshes the same catalogue objects in place.
 */
namespace Quamero.Data.S100;

using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.General;

public class S100CatalogueManager
{
    private string installationPath;

    private string workingFolder;

    public Dictionary<string, S100FeatureCatalogue> FeatureCatalogueDictionary = [];
    public Dictionary<string, Portrayal_Catalogue.S100PortrayalCatalogue> PortrayalCatalogueDictionary = [];
    public string[] Keys = ["S-102", "S-104", "S-111", "S-124", "S-129", "S-421"];

    public S100CatalogueManager(string workingFolder)
    {
        this.workingFolder = workingFolder;
        installationPath = Path.Combine(workingFolder, "S100");
        // Only the S100 root is created; product subfolders are not created here.
        if (!Directory.Exists(installationPath))
        {
            Directory.CreateDirectory(installationPath);
        }

        ReadCatalogues();
    }

    public string WorkingFolder => workingFolder;

    private void DeployCatalogues()
    {
        _ = Environment.CurrentDirectory;
        var sourceFolder = Path.Combine(
            installationPath
        );

        var info = new DirectoryInfo(sourceFolder);
        foreach (FileInfo file in info.EnumerateFiles("*.*", SearchOption.AllDirectories))
        {
            var targetFileName = file.FullName.Replace(sourceFolder, installationPath);
            var targetFile = new FileInfo(targetFileName);
            try
            {
                if (!targetFile.Directory.Exists)
                {
                    targetFile.Directory.Create();
                }

                if (!File.Exists(targetFileName))
                {
                    file.CopyTo(targetFileName, true);
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }
    }

    public void ReInitialise()
    {
        // Feature catalogues are initialised and then loaded from file, in that order; portrayal
        // catalogues are only initialised.
        foreach (S100FeatureCatalogue catalogue in FeatureCatalogueDictionary.Values)
        {
            catalogue.Initialise();
            catalogue.LoadFromFile();
        }

        foreach (Portrayal_Catalogue.S100PortrayalCatalogue catalogue in PortrayalCatalogueDictionary.Values)
        {
            catalogue.Initialise();
        }
    }

    public void ReadCatalogues()
    {
        foreach (var productName in Keys)
        {
            // Each key is also a folder name: with key S-104 the catalogues point at <working
            // folder>/S100/S-104 and <working folder>/S100/S-104/PortrayalCatalogue.
            var productFolder = Path.Combine(
                installationPath,
                productName
            );

            var featureCatalogue = new S100FeatureCatalogue(productFolder);
            // Dictionary.Add throws on a duplicate key, so a second ReadCatalogues call on the
            // same instance fails on the first key.
            FeatureCatalogueDictionary.Add(productName, featureCatalogue);
            var portrayalCatalogue = new Portrayal_Catalogue.S100PortrayalCatalogue(Path.Combine(productFolder, "PortrayalCatalogue"));
            PortrayalCatalogueDictionary.Add(productName, portrayalCatalogue);
        }
    }
}
