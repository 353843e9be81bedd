/*
 * Report record tied to a machine, carrying XML and HTML content and two timestamps on top of
 * DataItem's ID and status.
 */
using Drasavo.Data.General;
using System;

namespace Drasavo.OEM.DataModel
{
    public interface ISystemReport
	{
		string XML { get; set; }
		DateTime Time_Stamp { get; set; }
		DateTime Log_Time { get; set; }
		string ObjectType { get; set; }
		string MachineId { get; set; }
		string HTML { get; set; }
	}
	
	public class SystemReport : DataItem, ISystemReport
	{
		/// <summary>
		/// Strings start empty and times start at DateTime.MinValue, so none of these fields is
		/// null in an unfilled report.
		/// </summary>
		public SystemReport()
		{
		    MachineId = string.Empty;
		    ObjectType = string.Empty;
		    XML = string.Empty;
		    Time_Stamp = DateTime.MinValue;
		    Log_Time = DateTime.MinValue;
		    HTML = string.Empty;
		}

	    public string MachineId { get; set; }
		public string ObjectType { get; set; }
		public string XML { get; set; }
		public DateTime Time_Stamp { get; set; }
		public DateTime Log_Time   { get; set; }
		public string HTML { get; set; }
	}
}
