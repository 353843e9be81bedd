// Stand-in for the COM programs behind the PRIRORIO.Lights, PRIRORIO.ADRS2 and PRIRORIO.ADRS6 interop
// (the programs cannot be had): every application object reports its COM class as not registered,
// the error the interop gives on a machine without the program.
using System.Runtime.InteropServices;

namespace PRIRORIO
{
    internal static class NotRegistered
    {
        // REGDB_E_CLASSNOTREG
        private const int ciClassNotRegistered = unchecked((int)0x80040154);

        internal static COMException Error(string program)
        {
            return new COMException(string.Format("{0} is not installed: its COM class is not registered", program), ciClassNotRegistered);
        }
    }
}
