/*
 * Turns validation hits of several kinds into annotation points and adds them to the current
 * voyage plan's annotation list: manual lines, chart features of several product types, piracy
 * attacks, navigational warning folders and drill rig placemarks. Each overload builds an
 * AnnotationPoint per hit and fills its display text, description, symbol, sort index and hazard
 * type. Feature descriptions come from the static ReportGenerator. The constructor wires
 * ReportGenerator to the loader's cell cache and settings, and Dispose unwires it, so a writer
 * should be disposed when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drasavo.OEM.DataModel;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.Data.VoyagePlan;
using Quamero.Data.IHO;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.ENC;
using Quamero.Data.IHO.Model;
using Quamero.Data.S101;
using System.ComponentModel;
using Drasavo.Data.ValueConverters;
using Drasavo.Data.IHO;
using Quamero.Data.S100;
using System.Web;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Drasavo.UI.Utils.Reporting;
using Drasavo.IO.Spatial;
using GeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;

namespace Drasavo.UI.Utils.HelperClasses
{
  public class AnnotationWriter : IDisposable
  {
    public IPlanValitorSettings Settings;
    /// <summary>
    /// The four labels that make an S-57 feature an AIO hazard in AddAnnotation; for them the text
    /// is built from an AIONotice instead of ending with the cell name.
    /// </summary>
    internal static HashSet<GeoObjectLabel> aio = new HashSet<GeoObjectLabel> () 
    {GeoObjectLabel.eISTZNV, GeoObjectLabel.eTESARE, GeoObjectLabel.eTSSLPT, GeoObjectLabel.eInternationalMaritimeOrganizationSpecialEconomicArea};

    //==================================================================================

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationWriter" /> class.
    /// </summary>
    /// <param name="cellDataModelLoader">The cell data Model Loader.</param>
    /// <param name="safetyContour">a given safety safetyContour.</param>
    public AnnotationWriter ( ICellModelLoader cellDataModelLoader, double safetyContour, IPlanValitorSettings settings )
    {
      this.cellDataModelLoader = cellDataModelLoader;
      // Subscribes the cache lookup to a static event; Dispose removes it, and without that call
      // the handler stays attached after this writer is gone. ReportGenerator.Settings is static
      // too, so the most recently constructed writer's settings apply to every report.
      ReportGenerator.LookUpS57Cell += cellDataModelLoader.S57Cache.FindCellFromFeature;
      this.safetyContour = safetyContour;
      Settings = settings;
      ReportGenerator.Settings = settings;
    }

    /// <summary>
      /// Adds manual annotations.
      /// </summary>
      /// <param name="line"></param>
      /// <param name="points"></param>
    public void AddAnnotation ( Line line, PointPair points )
    {
      // Uses the intersection point when the pair marks one, otherwise the paired Other point; the
      // constructor takes y then x, matching latitude then longitude as in the piracy overload.
      GPoint point = points.IsIntersection ?  points.This : points.Other.Value ;
      AnnotationPoint annotation = new AnnotationPoint ( point.y, point.x );

      annotation.DisplayText = string.Format ( "Manual line ({0})", line.Number );
      annotation.IsAutomatic = true;
      annotation.Description = string.Format ( "{0}  ({1}", line.ObjectName, line.Description );
      annotation.S57Symbol = string.Empty;
      annotation.SortingIndex = line.SortIndex;
      annotation.WarningType = HazardType.Manual;

      if ( Annotations != null )
      {
        Annotations.AddAnnotationPoint ( annotation );        
      }

    }

    #region S57 Annotations
    /// <summary>
    /// Only the first point pair is used, and a null or empty sequence adds nothing. The feature's
    /// runtime type picks the branch (S-57 Feature, S101Feature, MinValueFeature, GridFeature or
    /// GMLFeature), and each branch sets hazard type, symbol, content and description in its own
    /// way.
    /// </summary>
    public void AddAnnotation ( IDataSetDiscovery cell, ICellFeature iCellfeature, IEnumerable<PointPair> points, string productFolder,  int sortIndex = 0 )
    {
      var isAIO = false;
      var content = string.Empty;
      var description = string.Empty;

      if ( points != null )
      {
        AnnotationPoint annotation = null;
        PointPair pointPair = points.FirstOrDefault();
        if ( pointPair != null )
        {
          annotation = new AnnotationPoint ( pointPair.IsIntersection ? pointPair.This : pointPair.Other.Value );
          annotation.SortingIndex = sortIndex;
          annotation.IsAutomatic = true;
          // Automatic feature hits start hidden; only the GridFeature branch makes them visible.
          annotation.IsVisible = false;
          annotation.LinkedFeature = iCellfeature;
          annotation.CellName = cell.CellName;

          // All s-57 features
          if ( iCellfeature is IFeature)
          {
            annotation.FeatureID = ((IFeature) iCellfeature).Identifier;          
          }

          if (iCellfeature is Feature)
          {
            Feature currentFeature = iCellfeature as Feature;
            annotation.FeatureType = typeof ( Feature).Name;
            // create report features
            isAIO = aio.Contains (currentFeature.GeoObjectLabel);
            // Point features get the indication highlight, and point features listed in
            // ENCValidator.DangerPoints get the danger highlight instead; lines and areas get no
            // symbol.
            annotation.S57Symbol = currentFeature.GeometricPrimitive == GeometricPrimitive.Point ? "INDHLT01" : string.Empty;
            if ( currentFeature.GeometricPrimitive == GeometricPrimitive.Point && ENCValidator.DangerPoints.Contains ( currentFeature.GeoObjectLabel ) )
            {
              annotation.S57Symbol = "DNGHILIT";
            }
            
            content += ValueConverter.EnumToDisplayNameConverter ( currentFeature.GeoObjectLabel, typeof ( string ));
            description = ReportGenerator.GenerateFeatureDescription ( productFolder, cell, currentFeature);

            if ( currentFeature.GeoObjectLabel == GeoObjectLabel.eDEPARE )
            {
              annotation.WarningType = HazardType.KeelClearance;
              // The safety contour is the fallback when the area has no value attribute, and then
              // no suffix is added. With safety contour 10 and a value of 12, content reads as the
              // label, then at 12m (nearest contour depth), found in cell and the cell name.
              double depth = this.safetyContour;
              currentFeature.GetDoubleAttribute ( IHOAttribute.eAttributeValue, ref depth );
              content = content + " at " + depth.ToString() +"m";
              if ( depth != this.safetyContour )
              {
                content += " (nearest contour depth)";
              }
              content = content + ", found in cell " + cell.CellName + ".";
            }
            else if ( currentFeature.GeoObjectLabel == GeoObjectLabel.eUWTROC )
            {
              annotation.WarningType = HazardType.KeelClearance;
              content = content + ", found in cell " + cell.CellName + ".";
            }
            else if ( isAIO )
            {
              annotation.WarningType = HazardType.AIO;
              // The AIO text is the label, the site name, then Affected Cells: and each cell name
              // padded by spaces; unlike the other branches it does not name the cell.
              AIONotice notice = new AIONotice ( currentFeature, this.cellDataModelLoader.S57Cache, Settings.RootDataFolder);
              content += notice.ObjectName;
              content +=" Affected Cells:";
              foreach ( string s in notice.Cells )
              {
                content += string.Format (" {0} ", s );
              }
            }
            else if ( currentFeature.GeoObjectLabel == GeoObjectLabel.eRESARE )
            {
              annotation.WarningType = HazardType.KeelClearance;
              content = content + ", found in cell " + cell.CellName + ".";
            }
            else if ( currentFeature.GeoObjectLabel == GeoObjectLabel.eOBSTRN )
            {
              // Both checks search the generated report text, and PSSA is tested first, so a
              // description containing both words gives Environmental.
              if ( description.Contains ("PSSA") )
              {
                annotation.WarningType = HazardType.Environmental;
              }
              else if ( description.Contains ( "WRECKS" ) )
              {
                annotation.WarningType = HazardType.KeelClearance;
              }
              else
              {
                annotation.WarningType = HazardType.OtherAutomatic;
              }
              content = content + ", found in cell " + cell.CellName + ".";
            }
            else
            {
              annotation.WarningType = HazardType.OtherAutomatic;
              content = content + ", found in cell " + cell.CellName + ".";
            }
          }

          else if ( iCellfeature is S101Feature)
          {
            S101Feature s101Feature = iCellfeature as S101Feature;
            annotation.FeatureType = typeof(S101Feature).Name;
            // The alert reference from the drawing instruction selects a message in the S-101
            // portrayal catalogue, and that message ends the display text.
            string lookupKey = s101Feature.FeatureDrawingInstruction.AlertReference;
            string navMsg = S100_DatabaseManager.TheDataBase.S101CatalogueManager.S101PortrayalCatalogue.LookupAlertMsg(lookupKey);
            if ( s101Feature.FeatureCatalogueCode == "DepthContour" || s101Feature.FeatureCatalogueCode == "DepthArea" || s101Feature.FeatureCatalogueCode == "DredgedArea" || s101Feature.FeatureCatalogueCode == "Wreck")
            {
              annotation.WarningType = HazardType.KeelClearance;
              annotation.S57Symbol = "DNGHILIT";
            }
            else if ( s101Feature.FeatureCatalogueCode == "RestrictedArea")
            {
              annotation.WarningType = HazardType.Environmental;
              annotation.S57Symbol = "INDHLT01";
            }
            else
            {
              annotation.WarningType = HazardType.S124;
              annotation.S57Symbol = "INDHLT01";
            }
            content += s101Feature.FeatureCatalogueCode;
            // Set before GenerateFeatureDescription so that the report generator formats S-101
            // attributes through ProcessS101.
            ReportGenerator.ProcessS101Feature = ProcessS101;
            description = ReportGenerator.GenerateFeatureDescription ( productFolder, cell, s101Feature);
            content += $", found in cell {cell.CellName} {navMsg}.";
          }

          else if ( iCellfeature is MinValueFeature)
          {
            MinValueFeature feature = iCellfeature as MinValueFeature;
            // The cell name is taken from the feature, replacing the data set name set above.
            annotation.CellName = feature.CellName;
            annotation.FeatureType = typeof(MinValueFeature).Name;
            annotation.WarningType = HazardType.S102;
            annotation.S57Symbol = "INFORM01";
            annotation.Value = feature.Value;
            content = feature.DisplayText;
            description = "Min depth Analysis." + content;
          }

          else if ( iCellfeature is GridFeature)
          {
            GridFeature feature = iCellfeature as GridFeature;
            annotation.CellName = feature.CellName;
            annotation.S57Symbol = "INFORM01";
            annotation.IsVisible = true;
            annotation.FeatureID = (ulong) feature.FeatureID;
            annotation.FeatureType = feature.GetType().Name;
            // Hazard type is set only for these three grid subtypes; any other GridFeature keeps
            // the annotation's initial hazard type.
            if (feature is WaterLevelAdjustmentS102Feature)
            {
              annotation.WarningType = HazardType.WLA;
            }
            else if (feature is WaterLevelAdjustmentS104Feature)
            {
              annotation.WarningType = HazardType.S104;
            }
            else if (feature is WaterCurrentSampleS111Feature)
            {
              annotation.WarningType = HazardType.S111;
            }
            annotation.Value = feature.Value;
            content = feature.DisplayText;
            description = ReportGenerator.GenerateFeatureDescription ( productFolder, cell, feature);
          }

          else if ( iCellfeature is GMLFeature)
          {
            GMLFeature feature = iCellfeature as GMLFeature;
            annotation.CellName = feature.CellName;
            annotation.GMLID = feature.GMLID;
            annotation.FeatureType = feature.GetType().Name;
            // GML features set no content or description, so their display text and description
            // stay empty strings.
            annotation.WarningType = HazardType.S111;
          }

          if ( annotation != null )
          {
            annotation.DisplayText = string.Format ( "{1}", ValueConverter.EnumToDisplayNameConverter (annotation.WarningType, typeof ( string )), content );
            annotation.Description = description;
            if  ( Annotations != null )
            {
              Annotations.AddAnnotationPoint ( annotation );
            }
          }
        }      
      }
    }

    /// <summary>
    /// Report callback handed to ReportGenerator.ProcessS101Feature. It writes the type and
    /// catalogue codes, the identifiers, then one line per attribute with its value HTML-encoded,
    /// so a value of less than 5m written with a less-than sign appears as its entity form.
    /// Features that are not S101Feature add nothing.
    /// </summary>
    public void ProcessS101 ( ref StringBuilder report, IFeature iFeature )
    {
      var feature = iFeature as S101Feature;
      if ( feature != null )
      {
        report.AppendLine ( $"{feature.FeatureTypeCode}: {feature.FeatureCatalogueCode}" );
        report.AppendLine ( $"Identifiers: {feature.ID}/{feature.Identifier}" );
        foreach ( S101Attribute attr in feature.Attributes )
        {
          string label = $" {attr.FeatureCatalogueCode} = {HttpUtility.HtmlEncode ( attr.Value )} ";
          report.AppendLine ( label );
        }
      }
    }


    #endregion end S57 block
    /// <summary>
    /// One Piracy annotation per attack at its latitude and longitude, with the attack narration as
    /// description.
    /// </summary>
    public void AddAnnotation ( PiracyAttack attack, int sortIndex = 0 )
    {
      AnnotationPoint annotation = new AnnotationPoint ( attack.Latitude, attack.Longitude );

      annotation.DisplayText = string.Format ( "Piracy ({0})", attack.AttackNumber );
      annotation.IsAutomatic = true;
      annotation.Description = attack.Narrations;
      annotation.S57Symbol = "INDHLT01";
      annotation.SortingIndex = sortIndex;
      annotation.WarningType = HazardType.Piracy;

      if ( Annotations != null )
      {
        Annotations.AddAnnotationPoint ( annotation );
      }
    }

    public void AddAnnotation ( global::Quamero.GlobeViewer.GlobeView.Folder folder, int sortIndex = 0 )
    {
      // Adds one S124 annotation for every point of every placemark in the folder, all labelled
      // with the folder name and description; placemarks without points are skipped.
      foreach ( global::Quamero.GlobeViewer.GlobeView.PlaceMark placemark in folder.PlaceMarkDictionary.Values )
      {
        if ( placemark.Points != null )
        {
          foreach ( Drasavo.Data.Point point in placemark.Points )
          {
            AnnotationPoint annotation = new AnnotationPoint ( point.Y, point.X );

            annotation.DisplayText = string.Format ( "Nav warning ({0})", folder.Name );
            annotation.IsAutomatic = true;
            annotation.Description = folder.Description;
            annotation.S57Symbol = "INDHLT01";
            annotation.SortingIndex = sortIndex;
            annotation.WarningType = HazardType.S124;

            if ( Annotations != null )
            {
              Annotations.AddAnnotationPoint ( annotation );
            }
          }
        }
      }
    }

    public void AddAnnotation ( global::Quamero.GlobeViewer.GlobeView.PlaceMark placemark, int sortIndex = 0 )
    {
      if ( placemark.Points != null )
      {
        foreach ( Drasavo.Data.Point point in placemark.Points )
        {
          AnnotationPoint annotation = new AnnotationPoint ( point.Y, point.X );

          annotation.DisplayText = string.Format ( "Drill rig warning ({0})", placemark.Name );
          annotation.IsAutomatic = true;
          // The placemark description is stripped of tags before it is stored.
          annotation.Description = ExtractHtmlInnerText(placemark.Description);
          annotation.S57Symbol = "INDHLT01";
          annotation.SortingIndex = sortIndex;
          annotation.WarningType = HazardType.Drilling;

          if ( Annotations != null )
          {
            Annotations.AddAnnotationPoint ( annotation );
          }
        }
      }
    }

    /// <summary>
    /// Replaces each run of tags, together with the whitespace after them, by one space, then
    /// trims. The lazy match stops at the first closing bracket, and Singleline lets a tag span
    /// lines. For example, Rig A inside paragraph tags, followed by a newline, a break tag and
    /// Depth 50, becomes Rig A Depth 50, because the closing tag, newline and break tag form one
    /// run.
    /// </summary>
    public string ExtractHtmlInnerText(string htmlText)
    {
      var s = new Regex("(<.*?>\\s*)+", RegexOptions.Singleline);
      return s.Replace(htmlText, " ").Trim();
    }

    //==================================================================================

    private Annotations Annotations
    {
      // Read from the current voyage plan on every access, so points go to whichever plan is
      // current at the time of the call; each AddAnnotation overload drops its point when this is
      // null.
      get { return VoyagePlan.CurrentPlan.Annotations; }
    }

 /// <summary>
 /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
 /// </summary>
    public void Dispose()
    {
      // Removes the handler added in the constructor; removal matches the same cache instance, so
      // the loader's S57Cache must be the one that was subscribed.
      ReportGenerator.LookUpS57Cell -= cellDataModelLoader.S57Cache.FindCellFromFeature;
    }

    #region Private Fields
    private ICellModelLoader cellDataModelLoader;
    private double safetyContour;
    #endregion Private Fields
  }
}
