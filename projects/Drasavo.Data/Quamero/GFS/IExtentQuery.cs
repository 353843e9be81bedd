using System.Collections.Generic;
using System.Numerics;

namespace Quamero.GFS
{
    public interface IExtentQuery
    {
        /** Converts x,y coordinates into a Longitude and Latiutde
         * argumenets: Vector2 the x/y cordinates to be converted into Longitude / Latitude
         * returns: Vector2 the converted coordinate
         * exceptions: thorws an exception if the x/y coordinates are off the surface of the grid.
         * */
        public Vector2 GetLatLong(Vector2 vector);

        /** Converts an x,y Longitude / Latitude into GFS x,y pixel
         * argumenets: Vector2 vector the x/y coordinates in Longitude / Latitude
         * returns:    Vector2 the converted coordinate
         * exceptions: thorws an exception if the x/y coordinates are off the surface of the grid.
         * */
        public Vector2 GetPixelPoint(Vector2 vector);

        /// <summary>
        /// Converts each pixel point the same way as GetLatLong, in order.
        /// </summary>
        public List<System.Numerics.Vector2> GetLatLongList(List<System.Numerics.Vector2> vector2s);

    }

}
