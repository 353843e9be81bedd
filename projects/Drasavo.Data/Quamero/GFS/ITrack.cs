/*
 * Describes a track point: position, category, basin, winds, pressure, movement and time. The
 * numeric members are nullable, so absent values stay null.
 */
using Drasavo.Data;

namespace Quamero.GFS
{
    public interface ITrack
    {
        double? Lat { get; set; }
        double? Lon { get; set; }
        string CategoryCode {get;set;}
        string Basin { get; set; }
        string Subbasin { get; set; }
        double? WindGusts { get; set; }
        double? MaxSustainedWind { get; set; }
        double? MinMslp { get; set; }
        double? MovementDirection { get; set; }
        double? MovementSpeed { get; set; }
        WindExtentRadii WindExtentRadii { get; set; }
        string Time { get; set; }
    }
}
