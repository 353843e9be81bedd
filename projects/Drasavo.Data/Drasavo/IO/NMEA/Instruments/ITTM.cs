/*
 * One target report with number, range, bearing, speed, course, CPA, TCPA, name, status and
 * acquisition type. Units are held as separate strings, and every value is settable.
 */
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface ITTM
    {
        int TargetNumber { get; set; }
        double TargetDistance { get; set; }

        double BearingFromOwnShip { get; set; }
        String BearingUnits { get; set; }

        double TargetSpeed { get; set; }

        double TargetCourse { get; set; }
        String CourseUnits { get; set; }

        double CPA { get; set; }

        double TCPA { get; set; }

        String TargetName { get; set; }
        String TargetStatus { get; set; }

        String AcquisitionType { get; set; }

        String DistanceUnits { get; set; }

        UnitType UnitType { get; set; }
    }
}
