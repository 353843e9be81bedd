/*
 * Extends WindMeasurement into an aging marker that moves along the wind on a drawing surface.
 * GetReadings pulls U and V for a grid cell through the OnGetReading delegates, which must be set
 * before it is called. Move advances Start through Transform until Age reaches MaxAge, then resets
 * instead of moving.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GFS.SkiaUI;
using System;

namespace Drasavo.GFS
{
    public class WindMeasurementGribRecord : WindMeasurement
    {
        public WindMeasurementGribRecord(int x, int y, GeogPosition geog, int age)
        {
            this.X = x;
            this.Y = y;
            this.Direction = -1;
            this.Age = age;
            this.ScaleFactor = 0.5d;
            Postion = geog;
        
        }

        /// <summary>
        /// Static, so changing it affects every instance.
        /// </summary>
        public static int MaxAge = 10;

        public void Move()
        {
            // Reaching MaxAge resets the age and direction without moving the point.
            if (this.Age >= MaxAge)
            {
                this.Age = 0;
                this.Direction = -1;
                return;
            }
            this.Start = this.Transform(this.Start);
            this.Age += 1;
        }

        public void Restart()
        {
            this.Age += 1;
        }

        public void GetReadings(int x, int y)
        {
            this.UWind = this.GetUWind(x, y);
            this.VWind = this.GetVWind(x, y);
            // If either component is NaN, Direction keeps its previous value.
            if (Double.IsNaN(this.UWind))
            {
                return;
            }
            if (Double.IsNaN(this.VWind))
            {
                return;
            }
            // Truncated to whole degrees.
            this.Direction = (int)WindDirection;
        }

        public int Direction { get; private set; }
        public int Age { get; private set; }
        public double ScaleFactor { get; set; }
        public OnGetReading GetVWind { get; set; }
        public OnGetReading GetUWind { get; set; }
        public GPoint Start { get; set; }
        public GPoint End
        {
            get
            {
                return Transform(this.Start);
            }
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public GeogPosition Postion { get; private set; }


        /// <summary>
        /// Moves the point by WindSpeed × ScaleFactor along Direction, with 0 degrees pointing
        /// toward smaller y. For example, Direction 90, speed 10 and scale 0.5 shift x by +5.
        /// </summary>
        private GPoint Transform(GPoint point)
        {
            double length = this.WindSpeed * ScaleFactor;
            double direction = this.Direction * 0.017453292519943295d;
            double xCon = Math.Sin(direction) * length;
            double yCon = Math.Cos(direction) * length * -1;
            return new GPoint((point.x + xCon), (point.y + yCon));
        }
    }
}
