using System.Collections.Generic;

namespace Drasavo.IO.DBF
{
    /// <summary>
    /// A dBase table held in memory: the field layout and the rows, each row's values in field
    /// order.
    /// </summary>
    public class DBase
    {
        public DBF_FileType FileType { get; set; } = DBF_FileType.dBASE_IV;

        public List<DBaseField> FieldDescriptor { get; } = new List<DBaseField>();

        public List<DBaseRecord> Records { get; } = new List<DBaseRecord>();
    }
}
