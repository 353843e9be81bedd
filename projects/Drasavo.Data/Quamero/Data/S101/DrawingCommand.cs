/*
 * Classifies a parsed drawing instruction as one of the drawing commands. The base constructor has
 * already run Parse, so Command holds the text before the first colon. The if-chain compares that
 * text, case-sensitively, with each constant from DrawingInstruction and stores the matching
 * DrawingCommandType. Unlike the other command classes, every input gets an explicit type here,
 * because text that matches nothing falls through to NullInstruction.
 */
namespace Quamero.Data.S101
{
    public class DrawingCommand : DrawingInstruction
    {
        public DrawingCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csPointInstruction)
            {
                this.CommandType = DrawingCommandType.PointInstruction;
            }
            else if (this.Command == csLineInstruction)
            {
                this.CommandType = DrawingCommandType.LineInstruciton;
            }
            else if (this.Command == csLineInstructionUnsuppressed)
            {
                this.CommandType = DrawingCommandType.LineInstructionUnsuppressed;
            }
            else if (this.Command == csColorFill)
            {
                this.CommandType = DrawingCommandType.ColourFill;
            }
            else if (this.Command == csAreaFillReference)
            {
                this.CommandType = DrawingCommandType.AreaFillReference;
            }
            else if (this.Command == csPixmapFill)
            {
                this.CommandType = DrawingCommandType.PixmapFill;
            }
            else if (this.Command == csSymbolFill)
            {
                this.CommandType = DrawingCommandType.SymbolFill;
            }
            else if (this.Command == csHatchFill)
            {
                this.CommandType = DrawingCommandType.HatchFill;
            }
            else if (this.Command == csTextInstruction)
            {
                this.CommandType = DrawingCommandType.TextInstruction;
            }
            else if (this.Command == csCoverageFill)
            {
                this.CommandType = DrawingCommandType.CoverageFill;
            }
            else
            {
                // This branch is reached for the literal "NullInstruction" too, since no branch
                // tests csNullInstruction. It is also reached for any unknown or empty command,
                // such as "colorfill".
                this.CommandType = DrawingCommandType.NullInstruction;
            }
        }

        public DrawingCommandType CommandType { get; private set; }
    }
}
