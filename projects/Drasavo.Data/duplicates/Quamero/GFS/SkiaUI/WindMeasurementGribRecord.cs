/*
 * A wind particle that drifts across the canvas according to the wind where it is. GetReadings
 * samples the U and V components through the two delegates, stores them on the base measurement
 * and keeps the direction derived from them. Each Move advances Start by one Transform step until
 * Age reaches MaxAge. At that point Age and Direction are reset instead of moving. A Direction of
 * -1 means no reading has been taken yet.
 */
using System;
using Drasavo.Data.Navigation;
using Drasavo.GFS;
using Quamero.SkiaUI.Utils.Adorners;
using SkiaSharp;

namespace Quamero.GFS.SkiaUI
{
    public class WindMeasurementGribRecord : WindMeasurement
    {
        /// <summary>
        /// Static and mutable, so changing it changes the lifetime of every particle at once.
        /// </summary>
        public static int MaxAge = 10;

        public int Direction { get; private set; }

        public int Age { get; private set; }

        public double ScaleFactor { get; set; } = 0.5f;

        public OnGetReading GetVWind { get; set; }

        public OnGetReading GetUWind { get; set; }

        public SKPoint Start { get; set; }

        public SKPoint End => Transform(Start);

        public int X { get; private set; }

        public int Y { get; private set; }

        public GeogPosition Postion { get; private set; }

        public WindMeasurementGribRecord(
            int x,
            int y,
            GeogPosition geog,
            int age)
        {
            X = x;
            Y = y;
            Direction = -1;
            Age = age;
            ScaleFactor = 0.5;
            Postion = geog;
        }

        public void Move()
        {
            // A particle that has reached MaxAge does not move on this call; it is reset to age 0
            // with no direction.
            if (Age >= MaxAge)
            {
                Age = 0;
                Direction = -1;
                return;
            }
            Start = Transform(Start);
            Age++;
        }

        /// <summary>
        /// Only advances the age; the position and readings are left unchanged.
        /// </summary>
        public void Restart()
        {
            Age++;
        }

        public void GetReadings(int x, int y)
        {
            // Read wind vectors
            var uWind = (double)GetUWind(x, y);
            var vWind = (double)GetVWind(x, y);

            // If either component is NaN (no data here) the previous wind and direction are kept.
            if (double.IsNaN(uWind)) return;
            if (double.IsNaN(vWind)) return;
            base.UWind = uWind;
            base.VWind = vWind;
            Direction = (int)WindDirection;
        }
        /// <summary>
        /// Offsets the point by wind speed times ScaleFactor along Direction, measured in degrees
        /// clockwise from screen-up. Y is negated because screen Y grows downward. For example,
        /// speed 10 at scale 0.5 with Direction 90 gives an offset of (5, 0), and with Direction 0
        /// it gives (0, -5).
        /// </summary>
        private SKPoint Transform(SKPoint point)
        {
            var adjustedSpeed = WindSpeed * ScaleFactor; 
            var radians = Direction * (Math.PI / 180);
            var offsetX = (Math.Sin(radians) * adjustedSpeed);
            var offsetY = (Math.Cos(radians) * adjustedSpeed) * -1.0;

            return new SKPoint(
                (float)(point.X + offsetX),
                (float)(point.Y + offsetY));
        }
    }
}
