/*
 * Turns a dataset discovery record into file system paths under a working directory.
 * GetBaseFilePath finds where a dataset's file lives, and GetCopyPaths pairs a source path with
 * its target under the working directory's S100 folder. Both treat a "file:" text in the file name
 * as a placeholder that a base directory replaces. Otherwise they join that base directory, the
 * record's FilePath when it is set, and the file name.
 */
using System.IO;

namespace Quamero.Data.S100.Common
{
    public static class DataDiscoveryExtensions
    {
        public static string GetBaseFilePath(this S100_DatasetDiscovery ds, string workingDir)
        {
            string fullFilePath = $"";
            var defaultDir = $"";
            if (string.IsNullOrEmpty(defaultDir))
            {
                // CM93, UDC and UPDC identifiers return from here and skip the file-name rules
                // below; S57 and every other identifier only choose the base directory.
                switch (ds.ProductSpecification.ProductIdentifier)
                {
                    case S100Paths.S57Key:
                        defaultDir = $@"{Path.Combine(workingDir, $"AVCS", $"ENC_Root")}";
                        break;
                    case S100Paths.CM93Key:
                        return $@"{ds.FilePath}";
                    case S100Paths.UDCKey:
                        return $@"{Path.Combine(workingDir, S100Paths.UDCKey, ds.FileName)}";
                    case S100Paths.UPDKey:
                        return $@"{Path.Combine(ds.FilePath, ds.FileName)}";
                    default:
                        defaultDir = $@"{Path.Combine(workingDir, S100Paths.S100Key)}";
                        break;
                }
            }

            var fileName = ds.FileName;
            // Example: FileName "file:/a/b.000" with base directory "W/S100" gives
            // "W/S100/a/b.000". The UNDEFINED and AVCS product names use FilePath unchanged.
            if (fileName.Contains("file:"))
            { fullFilePath = $@"{fileName.Replace("file:", defaultDir)}"; }
            else if (ds.ProductName == "UNDEFINED" || ds.ProductName == "AVCS")
            { fullFilePath = $@"{ds.FilePath}"; }
            else if (string.IsNullOrWhiteSpace(ds.FilePath))
            { fullFilePath = $@"{Path.Combine(defaultDir, fileName)}"; }
            else
            { fullFilePath = $@"{Path.Combine(defaultDir, ds.FilePath, fileName)}"; }

            return fullFilePath;
        }

        public static (string, string) GetCopyPaths(this S100_DatasetDiscovery ds, string workingDir, string sourceDir, string targetDir)
        {
            // Unlike GetBaseFilePath, the target base here is the S100 folder for every product,
            // and there is no product-name branch.
            var defaultDir = $@"{Path.Combine(workingDir, S100Paths.S100Key)}";
            var fileName = ds.FileName;
            string sourcePath, targetPath = "";

            if (fileName.Contains("file:"))
            {
                targetPath = $@"{fileName.Replace("file:", defaultDir)}";
                sourcePath = $@"{fileName.Replace("file:", sourceDir)}";
            }
            else if (string.IsNullOrEmpty(ds.FilePath))
            {
                targetPath = $@"{Path.Combine(defaultDir, fileName)}";
                sourcePath = $@"{Path.Combine(sourceDir, fileName)}";
            }
            else
            {
                targetPath = $@"{Path.Combine(defaultDir, ds.FilePath, fileName)}";
                sourcePath = $@"{Path.Combine(sourceDir, ds.FilePath, fileName)}";
            }

            // The tuple puts the source path first and the target path second.
            return (sourcePath, targetPath);
        }
    }
}
