using System;
using System.ComponentModel;
using System.IO;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// Joins a file that was split into numbered parts ("name.zip.1", "name.zip.2", ...) or a
    /// given list of files into one file.
    /// </summary>
    public class FileJoiner
    {
        public event ProgressChangedEventHandler OnProgress;

        /// <summary>
        /// Joins the parts that follow the given first part ("name.1") into "name" and returns its
        /// path. A first part without a numeric extension, or a missing part 1, throws.
        /// </summary>
        public string JoinFile(string firstPartFileName)
        {
            string extension = Path.GetExtension(firstPartFileName).TrimStart('.');
            int number;
            if (!int.TryParse(extension, out number) || number != 1)
            {
                throw new ArgumentException(string.Format("{0} is not the first part of a split file", firstPartFileName));
            }
            if (!File.Exists(firstPartFileName))
            {
                throw new FileNotFoundException("First part not found. ", firstPartFileName);
            }
            string joined = firstPartFileName.Substring(0, firstPartFileName.Length - extension.Length - 1);
            int count = 1;
            while (File.Exists(joined + "." + (count + 1)))
            {
                count++;
            }
            var parts = new string[count];
            for (int i = 0; i < count; i++)
            {
                parts[i] = joined + "." + (i + 1);
            }
            JoinFile(parts, joined, false);
            return joined;
        }

        /// <summary>
        /// Writes the files one after another into outFile (replacing it); with deleteParts the
        /// files are removed afterwards.
        /// </summary>
        public void JoinFile(string[] fileList, string outFile, bool deleteParts)
        {
            using (var output = File.Create(outFile))
            {
                for (int i = 0; i < fileList.Length; i++)
                {
                    using (var input = File.OpenRead(fileList[i]))
                    {
                        input.CopyTo(output);
                    }
                    OnProgress?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / fileList.Length,
                        string.Format("Joining {0}", Path.GetFileName(fileList[i]))));
                }
            }
            if (deleteParts)
            {
                foreach (var file in fileList)
                {
                    File.Delete(file);
                }
            }
        }
    }
}
