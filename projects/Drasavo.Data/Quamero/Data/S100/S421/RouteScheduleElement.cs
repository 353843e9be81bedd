using System;
using System.Collections.Generic;

namespace Quamero.Data.S100.S421
{

    /// <summary>
    /// One schedule entry for a waypoint. Window values are in minutes relative to ETA or ETD.
    /// </summary>
    public class RouteScheduleElement
    {
        /// <summary>
        /// Gets or sets the way point ID.
        /// </summary>
        /// <value>The waypoint of the route element.</value>
        public int WayPointID { get; set; }

        /// <summary>
        /// Gets or sets the estimated time of arrival to the waypoint.
        /// </summary>
        /// <value>The ETA for the route element.</value>
        public DateTime ETA { get; set; }
        /// <summary>
        /// Gets or sets the estimated time of departure for the waypoint.
        /// </summary>
        /// <value>The ETD for the route element.</value>
        public DateTime ETD { get; set; }
        /// <summary>
        /// Gets or sets the window in minutes before the estimated time of arrival to the waypoint.
        /// </summary>
        /// <value>The eta window before.</value>
        public int ETAWindowBefore { get; set; }
        /// <summary>
        /// Gets or sets the window in minutes after the estimated time of arrival to the waypoint.
        /// </summary>
        /// <value>The eta window after.</value>
        public int ETAWindowAfter { get; set; }
        /// <summary>
        /// Gets or sets the window in minutes before the estimated time of departure to the waypoint.
        /// </summary>
        /// <value>The etd window before.</value>
        public int ETDWindowBefore { get; set; }
        /// <summary>
        /// Gets or sets the window in minutes after the estimated time of departure to the waypoint.
        /// </summary>
        /// <value>The etd window after.</value>
        public int ETDWindowAfter { get; set; }
        /// <summary>
        /// Gets or sets the planned speed over ground.
        /// </summary>
        /// <value>The planned speed over ground</value>
        public double PlanSOG { get; set; }
        /// <summary>
        /// Gets or sets the note.
        /// </summary>
        /// <value>The note.</value>
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets the route schedule collection.
        /// </summary>
        /// <value>The route schedule collection.</value>
        public Dictionary<string, RouteScheduleElement> RouteScheduleCollection { get; set; }
    }

}
