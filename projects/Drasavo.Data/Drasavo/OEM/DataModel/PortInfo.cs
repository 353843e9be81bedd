/*
 * Port description whose identity for equality and hashing is its Name alone.
 */
using System;

namespace Drasavo.OEM.DataModel
{
    public class PortInfo
    {
        public int PortSize { get; set; }

        public int Id { get; set; }

        public String Cargoes { get; set; }

        public String DryDock { get; set; }

        public string Description { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Two ports are equal when their names match, whatever their Id or position. A null Name
        /// throws here and in GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            PortInfo other = obj as PortInfo;

            if (other == null)
            {
                return false;
            }
            else
            {
                return Name.Equals(other.Name);
            }
        }

        public override int GetHashCode()
        {
            // Hashes the same field that Equals compares, so ports behave consistently as
            // dictionary keys and in sets.
            return Name.GetHashCode();
        }
    }
}
