/*
 * Data models for vessel tracking and status monitoring. Monitoring keeps the latest
 * MonitoringMessage for each system name in a concurrent dictionary and lists the messages newest
 * first; it also exposes a DailyCollectionState stage value. Vessel holds a vessel's identity,
 * position, ENC systems, reports, routes and orders, and can project itself into an AisVessel.
 * VesselENCSystemView flattens vessel and ENC system fields into a single row.
 */
using Drasavo.Data.ENC.OEMProcesses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.OEM.DataModel
{
    public class Monitoring
    {
        /// <summary>
        /// Overwrites any earlier message from the same system, so only the latest message per
        /// system is kept. A null SystemName makes the dictionary throw.
        /// </summary>
        public void AddUpdate(MonitoringMessage msg)
        {
            Panel[msg.SystemName] = msg;
        }

        public MonitoringMessage Get(string systemName)
        {
            // An unknown system name gives null rather than an exception.
            if (Panel.ContainsKey(systemName))
            {
                return (Panel[systemName]);
            }

            return null;
        }
        public List<MonitoringMessage> Messages
        {
            get
            {
                // Sorts a new list by DateTimeSent, newest first. For example, messages sent at
                // t=1 and t=2 come out as t=2, then t=1.
                return Panel.Values.OrderByDescending(m => m.DateTimeSent).ToList();
            }
        }

        /// <summary>
        /// ConcurrentDictionary lets AddUpdate, Get and Messages be called from several threads
        /// without a separate lock.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, MonitoringMessage> Panel = new System.Collections.Concurrent.ConcurrentDictionary<string, MonitoringMessage>();

        public DailyCollectionState DailyCollectionState
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A status message from one system; which of its timestamps gets set depends on the
    /// constructor used.
    /// </summary>
    public class MonitoringMessage
    {
        public string SystemName;
        public string Message;
        public DateTime DateTimeSent;
        /// <summary>
        /// This field has no setter, so only the parameterless constructor ever sets it.
        /// </summary>
        private DateTime dateTimeReceived;

        public DateTime DateTimeReceived
        {
            get
            {
                return dateTimeReceived;
            }
        }

        /// <summary>
        /// Stamps DateTimeSent with the current UTC time; DateTimeReceived stays at
        /// DateTime.MinValue.
        /// </summary>
        public MonitoringMessage(string systemName, string strMsg)
        {
            SystemName = systemName;
            Message = strMsg;
            DateTimeSent = DateTime.UtcNow;
        }

        /// <summary>
        /// Stamps only the receive time; SystemName, Message and DateTimeSent are left for direct
        /// field assignment.
        /// </summary>
        public MonitoringMessage()
        {
            dateTimeReceived = DateTime.UtcNow;
        }
    }

    public enum DailyCollectionState
    {
        Intialising,
        Running,
        WaitForDailyCollection,
        DailyCollectionComplete,
        EMailManagerRefreshed,
        Unknown,
    }

    public interface IVessel
    {
        string VesselID { get; set; }
        string IMONumber { get; set; }
        string CustomerID { get; set; }
        string VesselName { get; set; }
        string PhoneNumber { get; set; }
        string Email { get; set; }
        string MMSI { get; set; }
        string CallSign { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
        double COG { get; set; }
        double SOG { get; set; }
        double HDG { get; set; }
        double Draught { get; set; }
        string Destination { get; set; }
        DateTime ETA { get; set; }
        DateTime LastPositionUpdateReceived { get; set; }
        DateTime LastENCUpdate { get; set; }
        DateTime LastUpdate { get; set; }
        List<ENCSystem> ENCSystems { get; set; }
        List<SystemReport> LatestSystemReports { get; set; }
        List<PlannedRoute> PlannedRoute { get; set; }
        List<Order> Orders { get; set; }
        AisVessel ConvertToAisVessel();
    }
    public class Vessel : IVessel
    {
        public Vessel()
        {

        }
        /// <summary>
        /// Each new Vessel gets its own GUID string as VesselID, and assigning VesselID replaces
        /// it.
        /// </summary>
        private string guid = Guid.NewGuid().ToString();
        public string VesselID
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }
        public string IMONumber { get; set; }
        public string CustomerID { get; set; }
        public string VesselName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string MMSI { get; set; }
        public string CallSign { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double COG { get; set; }
        public double SOG { get; set; }
        public double HDG { get; set; }
        public double Draught { get; set; }
        public string Destination { get; set; }
        public DateTime ETA { get; set; }
        public DateTime LastPositionUpdateReceived { get; set; }
        public DateTime LastENCUpdate { get; set; }
        public DateTime LastUpdate { get; set; }
        /// <summary>
        /// The list properties start null; nothing in this class creates them.
        /// </summary>
        public List<ENCSystem> ENCSystems { get; set; }
        public List<SystemReport> LatestSystemReports { get; set; }
        public List<PlannedRoute> PlannedRoute { get; set; }
        public List<Order> Orders { get; set; }
        /// <summary>
        /// Copies identity, position, motion, destination and ETA. PhoneNumber, Email, CustomerID
        /// and the lists are not carried over. AIS-only fields such as NavStat, MsgType, A to D and
        /// Received keep their defaults.
        /// </summary>
        public AisVessel ConvertToAisVessel()
        {
            return new AisVessel
            {
                CallSign = CallSign,
                COG = COG,
                Destination = Destination,
                Draught = (float)Draught,
                ETA = ETA,
                HDG = HDG,
                ImoNumber = IMONumber,
                Latitude = Latitude,
                Longitude = Longitude,
                MMSI = MMSI,
                SOG = SOG,
                VesselName = VesselName
            };
        }
    }
    /// <summary>
    /// Flat view that combines vessel position and contact data with ENC system identifiers such as
    /// AgentID, MachineID and UserPermit.
    /// </summary>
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
		
        double Latitude { get; set; }
		
        double Longitude { get; set; }
		
        double COG { get; set; }
		
        double SOG { get; set; }
		
        double HDG { get; set; }

		DateTime LastPositionUpdateReceived { get; set; }
		
        DateTime LastENCUpdate { get; set; }
		
        DateTime ContractExpiry { get; set; }

	    string MMSI { get; set; }
    }

    public class VesselENCSystemView : IVesselENCSystemView
	{
		public string VesselID { get; set; }
		
        public string CustomerID { get; set; }

        public string AgentID { get; set; }

        public string MachineID { get; set; }
        
        public string IMONumber { get; set; }
        
        public string VesselName { get; set; }
        
        public string PhoneNumber { get; set; }
        
        public string Email { get; set; }

        public string UserPermit { get; set; }
        
        public double Latitude { get; set; }
        
        public double Longitude { get; set; }
		
        public double COG { get; set; }
        
        public double SOG { get; set; }
        
        public double HDG { get; set; }
		
        public DateTime LastPositionUpdateReceived { get; set; }
		
        public DateTime LastENCUpdate { get; set; }
		
        public DateTime ContractExpiry { get; set; }

	    public string MMSI { get; set; }

		/// <summary>
		/// One-line summary of name, email, agent and customer; string concatenation turns null
		/// fields into empty text.
		/// </summary>
		public override string ToString()
		{
			return "Vessel: " + VesselName + ", eMail: " + Email + ", AgentId: " + AgentID + ", CustomerId: " + CustomerID;
		}
	}
}
