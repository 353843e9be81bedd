/*
 * Callback signature that returns an AnnotationPoint for a given leg number.
 */
namespace Drasavo.Data.Navigation
{
    public delegate AnnotationPoint OnGetMinDepthAnnotation(int leg);
}
