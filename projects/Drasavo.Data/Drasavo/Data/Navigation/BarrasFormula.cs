/*
 * Works out a vessel's squat, under-keel clearance and safety depth from its dimensions,
 * displacement and speed. The block coefficient C is VolumeDisplacement / (Density/1000) /
 * (L·B·T). When C lies in 0.5–0.9 and depth/draft lies in 1.1–1.4, squat is C·V^2.08/30·S^(2/3),
 * where S compares the hull section to the water section. Otherwise squat is C·V²/100 in open
 * water or C·V²/50 in confined water. Each calculation returns a neutral value when length, beam
 * or draft is zero. CalcSafetyDepth combines a CATZOC allowance, the company tolerance and
 * CalcUKC, capped by the mariner's safety depth.
 */
using System;
using System.Linq;
using Drasavo.Data.ENC;
using Quamero.Data.IHO;

namespace Drasavo.Data.Navigation
{
    public class BarrasFormula : ISquatCalculation, ICompanyUKCPolicy, IVesseInfo
    {
        public double VesselLength { get; set; }

        public double VesselBeam { get; set; }

        public double VesselDraught { get; set; }

        public double DefaultSpeed { get; set; }

        /// <summary>
        /// The density is divided by 1000 in every block-coefficient formula, so with the default
        /// 1025 displacement is scaled by 1/1.025.
        /// </summary>
        public double Density { get; set; } = 1025;

        public double VolumeDisplacement { get; set; }


        public double VesselHeight { get; set; }
        #region citeria

        public double CompanyUKCPolicyOpenSeaDraughtPercentage { get; set; }

        public double CompanyUKCPolicyOpenSeaDraughtMeters { get; set; }

        public double CompanyUKCPolicyCoastalDraughtPercentage { get; set; }

        public double CompanyUKCPolicyCoastalDraughtMeters { get; set; }

        public double CompanyUKCPolicyApproachesHeel { get; set; }

        public double CompanyUKCPolicyApproachesDraughtMeters { get; set; }

        public double CompanyUKCPolicyBerthingBreadthPercentage { get; set; }

        public double CompanyUKCPolicyBerthingDraughtMeters { get; set; }
        #endregion

        /// <summary>
        /// Returns L·B·draft, or 0 when any factor is zero; callers guard against the zero result
        /// before dividing.
        /// </summary>
        public double CalcBlockVolume(double draft)
        {
            double blockVolume = 0;
            if (this.VesselLength != 0
                && this.VesselBeam != 0
                && draft != 0)
            {
                blockVolume = this.VesselLength * this.VesselBeam * draft;
            }
            return blockVolume;
        }

        /// <summary>
        /// With L=100, B=20, T=5 and VolumeDisplacement 8200: 8200/1.025/10000 = 0.8. A zero
        /// dimension divides by zero here.
        /// </summary>
        public double OverViewBlockCoeffcient
        {
            get
            {
                var blockVolume = this.CalcBlockVolume(this.VesselDraught);
                return VolumeDisplacement / (Density / 1000) / blockVolume;
            }
        }

