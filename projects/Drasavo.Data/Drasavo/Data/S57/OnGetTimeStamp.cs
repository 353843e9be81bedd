/*
 * Callback signature that returns a DateTime and takes no arguments.
 */
using System;

namespace Drasavo.Data.S57
{
    public delegate DateTime GetTimeStamp();
}
