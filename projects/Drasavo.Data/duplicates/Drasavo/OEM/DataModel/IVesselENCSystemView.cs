/*
 * Declares read-write vessel identity and contact properties alongside agent, machine, user permit
 * and contract expiry fields, all strings except three DateTime timestamps.
 */
using System;

namespace Drasavo.OEM.DataModel
{
  public interface IVesselENCSystemView
  {
    string VesselID { get; set; }
    string CustomerID { get; set; }
    string AgentID { get; set; }
    string MachineID { get; set; }
    string IMONumber { get; set; }
    string VesselName { get; set; }
    string PhoneNumber { get; set; }
    string Email { get; set; }
    string UserPermit { get; set; }
    DateTime LastPositionUpdateReceived { get; set; }
    DateTime LastENCUpdate { get; set; }
    DateTime ContractExpiry { get; set; }
    string MMSI { get; set; }
  }
}
