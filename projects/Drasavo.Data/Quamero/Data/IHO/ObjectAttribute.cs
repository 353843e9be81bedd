using System;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The RREC softcoded value for an object or an attribute.
    /// </summary>
    public enum ObjectAttribute : int
    {
        /// <summary>
        /// Object (not SVAL).
        /// </summary>
        Object = 1,

        /// <summary>
        /// Attribute (SVAL used).
        /// </summary>
        Attribute = 2
    }
}
