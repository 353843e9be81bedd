/*
 * A tracked target with an acquisition flag; AcquisitionType here is a String, not the enum of
 * that name.
 */
using System;
using Drasavo.Data.Query;


namespace Drasavo.IO.NMEA.Instruments
{
    public interface IARPATarget : ITrackedTarget
    {
        bool IsAcquisition { get; set; }
        String AcquisitionType { get; set; }
    }
}
