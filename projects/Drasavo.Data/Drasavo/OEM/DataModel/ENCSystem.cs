/*
 * Record for one installed ENC system, linking machine, permit and licence details to an agent, a
 * customer and a vessel.
 */
using Drasavo.Quamero;
using System;

namespace Drasavo.OEM.DataModel
{
    public class ENCSystem
    {
        public int ID { get; set; }

        public string AgentID { get; set; }
        public string CustomerID { get; set; }

        public string HWID { get; set; }
        public string UserPermit { get; set; }
        public string MachineID { get; set; }

        public string IMONumber { get; set; }
        public string VesselName { get; set; }

        public string Licence { get; set; }
        public string LinkedTo { get; set; }
        public string UpdateResponseEmail { get; set; }

        public int ActiveStatus { get; set; }

        public DateTime LastUpdate { get; set; }
        public int UpdateResponseCounter { get; set; }

        /// <summary>
        /// Computed on every read by decoding Licence against MachineID with QuameroLicenceInfo.
        /// Nothing is cached, so changing either property changes the result, and each read repeats
        /// the decode.
        /// </summary>
        public DateTime LicenseExpiry
        {
            get
            {
                return new QuameroLicenceInfo().Decode(MachineID, Licence).Expiry;
            }
        }

        /// <summary>
        /// Null means no contract date is recorded.
        /// </summary>
        public DateTime? ContractExpiry { get; set; }
        public DateTime? ContractStart { get; set; }
        public DateTime? ContractRenewal { get; set; }

        public string QuameroVersion { get; set; }
        public string VesselID { get; set; }
    }
}
