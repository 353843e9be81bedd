namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// NotDefined is pinned to zero, so a default or uninitialised value reads as not defined
    /// rather than as a result.
    /// </summary>
    public enum WheelOverResult
    {
        /// <summary>
        /// The auto wheel over point has not been defined for that passage plan yet
        /// </summary>
        NotDefined = 0,

        /// <summary>
        /// Th cuurrnet leg isthe first leg of the route plan so there is no previous leg to execute the turn
        /// </summary>
        NoPreviousLeg,

        /// <summary>
        /// The current leg is the last one of the route plan so there is no next leg to end the turn from
        /// </summary>
        NoNextLeg,

        /// <summary>
        /// The required arc is too large so the only option is to recalculate it on the other turning direction
        /// </summary>
        ArcTooLarge,

        /// <summary>
        /// The result is vild for the next turn
        /// </summary>
        Valid,

        /// <summary>
        /// The next turn needs to be recalculated perhaps because the vessel position is awayt from the initial point of the turn
        /// </summary>
        RecalculationNeeded,

        // Results the 030 route zone builder and route adorner read.
        Ok,
        NoWheelOverNeeded,
        WheelOverDetected
    }
}
