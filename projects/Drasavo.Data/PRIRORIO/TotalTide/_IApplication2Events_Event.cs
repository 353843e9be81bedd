namespace PRIRORIO.TotalTide
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The managed face of the _IApplication2Events source interface: subscribing to an event
    /// advises a sink on the application's connection point through the event provider.
    /// </summary>
    [ComEventInterface(typeof(_IApplication2Events), typeof(_IApplication2Events_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _IApplication2Events_Event
    {
        event _IApplication2Events_ScrollToPositionEventHandler ScrollToPosition;

        event _IApplication2Events_OnDataChangedEventHandler OnDataChanged;
    }
}
