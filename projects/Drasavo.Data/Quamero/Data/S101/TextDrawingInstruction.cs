/*
 * Adds the visibility settings given at construction to a parsed drawing instruction, and decides
 * visibility from the global S101ENCDisplayOptions viewing-group table.
 */
namespace Quamero.Data.S101
{
    using Quamero.Data.S100.S101;

    public class TextDrawingInstruction : DrawingInstruction
    {
        public TextDrawingInstruction(string instruction, S101Feature s101Feature, DrawingInstructionVisibility visibilityCommand)
            : base(instruction, s101Feature)
        {
            this.visibility = visibilityCommand;
        }

        private DrawingInstructionVisibility visibility;

        public DrawingInstructionVisibility Visibility => this.visibility;

        public bool IsVisible()
        {
            // A viewing group that is absent from the table counts as visible; a listed group is
            // visible only when its entry is enabled. The visibility passed in must not be null.
            return !S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary.ContainsKey(this.visibility.ViewingGroup) || S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary[this.visibility.ViewingGroup].IsEnabled;
        }
    }
}
