using System.Collections.Generic;

namespace Quamero.SkiaUI.Utils.UI
{
    /// <summary>
    /// Holds the notifications drawn by the NotificationsAdorner. Readers take _lock while they
    /// read Notifications; ChangeCount rises on every change so the adorner knows when to redraw.
    /// </summary>
    public class NotificationsService
    {
        public readonly object _lock = new object();

        int changeCount;

        public List<INotification> Notifications { get; } = new List<INotification>();

        public int ChangeCount => changeCount;

        public void IncrementChangeCount()
        {
            lock (_lock)
            {
                changeCount++;
            }
        }

        public void Add(INotification notification)
        {
            lock (_lock)
            {
                if (notification is NotificationBase nb)
                    nb.Service = this;
                Notifications.Add(notification);
                changeCount++;
            }
        }

        public void Remove(INotification notification)
        {
            lock (_lock)
            {
                if (Notifications.Remove(notification))
                {
                    if (notification is NotificationBase nb)
                        nb.Service = null;
                    changeCount++;
                }
            }
        }
    }
}
