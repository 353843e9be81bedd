/*
 * Classifies a parsed drawing instruction as one of three colour-override commands by comparing
 * its Command text with the OverrideColor, OverrideAll and ClearOverride constants; the base
 * constructor has already set Command.
 */
namespace Quamero.Data.S101
{
    public class ColorOverrideCommand : DrawingInstruction
    {
        public ColorOverrideCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csOverrideColor)
            {
                this.CommandType = ColorOverrideCommandType.OverrideColor;
            }
            else if (this.Command == csOverrideAll)
            {
                this.CommandType = ColorOverrideCommandType.OverrideAll;
            }
            else if (this.Command == csClearOverride)
            {
                this.CommandType = ColorOverrideCommandType.ClearOverride;
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so any other Command leaves this at the
        /// enum's zero value.
        /// </summary>
        public ColorOverrideCommandType CommandType { get; private set; }
    }
}
