using Drasavo.Data.Navigation;
using Quamero.Data.IHO.Model;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Called with a chart position; the result carries the clearance worked out for that point.
    /// </summary>
    public delegate IUkcResults OnCalcUKC(GeogPosition geogPositio);  // returns UKC based on Lat/Lon

}
