/*
 * Notification preset fixed to the DEBUG category and MESSAGE type, with no members of its own.
 */
using Quamero.SkiaUI.Utils.UI.Components;

namespace Quamero.SkiaUI.Utils.UI
{
    public class DebugNotification : NotificationBase, INotification
    {
        public DebugNotification() : base(Category.DEBUG, Type.MESSAGE)
        { }
    }
}
