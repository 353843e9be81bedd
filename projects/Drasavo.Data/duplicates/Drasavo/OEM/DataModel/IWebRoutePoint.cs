using Drasavo.IO.Spatial;
using System;

namespace Drasavo.OEM.DataModel
{
  public interface IWebRoutePoint
  {
    double Course { get; set; }
    double DistToGO { get; set; }
    DateTime ETA { get; set; }
    string Name { get; set; }
    int Number { get; set; }
    /// <summary>
    /// GPoint comes from Drasavo.IO.Spatial rather than separate latitude and longitude fields.
    /// </summary>
    GPoint Position { get; set; }
    double Speed { get; set; }
  }
}