        /// <summary>
        /// Mutates the route point: it fills any missing expected draft and displacement from the
        /// vessel defaults and stores a dynamic draft. It returns (squat, vertical clearance), or
        /// (0,0) when a dimension is zero.
        /// </summary>
        public (double, double) CalcSquat(RoutePoint routePoint)
        {
            double draft = routePoint.ExpectedDraft > 0 ? routePoint.ExpectedDraft : this.VesselDraught;
            routePoint.ExpectedDraft = draft;
            double disp = routePoint.ExpectedDisplacement > 0 ? routePoint.ExpectedDisplacement : this.VolumeDisplacement;
            routePoint.ExpectedDisplacement = disp;
            if (this.VesselLength != 0
                && this.VesselBeam != 0
                && draft != 0)
            {
                var LBD = this.CalcBlockVolume(draft);
                var C = disp / (Density / 1000) / LBD;

                double CsWithW = 0;
                double dTw = 0;
                double CsWithWdTw = 0;

                var SD = routePoint.MinimumChartedDepth / draft;
                // The condition for the detailed formula. For example C=0.8 with depth 6 and draft
                // 5 gives SD=1.2, which qualifies.
                bool inNext = 0.5 <= C && C <= 0.9 && 1.1 <= SD && SD <= 1.4 ? true : false;

                // The hull section B·T and the canal section width·depth are only set when depth
                // is charted, and the canal section only when the canal is at least as wide as the
                // beam; otherwise dTw stays 0.
                if (routePoint.MinimumChartedDepth != 0)
                {
                    CsWithW = (VesselBeam * draft);
                    if (routePoint.CanalWidth >= VesselBeam && routePoint.MinimumChartedDepth != 0)
                    {
                        dTw = (routePoint.CanalWidth * routePoint.MinimumChartedDepth);
                        CsWithWdTw = CsWithW / dTw;
                    }
                }

                double getTable = 0;
                double Vk2 = Math.Pow(routePoint.ExpectedSpeed, 2.08);
                double CxVk = (C * Vk2) / 30d;
                double m = 2d / 3d;

                double squatI = 0;
                double squatII = 0;

                // The open-water detailed formula uses an effective water section of depth·B·(7.7
                // + 20(1−C)²) in place of a canal cross-section.
                if (routePoint.UKCCalculationType == UKCCalculationType.OpenWater)
                {
                    if (inNext == true)
                    {
                        double tmpTwo = routePoint.MinimumChartedDepth * VesselBeam * (7.7 + 20 * Math.Pow(1 - C, 2));
                        squatI = Math.Pow(CsWithW / (tmpTwo - CsWithW), m);
                        getTable = CxVk * squatI;
                    }
                    else
                    {
                        // Simple open-water squat: C=0.8 at 10 knots gives 0.8·100/100 = 0.8.
                        getTable = (C * routePoint.ExpectedSpeed * routePoint.ExpectedSpeed) / 100;
                    }
                }
                else
                {
                    var tmp = CsWithW / (dTw - CsWithW);
                    if (dTw > 0 && inNext == true)
                    {
                        // The confined detailed formula is only used when a canal section exists;
                        // otherwise the simple confined rule applies.
                        squatII = Math.Pow(CsWithW / (dTw - CsWithW), m);
                        if (squatII > squatI)
                        {
                            getTable = CxVk * squatII;
                        }
                    }
                    else
                    {
                        // Simple confined squat is twice the open-water value: 1.6 for the same
                        // example.
                        getTable = (C * routePoint.ExpectedSpeed * routePoint.ExpectedSpeed) / 50;
                    }
                }

                double listCal = routePoint.CalcHeelAffect(VesselBeam);
                // The draft is scaled by the ratio of the route point's own density to its dynamic
                // density, then heel increase, swell and squat are added.
                double drftDyn = draft * routePoint.Density / routePoint.DynamicDensity;
                routePoint.SetDynamicDraft(drftDyn + listCal + routePoint.Swell + getTable);
                // Clearance overhead is the charted vertical clearance minus the height above the
                // waterline (VesselHeight − draft).
                double vc = routePoint.MinimumVerticalClearance - (VesselHeight - draft);
                return (getTable, vc);
            }
            return (0, 0);
        }

        /// <summary>
        /// Uses only the simple rule and the vessel's static draught: C·V²/100, doubled for
        /// confined water, and 0 when a dimension is zero.
        /// </summary>
        public double CalcSquat(double speed, UKCCalculationType calcType= UKCCalculationType.OpenWater)
        {
            if (this.VesselLength != 0
                && this.VesselBeam != 0
                && this.VesselDraught != 0)
            {
                var LBD = this.CalcBlockVolume(this.VesselDraught);
                var squat = (VolumeDisplacement / (Density / 1000) / LBD) * speed * speed / 100;
                if (calcType == UKCCalculationType.ConfindedWater)
                {
                    squat = squat * 2;
                }
                return squat;
            }
            return 0;
        }

