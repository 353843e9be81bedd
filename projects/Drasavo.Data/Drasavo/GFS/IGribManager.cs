/*
 * Declares a service over GRIB2 records: picking one by time, preparing wind and current data from
 * a record, and handing out a ReadingsInterpolator or concurrent dictionaries of measurements
 * keyed by GeogPosition.
 */
using System;
using System.Collections.Concurrent;
using Drasavo.Data.Navigation;
using Tortedex.GribCS.Grib2;

namespace Drasavo.GFS;

public interface IGribManager
{
    Grib2Record GetNearest(DateTime time);
    Grib2Record IntiliaseWindRecords(Grib2Record grib2Record);
    DateTime InitialiseCurrentsRecords(Grib2Record record);
    ReadingsInterpolator GetReadingsInterpolator(Grib2Record record);
    ConcurrentDictionary<GeogPosition, CurrentMeasurement> GetCurrentMeasurement(DateTime dateTime);
    ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord> GetWindMeasureMentDic(Grib2Record record);
}
