/*
 * Adds a nullable forecast hour and a string forecast time to ITrack.
 */
using Drasavo.Data;

namespace Quamero.GFS
{
    public interface IForecastTrack : ITrack
    {
        int? ForecastHour {get;set;}
        string ForecastTime {get;set;}
    }
}
