/*
 * Looks up wind vectors per pixel in the column table passed to the constructor, and picks random
 * start points for particles. Release raises ResetColumns so the subscriber can clear the shared
 * table.
 */
using System;
using System.Collections.Generic;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.SkiaUI.Weather.Animations.Wind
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
        /// Rounds each coordinate to the nearest index. Outside the table, in x or in y, it returns
        /// the Config's NULL_VECTOR array itself rather than a copy.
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
        /// Tries up to 31 random pixels until one has a non-NaN entry at index 2, so every vector
        /// here needs at least three entries. If all the tries fail, the last pick is used anyway.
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

                if (!double.IsNaN(GetVector(x, y)[2])) break;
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
