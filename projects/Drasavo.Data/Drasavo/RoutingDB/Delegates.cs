/*
 * Callback signatures: two take no arguments and return sets of position lists, and one accepts
 * any object.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public delegate HashSet<List<GeogPosition>> DeleteRoutingDB();

    public delegate HashSet<List<GeogPosition>> UpdateRoutingDB();

    public delegate void AddAnnotationObject(Object obj);

}
