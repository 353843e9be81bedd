namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// One cell's update state as GetCellUpdateStates reports it.
    /// </summary>
    public class UpdateState
    {
        public string CellName { get; set; } = string.Empty;
    }
}
