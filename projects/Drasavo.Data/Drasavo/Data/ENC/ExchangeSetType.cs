/*
 * Distinguishes a base ENC exchange set from an update set.
 */
namespace Drasavo.Data.ENC
{
    public enum ExchangeSetType
    {
        Base, Update
    }
}
