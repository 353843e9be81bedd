/*
 * Supplies the current time from the OnGetTime delegate when one is set, otherwise from the local
 * system clock; each base timer callback just calls DoUpdate.
 */
using System;
using Drasavo.IO.NMEA.DataModel;

namespace Drasavo.IO.NMEA.Instruments
{
    public class TimeReceiver : AbstractReceiver
    {
        public TimeReceiver(string name)
            : base(name, 2000, null)
        { }

        # region Public Properities

        public OnGetTime OnGetTime { get; set; }

        public DateTime TimeNow 
        {
            get
            {
                // Copying the delegate first means a concurrent reset to null cannot slip in
                // between the check and the call.
                OnGetTime ret = this.OnGetTime;
                if (ret != null)
                    return ret();

                return DateTime.Now;
            }
        }
     
        # endregion Public Members

        # region Private Members

        public override void TimerCallBack(object state)
        {
            this.DoUpdate();
        }

        public override void ShutDown()
        {
            this.UIRefreshTimer.Dispose();
        }
        # endregion Private Members

    }

}
