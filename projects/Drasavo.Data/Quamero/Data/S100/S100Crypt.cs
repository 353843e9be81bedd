using System.IO;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Decryption of a protected S-100 dataset with the key of its permit. The permit's key is
    /// itself encrypted for the licensed system's hardware identity, which this system does not
    /// hold, so nothing is decrypted: Decrypt gives null. (S101Cache reaches it only after
    /// S100DataPermit.ValidateUPN, which refuses.)
    /// </summary>
    public class S100Crypt
    {
        private readonly string encryptedKey;

        public S100Crypt(string encryptedKey)
        {
            this.encryptedKey = encryptedKey;
        }

        public object Decrypt(Stream stream)
        {
            return null;
        }
    }
}
