/*
 * Derives file paths and a usage band from the base class's base file name; derived files go in
 * the parent of its directory.
 */
using Quamero.Data.S100;
using System;

namespace Quamero.Data.S101
{
	public class S101CellInfo : S100CellInfo
	{
		public S101CellInfo(S100_DatasetDiscovery s100_DatasetDiscovery, string baseFileName) : base(s100_DatasetDiscovery, baseFileName)
		{
		}
		public string SencFileName
		{
			get
			{
				var baseFileInfo = new System.IO.FileInfo(BaseFileName);
				var directory = baseFileInfo.Directory.Parent;
				// Every ".000" in the name is replaced, so "AB.000" becomes "AB.Senc".
				var fileName = baseFileInfo.Name.Replace(".000", ".Senc");
				return System.IO.Path.Combine(directory.FullName, fileName);
			}
		}
		public string PortrayalCacheFileName
		{
			get
			{
				var baseFileInfo = new System.IO.FileInfo(BaseFileName);
				var directory = baseFileInfo.Directory.Parent;
				var fileName = baseFileInfo.Name.Replace(".000", ".pc");
				return System.IO.Path.Combine(directory.FullName, "PortrayalCache", fileName);
			}
		}
		public Drasavo.Data.ENC.UsageBand UsageBand
		{
			get
			{
				int number = 0;
				try
				{
					// Reads the eighth character of the name; a shorter name throws and is caught,
					// and a non-digit fails to parse, both leaving 0.
					int.TryParse(new System.IO.FileInfo(BaseFileName).Name.Substring(7, 1), out number);
				}
				catch { }

				// A zero band falls back to the discovery record's band, then to 1.
				if (number == 0) number = (int)S100_DatasetDiscovery.UsageBand;
				if (number == 0) number = 1;

				return (Drasavo.Data.ENC.UsageBand)number;
			}
		}
	}
}
