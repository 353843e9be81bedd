/*
 * Declares a callback that hands a geographic position to its receiver.
 */
using Drasavo.Data.Navigation;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    public delegate void OnSetPostion(GeogPosition geogPosition);
}
