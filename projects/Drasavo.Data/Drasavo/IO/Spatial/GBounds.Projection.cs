using Drasavo.Data.Navigation;

namespace Drasavo.IO.Spatial
{
    // --- The part of GBounds that needs IProjection (Drasavo.Data.Navigation).
    public partial struct GBounds
    {
        /// <summary>
        /// The box holding the projected corners.
        /// </summary>
        public GBounds Project(IProjection projection)
        {
            GBounds b = Empty;
            b.Extend(projection.Project(left, top));
            b.Extend(projection.Project(right, top));
            b.Extend(projection.Project(right, bottom));
            b.Extend(projection.Project(left, bottom));
            return b;
        }
    }
}
