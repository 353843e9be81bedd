using System.Threading.Tasks;

namespace Drasavo.IO.Sound
{
    /// <summary>
    /// Sounds the buzzer count times; set by the UI.
    /// </summary>
    public delegate Task<int> BeepTask(int count);
}
