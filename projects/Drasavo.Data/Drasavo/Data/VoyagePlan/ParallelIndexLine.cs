using System;
using System.Xml.Serialization;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// A parallel index line: a line on the given heading and length, kept at an offset range and
    /// bearing from the own ship, used to watch the ship's distance off a radar target.
    /// </summary>
    [Serializable]
    public class ParallelIndexLine
    {
        public string Name { get; set; }

        /// <summary>
        /// Heading of the line, degrees true.
        /// </summary>
        public double LineHeading { get; set; }

        /// <summary>
        /// Length of the line, nautical miles.
        /// </summary>
        public double LineLength { get; set; }

        /// <summary>
        /// Bearing from the ship to the start of the line, degrees true.
        /// </summary>
        public double OffsetBearing { get; set; }

        /// <summary>
        /// Range from the ship to the start of the line, nautical miles.
        /// </summary>
        public double OffsetRange { get; set; }

        [XmlIgnore]
        public Action OnUpdate { get; set; }

        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }
    }
}
