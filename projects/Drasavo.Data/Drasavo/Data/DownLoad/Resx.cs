/*
 * Delegate types for weather overlays with progress reporting, file import and upload, plus a SENC
 * feature enum.
 */
using System;


namespace Drasavo.Data.DownLoad
{
    public delegate void GenerateWeatherOverlays(IProgress<String> progress);
    public delegate void ImportFile(String fileName);
    public delegate void UploadFile(string fileName);

    public enum SENCFeature
    {
        Undefined,
        CoverageDefined
    }
}
