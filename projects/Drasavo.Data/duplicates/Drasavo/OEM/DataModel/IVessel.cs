/*
 * Declares the read-write contract for one vessel: identity numbers, contact details, navigation
 * readings, ETA, three separate update timestamps, and lists of ENC systems, system reports and
 * planned routes.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.OEM.DataModel
{
  public interface IVessel
  {
    string CallSign { get; set; }
    double COG { get; set; }
    string CustomerID { get; set; }
    string Destination { get; set; }
    double Draught { get; set; }
    string Email { get; set; }
    List<ENCSystem> ENCSystems { get; set; }
    /// <summary>
    /// ETA is a non-nullable DateTime, so an unset value reads as DateTime.MinValue rather than
    /// null.
    /// </summary>
    DateTime ETA { get; set; }
    double HDG { get; set; }
    string IMONumber { get; set; }
    DateTime LastPositionUpdateReceived { get; set; }
    DateTime LastUpdate { get; set; }
    DateTime LastENCUpdate { get; set; }
    double Latitude { get; set; }
    double Longitude { get; set; }
    List<SystemReport> LatestSystemReports { get; set; }
    string MMSI { get; set; }
    string PhoneNumber { get; set; }
    double SOG { get; set; }
    List<PlannedRoute> PlannedRoute { get; set; }
    string VesselID { get; set; }
    string VesselName { get; set; }
  }
}