        /// <summary>
        /// Returns charted depth minus the effective draft, computing squat at DefaultSpeed. With
        /// the default depth of 0 the result is negative.
        /// </summary>
        public double CalcUKC(UKCCalculationType uKCCalculationType, double chartedDepth = 0, double canalWidth = 0, double dynamicDensity = 0, double heel = 0, double swell = 0)
        {
            var draft = this.VesselDraught;
            var disp = this.VolumeDisplacement;

            if (this.VesselLength != 0
                && this.VesselBeam != 0
                && draft != 0)
            {
                var LBD = this.CalcBlockVolume(draft);
                var C = disp / (Density / 1000) / LBD;

                double CsWithW = 0;
                double dTw = 0;
                double CsWithWdTw = 0;

                var SD = chartedDepth / draft;
                bool inNext = 0.5 <= C && C <= 0.9 && 1.1 <= SD && SD <= 1.4 ? true : false;

                if (chartedDepth != 0)
                {
                    CsWithW = (VesselBeam * draft);
                    if (canalWidth >= VesselBeam && chartedDepth != 0)
                    {
                        dTw = (canalWidth * chartedDepth);
                        CsWithWdTw = CsWithW / dTw;
                    }
                }

                double getTable = 0;
                double Vk2 = Math.Pow(DefaultSpeed, 2.08);
                double CxVk = (C * Vk2) / 30d;
                double m = 2d / 3d;

                double squatI = 0;
                double squatII = 0;
                var tmp = CsWithW / (dTw - CsWithW);

                if (uKCCalculationType == UKCCalculationType.OpenWater)
                {
                    if (inNext == true)
                    {
                        var tmpTwo = chartedDepth * VesselBeam * (7.7 + 20 * Math.Pow(1 - C, 2));
                        squatI = Math.Pow(CsWithW / (tmpTwo - CsWithW), m);
                        getTable = CxVk * squatI;
                    }
                    else
                    {
                        getTable = (C * DefaultSpeed * DefaultSpeed) / 100;
                    }
                }
                else
                {
                    if (dTw > 0 && inNext == true)
                    {
                        squatII = Math.Pow(CsWithW / (dTw - CsWithW), m);
                        if (squatII > squatI)
                        {
                            getTable = CxVk * squatII;
                        }
                    }
                    else
                    {
                        getTable = (C * DefaultSpeed * DefaultSpeed) / 50;
                    }
                }

                var drft = this.VesselDraught;
                // Heel and swell are only applied when a dynamic density is given; otherwise the
                // result is depth − (draught + squat).
                if (dynamicDensity != 0)
                {
                    var listCal = CalcHeelAffect(heel);
                    var drftDyn = draft * this.Density / dynamicDensity;
                    drft = drftDyn + listCal + swell + getTable;
                    return chartedDepth - drft;
                }
                else
                {
                    return chartedDepth - (drft + getTable);
                }
            }
            // Without usable dimensions no squat is applied.
            return chartedDepth - this.VesselDraught;
        }

        /// <summary>
        /// Extra draft from heel, 0.5·B·sinθ + T·cosθ − T. For B=20, T=5 and 5°: 0.872 + 4.981 − 5
        /// ≈ 0.853.
        /// </summary>
        private double CalcHeelAffect(double heel)
        {
            if (heel != 0)
            {
                var sis = 0.5 * VesselBeam * Math.Sin(heel * GeogPosition.DEGREEStoRADIANS);
                var cs = VesselDraught * Math.Cos(heel * GeogPosition.DEGREEStoRADIANS);
                var z = sis + cs - VesselDraught;
                return z;
            }
            return 0;
        }

