using System;
using System.Collections.Generic;
using System.IO;

using Drasavo.Data.General;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// The cell permits of a PERMIT.TXT: header lines start with ':' (":DATE", ":VERSION",
    /// ":ENC", ":ECS"), the permit lines follow ":ENC". Permits are found by cell name.
    /// </summary>
    public class ENCPermitFile : IENCPermitFinder
    {
        #region Class Fields
        readonly Dictionary<string, ENCPermit> permits = new Dictionary<string, ENCPermit>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Class Properties
        public ICollection<ENCPermit> ENC => permits.Values;
        #endregion

        #region Class Methods
        /// <summary>
        /// NoError when the file was read (badly formed permit lines keep their SSE12 load status),
        /// SSE11 when it is missing, SSE12 when it holds no ":ENC" section.
        /// </summary>
        public S63ErrorCode Load(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return S63ErrorCode.SSE11;
            }
            try
            {
                bool inEncSection = false;
                bool foundSection = false;
                foreach (var rawLine in File.ReadAllLines(filePath))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (line.StartsWith(":"))
                    {
                        inEncSection = line.StartsWith(":ENC", StringComparison.OrdinalIgnoreCase);
                        foundSection |= inEncSection;
                        continue;
                    }
                    if (inEncSection)
                    {
                        var permit = new ENCPermit(line);
                        if (permit.Cell != null)
                        {
                            permits[permit.Cell] = permit;
                        }
                    }
                }
                return foundSection ? S63ErrorCode.NoError : S63ErrorCode.SSE12;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                return S63ErrorCode.SSE12;
            }
        }

        public ENCPermit FindPermit(string cellName)
        {
            ENCPermit permit;
            permits.TryGetValue(cellName ?? string.Empty, out permit);
            return permit;
        }
        #endregion
    }
}
