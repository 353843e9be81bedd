/*
 * Display settings for AIO notices. It extends the S52 options with one visibility control each
 * for no-information, temporary, preliminary and ENC preliminary notices, plus controls for
 * labels, area fills and area boundaries. The four notice controls feed the presenter factory's
 * visibility checks, and AIOThemedPresenter reads Fill and Boundary when it draws.
 */
using Drasavo.Data.S52;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOOptions : S52Options
    {
        public VisibilityControl NoInformationNotices { get; private set; }
        public VisibilityControl TemporaryNotices { get; private set; }
        public VisibilityControl PreliminaryNotices { get; private set; }
        public VisibilityControl ENCPreliminaryNotices { get; private set; }
        public VisibilityControl Label { get; private set; }
        public VisibilityControl Fill { get; private set; }
        public VisibilityControl Boundary { get; private set; }

        public AIOOptions()
        {
            NoInformationNotices = new VisibilityControl("AIO-NoInfo", "Display AIO No Information Notices", true, true, false);
            TemporaryNotices = new VisibilityControl("AIO-Temp", "Display AIO Temporary Notices", true, true, false);
            PreliminaryNotices = new VisibilityControl("AIO-Prelim", "Display AIO Preliminary Notices", true, true, false);
            ENCPreliminaryNotices = new VisibilityControl("AIO-ENCPre", "Display AIO ENC Preliminary Notices", true, true, false);

            // Label takes the ManufacturerText71 control from the text groups, then sets its
            // description and turns it on.
            Label = TextGroupVisibility.ManufacturerText71;
            Label.Description = "Display AIO notice labels";
            Label.IsVisible = true;
            Fill = new VisibilityControl("AIO-Fill", "Display AIO notice area fills", true, true, false);
            Boundary = new VisibilityControl("AIO-Boundary", "Display AIO notice area boundaries", true, true, false);
        }
    }
}
