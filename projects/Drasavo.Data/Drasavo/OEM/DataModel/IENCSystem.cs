/*
 * Contract for an ENC system record with identifiers, permit and owner details, plus a Serialise
 * method that returns it as a string.
 */
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;

namespace Drasavo.OEM.DataModel
{
    public interface IENCSystem
	{
		string HWid { get; set; }
		string MachineID { get; set; }
		string Name { get; set; }
		string CRMID { get; set; }
	    string Serialise();
        string UserPermit { get; set; }
        string AgentID { get; set; }
        string CustomerID { get; set; }
    }
}
