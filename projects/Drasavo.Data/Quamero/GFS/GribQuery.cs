/*
 * Selects records in GetJSON by parameter number and forecast time; a null Timestamp matches none.
 */
namespace Quamero.GFS
{
    public class GribQuery
    {
        public int Parameter { get; set; }

        public int? Timestamp { get; set; }
    }
}
