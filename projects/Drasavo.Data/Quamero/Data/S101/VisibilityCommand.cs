/*
 * Classifies a parsed instruction as a visibility command: drawing priority, viewing group,
 * display plane or a scale limit. The base constructor has already split the text, and the chain
 * here compares Command exactly with five constants.
 */
namespace Quamero.Data.S101
{
    public class VisibilityCommand : DrawingInstruction
    {
        public VisibilityCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csDrawingPriority)
            {
                this.CommandType = VisibilityCommandType.DrawingPriority;
            }
            else if (this.Command == csViewingGroup)
            {
                this.CommandType = VisibilityCommandType.ViewingGroup;
            }
            else if (this.Command == csDisplayPlane)
            {
                this.CommandType = VisibilityCommandType.DisplayPlane;
            }
            else if (this.Command == csScaleMinimum)
            {
                this.CommandType = VisibilityCommandType.ScaleMinimum;
            }
            else if (this.Command == csScaleMaximum)
            {
                this.CommandType = VisibilityCommandType.ScaleMaximum;
            }
        }

        /// <summary>
        /// This stays at the enum's zero value when Command matches none of the five constants.
        /// </summary>
        public VisibilityCommandType CommandType { get; private set; }
    }
}
