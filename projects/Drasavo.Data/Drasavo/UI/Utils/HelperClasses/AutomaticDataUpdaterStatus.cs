/*
 * Lists the states an automatic data updater can be in, numbered upward from zero.
 */
namespace Drasavo.UI.Utils.HelperClasses
{
    public enum AutomaticDataUpdaterStatus
    {
        Intialise,
        Waiting,
        Processing,
        Complete,
        Idle,
        ShutDown
    }
}
