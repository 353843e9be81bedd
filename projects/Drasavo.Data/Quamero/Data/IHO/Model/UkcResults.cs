/*
 * Plain holder for a depth and clearance result; IsDefined depends only on Source having
 * non-whitespace text, and the numeric properties play no part in it.
 */
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Model
{
	public class UkcResults : IUkcResults
	{
		public bool IsDefined => !string.IsNullOrWhiteSpace(Source);

		public string Source { get; set; }
		public CATZOC ZoneOfConfidence { get; set; }
		public double ChartedDepth { get; set; }
		public double UKC { get; set; }
		public double RecommendedSafetyDepth { get; set; }
	}
}
