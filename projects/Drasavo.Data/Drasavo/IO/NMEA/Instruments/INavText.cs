/*
 * Two target sources: one returns own ship and other targets separately, and the other lists
 * tracked targets.
 */
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface ITargetHandler
    {
        ITarget GetOwnLatest();
        IEnumerable<ITarget> GetOtherTargets();
    }

    public interface ITargetTracker
    {
        IEnumerable<ITrackedTarget> TrackedTargets { get; }
    }
}
