/*
 * Adds a one-shot signal watchdog to an IP device that reports TCP as its protocol.
 * InitialiseSignalTimeOut starts the timer, ResetSignalTimeOut restarts it, an elapse calls
 * OnSignalTimeOut on a timer thread, and disposal stops and releases the timer.
 */
using System;
using System.Net.Sockets;
namespace Drasavo.IO.NMEA
{
	public class AbstractTCPDevice : AbstractIPDevice, IDisposable
	{
		/// <summary>
		/// Milliseconds, shared by all instances; changing it affects only timers created
		/// afterwards.
		/// </summary>
		public static int SignalTimeOutTicks = 15000;
		protected TcpClient tcp;
		private bool disposed = false;
		public AbstractTCPDevice(string ipAddress, int port, int interval) : base(ipAddress, port, interval){}
		public void InitialiseSignalTimeOut()
		{
			SignalTimeOut = new System.Timers.Timer(SignalTimeOutTicks);
			SignalTimeOut.Elapsed += new System.Timers.ElapsedEventHandler(signalTimeOut_Elapsed);
			// Fires once per Start, so later timeouts need ResetSignalTimeOut.
			SignalTimeOut.AutoReset = false;
			SignalTimeOut.Start();
		}
		public virtual void ShutDownInitialiseSignalTimeOut()
		{
			Dispose();
		}
		public System.Timers.Timer SignalTimeOut { get; private set; }
		/// <summary>
		/// Restarts the countdown from the full interval; throws if called before
		/// InitialiseSignalTimeOut, since SignalTimeOut is still null.
		/// </summary>
		public void ResetSignalTimeOut()
		{
			SignalTimeOut.Stop();
			SignalTimeOut.Start();
		}
		public virtual void OnSignalTimeOut()
		{
		}
 
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void signalTimeOut_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			OnSignalTimeOut();
		}
		protected override IPProtocol GetIPProtocol()
		{
			return IPProtocol.TCP;
		}
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// Null when InitialiseSignalTimeOut was never called.
					if(SignalTimeOut != null)
					{
						SignalTimeOut.Stop();
						SignalTimeOut.Dispose();
					}       
				}
				this.disposed = true;
			}
		}
	}
}
