/*
 * INFO-category notification of SPINNER type with no members of its own.
 */
using Quamero.SkiaUI.Utils.UI.Components;

namespace Quamero.SkiaUI.Utils.UI
{
    public class SpinnerNotfication : NotificationBase, INotification
    {
        public SpinnerNotfication() : base(Category.INFO, Type.SPINNER)
        { }
    }
}
