using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Symmetric (AES / Rijndael, 256-bit key, CBC) encryption of the data files the program writes
    /// for itself, such as the routing graph: EncryptFile writes "name.ext" to
    /// "nameEncrypted.ext" beside it, and GetDecryptedData reads such a file back.
    /// </summary>
    public static partial class RijndaelSimple
    {
        // --- key material: derived once from a pass phrase and salt
        private const string csPassPhrase = "Drasavo.RoutingDB";
        private const string csSaltValue = "RoutingGraph";
        private const int ciPasswordIterations = 2;
        private const string csInitVector = "@1B2c3D4e5F6g7H8";
        private const int ciKeySize = 256;

        private static Aes CreateAlgorithm()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = ciKeySize;
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.ASCII.GetBytes(csPassPhrase), Encoding.ASCII.GetBytes(csSaltValue),
                ciPasswordIterations, HashAlgorithmName.SHA1, ciKeySize / 8);
            aes.IV = Encoding.ASCII.GetBytes(csInitVector);
            return aes;
        }

        // ---------------------------------------------------------------------------------------
        public static byte[] GetEncryptedData(byte[] plainData)
        {
            using (var aes = CreateAlgorithm())
            using (var encryptor = aes.CreateEncryptor())
            {
                return encryptor.TransformFinalBlock(plainData, 0, plainData.Length);
            }
        }

        public static byte[] GetDecryptedData(byte[] encryptedData)
        {
            using (var aes = CreateAlgorithm())
            using (var decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            }
        }

        public static byte[] GetDecryptedData(string encryptedFileName)
        {
            return GetDecryptedData(File.ReadAllBytes(encryptedFileName));
        }

        /// <summary>
        /// Writes the encrypted copy of the file beside it and returns its name, e.g. routing.dat
        /// gives routingEncrypted.dat. The plain file is left for the caller.
        /// </summary>
        public static string EncryptFile(string fileName)
        {
            string encryptedFileName = EncryptedFileName(fileName);
            File.WriteAllBytes(encryptedFileName, GetEncryptedData(File.ReadAllBytes(fileName)));
            return encryptedFileName;
        }

        private static string EncryptedFileName(string fileName)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            return Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + "Encrypted" + Path.GetExtension(fileName));
        }
    }
}
