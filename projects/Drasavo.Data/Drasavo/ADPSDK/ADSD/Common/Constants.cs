namespace Drasavo.ADPSDK.ADSD.Common
{
    /// <summary>
    /// Names shared by the viewer client and the viewer process.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Local named pipe the viewer process listens on.
        /// </summary>
        public const string PipeName = "ADSDViewerApi";
    }
}
