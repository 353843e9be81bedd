namespace Quamero.SkiaUI.Utils.S100
{
    using Drasavo.Data.Navigation;
    using Drasavo.IO.Spatial;
    using Quamero.Data.S100;
    using System;

    /// <summary>
    /// FeatureFinder
    /// </summary>
    public class FeatureFinder
    {
        /// <summary>
        /// The GBounds
        /// </summary>
        private GBounds gBounds;
        
        /// <summary>
        /// The reference point
        /// </summary>
        private readonly GeogPosition referencePoint;
                        
        /// <summary>
        /// The grid height_ metres
        /// </summary>
        private double gridHeight_Meters;
        
        /// <summary>
        /// The grid width_ metres
        /// </summary>
        private double gridWidth_Meters;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureFinder"/> class.
        /// </summary>
        /// <param name="referencePoint">The reference point.</param>
        /// <param name="gridHeight_Meters">The grid height_ metres.</param>
        /// <param name="gridWidth_Meters">The grid width_ metres.</param>
        public FeatureFinder(GeogPosition referencePoint, double gridHeight_Meters, double gridWidth_Meters)
        {
            this.gridHeight_Meters = gridHeight_Meters;
            this.gridWidth_Meters = gridWidth_Meters;
            this.referencePoint = referencePoint;

            // The search bounds are computed once from the reference point and grid size; later
            // changes to the grid fields do not update them.
            this.gBounds = referencePoint.GetBounds(gridHeight_Meters, gridWidth_Meters);
            this.FeaturesFound = new Data.View3D.Features3D();
        }

        /// <summary>
        /// Adds the sounding sample.
        /// </summary>
        /// <param name="point">The point.</param>
        public void AddSoundingSample(GM_Point3 point)
        {
            if (point != null)
            {
                // Samples outside the bounds are dropped silently, as are null points.
                if (this.GBounds.Contains(point.AsPoint))
                {
                    // Degrees are turned into metres at 60 nautical miles per degree and 1852 m
                    // per nautical mile, with longitude scaled by the cosine of the reference
                    // latitude. For example, 0.001° of latitude gives 0.001 × 60 × 1852 = 111.12
                    // m.
                    var x = ((point.X - referencePoint.Longitude) * 60 * GeogPosition.METERSinNAUTICALMILE * Math.Cos(referencePoint.LatAsRad));
                    var y = ((point.Y - referencePoint.Latitude) * 60 * GeogPosition.METERSinNAUTICALMILE);                    
                    var z = point.Z;
                    // X is negated and depth Z goes in the second component, with northing last,
                    // to match the axis order of the 3D view's points.
                    var pt = new GPoint3(x * -1, z, y);
                    this.FeaturesFound.SoundingSamples.Add(pt);
                }
            }
        }

        /// <summary>
        /// Gets the g bounds.
        /// </summary>
        /// <value>
        /// The g bounds.
        /// </value>
        public GBounds GBounds { get { return gBounds; } }

        public Quamero.Data.View3D.Features3D FeaturesFound { get; private set; }
    }
}
