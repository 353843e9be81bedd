/*
 * Extends S100CellInfo with a SENC file path and a usage band derived from the base file name and
 * the cell name.
 */
using Drasavo.Data.ENC;
using Quamero.Data.S100;
using System;
using System.IO;
using Drasavo.Data.General;

namespace Quamero.Data.S101
{
    public class S57CellInfo : S100CellInfo
    {		
        #region INIT
        public S57CellInfo(S100_DatasetDiscovery s100_DatasetDiscovery) : base(s100_DatasetDiscovery, "")
        {
        }
        #endregion
        #region PROPERTIES
        public string SencFileName
        {
            get
            {
                // For a base file dir/sub/X.000, this returns dir/X.Senc: ".000" in the name
                // becomes ".Senc", and the file goes one directory up.
                FileInfo x = new FileInfo(BaseFileName);
                DirectoryInfo sencDirectory = x.Directory.Parent;
                string sencFileName = x.Name.Replace(".000", ".Senc");
                return Path.Combine(sencDirectory.FullName, sencFileName);
            }
        }

		public UsageBand UsageBand
		{
			get
			{
				// The third character of CellName is parsed; a digit such as 5 gives band 5, and 0
				// or a non-digit gives band 1.
				string bandText = S100_DatasetDiscovery.CellName.Substring(2, 1);
				int band = 0;
				int.TryParse(bandText, out band);
				if (band == 0)
				{
					band = 1;
				}
				return (UsageBand)band;
			}
		}
		#endregion
    }
}
