/*
 * Base record with an ID and an update time, starting inactive and unmodified.
 */
using System;

namespace Drasavo.OEM.DataModel
{
	public class DataItem
	{
		public DataItem()
		{
			ActiveStatus = 0;
			IsModified = false;
		}

		public string ID { get; set; }
		public DateTime LastUpdate { get; set; }
		public int ActiveStatus { get; set; }
		public bool IsModified { get; set; }
	}
}
