/*
 * Declares an empty public class with no members.
 */
namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93Cell
    {
    }
}
