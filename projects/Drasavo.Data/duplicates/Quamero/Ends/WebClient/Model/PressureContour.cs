/*
 * Pressure contours from the weather service: each has a contour Value and the latitude and
 * longitude Positions that trace it.
 */
namespace Quamero.Ends.WebClient.Model
{
    public class PressureContour
    {
        public double Value { get; set; }
        public Position[] Positions { get; set; }
    }

    public class Point
    {
        double Latitude;
        double Longitude;
    }
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
