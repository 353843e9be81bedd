/*
 * Settings contract for plan validation: which route checks run, the data root folder, mariner
 * safety contour and depth, and the download product choice.
 */
namespace Drasavo.UI.Utils.HelperClasses
{
    public interface IPlanValitorSettings
    {
        bool RouteValidationCheckENC { get; set; }
        bool RouteValidationCheckAIO { get; set; }

        string RootDataFolder { get; set; }

        double MarinerSafetyContour { get; set; }
        double MarinerSafetyDepth { get; set; }
        bool ShowCatCAttributesForSearch { get; set; }

        int DownLoadProduct { get; set; }
       
    }
}
