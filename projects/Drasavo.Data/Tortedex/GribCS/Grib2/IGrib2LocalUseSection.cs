namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    ///  def. only used by NCEP
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F0C7EF3D-70F6-4820-8CE5-70E657C8C9F9")]
    public interface IGrib2LocalUseSection
    {
        /// <summary>
        /// Raw bytes of the local use section, which is optional in a GRIB 2 message; its content
        /// is defined by the producing centre.
        /// </summary>
        byte[] getBytes();

        /// <summary>
        /// Length of this section in octets.
        /// </summary>
        int getLength();

        /// <summary>
        /// Number of this section, 2 in the section list.
        /// </summary>
        int getSection();

    }
}
