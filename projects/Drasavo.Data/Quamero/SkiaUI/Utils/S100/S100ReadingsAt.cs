/*
 * Collects the S-102 depth, S-104 water level and S-111 surface current readings for one location
 * and formats them as an HTML fragment.
 */
using Quamero.Data.S102;
using Quamero.Data.S104;
using Quamero.Data.S111;
using System.Text;

namespace Quamero.SkiaUI.Utils.S100
{
  public class S100ReadingsAt
  {
    public S102Reading BathymetricSurface { get; set; }
    public S104Reading WaterLevel { get; set; }
    public S111Reading SurfaceCurrent { get; set; }
    public double? Longitude { get; set; }
    public double? Latitude { get; set; }
    /// <summary>
    /// Rebuilt on every read, so it always reflects the current property values.
    /// </summary>
    public string Report { get { return BuildReport(); } }

    string BuildReport()
    {
      var result = new StringBuilder();
      // The location block appears only when both coordinates are set. Each reading block appears
      // only when its reading is non-null, so with nothing set the report is an empty string.
      if (Longitude != null)
      {
        if (Latitude != null)
        {
          result.AppendLine($"<h5>Location</h5>");
          result.AppendLine($"lon: <i>{Longitude}</i></br>");
          result.AppendLine($"lat: <i>{Latitude}</i>");
        }
      }

      if (BathymetricSurface != null)
      {
        result.AppendLine($"<h5>Bathymetric Surface</h5>");
        result.AppendLine($"depth: {BathymetricSurface.depth}</br>");
        result.AppendLine($"uncertainty: {BathymetricSurface.uncertainty}");
      }
      if (WaterLevel != null)
      {
        result.AppendLine($"<h5>Water Level</h5>");
        result.AppendLine($"trend: {WaterLevel.waterLevelTrend}</br>");
        result.AppendLine($"height: {WaterLevel.waterLevelHeight}");
      }
      if (SurfaceCurrent != null)
      {
        result.AppendLine($"<h5>Surface Current</h5>");
        result.AppendLine($"speed: {SurfaceCurrent.surfaceCurrentSpeed}</br>");
        result.AppendLine($"direction: {SurfaceCurrent.surfaceCurrentDirection}");
      }

      return result.ToString();
    }
  }
}
