/*
 * Holds depth results: zone of confidence, source, charted depth, recommended safety depth and
 * UKC, plus a flag saying whether the results are defined.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IUkcResults
    {
        bool IsDefined { get; }
        CATZOC ZoneOfConfidence { get; set; }
        string Source { get; set; }
        double ChartedDepth { get; set; }
        double RecommendedSafetyDepth { get; set; }
        double UKC { get; set; }
    }
}
