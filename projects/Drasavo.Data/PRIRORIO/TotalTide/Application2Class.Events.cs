namespace PRIRORIO.TotalTide
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The source events of Application2Class; the runtime routes subscriptions through
    /// _IApplication2Events_Event's event provider.
    /// </summary>
    public partial class Application2Class
    {
        public virtual extern event _IApplication2Events_ScrollToPositionEventHandler ScrollToPosition;

        public virtual extern event _IApplication2Events_OnDataChangedEventHandler OnDataChanged;
    }
}
