/*
 * Adds tracking state to ITarget: settable flags and data, read-only range and bearing with their
 * preformatted strings, and a GeogPosition named DR.
 */
using Drasavo.Data.Navigation;
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface ITrackedTarget : ITarget
    {
        bool IsLost { get; set; }
        bool IsAis { get; set; }
        Object Data { get; set; }
        bool IsSelected { get; set; }
        bool IsDangerous { get; set; }
        bool IsInterceptTarget { get; set; }
        double Range { get; }
        double Bearing { get; }
        String BearingType { get; }
        String BearingFormatted { get; }
        String RangeFormated { get; }
        String CPAFormated { get; }
        String SpeedFormated { get; }
        GeogPosition DR { get; }
    }
}
