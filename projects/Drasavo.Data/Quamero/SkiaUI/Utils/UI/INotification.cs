/*
 * Notification contract: an ID, severity category, display kind and editable message.
 */
namespace Quamero.SkiaUI.Utils.UI
{
    public enum Category
    {
        INFO = 0,
        WARNING = 1,
        ERROR = 2,
        DEBUG = 3
    }

    public interface INotification
    {
        string ID { get; }

        Category Category { get; }

        /// <summary>
        /// Refers to the enum below, not System.Type.
        /// </summary>
        Type Type { get; }

        string Message { get; set; }
    }
    public enum Type
    {
        MESSAGE,
        SPINNER,
        PROGRESS
    }
}
