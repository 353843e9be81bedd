/*
 * String keys for the AIO notice kinds, an unknown kind and a boundary, kept as constants so
 * callers share one spelling.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOResource
    {
        public const string NOINFORMATION = "A_NOINFO";
        public const string TEMPORARY = "A_TEMPORARY";
        public const string PRELIM = "A_PRELIM";
        public const string ENCPRELIM = "A_ENCPRELIM";
        public const string UNKNOWN = "A_UNKNOWN";
        public const string BOUNDARY = "A_BOUNDARY-1";
    }
}
