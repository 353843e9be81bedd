/*
 * Converts between pixel positions on the view and geographic points by delegating every call to
 * the IGISView given at construction. Conversions to geographic coordinates put the point's x into
 * X and its y into Y as floats, and the list form returns one result per input in the same order.
 */
using System.Collections.Generic;
using System.Numerics;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.GFS
{
    public class ExtentenQuery : IExtentQuery
    {
        IGISView gisView;
        public ExtentenQuery(IGISView gisView)
        {
            this.gisView = gisView;
        }

        #region IExtentQuery Members

        public Vector2 GetLatLong(Vector2 pp)
        {
            GPoint gpt = GISView.GetGeographicPoint(pp);
            return new Vector2((float)gpt.x, (float)gpt.y);
        }

        public List<Vector2> GetLatLongList(List<Vector2> pp)
        {
            List<Vector2> p = new List<Vector2>();
            foreach (Vector2 vv in pp)
            {
                GPoint gpt = GISView.GetGeographicPoint(vv);
                p.Add(new Vector2((float)gpt.x, (float)gpt.y));
            }
            return p;
        }

        public Vector2 GetPixelPoint(Vector2 pp)
        {
            // The vector's X and Y go into the point's x and y as they are, with no swap.
            GPoint gp = new GPoint(pp.X, pp.Y);
            return GISView.GetPixelPoint(gp);
        }

        #endregion

        #region IExtentQuery Members

        public IGISView GISView
        {
            get { return gisView; }
        }
        #endregion
    }
}
