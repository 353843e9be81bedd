using System.Collections.Generic;

namespace Quamero.Data.S100.S421
{
    /// <summary>
    /// Groups manual, calculated and recommended schedule entries keyed by string.
    /// RouteScheduleCollection is never initialised here and stays null until set.
    /// </summary>
    public class RouteSchedule
    {
        public RouteSchedule()
        {
            RouteScheduleManual = new Dictionary<string, RouteScheduleElement>();
            RouteScheduleCalculated = new Dictionary<string, RouteScheduleElement>();
            RouteScheduleRecommended = new Dictionary<string, RouteScheduleElement>();
        }
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID of the route schedule</value>
        public string ID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name of the route schedule</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the route schedule collection.
        /// </summary>
        /// <value>The route schedule collection.</value>
        public Dictionary<string, RouteSchedule> RouteScheduleCollection { get; set; }

        /// <summary>
        /// Gets or sets the route schedule manual.
        /// </summary>
        /// <value>The route schedule manual entry.</value>
        public Dictionary<string, RouteScheduleElement> RouteScheduleManual { get; set; }
        /// <summary>
        /// Gets or sets the route schedule calculated.
        /// </summary>
        /// <value>The route schedule calculated entry.</value>
        public Dictionary<string, RouteScheduleElement> RouteScheduleCalculated { get; set; }
        /// <summary>
        /// Gets or sets the route schedule recommended.
        /// </summary>
        /// <value>The route schedule recommend entry.</value>
        public Dictionary<string, RouteScheduleElement> RouteScheduleRecommended { get; set; }
    }
}
