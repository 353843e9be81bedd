namespace Drasavo.Data.VoyagePlan
{
    public partial class VoyagePlan
    {
        // --- report values (VoyagePlanReportBuilder)

        /// <summary>
        /// Block coefficient of the plan's vessel, from the same squat calculation as CalcSquat.
        /// </summary>
        public double OverViewBlockCoeffcient
        {
            get { return CreateSquatCalculation().OverViewBlockCoeffcient; }
        }
    }
}
