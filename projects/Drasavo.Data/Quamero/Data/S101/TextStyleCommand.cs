/*
 * Classifies a parsed instruction as one of the text style commands by comparing Command,
 * case-sensitively, with fourteen constants from DrawingInstruction. S101TextDrawingInstruction
 * keeps a list of these commands and selects from it by CommandType, taking the first match for
 * each type. The mapping here therefore decides which style getter sees a given instruction, and
 * which default applies when no instruction of a type exists.
 */
namespace Quamero.Data.S101
{
    public class TextStyleCommand : DrawingInstruction
    {
        public TextStyleCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csFontColor)
            {
                this.CommandType = TextStyleCommandType.FontColor;
            }
            else if (this.Command == csFontBackgroundColor)
            {
                // The constant FontBackgroundColor maps to the member FontColorBackGroundColor,
                // which is the type that GetFontBackgroundColor looks up.
                this.CommandType = TextStyleCommandType.FontColorBackGroundColor;
            }
            else if (this.Command == csFontSize)
            {
                this.CommandType = TextStyleCommandType.FontSize;
            }
            else if (this.Command == csFontProportion)
            {
                this.CommandType = TextStyleCommandType.FontProportion;
            }
            else if (this.Command == csFontWeight)
            {
                this.CommandType = TextStyleCommandType.FontWeight;
            }
            else if (this.Command == csFontSlant)
            {
                this.CommandType = TextStyleCommandType.FontSlant;
            }
            else if (this.Command == csFontSerifs)
            {
                this.CommandType = TextStyleCommandType.FontSerifs;
            }
            else if (this.Command == csFontUnderline)
            {
                this.CommandType = TextStyleCommandType.FontUnderline;
            }
            else if (this.Command == csFontStrikethrough)
            {
                this.CommandType = TextStyleCommandType.FontStrikethrough;
            }
            else if (this.Command == csFontUpperline)
            {
                this.CommandType = TextStyleCommandType.FontUpperline;
            }
            else if (this.Command == csFontReference)
            {
                this.CommandType = TextStyleCommandType.FontReference;
            }
            else if (this.Command == csTextAlignHorizontal)
            {
                this.CommandType = TextStyleCommandType.TextAlignHorizontal;
            }
            else if (this.Command == csTextAlignVertical)
            {
                this.CommandType = TextStyleCommandType.TextAlignVertical;
            }
            else if (this.Command == csTextVerticalOffset)
            {
                this.CommandType = TextStyleCommandType.TextVerticalOffset;
            }
        }

        /// <summary>
        /// Any other command leaves this at the enum's zero value. GetWithFallback then matches
        /// such a command only when asked for that same value.
        /// </summary>
        public TextStyleCommandType CommandType { get; private set; }
    }
}
