namespace Drasavo.ADPSDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Drasavo.Data.General;
    using Drasavo.Data.Navigation;

    /// <summary>
    /// Tidal heights and streams along a route from the TotalTide program: PredictForRoute fetches
    /// the stations near the route with their predictions, ApplyPredictionToRoute puts them on the
    /// route's waypoints.
    /// </summary>
    public class TotalTideQuery
    {
        /// <summary>
        /// Minutes between the predicted values asked for.
        /// </summary>
        public const int ciPredictionIntervalMinutes = 60;

        /// <summary>
        /// Stations (ports and streams) within the given distance of the route, in nautical miles
        /// passed on in metres as the other route queries do, with their predictions from start
        /// to end. Any exception goes to ExceptionHandler and leaves the fields null.
        /// </summary>
        public StationQueryResults PredictForRoute(Route route, DateTime start, DateTime end, double within)
        {
            var results = new StationQueryResults();
            try
            {
                XDocument routeDoc = SDKHelper.GetRouteDocument(route);
                string stations = SDKHelper.TotalTidesApp.StationsOnRoute(routeDoc.ToString(), within * GeogPosition.METERSinNAUTICALMILE, PRIRORIO.TotalTide.tagSearchType.SearchFor_Both);
                if (!String.IsNullOrEmpty(stations))
                {
                    results.Details = XDocument.Parse(SDKHelper.TotalTidesApp.StationsDetails(stations));
                    results.Predictions = XDocument.Parse(SDKHelper.TotalTidesApp.StationsPredictions(stations, start, end, ciPredictionIntervalMinutes));
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }

        /// <summary>
        /// Gives each waypoint the height of the nearest tide station and the rate and direction
        /// of the nearest stream station, each at the prediction time closest to the waypoint's
        /// ETA; the station numbers used are added to the waypoint's TideStations.
        /// </summary>
        public void ApplyPredictionToRoute(StationQueryResults results, Route route)
        {
            var heights = SDKHelper.GetTidesHeights(results.Predictions, results.Details).Values.Where(t => t.GeogPosition != null).ToList();
            var rates = SDKHelper.GetTidesRates(results.Predictions, results.Details).Values.Where(t => t.GeogPosition != null).ToList();

            foreach (RoutePoint routePoint in route.RoutePoints)
            {
                try
                {
                    DateTime eta = routePoint.ETA;

                    Tide height = Nearest(heights, routePoint, eta);
                    if (height != null)
                    {
                        routePoint.Tide.Height = height.Height;
                        routePoint.Tide.Time = height.Time;
                        routePoint.Tide.StationName = height.StationName;
                        routePoint.Tide.StationNumber = height.StationNumber;
                        routePoint.Tide.GeogPosition = height.GeogPosition;
                        AddStation(routePoint.Tide, height.StationNumber);
                    }

                    Tide rate = Nearest(rates, routePoint, eta);
                    if (rate != null)
                    {
                        routePoint.Tide.Rate = rate.Rate;
                        routePoint.Tide.Direction = rate.Direction;
                        AddStation(routePoint.Tide, rate.StationNumber);
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        private static Tide Nearest(List<Tide> predictions, GeogPosition position, DateTime time)
        {
            if (predictions.Count == 0)
            {
                return null;
            }

            string nearestStation = predictions.OrderBy(t => position.RLDistTo(t.GeogPosition)).First().StationNumber;
            return predictions.Where(t => t.StationNumber == nearestStation)
                .OrderBy(t => Math.Abs((t.Time - time).TotalMinutes))
                .First();
        }

        private static void AddStation(Tide tide, string stationNumber)
        {
            if (!tide.TideStations.Contains(stationNumber))
            {
                tide.TideStations.Add(stationNumber);
            }
        }
    }
}
