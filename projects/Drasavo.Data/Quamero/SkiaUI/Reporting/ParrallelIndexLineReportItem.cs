/*
 * Turns a parallel index line into display strings for a report row, each number rounded to one
 * decimal and followed by its unit, e.g. a heading of 45.27 becomes "45.3 °" and a length of 2.04
 * becomes "2.0 NM".
 */
using Drasavo.Data.VoyagePlan;

namespace Quamero.SkiaUI.Reporting
{
    public class ParrallelIndexLineReportItem
    {
        public ParrallelIndexLineReportItem(ParallelIndexLine item)
        {
            this.Name = item.Name;
            this.Heading = string.Format("{0:0.0} {1}", item.LineHeading, "°"); ;
            this.Length = string.Format("{0:0.0} {1}", item.LineLength, "NM"); ;
            this.OffsetBearing = string.Format("{0:0.0} {1}", item.OffsetBearing, "°"); ;
            this.OffsetRange = string.Format("{0:0.0} {1}", item.OffsetRange, "NM"); ;
        }
        public string Name { get; set; }
        public string Heading { get; set; }
        public string Length { get; set; }
        public string OffsetBearing { get; set; }
        public string OffsetRange { get; set; }
    }
}
