/*
 * A serializable exception type that carries only a message string to its base.
 */
using System;

namespace Drasavo.Data.S57
{
    [Serializable]
    public class S57DataException : Exception
    {
        public S57DataException(string message) : base(message)
        {
            
        }
    }
}
