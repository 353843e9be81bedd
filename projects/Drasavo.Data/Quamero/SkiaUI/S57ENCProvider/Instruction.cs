/*
 * Two-letter codes naming drawing instruction kinds: point symbols, plain or formatted text,
 * simple or complex lines, and colour or pattern fills.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    public static class Instruction
    {
        public const string Point = "SY";
        public const string PlainText = "TX";
        public const string FormattedText = "TE";
        public const string SimpleLine = "LS";
        public const string ComplexLine = "LC";
        public const string ColourFill = "AC";
        public const string PatternFill = "AP";

        public const string Conditional = "CS";
    }
}
