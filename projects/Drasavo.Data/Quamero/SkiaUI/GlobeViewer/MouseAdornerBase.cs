/*
 * Gives AdornerBase subclasses a typed GeogPosition by casting the shared static Pointer position,
 * which throws if another IGeogPosition type is stored there.
 */
using System.Numerics;
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class MouseAdornerBase : AdornerBase
    {
        public MouseAdornerBase(IGISView gISView) : base(gISView)
        {
           
        }

        public GeogPosition GeogPosition
        {
            get { return (GeogPosition)Pointer.GeogPosition; }
        }
    }
}
