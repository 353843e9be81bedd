/*
 * Turns two projected points back into geographic positions through the supplied projection and
 * returns GeogPosition.RLRawDistToKM between them, converted from kilometres to metres.
 */
namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// UTILITY CLASS
    /// Description:
    /// Calculates the distance in metres between two points for a given projection.
    /// </summary>
    public class Distance : IDistance
    {
        #region Construcrtors

        public Distance(IProjection projection)
        {
            this.projection = projection;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Both overloads deproject first, so the inputs must be in the projection's units; the
        /// result is multiplied by 1000.
        /// </summary>
        public virtual double Calculate(Drasavo.IO.Spatial.GPoint from, Drasavo.IO.Spatial.GPoint to)
        {
            var gp1 = new GeogPosition(projection.Deproject(from));
            var gp2 = new GeogPosition(projection.Deproject(to));
            return 1000.0 * (gp1.RLRawDistToKM(gp2));
        }

        public virtual double Calculate(double xFrom, double yFrom, double xTo, double yTo)
        {
            var gp1 = new GeogPosition(projection.Deproject(xFrom, yFrom));
            var gp2 = new GeogPosition(projection.Deproject(xTo, yTo));
            return 1000.0 * (gp1.RLRawDistToKM(gp2));
        }

        #endregion

        #region Public properties
        public IProjection Projection
        {
            get { return projection; }
        }
        #endregion

        #region Private variables
        private IProjection projection;
        #endregion

    }
}
