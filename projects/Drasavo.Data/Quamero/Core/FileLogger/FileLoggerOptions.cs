/*
 * Holds the file logger's settings. The setters store raw values, and the getters apply defaults
 * and limits on every read.
 */
using Microsoft.Extensions.Logging;
using Quamero.Core.AWS.S3;
using System.IO;

namespace Quamero.Core.FileLogger
{
    public class FileLoggerOptions
    {
        private string folder;
        private string fileName;
        private int maxFileSizeInMB;
        private int retainPolicyFileCount;
        private S3Bucket bucket;
        /// <summary>
        /// The default is a DateTime format pattern built from dashes and an underscore rather than
        /// colons or slashes.
        /// </summary>
        private string fileNameFormat = "yyyy-MM-dd_HH-mm-ss";

        public LogLevel LogLevel { get; set; } = LogLevel.Information;
        public string Folder
        {
            get
            {
                // Null, empty or whitespace falls back to the directory of the assembly that
                // defines the runtime type of these options.
                return string.IsNullOrWhiteSpace(folder) ? Path.GetDirectoryName(GetType().Assembly.Location) : folder;
            }
            set { folder = value; }
        }
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Keeps only the bare name, so a value such as logs/app.txt is stored as app.
                fileName = Path.GetFileNameWithoutExtension(value);
            }
        }
        public string FileNameFormat
        {
            get
            {
                return fileNameFormat;
            }
            set
            {
                fileNameFormat = value;
            }
        }
        public int MaxFileSizeInMB
        {
            get
            {
                // Zero or negative means the default of 10. Any positive value is returned as set.
                return maxFileSizeInMB <= 0 ? 10 : maxFileSizeInMB;
            }
            set
            {
                maxFileSizeInMB = value;
            }
        }
        public int RetainPolicyFileCount
        {
            get
            {
                // Floored at 5, so a value of 3 reads back as 5 while 8 reads back as 8.
                return retainPolicyFileCount < 5 ? 5 : retainPolicyFileCount;
            }
            set
            {
                retainPolicyFileCount = value;
            }
        }
        public S3Bucket Bucket
        {
            get
            {
                return bucket;
            }
            set
            {
                bucket = value;
            }
        }

    }
}
