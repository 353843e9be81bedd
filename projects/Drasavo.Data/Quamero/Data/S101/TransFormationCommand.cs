/*
 * Classifies a parsed instruction as a transformation command by comparing Command,
 * case-sensitively, with six constants from DrawingInstruction and storing the matching
 * TransFormationCommandType. Unmatched text leaves CommandType at the enum's zero value.
 */
namespace Quamero.Data.S101
{
    public class TransFormationCommand : DrawingInstruction
    {
        public TransFormationCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csLocalOffset)
            {
                this.CommandType = TransFormationCommandType.LocalOffset;
            }
            else if (this.Command == csLinePlacement)
            {
                this.CommandType = TransFormationCommandType.LinePlacement;
            }
            else if (this.Command == csAreaPlacement)
            {
                this.CommandType = TransFormationCommandType.AreaPlacement;
            }
            else if (this.Command == csAreaCRS)
            {
                this.CommandType = TransFormationCommandType.AreaCRS;
            }
            else if (this.Command == csRotation)
            {
                this.CommandType = TransFormationCommandType.Rotation;
            }
            else if (this.Command == csScaleFactor)
            {
                // The ScaleFactor constant maps to the enum member named ScalFactor, so code that
                // switches on the type must use that name.
                this.CommandType = TransFormationCommandType.ScalFactor;
            }
        }

        public TransFormationCommandType CommandType { get; private set; }
    }
}
