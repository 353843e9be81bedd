/*
 * Simple coordinate holders. Position's latitude/longitude pairs make up the points of a
 * PressureContour.
 */
namespace Quamero.Data.DataModel
{
    public class Point
    {
        private double Latitude;
        private double Longitude;

    }

    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Position
    {

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
