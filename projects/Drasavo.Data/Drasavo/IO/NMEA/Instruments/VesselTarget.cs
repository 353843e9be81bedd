/*
 * Plain holder that pairs a target's identity with its latest fix and motion vector.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public class VesselTarget : ITarget
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public IFix Fix { get; set; }
        public IVesselVector Vector { get; set; }
    }
}
