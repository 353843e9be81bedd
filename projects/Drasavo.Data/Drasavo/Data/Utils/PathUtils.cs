/*
 * Turns an absolute path into one relative to a root folder by letting the folder's URI compute
 * the relative reference, then unescaping it with backslash separators.
 */
namespace Drasavo.Data.Utils
{
    public class PathUtils
    {
        /// <summary>
        /// http://stackoverflow.com/questions/703281/getting-path-relative-to-the-current-working-directory
        /// </summary>
        public static string GetPathRelativeToRoot(string path, string rootDir)
        {
            var pathUri = new System.Uri(path);
            // Folders must end in a slash
            if (!rootDir.EndsWith("\\"))
            {
                rootDir += "\\";
            }
            System.Uri folderUri = new System.Uri(rootDir);
            // Example: path C:\data\charts\a.000 with root C:\data gives charts\a.000.
            return System.Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString().Replace('/', '\\'));
        }
    }
}
