using System;

namespace Drasavo.Data.VoyagePlan.DB
{
    /// <summary>
    /// The header of a stored plan, as listed for the user to pick.
    /// </summary>
    public interface IPassagePlan
    {
        long ID { get; }

        string Name { get; }

        PlanPhase Phase { get; }

        bool Approved { get; }

        string ApprovedBy { get; }

        DateTime Modified { get; }
    }
}
