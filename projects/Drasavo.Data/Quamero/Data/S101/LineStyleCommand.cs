/*
 * Classifies a parsed instruction as Dash, LineStyle or LineSymbol by exact, case-sensitive
 * comparison of Command. Any other command leaves CommandType at the enum's zero value.
 */
namespace Quamero.Data.S101
{
    public class LineStyleCommand : DrawingInstruction
    {
        public LineStyleCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csDash)
            {
                this.CommandType = LineStyleCommandType.Dash;
            }
            else if (this.Command == csLineStyle)
            {
                this.CommandType = LineStyleCommandType.LineStyle;
            }
            else if (this.Command == csLineSymbol)
            {
                this.CommandType = LineStyleCommandType.LineSymbol;
            }
        }

        /// <summary>
        /// This class never fills Intervals, so it stays null until a caller assigns it.
        /// </summary>
        public float[] Intervals;

        public LineStyleCommandType CommandType { get; private set; }
    }
}
