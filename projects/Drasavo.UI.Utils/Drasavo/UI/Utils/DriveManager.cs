/*
 * Formats Windows drives and sets volume labels through three routes: the format.com command line,
 * the shell32 SHFormatDrive call, and the WMI Win32_Volume Format method. FormatDrive is the entry
 * point and forwards to the command-line route. The other two routes are marked obsolete. Every
 * route checks the drive letter first; the command-line and WMI routes also pass the file system
 * through IsFileSystemValid. Every route reports failure as false rather than throwing. The
 * shell32 route sets the label afterwards through SetLabel, because SHFormatDrive takes no label.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Drasavo.UI.Utils
{
    public class DriveManager
    {
        #region Format Drive
        /// <summary>
        /// Sets a volume label by matching the drive whose name starts with the letter, for example
        /// "D:\" for 'D'. If no drive matches or the label cannot be set, the exception is caught
        /// and false is returned.
        /// </summary>
        public static bool SetLabel(char driveLetter, string label = "")
        {
            if (!Char.IsLetter(driveLetter))
                return false;

            if (label == null)
                label = "";

            try
            {
                DriveInfo driveInfo = DriveInfo.GetDrives().Where(d => d.Name.StartsWith(driveLetter.ToString())).FirstOrDefault();
                driveInfo.VolumeLabel = label;
                return true;
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        public static bool FormatDrive(char driveLetter, string label = "", string fileSystem = "NTFS", bool quickFormat = true, bool enableCompression = false, int? clusterSize = null)
        {
            return FormatDrive_CommandLine(driveLetter, label, fileSystem, quickFormat, enableCompression, clusterSize);
        }

        /// <summary>
        /// Runs format.com hidden and waits for it to exit. The result is true only when the
        /// process was started and exited without an exception; the exit code is not read.
        /// </summary>
        public static bool FormatDrive_CommandLine(char driveLetter, string label = "", string fileSystem = "NTFS", bool quickFormat = true, bool enableCompression = false, int? clusterSize = null)
        {
            if (!Char.IsLetter(driveLetter) || !IsFileSystemValid(fileSystem))
                return false;

            bool result = false;
            string driveRoot = driveLetter.ToString() + ":";

            try
            {
                DriveInfo dy = new DriveInfo(driveRoot);

                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();

                psi.FileName = "format.com";

                psi.WorkingDirectory = Environment.SystemDirectory;

                // For 'E', label "Data", FAT32, quick format and no cluster size, this builds:
                // /FS:FAT32 /Y /V:"Data" /Q E:. Double quotes are stripped from the label so the
                // /V value stays one quoted argument. /C is added only when the file system is
                // exactly "NTFS".
                psi.Arguments = "/FS:" + fileSystem +
                                " /Y" +
                                " /V:\"" + (label ?? "").Replace("\"", "") + "\"" +
                                (quickFormat ? " /Q" : "") +
                                ((fileSystem == "NTFS") & enableCompression ? " /C" : "") +
                                (clusterSize != null ? " /A:" + clusterSize.ToString() : "") + " " + driveRoot;

                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardInput = true;

                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(psi);
                // Sends one empty line to standard input to answer any prompt format.com shows.
                proc.StandardInput.WriteLine();

                // Draining standard output before WaitForExit keeps the child process from
                // blocking on a full output pipe.
                proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                result = true;
            }
            catch (System.Exception ex) { /* nothing to do */ }

            return result;
        }

        [Flags]
        private enum SHFormatOptions : uint
        {
            SHFMT_OPT_COMPLETE = 0x0000,
            SHFMT_OPT_FULL = 0x0001,
            SHFMT_OPT_SYSONLY = 0x0002
        }

        private enum SHFormatFlags : uint
        {
            SHFMT_ID_DEFAULT = 0xFFFF,
            SHFMT_ERROR = 0xFFFFFFFF,
            SHFMT_CANCEL = 0xFFFFFFFE,
            SHFMT_NOFORMAT = 0x0FFFFFFD
        }

        [DllImport("shell32.dll")]
        private static extern uint SHFormatDrive(IntPtr hwnd, uint drive, SHFormatFlags fmtID, SHFormatOptions options);

        /// <summary>
        /// Unsupported by Microsoft nowadays
        /// </summary>
        [Obsolete("Unsupported by Microsoft nowadays. Prefer the FormatDrive() or FormatDrive_CommandLine() methods")]
        public static bool FormatDrive_Shell32(char driveLetter, string label = "", bool quickFormat = true)
        {
            if (!Char.IsLetter(driveLetter))
                return false;

            bool result = false;
            string driveRoot = driveLetter.ToString() + ":";

            try
            {
                DriveInfo driveInfo = new DriveInfo(driveRoot);
                // Turns the drive name's first character into a zero-based index for
                // SHFormatDrive. For example, 'D' - 'A' gives 3.
                uint driveID = Convert.ToUInt32(System.Text.Encoding.ASCII.GetBytes(driveInfo.Name.ToCharArray())[0] - System.Text.Encoding.ASCII.GetBytes(new char[] { 'A' })[0]);
                SHFormatOptions Options = SHFormatOptions.SHFMT_OPT_COMPLETE;

                if (quickFormat)
                    Options = SHFormatOptions.SHFMT_OPT_FULL;

                uint rCode = SHFormatDrive(IntPtr.Zero, driveID, SHFormatFlags.SHFMT_ID_DEFAULT, Options);

                // Each of these special return codes becomes an exception, which the catch below
                // turns into a false result.
                if (rCode == (uint)SHFormatFlags.SHFMT_ERROR)
                    throw new Exception("An error occurred during the format. This does not indicate that the drive is unformattable.");

                else if (rCode == (uint)SHFormatFlags.SHFMT_CANCEL)
                    throw new OperationCanceledException("The format was canceled.");

                else if (rCode == (uint)SHFormatFlags.SHFMT_NOFORMAT)
                    throw new IOException("The drive cannot be formatted.");

                SetLabel(driveLetter, label);
                result = true;
            }
            catch (System.Exception ex) { /* nothing to do */ }

            return result;
        }

        /// <summary>
        /// Might bring issue when formatting RAM disks
        /// </summary>
        [Obsolete("Might have troubles formatting ram drives. Prefer the FormatDrive() or FormatDrive_CommandLine() methods")]
        public static bool FormatDrive_Win32Api(char driveLetter, string label = "", string fileSystem = "NTFS", bool quickFormat = true, bool enableCompression = false, int clusterSize = 8192)
        {
            if (!Char.IsLetter(driveLetter) || !IsFileSystemValid(fileSystem))
                return false;

            bool result = false;

            try
            {
                // Queries WMI for the volume mounted at the given letter, for example "E:". The
                // value is joined directly into the query string.
                var searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_Volume WHERE DriveLetter='" + driveLetter.ToString() + ":'");

                foreach (System.Management.ManagementObject vi in searcher.Get())
                {
                    // The arguments follow the parameter order of the Win32_Volume Format method:
                    // file system, quick format, cluster size, label, compression. The method's
                    // return value is not read, so result becomes true as soon as any matching
                    // volume is invoked.
                    vi.InvokeMethod("Format", new object[] { fileSystem, quickFormat, clusterSize, label, enableCompression });
                    result = true;
                }
            }
            catch (System.Exception ex) { result = false; }

            return result;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "ntfs" or "Fat32" is rejected and the
        /// format methods return false without doing anything.
        /// </summary>
        public static bool IsFileSystemValid(string fileSystem)
        {
            if (fileSystem == null)
                return false;

            if (fileSystem == "FAT" || fileSystem == "FAT32" || fileSystem == "EXFAT" || fileSystem == "NTFS" || fileSystem == "UDF")
                return true;

            return false;
        }
        #endregion
    }
}
