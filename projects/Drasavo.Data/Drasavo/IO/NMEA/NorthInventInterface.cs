/*
 * Drives panel hardware by running the snmpset tool against the local agent to buzz briefly,
 * switch the buzzer off and set brilliance. Each command runs only when the router config names
 * NorthInvent hardware, waits for its process to exit, and logs and rethrows any failure.
 */
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Instruments;
using System.Diagnostics;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    public class NorthInventInterface
    {
        /// <summary>
        /// Only DoBuzz takes this lock, so two buzzes cannot interleave their on and off commands;
        /// DisableBuzzer and SetBrilliance do not take it.
        /// </summary>
        readonly object _lock = new object();

        public void DoBuzz()
        {
            lock (_lock)
            {
                EnableBuzzer();
                // The buzzer stays on for this short spin plus the time needed to start the
                // disable command.
                Thread.SpinWait(1000);
                DisableBuzzer();
            }
        }

        void EnableBuzzer()
        {
            ExecuteCommand("snmpset", "-v2c -cpublic localhost 1.3.6.1.4.1.30329.1.1.5.24.0 i 1");
        }

        public void DisableBuzzer()
        {
            ExecuteCommand("snmpset", "-v2c -cpublic localhost 1.3.6.1.4.1.30329.1.1.5.24.0 i 0");
        }

        public void SetBrilliance(int value)
        {
            // value is placed into the arguments as given, with no range check.
            ExecuteCommand("snmpset", $"-v2c -cpublic localhost 1.3.6.1.4.1.30329.1.1.3.2.0 i {value}");
        }

        void ExecuteCommand(string command, string args)
        {
            try
            {
                if (InstrumentPanel.TheInstrumentPanel.RouterConfig.ECDISHardwareType == ECDISHardwareType.NorthInvent)
                {
                    var startInfo = new ProcessStartInfo(command, args)
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };
                    var proc = Process.Start(startInfo);
                    // Process.Start can return null, and that case is logged instead of thrown.
                    if (proc != null)
                    {
                        proc.WaitForExit();
                    }
                    else
                    {
                        DrasavoLogger.LogInfo($"North Invent command failed to start:  {command} {args}");
                    }
                }
            }
            catch
            {
                DrasavoLogger.LogInfo($"North Invent command failure :  {command} {args}");
                // Rethrows the original exception after logging, so callers still see the failure,
                // including one raised while reading the hardware type.
                throw;
            }
        }
    }
}
