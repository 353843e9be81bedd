namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// Review is the appraisal phase; approving it moves the plan on to Planning. Amending plans
    /// are read-only.
    /// </summary>
    public enum PlanPhase
    {
        Review,
        Planning,
        Amending
    }
}
