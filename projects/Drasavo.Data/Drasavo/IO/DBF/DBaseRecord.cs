using System.Collections.Generic;

namespace Drasavo.IO.DBF
{
    /// <summary>
    /// One dBase row: the values as stored (fixed width, space padded), in field order.
    /// </summary>
    public class DBaseRecord
    {
        public List<string> FieldValues { get; } = new List<string>();
    }
}
