/*
 * Builds one under-keel clearance report row for a route point: most values become formatted text,
 * while displacement, block volume, block coefficient and the safe verdict are SkCell values that
 * also carry a colour. The block coefficient is worked out first from the current voyage plan and,
 * when it exceeds 1, marks those four cells orange, or red for the coefficient itself. The safe
 * verdict compares the point's clearance with the sum of its CATZOC tolerance and the company
 * policy tolerance.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.ValueConverters;
using SkiaSharp;

namespace Quamero.SkiaUI.Reporting
{
    public class UKCReportItem
    {
        #region New Vessel Data Fields

        public SkCell ExpectedDisplacement { get; set; } = new SkCell();

        public SkCell BlockVolume { get; set; } = new SkCell();

        public SkCell Cb { get; set; } = new SkCell();

        public SkCell Safe { get; set; } = new SkCell();

        #endregion New Vessel Data Fields

        public UKCReportItem(RoutePoint rpt)
        {
            var view = string.Empty;
            EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();
            double blockVolume = 0;
            double cb = 0;

            // Without a current voyage plan, block volume and cb stay 0, so none of the cells are
            // coloured and Cb shows "0.00".
            if (Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan != null)
            {
                blockVolume = Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan.CalcBlockVolume(rpt.ExpectedDraft);
                // For example, a density of 1000 makes the divisor 1, so a displacement of 9000
                // over a block volume of 10000 gives 0.90.
                cb = rpt.ExpectedDisplacement / (rpt.Density / 1000) / blockVolume;
            }

            // CalcSquat runs on the point's route before any of the point's values are read, so
            // the squat, dynamic draft and clearance formatted below are read after it.
            rpt.Route.CalcSquat(rpt);
            this.WayPt = rpt.Number.ToString();
            this.MinimumChartedDepth = string.Format("{0:0.0} {1} [{2}]", rpt.MinimumChartedDepth, "m", rpt.DepthSource);
            // The raw Catzoc value is cast to the CATZOC enum so the converter can give its
            // display name; the tolerance in metres is appended to that name further down.
            var cvalue = (Data.IHO.CATZOC)rpt.Catzoc;
            view = System.Convert.ToString(converter.Convert(cvalue, typeof(string), null, null));
            Catzoc = view;
            TideHeight = string.Format("{0:0.0} {1}", rpt.Tide.Height, "m");
            DynamicDraft = string.Format("{0:0.0} {1}", rpt.DynamicDraft, "m");
            ExpectedSpeed = string.Format("{0:0.0} {1}", rpt.ExpectedSpeed, "kn");

            ExpectedDisplacement.Text = string.Format("{0:0.0} {1}", rpt.ExpectedDisplacement, "t");
            if(cb > 1)
            {
                ExpectedDisplacement.TextColor = SKColors.Orange;
            }
            // Unlike the other cells, block volume is printed without rounding.
            BlockVolume.Text = string.Format("{0} {1}", blockVolume, "t");
            if (cb > 1)
            {
                BlockVolume.TextColor = SKColors.Orange;
            }
            Cb.Text = string.Format("{0:0.00}", cb);
            if (cb > 1)
            {
                Cb.TextColor = SKColors.Red;
            }

            view = System.Convert.ToString(converter.Convert(rpt.UKCCalculationType, typeof(string), null, null));
            Calculation = view;
            Squat = string.Format("{0:0.0} {1}", rpt.Squat, "m");
            UKC = string.Format("{0:0.0} {1}", rpt.UnderKeelClearance, "m");


            var tolerance = rpt.CalcCatZoc();
            var additional = string.Format(" ({0:0.0} {1})", tolerance, "m");
            Catzoc += additional;

            var companyVal = rpt.CalculateCompanyUKCTolerance(Drasavo.Data.VoyagePlan.VoyagePlan.CompanyUKCPolicy);
            additional = string.Format(" ({0:0.0} {1})", companyVal, "m");
            view = System.Convert.ToString(converter.Convert(rpt.UKCCompanyPolicyType, typeof(string), null, null));
            UKCPolicy = view + System.Environment.NewLine + additional;


            var final = tolerance + companyVal;
            var safedepth = rpt.CalcSafetyDepth(Drasavo.Data.VoyagePlan.VoyagePlan.CompanyUKCPolicy);
            SafeDepth = string.Format("{0:0.0} {1}", safedepth, "m");

            // Yes only when clearance strictly exceeds the combined tolerance: 2.0 against 0.5 +
            // 1.0 gives Yes, while 1.5 against the same gives No.
            Safe.Text = (rpt.UnderKeelClearance - final > 0) ? "Yes": "No";
            if (cb > 1)
            {
                Safe.TextColor = SKColors.Orange;
            }


        }
        public string WayPt { get; set; }
        public string MinimumChartedDepth { get; set; }
        public string Catzoc { get; set; }
        public string TideHeight { get; set; }
        public string DynamicDraft { get; set; }
        public string ExpectedSpeed { get; set; }
        public string Calculation { get; set; }
        public string Squat { get; set; }
        public string UKC { get; set; }
        public string UKCPolicy { get; set; }
        public string SafeDepth { get; set; }



    }
}
