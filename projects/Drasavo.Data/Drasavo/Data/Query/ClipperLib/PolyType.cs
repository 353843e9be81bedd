/*
 * Marks an input path as either the subject or the clip operand.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    public enum PolyType { ptSubject, ptClip };
}
