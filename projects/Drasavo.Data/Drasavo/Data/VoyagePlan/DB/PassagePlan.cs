using System;

namespace Drasavo.Data.VoyagePlan.DB
{
    /// <summary>
    /// A row of the PassagePlan table without the plan itself.
    /// </summary>
    public class PassagePlan : IPassagePlan
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public PlanPhase Phase { get; set; }

        public bool Approved { get; set; }

        public string ApprovedBy { get; set; }

        public DateTime Modified { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
