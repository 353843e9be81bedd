/*
 * Declares navigation calls: setting the origin from a world, projected or screen point, plus
 * single-step zoom, panning in four directions, and rotation either way.
 */
using System.Numerics;

using Drasavo.IO.Spatial;

namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGlobeNavigation
    {
        void SetWorldOrigin(GPoint worldPoint);

        void SetProjectedOrigin(GPoint projectedPoint);

        void SetScreenOrigin(Vector2 screenPoint);

        void ZoomIn();

        void ZoomOut();

        void PanUp();

        void PanDown();

        void PanLeft();

        void PanRight();

        void RotateClockwise();

        void RotateAnticlockwise();
    }
}
