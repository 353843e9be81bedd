using System;

namespace Quamero.SkiaUI.Utils.UI
{
    /// <summary>
    /// Common part of the notifications shown by the NotificationsAdorner: a unique id, the
    /// category and type fixed at construction, and the service that holds it once added.
    /// </summary>
    public abstract class NotificationBase : INotification
    {
        string message;

        protected NotificationBase(Category category, Type type)
        {
            ID = Guid.NewGuid().ToString();
            Category = category;
            Type = type;
        }

        public string ID { get; }

        public Category Category { get; }

        public Type Type { get; }

        /// <summary>
        /// The service the notification was added to, null until then.
        /// </summary>
        public NotificationsService Service { get; internal set; }

        /// <summary>
        /// A new message bumps the service change count, so the adorner renders it again.
        /// </summary>
        public string Message
        {
            get => message;
            set
            {
                message = value;
                Service?.IncrementChangeCount();
            }
        }
    }

    // ---
    /// <summary>
    /// A plain message notification of the information, warning or error category.
    /// </summary>
    public class InformationNotification : NotificationBase
    {
        public InformationNotification(Category category = Category.INFO) : base(category, Type.MESSAGE)
        { }
    }
}
