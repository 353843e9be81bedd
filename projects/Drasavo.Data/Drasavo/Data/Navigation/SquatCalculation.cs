/*
 * Declares a squat calculator that combines company UKC policy and vessel dimensions with
 * displacement, default speed and density and returns maximum and forward squat for a route point,
 * plus tide and set contracts.
 */
using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using Drasavo.Data.Utils;
using Drasavo.Data.ENC;
using Drasavo.Data.S57;

namespace Drasavo.Data.Navigation
{
    public interface ISquatCalculation : ICompanyUKCPolicy, IVesseInfo
    {
        double VolumeDisplacement { get; set; }
        double DefaultSpeed { get; set; }
        double Density { get; set; }
        (double maxSquat, double forwardPerpendicularSquat) CalcSquat(RoutePoint routePoint);
    }


    #region Safety Schedule
    public interface ITide : ISet
    {
        TidePhase Phase { get; set; }
        System.DateTime Time { get; set; }
    }

    public interface ISet
    {
        double Direction { get; set; }
        double Rate { get; set; }
    }
    #endregion
}
