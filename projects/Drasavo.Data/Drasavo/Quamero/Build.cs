namespace Drasavo.Quamero
{
    /// <summary>
    /// Brand specific builds/option related to tradptionally indicated by SYSTEM option codes
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// Not used for business logic, just to assist developers identify the system version
        /// </summary>
        public static int MinorVersion;
    }
}
