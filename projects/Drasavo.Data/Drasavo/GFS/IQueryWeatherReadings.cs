/*
 * Returns the weather readings available at a given geographic position.
 */
using System.Collections.Generic;

using Drasavo.Data.Navigation;

namespace Drasavo.GFS
{
    public interface IQueryWeatherReadings
    {
        IEnumerable<IWeatherReading> GetWeatherReadings(GeogPosition atPosition);
    }
}
