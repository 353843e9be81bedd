using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// Gives read-only access to the mariner's lines and annotations for validation.
    /// </summary>
    public interface IMarinerObjectValidation
    {
        /// <summary>
        /// All the mariner's lines
        /// </summary>
        LineCollection Lines
        {
            get;
        }

        /// <summary>
        /// All the mariner's annotations
        /// </summary>
        Annotations Annotations
        {
            get;
        }
    }
}
