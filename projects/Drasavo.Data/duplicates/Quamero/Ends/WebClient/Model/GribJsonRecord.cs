/*
 * One GRIB grid record: a header describing the grid and its flat float values, with the header
 * created non-null.
 */
using Quamero.GFS;

namespace Quamero.Ends.WebClient.Model
{
    public class GribJsonRecord : IGribJsonRecord
    {
        public GribJsonRecord()
        {
            header = new GribJsonRecordHeader();
        }

        public IGribJsonRecordHeader header { get; set; }

        public float[] data { get; set; }
    }
}
