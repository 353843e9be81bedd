/*
 * Builds the alarm text and alert priority for a chart feature found along a route. GetAlarmText
 * names the feature by label and adds depth details for depth areas, contours and ADCNST features,
 * ending with the cell name. GetAlertType gives high priority to depth areas and lowest priority
 * to every other label.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC;
using Drasavo.Data.Query;
using Drasavo.Data.IHO;
using Drasavo.Data.ValueConverters;
using Drasavo.Data.VoyagePlan;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.Reporting;
using Quamero.Data.IHO;

namespace Drasavo.UI.Utils.HelperClasses
{
  public class ValidatorHelper
  {
    public string GetAlarmText ( IS57ENC cell, Drasavo.Data.IHO.Feature f, IEnumerable < PointPair > points, double safetyContour )
    {
      StringBuilder alertText = new StringBuilder ();
      var unique = new List<string>();

      // The text depends only on f, cell and safetyContour, not on the point, so the
      // de-duplication leaves one line when points has any entry and an empty string when it has
      // none.
      foreach ( PointPair point in points )
      {
        string displayText = string.Empty;        
        displayText += ValueConverter.EnumToDisplayNameConverter (f.GeoObjectLabel, typeof ( string ));

        switch ( f.GeoObjectLabel )
        {
          case GeoObjectLabel.eDEPARE:
            double depth = safetyContour;
            // Without the value attribute, depth stays at the safety contour. A difference above
            // 0.01 m adds the suffix, so contour 10 with value 10.005 gives no suffix while value
            // 12 gives at 12m (nearest contour depth).
            f.GetDoubleAttribute ( IHOAttribute.eAttributeValue, ref depth );
            displayText = displayText + " at " + depth.ToString() +"m";
            if ( Math.Abs ( depth - safetyContour ) > 0.01 )
            {
              displayText += " (nearest contour depth)";
            }
            displayText = displayText + ": found in cell " + cell.CellName + ".";
            break;
          case GeoObjectLabel.eCONTUR:
          case GeoObjectLabel.eADCNST:
            double drafontAttribute = 0;
            // A missing attribute leaves 0, shown as a minimum depth of 0m.
            f.GetDoubleAttribute ( IHOAttribute.eDrafontAttribute, ref drafontAttribute);
            displayText += string.Format ( " with minimum depth of {0}m under keel", drafontAttribute);
            displayText = displayText + ": found in cell " + cell.CellName + ".";
            break;
          default:
            displayText = displayText + " found in cell " + cell.CellName + ".";
            break;
        }

        if ( unique.Contains ( displayText ) == false )
        {
          unique.Add ( displayText );
          alertText.AppendLine ( displayText );
        }
      }

      return alertText.ToString();

    }

    /// <summary>
    /// Gets the alert type
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    public AlertPriority GetAlertType ( Feature f )
    {
      AlertPriority priority;
  
      if ( f.GeoObjectLabel == GeoObjectLabel.eDEPARE )
      {
        priority = AlertPriority.eHighPriority;
      }      
      else
      {
        priority = AlertPriority.eLowestPriority;
      }

      return priority;
    }
  }
}
