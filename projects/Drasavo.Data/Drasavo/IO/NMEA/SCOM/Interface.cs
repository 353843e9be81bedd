/*
 * Talks to an SCOM display unit over a serial port. Each public command builds a request, sends it
 * through SendAndGetResponse, and checks the reply with Ack or Message.IsCorrect against the
 * expected command tag. SendAndGetResponse subscribes a handler to the shared Decoder, writes the
 * request, then polls the port in Run until the decoder yields a message or the timeout passes.
 * Stop and the decoder's CurrentMessage are the state shared by the read loop and the handler. If
 * no port is supplied, one is opened from the router configuration, and it is closed on Dispose.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;

using Drasavo.Data.General;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.IO.NMEA.SCOM
{
	public class Interface : IDisposable
	{
		/// <summary>
		/// Leaves port null when no SCOM port name is configured; Run then tries the configuration
		/// again on first use.
		/// </summary>
		public					Interface()
		{
			ConfigureDefaultPort();
			this.Stop			= false;
			this.UnitType		= "Unknown";
		}

		/// <summary>
		/// Run opens the supplied port if needed and Dispose closes it, so this instance takes over
		/// closing it.
		/// </summary>
		public					Interface(SerialPort serialPort)
		{
			port				= serialPort;
			this.Stop			= false;
			this.UnitType		= "Unknown";
		}

		/// <summary>
		/// Acts only while port is null, opening it at 9600 baud, 8 data bits and no parity. If
		/// Open fails, the exception is reported and port stays set but unopened, so Run will try
		/// to open it again.
		/// </summary>
		private void			ConfigureDefaultPort()
		{
			if (port == null && !String.IsNullOrEmpty(InstrumentPanel.TheInstrumentPanel.RouterConfig.SCOMPort))
			{
				try
				{
					port		= new SerialPort(InstrumentPanel.TheInstrumentPanel.RouterConfig.SCOMPort);
					port.BaudRate  = 9600;
					port.DataBits  = 8;
					port.Parity = Parity.None;
					port.ReadTimeout = 1500;	// 1.5 seconds
					port.Open();
				}
				catch (Exception e)
				{
					new ExceptionHandler(e);
				}
			}
		}
		/// <summary>
		/// True only when the unit acknowledges the unit-type request; a reported exception gives
		/// false.
		/// </summary>
		public bool				Initialise()
		{
			try
			{
				return SCOMEnabled();
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
				
			return false;
		}
		
		
		 /*
		 * Properties
		 */

		public string				UnitType { get; private set; }
		public bool					Stop { get; set; }
		public bool					fullDump;

		private SerialPort			port;
		/// <summary>
		/// Level sent by ResetBrilliance: 128 until a successful QueryBrilliance replaces it with
		/// the unit's calibration value.
		/// </summary>
		private int					brillianceCalibratedLevel = 128;
		/// <summary>
		/// Builds messages from incoming bytes; its CurrentMessage is both the reply read by
		/// SendAndGetResponse and the signal that ends Run.
		/// </summary>
		private Decoder				decoder = new Decoder();

		public bool				SCOMEnabled()
		{
			Message			returnMessage = SendAndGetResponse(new UnitType());

			return Ack.IsCorrect(returnMessage);
		}

		/// <summary>
		/// Returns the raw reply bytes as ASCII text without checking for an acknowledgement; null
		/// after a timeout or error.
		/// </summary>
		public string			ExtractUnitType()
		{
			Message			returnMessage = SendAndGetResponse(new UnitType());

			if (returnMessage == null)
				return null;
            return System.Text.Encoding.ASCII.GetString(returnMessage.EncodedMessage);
		}

		public bool				EnableBuzzer()
		{
			Message			returnMessage = SendAndGetResponse(new Buzzer(true));

			return Ack.IsCorrect(returnMessage, "BZZ");
		}

		public bool				DisableBuzzer()
		{
			Message			returnMessage = SendAndGetResponse(new Buzzer(false));

			return Ack.IsCorrect(returnMessage, "BZZ");
		}

		public bool				SetPotentiometer(bool isEnabled)
		{
			Message			returnMessage = SendAndGetResponse(new Potentiometer(isEnabled));

			return Ack.IsCorrect(returnMessage, "POT");
		}

		/// <summary>
		/// Asks how many colour table packets exist, then downloads them in index order and joins
		/// their text. For example, a count of 3 sends download requests 0, 1 and 2. Any exception
		/// while downloading gives null, never a partial table.
		/// </summary>
		public string			ExtractColourTables()
		{
			Message			returnMessage = SendAndGetResponse(new QueryECDISPacket());
			QueryECDISPacket		queryEcdisPacket;
			System.Text.StringBuilder	ecdisBuilder = new System.Text.StringBuilder(2368);

			if (!Message.IsCorrect(returnMessage, ATTN.Ack, "DL?"))
				return null;
			queryEcdisPacket = new QueryECDISPacket(returnMessage);
			try
			{
				for (int i = 0; i < queryEcdisPacket.PacketCount; i++)
				{
					returnMessage = SendAndGetResponse(new DownloadECDISPacket(i));
					DownloadECDISPacket ecdisPacket = new DownloadECDISPacket(returnMessage);
					ecdisBuilder.Append(ecdisPacket.Packet);
				}
			}
			catch (Exception)
			{
				return null;
			}
			return ecdisBuilder.ToString();
		}

		/// <summary>
		/// Querying first makes the reset use the unit's current calibration; if the query fails,
		/// the last stored value (initially 128) is sent instead.
		/// </summary>
		public bool				ResetBrilliance()
		{
			QueryBrilliance();	//Store current brilliance value
			Message			returnMessage = SendAndGetResponse(new SetBrilliance(brillianceCalibratedLevel));

			return Ack.IsCorrect(returnMessage, "BRU");
		}

		public bool				SetBrilliance(int level)
		{
			Message			returnMessage = SendAndGetResponse(new SetBrilliance(level));

			return Ack.IsCorrect(returnMessage, "BRU");
		}

		public bool				SetBacklightBrightness(int level)
		{
			Message			returnMessage = SendAndGetResponse(new SetBacklightBrightness(level));

			return Ack.IsCorrect(returnMessage, "BRT");
		}

		/// <summary>
		/// Both this and ResetBacklightMinimum go through SetBacklightMinimum, which reports
		/// exceptions and returns false rather than throwing.
		/// </summary>
		public bool				SetBacklightMinDefault()
		{
			return SetBacklightMinimum(62);
		}

		public bool				ResetBacklightMinimum()
		{
			return SetBacklightMinimum(0);
		}

		private bool			SetBacklightMinimum(int level)
		{
			try
			{
				Message			returnMessage = SendAndGetResponse(new SetBackLightMinimum(level));

				return Ack.IsCorrect(returnMessage, "BRI");
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
			return false;
		}

		public bool				SetBacklightMaximum(int level)
		{
			try
			{
				Message			returnMessage = SendAndGetResponse(new SetBackLightMaximum(level));

				return Ack.IsCorrect(returnMessage, "BRI");
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
			return false;
		}

		/// <summary>
		/// Parses the power supply reply only after a GPI acknowledgement; a missing or rejected
		/// reply, or an exception, counts as not 24 volts.
		/// </summary>
		public bool				QueryPSU_Is24Volts()
		{
			try
			{
				Message			returnMessage = SendAndGetResponse(new QueryPowerSupply());
				if (Ack.IsCorrect(returnMessage, "GPI"))
				{
					QueryPowerSupply		psu = new QueryPowerSupply(returnMessage);
					return psu.IsOn24VoltSupplyOnly();
				}
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
			return false;
		}

		public bool				RegisterForPSUInterrupts()
		{
			try
			{
				Message			returnMessage = SendAndGetResponse(new RegisterForInterrupt());

				return Ack.IsCorrect(returnMessage, "CIP");
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
			return false;
		}

		public bool				QueryBrilliance()
		{
			try
			{
				Message			returnMessage = SendAndGetResponse(new QueryBrillianceCalibration());
				bool			isCorrect = Ack.IsCorrect(returnMessage, "CAL");

				if (isCorrect)
				{
					brillianceCalibratedLevel = new QueryBrillianceCalibration(returnMessage).CalibrationValue;
				}
				return isCorrect;
			}
			catch (Exception			e)
			{
				new ExceptionHandler(e);
			}
			return false;
		}

		/// <summary>
		/// Serialises each request and reply, so one caller's Run loop never consumes another
		/// caller's reply. Errors are passed to ExceptionHandler, not thrown, and null is returned
		/// after a timeout or error; otherwise callers must check the reply with Ack or
		/// Message.IsCorrect.
		/// </summary>
		public Message			SendAndGetResponse(Message message, double timeout = 1.0)
		{
			lock (this)
			{
				try
				{
					// Clears any earlier stop so Run waits for this reply instead of exiting at
					// once.
					Stop = false;
					decoder.MessageReceived += SAGRHandler;
					Send(message);
					Run(timeout);
				}
				catch (Exception 				e)
				{
					new ExceptionHandler(e);
				}
				finally
				{
					// Unsubscribing in finally stops handlers from piling up across calls or
					// reacting to traffic in a later plain Run.
					decoder.MessageReceived -= SAGRHandler;
				}
			}
			// Stop is set by the handler once a message is decoded, so a timeout leaves it false
			// and null is returned.
			return Stop ? CurrentMessage : null;
		}

		/// <summary>
		/// Polls the port, passing up to 82 bytes per pass to the decoder and sleeping 50 ms when
		/// nothing is waiting, until Stop is set. A timeout of zero or less means no limit; with
		/// 1.0 the loop ends about one second after it starts.
		/// </summary>
		public void				Run(double timeoutSeconds = -1.0)
		{
			byte[]					bytes = new byte[82];
			DateTime				startTime = DateTime.Now;

			if (port == null)
			{
				ConfigureDefaultPort();
			}

			if (port != null)
			{
				if (!port.IsOpen)
				{
					port.Open();
				}
				while (!Stop)
				{
					if (port.BytesToRead > 0)
					{
						int				bytesRead = port.Read(bytes, 0, Math.Min(port.BytesToRead, bytes.Length));
						decoder.AddBytes(bytes, 0, bytesRead);
					}
					else
					{
						Thread.Sleep(50);
					}
					if (timeoutSeconds > 0.0)
					{
						if ((DateTime.Now - startTime).TotalSeconds >= timeoutSeconds)
						{
							break;
						}
					}
				}
			}
			else
			{
				// Reached only when the port is still null after trying the configuration.
				throw new InvalidOperationException("SCOM Port is null");
			}
		}
		/// <summary>
		/// Handlers attach straight to the decoder, so they also fire for replies read during
		/// SendAndGetResponse.
		/// </summary>
		public event EventHandler			MessageReceived
		{
			add
			{
				decoder.MessageReceived += value;
			}
			remove
			{
				decoder.MessageReceived -= value;
			}
		}

		public Message						CurrentMessage	{ get { return decoder.CurrentMessage; } }
		
		/// <summary>
		/// Writes nothing when the port is null or not open.
		/// </summary>
		public void							Send (Message message)
		{
			if (port != null && port.IsOpen)
			{
				port.Write(message.EncodedMessage, 0, message.EncodedMessage.Length);
			}
		}
		public void							Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Closes the port whether it came from the configuration or the caller; with disposing
		/// false the port is left alone.
		/// </summary>
		protected virtual void				Dispose(bool disposing)
		{
			if (disposing && port != null)
			{
				port.Close();
			}
		}
		[Conditional("DEBUG")]
		private void					Dump(string prefix, byte[] data, int offset = 0, int count = -1)
		{
			if (fullDump && count < 0)
			{
				count = data.Length;
			}
		}
		/// <summary>
		/// Ends the Run loop in SendAndGetResponse as soon as the decoder holds a message.
		/// </summary>
		private void						SAGRHandler(object sender, EventArgs args)
		{
			Stop = decoder.CurrentMessage != null;
		}
	}
}
