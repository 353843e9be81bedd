/*
 * Pairs a placement value with whether it is relative, as captured from a line placement command.
 */
namespace Quamero.SkiaUI.S101ENCProvider
{
    public class LinePlacement
    {
        public bool IsRelative;
        public float Value;

        public LinePlacement(bool isRelative, float value)
        {
            this.IsRelative = isRelative;
            this.Value = value;
        }
    }
}
