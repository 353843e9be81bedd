/*
 * Identity projection: coordinates pass through unchanged in both directions, with fixed limits of
 * -180 and 180.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
  public class NullProjection : Drasavo.Data.Navigation.IProjection
  {
    /// <summary>
    /// Shared instance; the type holds no per-instance state, so one copy can serve every caller.
    /// </summary>
    public static readonly Drasavo.Data.Navigation.NullProjection Instance = new Drasavo.Data.Navigation.NullProjection();

    public Drasavo.IO.Spatial.GPoint Project(Drasavo.IO.Spatial.GPoint geographicCoordinate)
    {
      return geographicCoordinate;
    }

    public Drasavo.IO.Spatial.GPoint Deproject(Drasavo.IO.Spatial.GPoint projectedCoordinate)
    {
      return projectedCoordinate;
    }

    public Drasavo.IO.Spatial.GPoint Project(double x, double y)
    {
      return new Drasavo.IO.Spatial.GPoint(x, y);
    }

    public Drasavo.IO.Spatial.GPoint Deproject(double x, double y)
    {
      return new Drasavo.IO.Spatial.GPoint(x, y);
    }

    /// <summary>
    /// These limits match the -180/180 dateline used by LineSplitter.Std.
    /// </summary>
    public double WesternLimit
    {
      get
      {
        return -180.0;
      }
    }

    public double EasternLimit
    {
      get
      {
        return 180.0;
      }
    }
  }
}
