namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Selectable interface for spatial  objects
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Selection state, settable by callers.
        /// </summary>
        bool IsSelected
        {
            get;
            set;
        }
    }
}
