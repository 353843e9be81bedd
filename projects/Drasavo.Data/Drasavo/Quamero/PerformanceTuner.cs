/*
 * Gates optional work on the current CPU figure supplied by the host through the
 * OnGetECDISCurrentCpuUsage callback. Each Can* property fetches a fresh figure and compares it
 * against its own threshold, so heavier tasks switch off before lighter ones as load rises. A
 * separate IsUserInteracting flag is held true only briefly: a 231 ms timer clears it unless it is
 * set true again. The CPU read and the flag setter share one lock.
 */
using System;
using System.Linq;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Drasavo.Quamero
{
    public static class PerformanceTuner
    {
        /// <summary>
        /// While false, no callback is made and the CPU figure is 0, so every Can* property returns
        /// true because every threshold is above zero.
        /// </summary>
        public static bool Enabled = false;

        /// <summary>
        /// Compared with strict less-than against the callback's value. For example, a reading of
        /// 25 gives CanProcessRouteValidation true (25 &lt; 30) but CanCompile false (25 &lt; 25
        /// fails).
        /// </summary>
        static float routeValidationHighwaterCpu = 30;
        static float compilerHighwaterCpu = 25;
        static float aisHighwaterCpu = 20;
        static float arpaHighwaterCpu = 20;
        static float vdrHighWaterCpu=20;
        static float radarImageHighWaterCpu=10;
        static float loggingHighwaterCpu = 10;
        

        static float autoRotateHighWater = 15;
        static float autoReCentreHighWater = 20;
        static float syncHighWater = 10;

        /// <summary>
        /// Milliseconds passed to Thread.Sleep by Sleep.
        /// </summary>
        static int sleepTicks = 500;

        /// <summary>
        /// Returns 0 when disabled or when no callback is set. The callback runs under _lock, so a
        /// slow callback also delays IsUserInteracting setters, and any exception it throws reaches
        /// the Can* caller.
        /// </summary>
        private static float GetECDISCurrentCPU()
        {
            float cpuValue = 0;
            if (Enabled)
            {
                lock (_lock)
                {
                    if (OnGetECDISCurrentCpuUsage != null)
                    {
                        cpuValue = OnGetECDISCurrentCpuUsage();
                    }
                    else
                    {
                        cpuValue = 0;
                    }
                }
            }

            return cpuValue;

        }

        /// <summary>
        /// Nothing is cached, so two Can* reads in a row can see different CPU figures.
        /// </summary>
        public static bool CanProcessRouteValidation
        {
            get
            {
                return GetECDISCurrentCPU() < routeValidationHighwaterCpu;
            }
        }

        public static bool CanCompile
        {
            get
            {
                return GetECDISCurrentCPU() < compilerHighwaterCpu;
            }
        }

        public static bool CanProcessAIS
        {
            get
            {
                return GetECDISCurrentCPU() < aisHighwaterCpu;
            }
        }

        public static bool CanProcessArpa
        {
            get
            {
                return GetECDISCurrentCPU() < arpaHighwaterCpu;
            }
        }

        public static bool CanProcessVDRImage
        {
            get
            {
                return GetECDISCurrentCPU() < vdrHighWaterCpu;
            }
        }

        public static bool CanProcessRadarImage
        {
            get
            {
                return GetECDISCurrentCPU() < radarImageHighWaterCpu;
            }
        }

        public static bool CanLog
        {
            get
            {
                return GetECDISCurrentCPU() < loggingHighwaterCpu;
            }
        }

        #region auto tasks

        public static bool CanAutoRotate
        {
            get
            {
                return GetECDISCurrentCPU() < autoRotateHighWater;
            }
        }

        public static bool CanAutoReCentre
        {
            get
            {
                return GetECDISCurrentCPU() < autoReCentreHighWater;
            }
        }

        public static bool CanSync
        {
            get
            {
                return GetECDISCurrentCPU() < syncHighWater;
            }
        }


        #endregion auto tasks

        public static Func<float> OnGetECDISCurrentCpuUsage { get; set;} = null;

        static readonly object _lock = new object();

        /// <summary>
        /// Blocks the calling thread for sleepTicks (500 ms) after calling ShowAction.
        /// </summary>
        public static void Sleep(string systetmName)
        {
            ShowAction(systetmName);
            Thread.Sleep(sleepTicks);
        }

        public static void ShowAction(string systetmName)
        {
        }

        static bool isUserInteracting = false;
        static Timer resetTimer = null;

        public static bool IsUserInteracting
        {
            // Read without the lock, so a reader may see the flag an instant before or after a
            // concurrent change.
            get { return isUserInteracting; }
            set
            {
                // Setting true starts the timer or restarts it. Setting false leaves any running
                // timer alone, and it later clears a flag that is already false.
                lock (_lock)
                {
                    isUserInteracting = value;
                    if (isUserInteracting)
                        InitialiseResetTimer();
                }
            }
        }

        public static void InitialiseResetTimer() // if user starts interacting the he may go away without finishing his action eg dragging the slider with the mouse up directly over the slider. so set a timeout to recover from that failure case 
        {
            // Stop followed by Start restarts the countdown, so repeated true settings keep
            // extending it. For example, true at 0 ms and again at 200 ms gives a reset at about
            // 431 ms.
            if (resetTimer == null)
            {
                resetTimer = new Timer(231);
                resetTimer.Elapsed += OnResetTimeout;
            }
            resetTimer.Stop();
            resetTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread without taking _lock. It detaches the handler and drops the
        /// timer so the next InitialiseResetTimer builds a fresh one.
        /// </summary>
        private static void OnResetTimeout(Object sender, EventArgs e)
        {
            isUserInteracting = false;
            resetTimer.Stop();
            resetTimer.Elapsed -= OnResetTimeout;
            resetTimer = null;
        }

    }
}
