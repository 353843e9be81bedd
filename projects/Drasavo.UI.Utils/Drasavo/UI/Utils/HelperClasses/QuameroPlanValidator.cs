using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.Spatial;
using Drasavo.OEM.DataModel;
using Drasavo.UI.Utils.LayerProviders;
using Quamero.Data.S100;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.GlobeViewer.GlobeView;

namespace Drasavo.UI.Utils.HelperClasses
{
    /// <summary>
    /// The plan validation the validation panel runs: PlanValidator's chart, mariner object and
    /// publication checks, then, as the settings ask, the piracy attacks (PiracyLayerProvider),
    /// the navigational warnings and the drill rigs (MODU) near each leg, written as annotations
    /// tagged with the leg. Only the legs this run re-checked get them, since only their earlier
    /// automatic annotations were cleared.
    /// </summary>
    public class QuameroPlanValidator : PlanValidator
    {
        private readonly IQuameroPlanValitorSettings quameroSettings;
        private readonly KMLLayerProvider navWarningsLayerProvider;
        private readonly KMLLayerProvider moduLayerProvider;

        public QuameroPlanValidator(ICellModelLoader cellDataModelLoader, ENCManager encManager, AbstractSQLDBManager sqLiteDBManager, IQuameroPlanValitorSettings settings, KMLLayerProvider navWarningsLayerProvider = null, KMLLayerProvider moduLayerProvider = null)
            : base(cellDataModelLoader, encManager, sqLiteDBManager, settings, navWarningsLayerProvider, moduLayerProvider)
        {
            quameroSettings = settings;
            this.navWarningsLayerProvider = navWarningsLayerProvider;
            this.moduLayerProvider = moduLayerProvider;
        }

        public override void RunValidation()
        {
            var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();
            // Leg number -> the leg's two ends, for the legs the base run clears and re-checks.
            var legs = new Dictionary<int, GPoint[]>();
            if (route != null)
            {
                foreach (var startOfLeg in route.RoutePoints.Where(rp => !rp.IsLegValidated && rp.NextRoutePoint != null))
                {
                    legs[startOfLeg.Number] = new[] { startOfLeg.Point, startOfLeg.NextRoutePoint.Point };
                }
            }

            base.RunValidation();

            if (legs.Count == 0)
            {
                return;
            }

            try
            {
                if (quameroSettings.RouteValidationCheckPiracy && PiracyLayerProvider.Provider != null)
                {
                    ProgressChanged(this, new ProgressChangedEventArgs(100, "Checking piracy"));
                    // RouteCheck keys its legs from 0: leg number minus one.
                    foreach (var leg in PiracyLayerProvider.Provider.RouteCheck())
                    {
                        if (legs.ContainsKey(leg.Key + 1))
                        {
                            foreach (PiracyAttack attack in leg.Value)
                            {
                                writer.AddAnnotation(attack, leg.Key + 1);
                            }
                        }
                    }
                }

                if (quameroSettings.RouteValidationCheckNavarea && navWarningsLayerProvider != null)
                {
                    ProgressChanged(this, new ProgressChangedEventArgs(100, "Checking navigational warnings"));
                    // A warning (folder) near a leg is written once, against the first such leg.
                    foreach (Folder folder in navWarningsLayerProvider.FoldersDictionary.Values)
                    {
                        int leg = FirstLegNear(legs, folder.PlaceMarkDictionary.Values, quameroSettings.NavWarningLayerSafetyRadius);
                        if (leg > 0)
                        {
                            writer.AddAnnotation(folder, leg);
                        }
                    }
                }

                if (quameroSettings.RouteValidationCheckModu && moduLayerProvider != null)
                {
                    ProgressChanged(this, new ProgressChangedEventArgs(100, "Checking drill rigs"));
                    foreach (Folder folder in moduLayerProvider.FoldersDictionary.Values)
                    {
                        foreach (PlaceMark placeMark in folder.PlaceMarkDictionary.Values)
                        {
                            int leg = FirstLegNear(legs, new[] { placeMark }, quameroSettings.ModuWarningsSafetyRaduis);
                            if (leg > 0)
                            {
                                writer.AddAnnotation(placeMark, leg);
                            }
                        }
                    }
                }

                UpdateResults(legs.Keys.Max(), "Validation complete");
                VoyagePlan.CurrentPlan.SaveToDB();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The number of the first leg that passes within radius nautical miles of a point of the
        /// placemarks (KML points: X longitude, Y latitude); 0 when none does.
        /// </summary>
        private static int FirstLegNear(Dictionary<int, GPoint[]> legs, IEnumerable<PlaceMark> placeMarks, double radius)
        {
            foreach (var leg in legs.OrderBy(l => l.Key))
            {
                foreach (PlaceMark placeMark in placeMarks.Where(p => p.Points != null))
                {
                    if (placeMark.Points.Any(p => new GeogPosition(p.Y, p.X).ProximityCheck(leg.Value, radius)))
                    {
                        return leg.Key;
                    }
                }
            }

            return 0;
        }
    }
}
