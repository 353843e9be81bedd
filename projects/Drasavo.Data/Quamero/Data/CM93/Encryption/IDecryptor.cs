using System.IO;

namespace Quamero.Data.CM93.Encryption
{
    /// <summary>
    /// Turns a protected stream into a clear one (IDEA, cell or area licence, or none).
    /// </summary>
    public interface IDecryptor
    {
        Stream Decrypt(Stream input);
    }
}
