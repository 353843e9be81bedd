/*
 * Runs a supplied rotation action on each timer tick, but skips the tick if no action is set or
 * the user is interacting.
 */
using Drasavo.Quamero;
using System;
using System.Threading.Tasks;

namespace Drasavo.IO.NMEA.Exec
{
    public class HeadUpDevice : AbstractExecDevice
    {
        private Action rotateAction;

        public HeadUpDevice(int interval, Action rotationAction)
            : base(interval, "Head up")
        {
            this.rotateAction = rotationAction;
        }

        public void DoRotation()
        {
            // The auto-rotate check is here rather than in the tick handler, so direct callers of
            // DoRotation also respect it.
            if(!(PerformanceTuner.CanAutoRotate))
                return;

            this.rotateAction?.Invoke();
        }

        public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if(this.rotateAction == null)
                return;

            if(PerformanceTuner.IsUserInteracting)
                return;

            // The timer is stopped while the rotation task runs and restarted in its continuation,
            // so slow rotations never overlap.
            ExecTimer.Stop();
            var taskFactory = new TaskFactory(TaskCreationOptions.PreferFairness, TaskContinuationOptions.None); 
            var runExeTask = taskFactory.StartNew(() =>
            {
                DoRotation();
            });

            runExeTask.ContinueWith((x) => ExecTimer.Start());
        }
    }
}
