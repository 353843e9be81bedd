/*
 * Defines a piracy incident record and its plain implementation, which is the type
 * PiracyAttackCollection stores and serialises to XML.
 */
using System;
using System.Xml.Serialization;
using Drasavo.IO.SHP;

namespace Drasavo.OEM.DataModel
{
    public interface IPiracyattack
	{
		string AttackNumber { get; set; }
		DateTime AttackDate { get; set; }
		string VesselName { get; set; }
		string VesselType { get; set; }
		double Latitude { get; set; }
		double Longitude { get; set; }
		string LocationDetail { get; set; }
		string AttackType { get; set; }
		string Narrations { get; set; }
		DateTime LastUpdate { get; set; }
	}
    
    /// <summary>
    /// PiracyAttackCollection.Add(object) accepts only this class; other implementations of the
    /// interface are ignored there.
    /// </summary>
    public class PiracyAttack : Drasavo.OEM.DataModel.IPiracyattack
	{
		public string AttackNumber { get; set; }
		public DateTime AttackDate { get; set; }
		public string VesselName { get; set; }
		public string VesselType { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string LocationDetail { get; set; }
		public string AttackType { get; set; }
		public string Narrations { get; set; }
		public DateTime LastUpdate { get; set; }
	}
}
