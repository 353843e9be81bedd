/*
 * Keeps a table of map scales and a current position in it, exposed 1-based through CurrentLevel
 * and 0-based through the indexer. ZoomIn and ZoomOut step one entry down or up and return false
 * at an end. FitScale jumps to the entry nearest an arbitrary scale. Each instance copies its
 * scales and starts at the middle entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;

namespace Quamero.GlobeViewer.GlobeView
{
    public class ZoomLevels
    {
        #region Constructors & Initializers
        public static ZoomLevels Defaults() {
            // The constructor copies defaultScales with ToArray, so instances never share the
            // array.
            return new ZoomLevels( ZoomLevels.defaultScales );
        }

        public ZoomLevels(IEnumerable<double> scales) {
            this.scales = scales.ToArray();
            // Starts at index Count / 2: the twelve defaults give index 6, scale 500000, reported
            // as level 7. The -1 values mark realScale and closestToReal as unset.
            this.currentLevel = scales.Count() / 2;
            this.realScale = -1;
            this.closestToReal = -1;
        }
        #endregion Constructors & Initializers

        #region Properties & indexers
        public int Count {
            get {
                return this.scales.Length;
            }
        }

        public int CurrentLevel {
            get {
            
                if( this.NotSnapped ) {
                    return this.closestToReal+1;
            
                } else {
                    return currentLevel+1;
                }
            }
            set {
                // A value above Count is ignored silently, while 0 or less throws
                // ArgumentOutOfRangeException; with twelve scales, 13 leaves the level unchanged.
                // A valid value also resets closestToReal to -1.
                if (value <= this.scales.Length)
                {
                    int scale = value - 1;
                    if (scale >= this.scales.Length || scale < 0)
                    {
                        throw new ArgumentOutOfRangeException("CurrentLevel", "Expected range: [1, " + this.scales.Length + "]");
                    }
                    this.currentLevel = scale;
                    this.closestToReal = -1;
                }
            }
        }

        public double CurrentScale {
            get {
                if( this.NotSnapped ) {
                    return realScale;
            
                } else {
                    return scales[currentLevel];
                }
            }
        }

        /// <summary>
        /// MinScale and MaxScale read the first and last entries, so they are the smallest and
        /// largest only when the scales are ascending, as the defaults are.
        /// </summary>
        public double MinScale {
            get {
                return scales[0];
            }
        }

        public double MaxScale {
            get {
                return scales[scales.Length-1];
            }
        }


        /// <summary>
        /// With the defaults, FitScale(100000) gets 5 from Closest (90000 is 10000 away, 125000 is
        /// 25000), so CurrentScale becomes 90000. The CurrentLevel setter then resets
        /// closestToReal, leaving the level snapped to that entry.
        /// </summary>
        public void FitScale(double scale) {
            this.realScale = scale;
            this.closestToReal = this.Closest(scale);
            this.CurrentLevel = this.closestToReal;

         
        }

        /// <summary>
        /// 0-based, unlike CurrentLevel; an index outside 0 to Count-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public double this[int i] {
            get {
                return scales[i];
            }
        }

        public IEnumerable<double> Scales {
            get {
                return scales;
            }
        }
        #endregion Properties & indexers

        #region Methods
        /// <summary>
        /// Linear search for the smallest absolute difference, returned 1-based so it can be passed
        /// straight to CurrentLevel. The strict comparison makes ties keep the lower index: 3500 is
        /// 1500 from both 2000 and 5000 and yields 1. An empty table throws on scales[0].
        /// </summary>
        public int Closest(double scale) {

            int index = 0;
            double minDiff = Math.Abs(scale - scales[0]);

            for (int i = 1; i < scales.Length; i++) {
                double diff = Math.Abs(scale - scales[i]);

                if (diff < minDiff) {
                    index = i;
                    minDiff = diff;
                }
            }

            return index + 1;
        }

        /// <summary>
        /// Zooms in and returns a boolean indicating whether the scale was not already
        /// at its maximum setting.
        /// </summary>
        public bool ZoomIn() {

            bool success = true;

            int level = 0;
            // Subtract one from current level.
            if( NotSnapped ) {
                level = this.closestToReal;
                // Now snap to the next smallest scale.
                if( this.closestToReal < this.scales.Length ) {


                    // Make sure the next smallest scale is SMALLER than the current scale.
                    // (It could be equal recall).
                    if( this.realScale < this.scales[this.closestToReal] ) {
                        --level;
                    }
                } else {
                    --level;
                }
            } else {
                // Steps one index down; at index 0 the level stays and false is returned, so
                // zooming in from 2000 changes nothing.
                level = this.currentLevel - 1;
                if( level < 0 ) {
                    level = 0;
                    success = false;
                }
            }
            
            CurrentLevel = level+1;

            return success;
        }

        /// <summary>
        /// Zooms out and returns a boolean indicating whether the scale was not already
        /// at its minimum setting.
        /// </summary>
        public bool ZoomOut() {

            bool success = true;

            int level = 0;
            if( NotSnapped ) {
                level = this.closestToReal;
                // Only snap down if the actual scale is bigger than the chosen one.
                if( this.closestToReal < this.scales.Length && this.realScale > this.scales[this.closestToReal] ) {
                    ++level;
                
                }
            } else {
                // Steps one index up, clamped to the last entry with false returned; from 500000
                // at index 6 this moves to 1000000.
                level = this.currentLevel + 1;
                if( level >= this.scales.Length ) {
                    level = this.scales.Length -1;
                    success = false;
                }
            }

            if( level < this.scales.Length ) {
                CurrentLevel = level+1;
            }

            return success; 
        }
        #endregion Methods

        #region Statics
        private bool NotSnapped {
            get {
                return closestToReal >= 0;
            }
        }

        /// <summary>
        /// Ascending, as MinScale, MaxScale and the zoom directions assume.
        /// </summary>
        private static double[] defaultScales = new double[] {
            2000, 5000, 25000,
            50000, 90000, 125000, 500000,
            1000000, 2500000, 6000000,
            15000000, 40000000
        };
        #endregion Statics

        double[] scales;
        int currentLevel;

        /// <summary>
        /// Holds -1 until FitScale stores the requested scale here.
        /// </summary>
        double realScale;
        int closestToReal;
    }
}
