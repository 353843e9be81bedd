using Drasavo.Data.General;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using System;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// IEC 61162-450 system function announcement: "$EISRP,EI0001,A,ECDIS*hh" sent with a tag
    /// block to the SRP group. A received SRP with an empty third field is a discovery request,
    /// which NmeaIPRouter answers with this message.
    /// </summary>
    public class SRPMessage
    {
        public string Build()
        {
            string body = string.Format("{0}SRP,{1},A,ECDIS", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, Constants.SrcID);
            return string.Format("${0}*{1:X2}\r\n", body, global::NMEA.NMEAParser.GetCheckSum(body));
        }

        /// <summary>
        /// Does nothing until the IP router has opened its SRP device.
        /// </summary>
        public void SendSRP()
        {
            try
            {
                NmeaIPRouter router = InstrumentPanel.TheInstrumentPanel?.NmeaIPRouter;
                if (router != null && router.SRP != null)
                {
                    router.SRP.SendMessage(new TagBlockHelper().Encode(Build(), true, "", ""));
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "SRPMessage.SendSRP");
            }
        }
    }
}
