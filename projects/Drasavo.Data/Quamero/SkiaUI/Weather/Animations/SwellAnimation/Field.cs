/*
 * Looks up swell vectors per pixel in the column table passed in by
 * SwellAnimationGrid.ProcessField, and picks random start points for particles. The grid shares
 * the columns list with this class. When Release raises ResetColumns, the grid's handler clears
 * that list, and from then on GetVector returns NULL_VECTOR.
 */
using System;
using System.Collections.Generic;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.SwellAnimation
{
    public class Field
    {
        public event ResetColumnsHandler ResetColumns;
        public delegate void ResetColumnsHandler(object sender, EventArgs e);

        List<List<List<double>>> Columns { get; set; }
        Config Config { get; set; }
        CanvasBounds CanvasBounds { get; set; }

        public Field(List<List<List<double>>> columns, Config config, CanvasBounds canvasBounds)
        {
            Columns = columns;
            Config = config;
            CanvasBounds = canvasBounds;
        }

        /// <summary>
        /// Rounds each coordinate to the nearest index, so x = 3.5 reads column 4. Outside the
        /// table it returns the Config's NULL_VECTOR array itself, not a copy.
        /// </summary>
        public double[] GetVector(double x, double y)
        {
            var xFloored = (int)Math.Round(x);
            var yFloored = (int)Math.Round(y);

            if (Columns.Count - 1 < xFloored || xFloored < 0)
            {
                return Config.NULL_VECTOR;
            }

            if (Columns[xFloored].Count - 1 < yFloored || yFloored < 0)
            {
                return Config.NULL_VECTOR;
            }

            return Columns[xFloored][yFloored].ToArray();
        }


        /// <summary>
        /// Tries up to 31 random pixels inside CanvasBounds until one has a non-NaN x component. If
        /// none has one, the last pick is kept anyway. The particle is changed in place and
        /// returned.
        /// </summary>
        public Particle Randomize(Particle particle)
        {
            int x;
            int y;
            var attempts = 0;

            do
            {
                x = (int)Math.Round(Math.Floor(new Random().NextDouble() * CanvasBounds.Width) + CanvasBounds.X);
                y = (int)Math.Round(Math.Floor(new Random().NextDouble() * CanvasBounds.Height) + CanvasBounds.Y);

                if (!double.IsNaN(GetVector(x, y)[0])) break;
            } while (attempts++ < 30);

            particle.X = x;
            particle.Y = y;
            return particle;
        }

        public void Release()
        {
            ResetColumns?.Invoke(this, EventArgs.Empty);
        }
    }
}
