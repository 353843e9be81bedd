/*
 * Page orientation kept in ReportFormat.Orientation; an unset field reads as Portrait, the first
 * value.
 */
namespace Quamero.SkiaUI.Reporting
{
    public enum PDFPageOrientation
    {
        Portrait,
        Landscape,
    }
}
