/*
 * Keeps an ordered list of Route objects with a selected index, a main-route lookup, a Modified
 * flag and an OnUpdate callback. AddRoute, Add, Insert, Remove and Clear change the list, set
 * Modified and then call DoUpdate, so listeners see the new state. The indexer setter does none of
 * this. AsGPPoints flattens all routes into one point list for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    [Serializable()]
    public class RouteCollection : IEnumerable<Route>
    {
        /// <summary>
        /// Enumerates the underlying list directly, so changing the collection inside a foreach
        /// makes List&lt;T&gt; throw.
        /// </summary>
        public IEnumerator<Route> GetEnumerator()
        {
            return routes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return routes.GetEnumerator();
        }

        #region Private Variable

        private List<Route> routes = new List<Route>();
        private bool modified = false;

        #endregion

        #region Public Events

        /// <summary>
        /// A null OnUpdate is skipped, so listeners are optional.
        /// </summary>
        public void DoUpdate()
        {
            if (OnUpdate != null) OnUpdate();
        }

        #endregion

        #region Public Properties

        public bool Modified
        {
            get
            {
                return this.modified;
            }
            set
            {
                this.modified = value;
            }
        }

        public Action OnUpdate { get; set; }

        public int Count
        {
            get
            {
                return routes.Count;
            }
        }

        /// <summary>
        /// Replacing a route here does not set Modified, does not raise OnUpdate and does not set
        /// the route's RouteCollection back-reference.
        /// </summary>
        public Route this[int i]
        {
            get
            {
                return routes[i];
            }
            set
            {
                routes[i] = value;
            }
        }  

        /// <summary>
        /// Not adjusted by Insert, Remove or Clear, so afterwards it may point at another route or
        /// past the end. SelectedRoute returns null for out-of-range values.
        /// </summary>
        public int SelectedRouteIndex { get; set; }

        [XmlIgnore]
        public Route SelectedRoute
        {
            get
            {
                if (SelectedRouteIndex < 0 || SelectedRouteIndex >= Count) return null;
                return this[SelectedRouteIndex];
            }
            set
            {
                 // A route that is not in the list gives -1, so SelectedRoute then reads null.
                 SelectedRouteIndex = IndexOf(value);
            }
        }
        
        public Route MainRoute
        {
            get
            {
                // Starts as the first route (null when empty) and is replaced by the first route
                // flagged IsPrimary, if there is one.
                Route mr = this.routes.FirstOrDefault();
                foreach (Route route in routes)
                {
                    if (route.IsPrimary)
                    {
                        mr = route;
                        break;
                    }
                }
                return mr;
            }
        }

        public IEnumerable<GPoint> AsGPPoints
        {
            get
            {
                List<GPoint> gtrackpoints = new List<GPoint>();
                double longitude;
                double latitude;
                foreach (var t in this.routes)
                {
                    foreach (var trackpoint in t.RoutePoints)
                    {
                        longitude = trackpoint.Longitude;
                        latitude = trackpoint.Latitude;
                        var g = new GPoint(longitude, latitude);
                        gtrackpoints.Add(g);

                        // Great-circle points with a successor add the positions from
                        // GCSplitWayPointsTo so the line follows the curve. Other points, and each
                        // route's last point, add only themselves.
                        if(trackpoint.CalculationType == CalculationType.GreatCircle && trackpoint.NextRoutePoint != null)
                        {
                            var positions = trackpoint.GCSplitWayPointsTo(trackpoint.NextRoutePoint, 10);
                            foreach (var pos in positions)
                            {
                                longitude = pos.Longitude;
                                latitude = pos.Latitude;
                                var gpos = new GPoint(longitude, latitude);
                                gtrackpoints.Add(gpos);
                            }
                                                        
                        }
                    }
                }

                return gtrackpoints;
            }
        }
        #endregion
       
        #region Public Methods
                 
        public int IndexOf(Route route)
        {
            return this.routes.IndexOf(route);
        }
        
        public void Add(Object obj)
        {
            if (obj is Route)
            {
                this.AddRoute(obj as Route);
            }
        }

        public void AddRoute(Route route)
        {
            // A route that is already present is not added twice, but it still gets the
            // back-reference, the Modified flag and an update.
            if (IndexOf(route) < 0)
            {
                this.routes.Add(route);
            }
            route.RouteCollection = this;
            this.modified = true;
            this.DoUpdate();
        }

        public void Insert(int index, Route route)
        {
            // Unlike AddRoute, there is no duplicate check and no RouteCollection back-reference.
            // An index outside 0..Count throws.
            this.routes.Insert(index, route);
            this.modified = true;
            this.DoUpdate();
        }

        public void Remove(Route route)
        {
            this.routes.Remove(route);
            // When the removed route was not an alternative, the first remaining route gets
            // IsAlternative set to false.
            if (route.IsAlternative == false && this.routes.Count > 0)
            {
                this.routes.FirstOrDefault().IsAlternative = false;
            }
            this.modified = true;
            this.DoUpdate();
        }
        /// <summary>
        /// smaže vše v kolekci
        /// </summary>
        public void Clear()
        {
            // SelectedRouteIndex is left as it is; with no routes left, SelectedRoute returns
            // null.
            this.routes.Clear();
            this.modified = true;
            this.DoUpdate();
        }
       
        #endregion
    }    
}
