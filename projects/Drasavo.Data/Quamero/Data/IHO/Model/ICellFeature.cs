namespace Quamero.Data.IHO.Model
{
    /// <summary>
    /// A feature of a chart cell, the key of the route check and validation results per cell.
    /// </summary>
    public interface ICellFeature
    {
    }
}
