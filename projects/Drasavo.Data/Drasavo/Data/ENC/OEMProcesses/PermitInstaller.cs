/*
 * Checks for and loads an S-63 permit file named PERMIT.TXT, then runs hardware-ID and expiry
 * checks over the loaded permits and reduces the per-permit results to one status code. Permits
 * come from an IENCPermitFinder. Loading works only when that finder is an ENCPermitFile, which
 * the string constructor creates, so the order of calls is: construct from a path, call
 * LoadPermitFile, then Validate or ValidateExpiryData. A missing folder, a missing file or a badly
 * named file all map to SSE11.
 */
using System;
using System.IO;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public class PermitInstaller
    {
        /// <summary>
        /// LoadPermitFile compares an explicit file name against this in upper case, so
        /// "permit.txt" also matches.
        /// </summary>
        public const string cPermitFile = "PERMIT.TXT";

        private IENCPermitFinder permits;

        /// <summary>
        /// The argument is only checked for null; the finder starts as an empty ENCPermitFile that
        /// LoadPermitFile fills.
        /// </summary>
        public PermitInstaller(string permitFile)
        {
            if (permitFile == null) throw new ArgumentNullException("permitFile");
            permits = new ENCPermitFile();
        }

        /// <summary>
        /// A finder passed in here cannot be loaded later, because LoadPermitFile throws unless the
        /// finder is an ENCPermitFile.
        /// </summary>
        public PermitInstaller(IENCPermitFinder permits)
        {
            if (permits == null) throw new ArgumentNullException("permits");
            this.permits = permits;
        }

        /// <summary>
        /// Checks only that the folder and the file exist; it does not read or parse the permit.
        /// </summary>
        public S63ErrorCode PermitExists(string directory)
        {
            // Can't find specified permit
            if (!Directory.Exists(directory))
            {
                return S63ErrorCode.SSE11;
            }

            // Can't find specified permit
            if (!File.Exists(Path.Combine(directory, cPermitFile)))
            {
                return S63ErrorCode.SSE11;
            }

            return S63ErrorCode.NoError;
        }

        /// <summary>
        /// Load the permit file
        /// filename may be either the full path, or the folder
        /// if not specifying the permit file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="permitNonStandard">default is false, will not load a non-standard named permit file</param>
        /// <returns></returns>
        public S63ErrorCode LoadPermitFile(string path, bool permitNonStandard = false)
        {
            // The file test comes first, so a path naming an existing file is never treated as a
            // folder.
            bool isFile = File.Exists(path);
            bool isDirectory = Directory.Exists(path);
            string filePath = "";

            if (isFile)
            {
                // For example, "D:\\x\\permit.txt" passes, while "D:\\x\\cells.txt" returns SSE11
                // unless permitNonStandard is true.
                if (Path.GetFileName(path).ToUpper() != cPermitFile && permitNonStandard == false)
                {
                    return S63ErrorCode.SSE11;
                }
                filePath = path;
            }
            else if (isDirectory)
            {
                filePath = Path.Combine(path, cPermitFile);
                if (!File.Exists(filePath))
                {
                    // Can't find specified permit
                    return S63ErrorCode.SSE11;
                }

            }
            else
            {
                return S63ErrorCode.SSE11;
            }

            // The cast gives null for any other finder type, and that raises the exception below.
            ENCPermitFile finder = permits as ENCPermitFile;
            if (finder == null)
                throw new InvalidOperationException("Permit installer must be created with empty constructor");

            return finder.Load(filePath);
        }
    
        /// <summary>
        /// Only permits whose LoadStatus is NoError are checked. The result is the Validity of the
        /// last failing permit in enumeration order, or NoError when all pass or none loaded.
        /// </summary>
        public S63ErrorCode Validate(S63Value HW_ID)
        {
            S63ErrorCode status = S63ErrorCode.NoError;

            foreach (ENCPermit permit in this.permits.ENC)
            {
                if (permit.LoadStatus == S63ErrorCode.NoError)
                {
                    permit.Validate(HW_ID);

                    if (permit.Validity != S63ErrorCode.NoError)
                    {
                        status = permit.Validity;
                    }
                }
            }
            return status;
        }

        public S63ErrorCode ValidateExpiryData(DateTime referenceDate)
        {
            S63ErrorCode permitStatus = S63ErrorCode.NoError;

            foreach (ENCPermit permit in this.permits.ENC)
            {
                if (permit.LoadStatus == S63ErrorCode.NoError)
                {
                    permit.ValidateExpiry(referenceDate);

                    // Once SSE15 is recorded it is kept, and other failures overwrite each other.
                    // Results SSE20, SSE15, SSE20 end as SSE15.
                    if (permit.ExpiryStatus != S63ErrorCode.NoError && permitStatus != S63ErrorCode.SSE15)
                    {
                        permitStatus = permit.ExpiryStatus;
                    }
                }
            }
            return permitStatus;
        }

        

        

    }
}
