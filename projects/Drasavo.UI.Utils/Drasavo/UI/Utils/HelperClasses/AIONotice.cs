/*
 * Collects the notice data of one chart feature. The constructor walks the feature's attribute
 * keys and keeps the site name, the information text and the list of cells not to be used for. It
 * also turns the picture and text file names into full paths. To resolve a path it asks the cache
 * for the cell holding the feature and probes that cell's folders, or searches under the root data
 * folder when no cell is found. Notice reads the resolved text file only when asked, and
 * AffectedCellsList joins the cell list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Drasavo.Data.ENC;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.ValueConverters;
using Quamero.Data.IHO.Model;

namespace Drasavo.UI.Utils.HelperClasses
{
  public class AIONotice
  {
    #region Initialization

    public AIONotice( Feature feature, Cache cache, string rootDataFolder )
    {
      // This and the cache field are set before the attribute loop because LookUpPath reads the
      // cache and FindFile reads RootDataFolder while the keys are processed.
      RootDataFolder = rootDataFolder;

      // With a null feature every field keeps its initial value and Cells stays null.
      if ( feature != null )
      {
        this.feature = feature;
        this.cache = cache;
        foreach (IHOAttribute key in feature.AttributeKeys)
        {
          switch ((int)key)
          {
            case (int)IHOAttribute.pictorialRepresentation:
              this.picFileName = feature.GetStringAttribute( key, null );
              // An absent or empty name is left unresolved, so TiffFilePath keeps it as returned
              // by the attribute lookup.
              if ( !string.IsNullOrEmpty(this.picFileName) )
              {
                this.picFileName = this.LookUpPath( this.picFileName );
              }
              break;

            case (int)IHOAttribute.informationFileName:
              this.txtFileName = feature.GetStringAttribute( key, null );
              if ( !string.IsNullOrEmpty(this.txtFileName) )
              {
                this.txtFileName = this.LookUpPath( this.txtFileName );
              }
              break;

            case (int)IHOAttribute.siteName:
            this.objectName = feature.GetStringAttribute( key, null );
            break;

            case (int)IHOAttribute.notToBeUsedFor:
            // Cells is assigned only here; a feature without this attribute leaves it null.
            cells = feature.GetStringAttributeList( key );
            break;

            case (int)IHOAttribute.information:
            this.information = feature.GetStringAttribute ( key, null );
            break;
          }
        }
      }
    }


    #endregion Initialization

    #region Public Properties

    public string FeatureIdentifier
    {
      get { return feature.ObjectIdentifier.ToString();}
    }

    public string FeatureObjectLabel
    {
      get 
      { 
        return  ValueConverter.EnumToDisplayNameConverter ( feature.GeoObjectLabel, typeof(string) );
      }
    }

    public string ObjectName
    {
      get { return objectName;}
    }

    public string TxtFilePath
    {
      get 
      { 
        return this.txtFileName;
      }
    }

    public string TiffFilePath
    {
      get 
      { 
        return this.picFileName;
      }
    }

    public string Information
    {
      get { return information;}
    }
    
    public string[] Cells
    {
      get { return cells; }
    }

    public string AffectedCellsList
    {
      get 
      {
        // Each cell name is followed by a newline, so cells A and B give A, newline, B, newline,
        // with a trailing line break.
        StringBuilder csv = new StringBuilder ();
        foreach ( string cell in this.Cells )
        {
          csv.Append ( cell );
          csv.Append ( Environment.NewLine );
        }

        return csv.ToString();
      }
    }

    public string Notice
    {
      get 
      {
        string text = string.Empty;

        try
        {
          // File.Exists returns false for a null or empty path, so a notice without a resolved
          // text file yields an empty string; read failures are passed to ExceptionHandler and
          // also yield an empty string.
          if ( File.Exists ( this.TxtFilePath ) )
          {
            text = File.ReadAllText ( this.TxtFilePath );
          }
        } catch (Exception ex)
        {
          string issue = string.Format ( "Error reading {0}",  this.TxtFilePath );
          new Drasavo.Data.General.ExceptionHandler ( ex, issue );
        }


        return text;
      }
    }

    public string RootDataFolder;
    public Feature Feature
    {
      get{return feature;}
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    /// Tries the folder of the cell's base file first, then the folder of each update in
    /// UpdatesToApply order, and stops at the first folder that holds fileName. When none holds it,
    /// the last path built is returned, so callers still check existence. If the cache finds no
    /// cell for the feature, the search goes to FindFile.
    /// </summary>
    private string LookUpPath ( string fileName )
    {
      string path = string.Empty;

      S57Cell currentCell = this.cache.FindCellFromFeature ( this.feature );
      if ( currentCell != null )
      {
        path = Path.Combine ( Path.GetDirectoryName ( currentCell.BaseFilePath ) , fileName );
        if ( File.Exists( path ) )
        {
          return path;
        }  

        foreach ( var updateWarning in currentCell.UpdatesToApply )
        {
          path = Path.Combine ( Path.GetDirectoryName ( updateWarning.FilePath ) , fileName );
          if ( File.Exists( path ) )
          {
            break;                          
          }  
        }
      }
      else
      {
        path = FindFile ( fileName );
      }

      return path; 
    }

    private string FindFile ( string filename )
    {
      string path = string.Empty;

      if ( string.IsNullOrEmpty ( filename ) == false)
      {
        // Searches AVCS/ENC_ROOT under the root folder and all its subfolders; FirstOrDefault
        // gives null when nothing matches, and only the first hit counts when several folders hold
        // the same name.
        path = Directory.GetFiles ( Path.Combine ( this.RootDataFolder, "AVCS", "ENC_ROOT" ), filename, SearchOption.AllDirectories ).FirstOrDefault ();
      }

      return path;
    }


    #endregion Private Methods

    #region Private Fields

    private string picFileName = string.Empty;
    private string txtFileName = string.Empty;
    private string objectName = string.Empty;
    private string[] cells;
    private string information = string.Empty;

    private Cache cache;
    private Feature feature;

    #endregion Private Fields
  }
}
