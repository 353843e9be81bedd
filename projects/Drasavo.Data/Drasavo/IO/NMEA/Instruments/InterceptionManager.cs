/*
 * Keeps a single intercept target across all registered trackers. Intercept flags, by reference,
 * the matching target in each tracker's current TrackedTargets and unflags all the others. Clear
 * passes null, which unflags every target. Targets added to a tracker afterwards stay unflagged
 * until Intercept runs again.
 */
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.Instruments
{
    public class InterceptionManager
    {
        private readonly List<ITargetTracker> trackers;

        public InterceptionManager() { trackers = new List<ITargetTracker>(); }
        public void AddTrackers(ITargetTracker tracker) { trackers.Add(tracker); }
        public ITrackedTarget ToIntercept { get; private set; }

        public void Intercept(ITrackedTarget toIntercept)
        {
            foreach (var tracker in trackers)
            {
                foreach (var target in tracker.TrackedTargets)
                {
                    target.IsInterceptTarget = ReferenceEquals(target, toIntercept);
                }
            }
            ToIntercept = toIntercept;
        }
        public void Clear() { Intercept(null); }
    }
}
