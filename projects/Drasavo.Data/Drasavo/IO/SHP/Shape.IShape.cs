namespace Drasavo.IO.SHP
{
    /// <summary>
    /// A shape is drawn as a shape of its own, like GM_CircleByCenterPoint: 031's
    /// MonitoringAndValidationAdorner keeps both in one set of warning areas.
    /// </summary>
    public partial class Shape : global::Quamero.Data.S100.IShape
    {
    }
}
