/*
 * Forwards beep requests to OnBeep, or completes with 0 when no handler is set.
 */
using System.Threading.Tasks;

namespace Drasavo.IO.Sound
{
    public class AlertSound
    {
        public static Task<int> DoBeep(int count)
        {
            if (OnBeep != null)
                return OnBeep(count);
            return Task.FromResult(0);
        }

        public static BeepTask OnBeep { get; set; }
    }
}
