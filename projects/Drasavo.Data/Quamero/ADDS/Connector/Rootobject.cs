/*
 * Wraps an array of AdmiraltyProduct records in one property, Property1.
 */
namespace Quamero.ADDS.Connector
{
    public class Rootobject
    {
        public AdmiraltyProduct[] Property1 { get; set; }
    }
}
