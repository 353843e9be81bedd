/*
 * Web-facing route waypoint with position, speed, distance to go and ETA, built from a navigation
 * RoutePoint.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using System;

namespace Drasavo.OEM.DataModel
{
    public interface IWebRoutePoint
    {
        int Number { get; set; }
        string Name { get; set; }
        GPoint Position { get; set; }
        double Course { get; set; }
        double Speed { get; set; }
        double DistToGO { get; set; }
        DateTime ETA { get; set; }
    }

    public class WebRoutePoint : IWebRoutePoint
    {
        /// <summary>
        /// The parameterless form leaves every field at its default.
        /// </summary>
        public WebRoutePoint()
        {

        }
        /// <summary>
        /// Maps the navigation fields across: Point becomes Position, ExpectedSpeed becomes Speed
        /// and NextDistToGo becomes DistToGO.
        /// </summary>
        public WebRoutePoint(RoutePoint rpt)
        {
            Number = rpt.Number;
            Name = rpt.Name;
            Position = rpt.Point;
            Course = Course;
            Speed = rpt.ExpectedSpeed;
            DistToGO = rpt.NextDistToGo;
            ETA = rpt.ETA;
        }
        public int Number { get; set; }
        public string Name { get; set; }
        public GPoint Position { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        public double DistToGO { get; set; }
        public DateTime ETA { get; set; }
    }
}
