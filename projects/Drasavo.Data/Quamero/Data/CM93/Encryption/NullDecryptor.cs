/*
 * A pass-through IDecryptor: it returns the same stream object, neither copied nor rewound.
 */
using System.IO;

namespace Quamero.Data.CM93.Encryption
{
    public class NullDecryptor : IDecryptor
    {
        public Stream Decrypt(Stream input)
        {
            return input;
        }
    }
}