        /// <summary>
        /// Returns the larger of the fixed metre margin and the computed one for the area type; a
        /// null policy gives 0.
        /// </summary>
        public double CalcCompanyUKCTolerance(ICompanyUKCPolicy companyPolicy, UKCCompanyPolicyType uKCCompanyPolicyType)
        {
            double meterTolerance = 0;
            double precentageTolance = 0;
            if (companyPolicy != null)
            {
                switch (uKCCompanyPolicyType)
                {
                    case UKCCompanyPolicyType.OpenSea:
                        // A percentage of the draught: 10% of a 5 m draught gives 0.5.
                        precentageTolance = (companyPolicy.VesselDraught * companyPolicy.CompanyUKCPolicyOpenSeaDraughtPercentage) / 100;
                        meterTolerance = companyPolicy.CompanyUKCPolicyOpenSeaDraughtMeters;
                        break;
                    case UKCCompanyPolicyType.Coastal:
                        precentageTolance = (companyPolicy.VesselDraught * companyPolicy.CompanyUKCPolicyCoastalDraughtPercentage) / 100;
                        meterTolerance = companyPolicy.CompanyUKCPolicyCoastalDraughtMeters;
                        break;
                    case UKCCompanyPolicyType.Approaches:
                        // For approaches the computed part is the heel draft increase at the
                        // policy heel angle, not a percentage.
                        precentageTolance = (0.5 * companyPolicy.VesselBeam) * Math.Sin(companyPolicy.CompanyUKCPolicyApproachesHeel * GeogPosition.DEGREEStoRADIANS) + (companyPolicy.VesselDraught) * Math.Cos(companyPolicy.CompanyUKCPolicyApproachesHeel * GeogPosition.DEGREEStoRADIANS) - companyPolicy.VesselDraught;
                        meterTolerance = companyPolicy.CompanyUKCPolicyApproachesDraughtMeters;
                        break;
                    default:
                        // Berthing and any other type use a percentage of the beam.
                        precentageTolance = (companyPolicy.VesselBeam) * companyPolicy.CompanyUKCPolicyBerthingBreadthPercentage / 100;
                        meterTolerance = companyPolicy.CompanyUKCPolicyBerthingDraughtMeters;
                        break;
                }
            }

            return Math.Max(meterTolerance, precentageTolance);
        }

        /// <summary>
        /// Returns a fixed allowance plus a share of depth: A1 gives 0.5+1%, A2 and B give 1+2%, C
        /// gives 2+5%, and D or any other value gives 4+20%. For example 20 m at C gives 2 + 1 = 3.
        /// </summary>
        public double CalcCatZoc(double minimumChartedDepth, CATZOC catzoc)
        {
            double dynamicminimumChartedDepth = 0.0;
            double fetchedCatZoc = 0;
            switch (catzoc)
            {
                case CATZOC.A1:
                    dynamicminimumChartedDepth = 0.01;
                    fetchedCatZoc = 0.5 + minimumChartedDepth * dynamicminimumChartedDepth;
                    break;
                case CATZOC.A2:
                case CATZOC.B:
                    dynamicminimumChartedDepth = 0.02;
                    fetchedCatZoc = 1 + minimumChartedDepth * dynamicminimumChartedDepth;
                    break;
                case CATZOC.C:
                    dynamicminimumChartedDepth = 0.05;
                    fetchedCatZoc = 2 + minimumChartedDepth * dynamicminimumChartedDepth;
                    break;
                case CATZOC.D:
                    dynamicminimumChartedDepth = 0.2;
                    fetchedCatZoc = 4 + minimumChartedDepth * dynamicminimumChartedDepth;
                    break;
                default:
                    dynamicminimumChartedDepth = 0.2;
                    fetchedCatZoc = 4 + minimumChartedDepth * dynamicminimumChartedDepth;
                    break;
            }

            return fetchedCatZoc;
        }

        /// <summary>
        /// Returns the mariner's safety depth when the charted depth is shallower than the draught.
        /// Otherwise it returns the smaller of that value and the sum of the CATZOC allowance,
        /// company tolerance and open-water UKC.
        /// </summary>
        public double CalcSafetyDepth(IRouteValidationOptions routeValidationOptions, ICompanyUKCPolicy companyPolicy, double minimumChartedDepth, CATZOC catzoc, UKCCompanyPolicyType uKCCompanyPolicyType)
        {
            if (minimumChartedDepth < this.VesselDraught)
            {
                return routeValidationOptions.MarinerSafetyDepth;
            }
            else
            {
                var catZoc = this.CalcCatZoc(minimumChartedDepth, catzoc);
                var companyUKCTolrance = this.CalcCompanyUKCTolerance(companyPolicy, uKCCompanyPolicyType);
                var uKC = this.CalcUKC(UKCCalculationType.OpenWater, minimumChartedDepth);
                var retrivedDepth = (catZoc + companyUKCTolrance + uKC);
                if (retrivedDepth < routeValidationOptions.MarinerSafetyDepth)
                {
                    return retrivedDepth;
                }
                return routeValidationOptions.MarinerSafetyDepth;
            }
        }
    }
}
