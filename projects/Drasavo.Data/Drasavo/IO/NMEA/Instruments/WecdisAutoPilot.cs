/*
 * After the base autopilot tick, sends one sentence describing the current interception target to
 * the device. The target is checked as AIS, then ARPA, then waypoint; any other type or no target
 * sends nothing. BuildInterceptionMessage writes the EC talker with STC, the target type,
 * position, range and bearing, the type-specific detail, then the checksum and CRLF.
 */
using System;
using System.Linq;
using System.Text;

using Drasavo.Data.Navigation;
using Drasavo.Data.General;

namespace Drasavo.IO.NMEA.Instruments
{
    using NMEA = global::NMEA;

    public class WecdisAutoPilot : AutoPilot
    {
        # region Constants

        private const string AISType = "AIS";
        private const string ARPAType = "ARP";
        private const string WaypointType = "WAY";

        # endregion Constacts

        # region Constructor

        public WecdisAutoPilot()
        {

        }


        # endregion Constructor

        # region Public Methods

        public override void TimerCallBack(object state)
        {
            base.TimerCallBack(state);

            // Null-conditional access means a missing panel or interception manager simply yields
            // no target.
            ITrackedTarget intercpt = InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.ToIntercept;

            try
            {
                AISTarget ais = intercpt as AISTarget;
                if (ais != null)
                {
                    string message = BuildInterceptionMessage(AISType, ais, ais.MMSI.ToString());
                    this.Device.SendMessage(message);
                }
                else
                {
                    ARPATarget arpa = intercpt as ARPATarget;
                    if (arpa != null)
                    {
                        string message = BuildInterceptionMessage(ARPAType, arpa, arpa.ID);
                        this.Device.SendMessage(message);
                    }
                    else
                    {
                        WaypointTarget wpt = intercpt as WaypointTarget;
                        if (wpt != null)
                        {
                            // The waypoint is refreshed first so its fix, range and bearing are
                            // current when read.
                            wpt.Refresh();
                            string message = BuildInterceptionMessage(WaypointType, wpt, wpt.ID); 
                            this.Device.SendMessage(message);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // A failure while building or sending is reported, and that tick sends nothing
                // further.
                new ExceptionHandler(ex);
            }
        }

        # endregion Public Method

        # region Private Methods

        private string BuildInterceptionMessage(string type, ITrackedTarget target, string detail)
        {
            StringBuilder message = new StringBuilder(200);
            message.Append($"{NMEA.TalkerIdentifiers.EC}STC,{type}");

            // Without a fix the four position fields are left out entirely, so detail follows type
            // directly; with a fix but no position they go out as four empty fields to keep the
            // field count.
            if (target.Fix != null)
            {
                if (target.Fix.GeogPosition != null)
                {
                    message.Append($",{target.Fix.GeogPosition.Latitude:f7},{target.Fix.GeogPosition.Longitude:f7}");
                    message.Append($",{target.Range:f1},{target.Bearing:f1}");
                }
                else
                { 
                    message.Append(",,,,");
                }
            }

            message.Append("," + detail);

            string sentence = message.ToString();
            // Under the NMEA format the checksum covers the text between '$' and '*', so it is
            // taken before those characters are added; it is written as two uppercase hex digits.
            byte chksum = NMEA.NMEAParser.GetCheckSum(sentence);

            return $"${sentence}*{chksum:X2}" + "\r\n";
        }

        # endregion Private Methods

    }
}
