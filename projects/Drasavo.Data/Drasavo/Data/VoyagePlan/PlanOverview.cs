using System;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// The voyage figures of a plan. Length and beam belong to the vessel, not to the plan, so
    /// they are set once for all plans (from the vessel settings).
    /// </summary>
    [Serializable]
    public class PlanOverview
    {
        // --- vessel

        public static double VesselLOA { get; set; }

        public static double VesselBeam { get; set; }

        // --- voyage

        public Port DeparturePort { get; set; }

        public Port DestinationPort { get; set; }

        public DateTime ETD { get; set; }

        public DateTime ETA { get; set; }

        public double Draft { get; set; }

        public double AirDraft { get; set; }

        /// <summary>
        /// Displacement in tonnes.
        /// </summary>
        public double VolumeDisplacement { get; set; }

        public double ExpectedSpeed { get; set; }

        public double VesselTurnRadius { get; set; }

        public double SafetyContour { get; set; }

        public double FuelOnBoard { get; set; }

        public double FWOnBoard { get; set; }

        public string Note { get; set; } = string.Empty;
    }
}
