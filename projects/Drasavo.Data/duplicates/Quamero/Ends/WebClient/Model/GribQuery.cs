/*
 * Query shape for GRIB data: a parameter code and an optional timestamp.
 */
using Drasavo.Data.Utils;
using Newtonsoft.Json;

namespace Quamero.Ends.WebClient.Model
{
    public class GribQuery
    {
        public int Parameter { get; set; }
        public int? Timestamp { get; set; }

    
    }
}
