using System.IO;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Decrypting side of the files EncryptFile writes (005): the email update parts.
    /// </summary>
    public static partial class RijndaelSimple
    {
        /// <summary>
        /// Decrypts "nameEncrypted.ext" into "name.ext" beside it and returns that path, e.g.
        /// "update.zipEncrypted.1" gives "update.zip.1".
        /// </summary>
        public static string DecryptFile(string encryptedFileName)
        {
            const string marker = "Encrypted";
            string folder = Path.GetDirectoryName(Path.GetFullPath(encryptedFileName));
            string name = Path.GetFileNameWithoutExtension(encryptedFileName);
            if (name.EndsWith(marker))
            {
                name = name.Substring(0, name.Length - marker.Length);
            }
            string fileName = Path.Combine(folder, name + Path.GetExtension(encryptedFileName));
            File.WriteAllBytes(fileName, GetDecryptedData(encryptedFileName));
            return fileName;
        }
    }
}
