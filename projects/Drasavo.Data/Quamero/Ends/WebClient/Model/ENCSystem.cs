/*
 * Data model for the ENC system record that GetENCSytem fetches by machine ID, with the machine,
 * vessel and permit fields.
 */
using System;
using static System.Net.WebRequestMethods;

namespace Quamero.Ends.WebClient.Model
{
    public class ENCSystem
    {
        public String MachineID { get; set; }
        public String IMONumber { get; set; }
        public String VesselName { get; set; }
        public String UserPermit { get; set; }
    }
}
