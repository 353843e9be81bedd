/*
 * Turns a route into NMEA waypoint (WPL) and route (RTE) sentences, then sends each one to a
 * multicast device and to the instrument panel's router. The constructor opens the duplex device
 * only when the instrument panel exists. SendRoute closes the device when it finishes, so one
 * instance sends one route. All WPL sentences go out before the RTE sentences that list them.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Drasavo.IO.NMEA.Exec
{
	public class RouteTransferRTE
	{
		protected NmeaUDPMultiCastClientDevice Device;

		private string csTalkerID = "EI";

		public RouteTransferRTE()
		{
			if (InstrumentPanel.TheInstrumentPanel != null)
			{
				Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9220, 1000, false);
				Device.IsDuplex = true;
				Device.InitialiseConnection();

				Device.OnDataRecieved += Device_OnDataRecieved;
			}
		}

		public string SendRoute(Drasavo.Data.Navigation.Route route)
		{
			StringBuilder sb = new StringBuilder();

			// The message count is the number of points divided by five, rounded up. For example,
			// 12 points gives 12/5 = 2 with remainder 2, so 3 messages.
			int iTotalMsgs = route.Count / 5;
			if (route.Count % 5 == 0)
			{
				iTotalMsgs = route.Count / 5;
			}
			else
			{
				iTotalMsgs = (route.Count / 5) + 1;
			}
			int iCurrentMsg = 1;

			StringBuilder sbRoute = new StringBuilder();
			List<string> oPoints = new List<string>();
			List<string> lstNMEAData = new List<string>();
			for (int i = 0; i < route.Count; i++)
			{
				// Every fifth point starts a new RTE sentence. Before that, the previous sentence
				// is stored and the message number is incremented.
				if ((i % 5) == 0)
				{
					if (sbRoute.Length > 0)
					{
						oPoints.Add(sbRoute.ToString());
						iCurrentMsg++;
					}
					sbRoute = new StringBuilder();
					sbRoute.Append(string.Format("${0}RTE,{1},{2},c,{3}", csTalkerID, iTotalMsgs, iCurrentMsg, route.Description));
				}

				RoutePoint oPoint = route[i];
				string sNo = string.Format("WPT {0}", oPoint.Number);

				sbRoute.Append(string.Format(",{0}", sNo));

				// The whole degrees come from the absolute value, and the fraction times 60 gives
				// minutes. For example, 51.5 gives "5130.00000". The hemisphere letter comes from
				// IsNorth or IsEast, not from the sign.
				int iLat = (int)(float)Math.Abs(oPoint.Latitude);

				string sLat = string.Format("{0:00}{1:00.00000}", iLat, (Math.Abs(oPoint.Latitude) - iLat) * 60);
				int iLon = (int)(float)Math.Abs(oPoint.Longitude);
				// Longitude degrees are padded to three digits, where latitude uses two.
				string sLon = string.Format("{0:000}{1:00.00000}", iLon, (Math.Abs(oPoint.Longitude) - iLon) * 60);

				lstNMEAData.Add(string.Format("${0}WPL,{1},{2},{3},{4},{5}", csTalkerID, sLat, oPoint.IsNorth ? "N" : "S", sLon, oPoint.IsEast ? "E" : "W", sNo));
			}

			// Flushes the last group of fewer than five waypoints.
			if (sbRoute.Length > 0)
			{
				oPoints.Add(sbRoute.ToString());
			}

			foreach (string sData in lstNMEAData)
			{
				sb.Append(this.SendMessage(sData));
			}

			foreach (string sPoints in oPoints)
			{
				sb.Append(this.SendMessage(sPoints));
			}

			// Closes the device once every sentence has been sent.
			if (this.Device != null)
				this.Device.Close();

			return sb.ToString();
		}

		/// <summary>
		/// Adds the checksum and sends the sentence to the device, if there is one. It traces the
		/// sentence, wraps it in a tag block for the router's MISC channel when that router exists,
		/// and returns the sentence without the tag block.
		/// </summary>
		public string SendMessage(string strMsg)
		{
			NmeaHelper helper = new NmeaHelper(null);
			string checksummedSentence = helper.AddChecksum(strMsg);
			if (this.Device != null)
				this.Device.SendMessage(checksummedSentence);
			System.Diagnostics.Trace.WriteLine(checksummedSentence);

			IEC61162.TagBlockHelper th = new IEC61162.TagBlockHelper();
			string sTagBlock = th.Encode(checksummedSentence, true, "", "");

			if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.NmeaIPRouter != null)
			{
				InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.MISC.SendMessage(sTagBlock);
			}

			return checksummedSentence;
		}

		private void Device_OnDataRecieved(PortMessage p)
		{
		}
	}
}
