/*
 * INFO notification of PROGRESS type; Update sets message and progress together and, when a
 * service is attached, bumps that service's change count once per call.
 */
using Quamero.SkiaUI.Utils.UI.Components;

namespace Quamero.SkiaUI.Utils.UI
{
    public class ProgressNotification : NotificationBase, INotification
    {
        public ProgressNotification() : base(Category.INFO, Type.PROGRESS) { }

        public int Progress { get; set; } = 0;

        public void Update(string message, int progress)
        {
            Message = message;
            Progress = progress;

            if (Service != null)
                Service.IncrementChangeCount();
        }
    }
}
