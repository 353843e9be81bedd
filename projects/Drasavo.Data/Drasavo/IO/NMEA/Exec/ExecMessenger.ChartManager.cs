/*
 * Declares chart callbacks: finding ENC cells within bounds, centring on a point and reading an
 * ideal usage figure. A pair of them hands over and consumes one shared nested result map type.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;
using Quamero.Data.IHO.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.Exec
{
    public delegate List<IS57ENC> FindByBounds(GBounds bounds);

    public delegate void AutoCentreAction(GPoint pt);

    public delegate int GetIdealUsage();

    public delegate ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> OnGetResults();
    public delegate bool OnProcessResults(ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> result);
}
