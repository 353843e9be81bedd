/*
 * Holds a single constant naming a DLL file.
 */
namespace Quamero.Data.CM93
{
    internal class Platform
    {
        public const string CMGName = "CMGBaseEx.dll";
    }
}
