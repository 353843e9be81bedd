/*
 * Periodically moves the view to the latest position fix by calling the supplied recentre action.
 * The constructor recentres once straight away. Each timer tick then runs one recentre on a task
 * and restarts the timer when that task ends.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Drasavo.Quamero;
using System;

namespace Drasavo.IO.NMEA.Exec
{
	public class SelfCenteringDevice : AbstractExecDevice
	{
		public static double MaxScale = 125000;

		private IFixHandler onFix;

		private AutoCentreAction recentreAction;

		public SelfCenteringDevice(int msInterval, IFixHandler onFix, AutoCentreAction recentreAction) : base(msInterval, "Self Centering", null)
		{
			this.onFix = onFix;
			this.recentreAction = recentreAction;

			this.DoRecenter();
		}

		/// <summary>
		/// Exec timer
		/// </summary>
		public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The timer stays stopped while a recentre runs and restarts in the continuation, so
			// runs never overlap; if auto recentre is not allowed, it restarts straight away.
			this.ExecTimer.Stop();
			if (PerformanceTuner.CanAutoReCentre)
			{
				var factory = new System.Threading.Tasks.TaskFactory(System.Threading.Tasks.TaskCreationOptions.PreferFairness, System.Threading.Tasks.TaskContinuationOptions.None);

				factory.StartNew(() =>
				{
					this.DoRecenter();
				}).ContinueWith((t) =>
				{
					// The restart runs whenever the task completes.
					this.ExecTimer.Start();
				});
			}
			else
			{
				this.ExecTimer.Start();
			}
		}

		public void DoRecenter()
		{
			// Recentring needs three things: auto centre enabled in the router configuration, the
			// performance tuner allowing it, and no user interaction in progress.
			if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AutoCentreEnabled)
			{
				if (PerformanceTuner.CanAutoReCentre)
				{
					try
					{
						if (PerformanceTuner.IsUserInteracting)
						{
							return;
						}
						IFix fix = null;
						if (this.onFix != null)
						{
							fix = this.onFix.GetLatest();
						}
						if (fix != null)
						{
							// Reads the action once into a local, so the null check and the call
							// use the same delegate.
							var act = this.recentreAction;
							if (act != null)
							{
								// GPoint takes longitude first, then latitude.
								act(new GPoint(fix.GeogPosition.Longitude, fix.GeogPosition.Latitude));
							}
						}
					}
					catch (Exception e)
					{
						// Exceptions are handed to ExceptionHandler, so a failed recentre does not
						// escape to the timer task.
						new Drasavo.Data.General.ExceptionHandler(e);
					}
				}
			}
		}
	}
}
