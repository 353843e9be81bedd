namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// Fixed values of the voyage plan.
    /// </summary>
    public static class CONSTS
    {
        /// <summary>
        /// Metres in one nautical mile.
        /// </summary>
        public const double M_PER_NM = 1852.0;
    }
}
