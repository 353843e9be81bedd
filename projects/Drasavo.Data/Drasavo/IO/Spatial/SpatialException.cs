/*
 * Declares an Exception subclass whose two constructors pass a message, and optionally an inner
 * exception, to the base class.
 */
using System;
namespace Drasavo.IO.Spatial
{
    public class SpatialException : Exception
    {
        public SpatialException(string message)
            : base(message)
        {
        }
        public SpatialException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
