/*
 * Callback contract that receives a feature's geometry with its symbolisation, split by kind: a
 * single point, a point set, a line or a polygon area.
 */
using Drasavo.Data.IHO;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public interface IENCLookupClient
    {
        void OutputPoint(Feature feature, ENCPoints points, Symbolisation symbolisation);
        void OutputPoints(Feature feature, ENCPoints points, Symbolisation symbolisation);
        void OutputLine(Feature feature, ENCLine line, Symbolisation symbolisation);
        void OutputArea(Feature feature, ENCPolygon polygon, Symbolisation symbolisation);
    }
}
