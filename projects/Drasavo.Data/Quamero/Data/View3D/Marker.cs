/*
 * Data holder pairing a GPoint with a name and MarkerType; the parameterless constructor leaves
 * all three at defaults for setting through the properties.
 */
using System;
using Drasavo.IO.Spatial;

namespace Quamero.Data.View3D
{
    public class Marker : IMarker
    {
        public Marker()
        {

        }

        public Marker(GPoint gPoint, string name, MarkerType type)
        {
            GPoint = gPoint;
            Name = name;
            Type = type;
        }

        public GPoint GPoint { get; set; }
        public string Name { get; set; }
        public MarkerType Type { get; set; }
    }
}
