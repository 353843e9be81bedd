/*
 * Seven corridor widths from XXSmall to XXLarge; the client sends them by name.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    public enum UnderlayWidth
    {
        XXSmall,
        XSmall,
        Small,
        Medium,
        Large,
        XLarge,
        XXLarge
    }
}
