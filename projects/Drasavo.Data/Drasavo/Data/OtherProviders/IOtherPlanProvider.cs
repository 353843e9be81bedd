using System;
using System.Collections.Generic;

using Drasavo.Data.Navigation;

namespace Drasavo.Data.OtherProviders
{
    /// <summary>
    /// Plans loaded here come back as plain tuples, not as Route objects, so the caller must
    /// rebuild routes from them.
    /// </summary>
    public interface IOtherPlanProvider
    {
        /// <summary>
        /// The storage container where plans are stored.
        /// </summary>
        /// <returns>Name of storage container</returns>
        string PlanName();

        /// <summary>
        /// Load all plans from storage outside of core ECDIS databases.
        /// </summary>
        /// <returns>List of waypoint routes</returns>
        List<List<Tuple<string, string, double, double>>> Load();

        /// <summary>
        /// Save plans outside of the core ECDIS databases.
        /// </summary>
        /// <param name="routes">Route collection to save</param>
        /// <param name="planName">Name of plan to save</param>
        void Save(RouteCollection routes, string planName);

        /// <summary>
        /// Delete a plan form outside core ECDIS databases.
        /// </summary>
        /// <param name="uniqueID">ID of plan</param>
        void DeleteRoute(string uniqueID);
    }
}
