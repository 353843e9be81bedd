/*
 * An AIS tracked target with MMSI, class and kind flags. Its CPA and TCPA are read-only here,
 * unlike ITTM's settable ones.
 */
using System;
using System.Collections.Concurrent;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IAISTarget : ITrackedTarget
    {
        int MMSI { get; }
        String Class { get; }
        bool IsSleeping { get; set; }
        bool IsAidToNavigation { get; set; }

        bool IsVirtual { get; }
        bool IsMobile { get; }
        bool IsSynthetic { get; }

        bool IsAircraftSAR { get; set; }
        AircraftType AircraftType { get; set; }

        bool IsSart { get; }
        bool IsBaseStation { get; set; }
        bool IsOwnShip { get; set; }

        double CPA { get; }
        double TCPA { get; }
    }

}
