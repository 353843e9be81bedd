/*
 * Converts integer cell coordinates to longitude and latitude, with an optional third axis.
 */
using System;

namespace Quamero.Data.IHO.Model
{
    public interface ICoordinateConverter
    {
        (double longitude, double latitude) Convert(int cx, int cy);
        (double longitude, double latitude, double z) Convert(int cx, int cy, int cz);
    }
}
