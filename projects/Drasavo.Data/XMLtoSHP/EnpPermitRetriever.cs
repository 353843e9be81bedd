/*
 * Defines JSON shapes for a permit response and a static call that fetches the machine list for a
 * licence and returns the permits of the machine whose id equals MachineInfo.MachineGUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.ENC.OEMProcesses;
using Newtonsoft.Json;
using System.Net.Http;

namespace XMLtoSHP
{
    public class EnpMachineList
    {
        public List<EnpMachine> Machines { get; set; }
    }
    public class EnpMachine
    {
        public string MachineId { get; set; }
        public List<EnpPermit> Permits { get; set; }
    }


    public class EnpPermit
    {
        public string PublicationId { get; set; }
        public string EditionName { get; set; }
        public string ExpiryDate { get; set; }
        public string Permit { get; set; }
    }

    public class EnpPermitReader
    {
        /// <summary>
        /// Blocks on the request through Result. licenceId is resolved relative to the base
        /// address, so it becomes the last path segment. Returns null when no machine matches, when
        /// the matched machine has no permit list, or when any exception occurs, including a null
        /// Machines list.
        /// </summary>
        public static List<EnpPermit> RetrieveEnpPermits(string licenceId)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var authorization = "YOUR_API_TOKEN";
                httpClient.BaseAddress = new Uri("https://admiralty.azure-api.net/trn/permits/ENP/");
                httpClient.DefaultRequestHeaders.Add("Token", authorization);
                httpClient.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", "YOUR_SUBSCRIPTION_KEY");

                var machines = JsonConvert.DeserializeObject<EnpMachineList>(httpClient.GetStringAsync(licenceId).Result).Machines;
                var machine = machines.Where(x => x.MachineId == MachineInfo.MachineGUID).FirstOrDefault();

                if (machine != null)
                {
                    return machine.Permits;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
