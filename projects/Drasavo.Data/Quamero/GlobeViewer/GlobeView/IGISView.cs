/*
 * Lets callers convert between geographic GPoint values, pixel positions and projected
 * coordinates, including an offset variant of the pixel conversion. It also exposes the pixel and
 * projected bounds, a pixel radius around a centre, the view scale, the rotation and scale
 * transforms, and the full Matrix3x2.
 */
using System.Numerics;

using Drasavo.IO.Spatial;

namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGISView
    {
        GPoint GetGeographicPoint(double x, double y);

        GPoint GetGeographicPoint(Vector2 pixelPoint);

        Vector2 GetPixelPoint(GPoint geographicPoint);

        Vector2 GetOffsetPixelPoint(GPoint geographicPoint);

        Vector2 GetProjectedPoint(Vector2 pixelPoint);

        Vector2 GetPixelPointFromProjected(GPoint projectedPoint);

        Vector2 GetPixelPointFromProjected(Vector2 projectedPoint);

        GBounds GetPixelBounds();

        GBounds GetProjectedBounds();

        double GetPixelRadius(GPoint centre, double radius);

        double ViewScale {
            get;
        }

        double RotationTransform {
            get;
        }

        double ScaleTransform {
            get;
        }

        Matrix3x2 Full {
            get;
        }
    }
}
