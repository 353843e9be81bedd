/*
 * Shared, process-wide processing status, changed under a lock so one job can claim it only while
 * it is Idle.
 */
using Drasavo.Data.General;

namespace Drasavo.OEM.DataModel
{
    public class Processing
    {
		static private ProcessingStatus current = ProcessingStatus.Idle;
        private static object myLock = new object();

        static public ProcessingStatus Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// A request made while Idle is granted; otherwise only a return to Idle is. The caller
        /// compares the result with its request: a refused request returns the status already held.
        /// </summary>
        static public ProcessingStatus RequestStateChange(ProcessingStatus requestedStatus)
        {
            lock (myLock)
            {
                if (current == ProcessingStatus.Idle)
                {
                    current = requestedStatus;
                }
                else if (requestedStatus == ProcessingStatus.Idle)
                {
                    current = requestedStatus;
                }
            }

            return current;
        }
    }
}
