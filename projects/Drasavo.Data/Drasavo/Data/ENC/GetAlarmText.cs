/*
 * Callback producing alarm text for a cell feature, given point pairs and a safety contour.
 */
using System.Collections.Generic;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.Query;

namespace Drasavo.Data.ENC
{
    public delegate string GetAlarmText(IS57ENC cell, Feature f, IEnumerable<PointPair> points, double safetyContour);
}
