using System.Windows.Controls;

namespace Drasavo.UI.Controls
{
    /// <summary>
    /// A progress bar that shows either an indeterminate busy state or a percentage (Progress).
    /// </summary>
    public class BusyIndicator : ProgressBar
    {
        public double Progress
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
