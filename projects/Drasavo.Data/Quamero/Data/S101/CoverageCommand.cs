/*
 * Classifies a parsed drawing instruction as a coverage command. The base constructor splits the
 * text first, then this constructor matches Command against four constants in order and records
 * the result in CommandType.
 */
namespace Quamero.Data.S101
{
    public class CoverageCommand : DrawingInstruction
    {
        public CoverageCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csNumericAnnotation)
            {
                this.CommandType = CoverageCommandType.NumericAnnotation;
            }
            else if (this.Command == csSymbolAnnotation)
            {
                this.CommandType = CoverageCommandType.SymbolAnnotation;
            }
            else if (this.Command == csCoverageColor)
            {
                this.CommandType = CoverageCommandType.CoverageColor;
            }
            else if (this.Command == csLookupEntry)
            {
                this.CommandType = CoverageCommandType.LookupEntry;
            }
        }

        /// <summary>
        /// This stays at the enum's zero value when Command matches none of the four;
        /// "numericannotation" also fails, because matching is case-sensitive.
        /// </summary>
        public CoverageCommandType CommandType { get; private set; }
    }
}
