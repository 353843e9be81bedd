/*
 * Per-agent metadata record holding the agent ID, a contact ID and a consolidated-invoice flag,
 * serialisable to JSON.
 */
using System.Text.Json.Serialization;

namespace Quamero.CreditService.Datamodel
{
    public class AgentMeta : IAgentMeta
    {
        public AgentMeta() { } // for serialisation

        public AgentMeta(string agentID)
        {
            this.ID = agentID;
        }

        /// <summary>
        /// Key is the runtime class name, so subclasses report their own name; it is computed and
        /// left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string Key => this.GetType().Name;

        public string ID { get; set; }

        public string XeroContactID { get; set; }

        public bool IsConsolidatedInvoice { get; set; } = false;
    }
}
