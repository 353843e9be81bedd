// Stand-in for Patagames.Pdf.Net.PdfCommon (Pdfium.Net SDK, not served here). The licence key is kept as
// given; the stand-in checks no key.
namespace Patagames.Pdf.Net
{
    public static class PdfCommon
    {
        public static string LicenseKey { get; private set; }

        public static bool IsInitialize { get; private set; }

        public static void Initialize(string licenseKey = null)
        {
            LicenseKey = licenseKey;
            IsInitialize = true;
        }
    }
}
