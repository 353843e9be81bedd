/*
 * Navigation warning kinds numbered 1 to 4, from local through NAVAREA.
 */
namespace Quamero.Data.S100.S124
{
    public enum WarningType
    {
        LocalNavigationWarnnig = 1,
        CoastNavigationWarnnig,
        SubAreaNavigationWarning,
        NavareaNavigationWarning,
    }

}
