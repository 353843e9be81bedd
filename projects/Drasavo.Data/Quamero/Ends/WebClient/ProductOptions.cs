namespace Quamero.Ends.WebClient
{
    /// <summary>
    /// Product ids of the inland ENC services that EndsManager cleans up when they are not on board.
    /// They follow the ids of ProductTypeEnum.
    /// </summary>
    public enum ProductOptions : long
    {
        InlandNoUpdate = 100,
        InlandWithUpdate = 101
    }
}
