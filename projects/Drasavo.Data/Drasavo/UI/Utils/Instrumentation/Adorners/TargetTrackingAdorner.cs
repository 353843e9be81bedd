/*
 * Draws ARPA and AIS targets as chart symbols on a Skia canvas above the globe view, together with
 * the own-ship AIS activation ring. Render is the entry point: it plots every tracked ARPA target
 * first and collects their IDs, then filters the AIS display list by the router settings and by
 * limits on active and sleeping targets. AIS targets whose ID matches an ARPA target are skipped
 * and raised as a caution. PlotTarget picks the symbol set for each target and calls helpers for
 * labels, vectors, outlines, track lines and aid-to-navigation marks. The enable and shutdown
 * handlers attach and detach repaint callbacks on the trackers, and a theme change clears the
 * cached pens.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.UI.Utils.Instrumentation.Adorners
{
    // Note!! This adorner is also used to place AIS symbology on the screen.


    public class TargetTrackingAdorner : AdornerBase

    {
        /// <summary>
        /// Last instance built; the constructor sets it, so it points to the most recently created
        /// adorner.
        /// </summary>
        public static TargetTrackingAdorner TheAdorner;

        /// <summary>
        /// Cached pens built on first read by the properties below. ThemeChanged sets them to null
        /// so the next read builds them again with the new theme colours.
        /// </summary>
        private SKPaint pastTrackTargetPen;
        private SKPaint pastTrackPen;
     

         /// <summary>
         /// The instrument panel passed in becomes the fix source for the range ring. The event
         /// subscriptions, however, go through the static InstrumentPanel.TheInstrumentPanel, so
         /// that instance must already exist when the constructor runs.
         /// </summary>
         public TargetTrackingAdorner(GlobePresenter presenter, InstrumentPanel instrumentPanel) : base(presenter)
         {
            OnFix = instrumentPanel;

            // These handlers add and remove repaint callbacks on the AIS and ARPA trackers when
            // those receivers start or stop.
            InstrumentPanel.TheInstrumentPanel.OnAISEnabled += OnAISEnabled;
            InstrumentPanel.TheInstrumentPanel.OnARPAEnabled += OnARPAEnabled;
            InstrumentPanel.TheInstrumentPanel.OnAISShutDown += OnAISShutDown;
            InstrumentPanel.TheInstrumentPanel.OnARPAShutDown += OnARPAShutdown;
            AdornerHelper.OnThemeChange += ThemeChanged;

            // Assigned after all subscriptions, so other code reading TheAdorner sees an adorner
            // that is already wired.
            TheAdorner = this;
        }

        /// <summary>
        /// Only drops the cached pens. Nothing is rebuilt here; the PastTrack properties create new
        /// pens on their next read.
        /// </summary>
        public void ThemeChanged(string theme)
        {
            pastTrackPen = null;
            pastTrackTargetPen = null;
        }

        /// <summary>
        /// Dotted pen built with the CHBLK colour. PlotTrackHistory uses it for the line from a
        /// target's last logged point to its current position.
        /// </summary>
        public SKPaint PastTrackTargetPen
        {
            get
            {
                if (pastTrackTargetPen == null)
                {
                    pastTrackTargetPen = AdornerHelper.PenProvider.Invoke("DOTT-2", S52Brush.CHBLK);
                }
                return pastTrackTargetPen;
            }
        }

        /// <summary>
        /// Dotted pen built with the DNGHL colour. It is lazily cached and reset on theme change
        /// like the pen above.
        /// </summary>
        public SKPaint PastTrackPen
        {
            get
            {
                if (pastTrackPen == null)
                {
                    pastTrackPen = AdornerHelper.PenProvider.Invoke("DOTT-2", S52Brush.DNGHL);
                }

                return pastTrackPen;
            }
        }

        /// <summary>
        /// Gate for flashing elements: set-alarm red symbols, lost-target marks and red vector
        /// ticks are drawn only while this is true. Its setter is private, so only this class can
        /// change it.
        /// </summary>
        private bool Flash { set; get; }

        /// <summary>
        /// Both receiver properties read through the static instrument panel on every access, so
        /// they follow that panel's current receiver objects and are not cached.
        /// </summary>
        public AISReciever AISReceiver
        {
            get { return InstrumentPanel.TheInstrumentPanel.AISReceiver; }
        }
        public ARPAReceiver ARPAReceiver
        {
            get { return InstrumentPanel.TheInstrumentPanel.ARPAReceiver; }
        }

        /// <summary>
        /// Has no effect on Render; it only feeds IsAISActivationZoneEnabled.
        /// </summary>
        public bool IsAISDisplayEnabled { get; set; }

        /// <summary>
        /// True only when the panel exists, the router config enables the activation zone, and
        /// IsAISDisplayEnabled is set. With no panel it returns false, which avoids a null
        /// dereference.
        /// </summary>
        public bool IsAISActivationZoneEnabled
        {
            get
            {
                if (InstrumentPanel.TheInstrumentPanel == null)
                    return false;

                return InstrumentPanel.TheInstrumentPanel.RouterConfig.AisActivationZoneEnabled && IsAISDisplayEnabled;
            }
        }

        /// <summary>
        /// Per-frame entry point. ARPA targets are drawn before AIS targets because AIS targets
        /// that share an ID with a plotted ARPA target are suppressed. Each target gets its own
        /// try/catch, so one bad target does not stop the others from drawing. The outer try covers
        /// the bounds lookup and the activation ring.
        /// </summary>
        public override void Render(SKCanvas drawingContext)
        {
            // Holds the IDs of ARPA targets that plotted without throwing. The AIS loop checks it
            // to avoid drawing two symbols for one vessel.
            List<string> associatedAisTargetIds = new List<string>();

            if (base.IsEnabled)
            {
                try
                {
                    // Pixel bounds of the visible view. PlotTarget uses them to skip targets whose
                    // screen position falls outside.
                    GBounds pixelBounds = GISView.GetPixelBounds();

                    // ARPA targets are drawn only when the panel and receiver exist, the tracker
                    // is tracking, a rotation presenter is available, and the config both enables
                    // ARPA and marks it visible. If any check fails, the whole ARPA block is
                    // skipped.
                    if ( (InstrumentPanel.TheInstrumentPanel != null) &&
                         (ARPAReceiver != null) &&
                         (ARPAReceiver.ARPATracker.IsTracking) &&
                         (AdornerHelper.GetWayPointRotationPresenter != null) &&
                         (InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPAEnabled) &&
                         (InstrumentPanel.TheInstrumentPanel.RouterConfig.IsARPAVisible))
                    {
                        // Builds a new list from the tracker's collection, so the loop indexes
                        // into a snapshot. Later changes to the tracker's collection during this
                        // frame do not affect the loop.
                        List<IARPATarget> targetList = new List<IARPATarget>(ARPAReceiver.ARPATracker.Targets);

                        // Walks the list from the last index to the first, so the first target in
                        // the list is drawn last and ends up on top.
                        for (int i = targetList.Count() - 1; i >= 0; i--)
                        {
                            // Display the main display of the target
                            IARPATarget target = targetList[i];

                            try
                            {
                                // Each target is drawn three times, with longitude shifts of 0,
                                // -360 and +360 degrees, so it also appears on the wrapped copies
                                // of the map east and west. Copies that land outside pixelBounds
                                // are skipped inside PlotTarget.
                                PlotTarget(drawingContext, target, pixelBounds, 0f);
                                PlotTarget(drawingContext, target, pixelBounds, -360f);
                                PlotTarget(drawingContext, target, pixelBounds, 360f); 
                                // The ID is recorded only if all three PlotTarget calls returned.
                                // Because PlotTarget catches its own exceptions, this in practice
                                // covers every non-throwing pass.
                                associatedAisTargetIds.Add(target.ID);
                            }
                            catch (Exception err)
                            {
                                // The exception is handed to ExceptionHandler and the loop
                                // continues with the next ARPA target.
                                new ExceptionHandler(err);
                            }
                        }
                    }

                    //Display AIS target content in the adornment
                    if ((InstrumentPanel.TheInstrumentPanel != null) &&
                        (AISReceiver != null) &&
                        (AISReceiver.AISTracker.IsTracking) &&
                        (AdornerHelper.GetWayPointRotationPresenter != null) &&
                        (InstrumentPanel.TheInstrumentPanel.RouterConfig.IsAISVisible))
                    {
                        // Own-ship entries are removed before any other filter runs, so the own
                        // vessel is never drawn here as a target.
                        List<IAISTarget> AISTargetList = InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.DisplayList.Where(a => !a.IsOwnShip).ToList();

                        if (AISTargetList != null)
                        {
                            // Apply AIS filtering
                            if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplaySleeping)
                            {
                                // Sleeping targets are hidden completely when the config turns off
                                // sleeping display. The class A/B options in the else branch only
                                // apply when sleeping display is on.
                                AISTargetList = AISTargetList.Where(a => !a.IsSleeping).ToList();
                            }
                            else
                            {
                                // Display sleeping class A?
                                if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplaySleepingClassA)
                                {
                                    // Keeps awake targets and sleeping targets whose upper-cased
                                    // Class lacks "CLASS A". For example, a sleeping "Class A"
                                    // target is removed, while a sleeping "Class B" target stays.
                                    // The next filter does the same for class B.
                                    AISTargetList = AISTargetList.Where(a => !a.IsSleeping || (a.IsSleeping && !a.Class.ToUpper().Contains("CLASS A"))).ToList();
                                }

                                // Display sleeping class B?
                                if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplaySleepingClassB)
                                {
                                    AISTargetList = AISTargetList.Where(a => !a.IsSleeping || (a.IsSleeping && !a.Class.ToUpper().Contains("CLASS B"))).ToList();
                                }
                            }

                            // Display Class A only - Filter out class b
                            if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AisFilterEnabled)
                            {
                                // Keeps only targets whose Class contains an uppercase "A",
                                // whatever their sleeping state. This is a case-sensitive
                                // substring test on the raw Class text.
                                AISTargetList = AISTargetList.Where(a => a.Class.Contains("A")).ToList(); // Classes are 'Class A' and 'Class B'
                            }

                            // AtoNs
                            if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplayAtoN)
                            {
                                AISTargetList = AISTargetList.Where(a => !a.IsAidToNavigation).ToList();
                            }

                            // SAR
                            if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplaySARAircraft)
                            {
                                AISTargetList = AISTargetList.Where(a => !a.IsAircraftSAR).ToList();
                            }

                            // Base station
                            if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplayBaseStation)
                            {
                                AISTargetList = AISTargetList.Where(a => !a.IsBaseStation).ToList();
                            }

                            // SART
                            if (!InstrumentPanel.TheInstrumentPanel.RouterConfig.AisDisplaySART)
                            {
                                AISTargetList = AISTargetList.Where(a => !a.IsSart).ToList();
                            }

                            // Running counters for the limit check below. Because they count in
                            // list order, targets earlier in the filtered list get the active
                            // slots first.
                            int sleepingTargetCount = 0;
                            int activeTargetCount = 0;

                            foreach (IAISTarget target in AISTargetList)
                            {
                                try
                                {
                                    if (target != null)
                                    {
                                        //
                                        // AIS-493: Check if the target is allowed to display by MaxActive or MaxSleeping and mark target as asleep if too many are active.
                                        //
                                        bool allowDisplay = false;

                                        // The cast to AISTarget assumes the concrete type. Any
                                        // other IAISTarget implementation throws here, and the
                                        // catch below skips that target.
                                        if (!((AISTarget)target).IsSleeping)
                                        {
                                            ++activeTargetCount;
                                            // For example, with AisMaxActiveTargetCount 2 and
                                            // three awake targets T1, T2 and T3, the counter
                                            // reaches 3 at T3, so allowDisplay is false for it.
                                            allowDisplay = activeTargetCount <= InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxActiveTargetCount;

                                            // This writes to the target itself: an awake target
                                            // over the active limit is marked sleeping. It stays
                                            // marked after this frame and falls through to the
                                            // sleeping count below.
                                            if (!allowDisplay)
                                                ((AISTarget)target).IsSleeping = true;
                                        }

                                        // Both genuinely sleeping targets and targets demoted just
                                        // above are counted here. Continuing the example, with
                                        // AisMaxSleepingTargetCount 1, the demoted T3 becomes
                                        // sleeping target 1 and is still shown, but as a sleeping
                                        // symbol.
                                        if (((AISTarget)target).IsSleeping)
                                        {
                                            ++sleepingTargetCount;
                                            allowDisplay = sleepingTargetCount <= InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxSleepingTargetCount;
                                        }

                                        // Targets over both limits are neither drawn nor checked
                                        // for ARPA association.
                                        if (allowDisplay)
                                        {
                                            // Check if this AIS target is associated with ARPA target (using the same ID). This prevents AIS and ARPA displaying over the existing target
                                            if (associatedAisTargetIds.Contains(target.ID))
                                            {
                                                string description = string.Format("AIS target {0} has been associated with ARPA target using the same ID and filtered from display.", target.ID);
                                                // An AIS target that shares an ID with a plotted
                                                // ARPA target gets a TargetAssociation caution and
                                                // is not drawn. The ARPA symbol then stands for that
                                                // vessel.
                                                InstrumentPanel.TheInstrumentPanel.AISReceiver.SetCaution(AlertType.TargetAssociation, target.ID, description);
                                            }
                                            else
                                            {
                                                // When there is no matching ARPA ID, any earlier
                                                // association alert for this ID is cleared before
                                                // drawing. This keeps the alert in step with the
                                                // current frame.
                                                InstrumentPanel.TheInstrumentPanel.AISReceiver.ResetAlert(AlertType.TargetAssociation, target.ID);

                                                PlotTarget(drawingContext, target, pixelBounds, 0f);
                                                PlotTarget(drawingContext, target, pixelBounds, -360f);
                                                PlotTarget(drawingContext, target, pixelBounds, 360f);
                                            }
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    new ExceptionHandler(err);
                                }
                            }
                        }
                    }

                    // Display the target activation zone
                    PlotAISActivationZone(drawingContext);
                }
                catch (Exception err)
                {
                    // Catches failures of the bounds lookup, filtering or activation ring. When
                    // one occurs, the rest of the frame's target drawing is abandoned.
                    new ExceptionHandler(err);
                }
            }
        }

        /// <summary>
        /// Draws a ring of AisActivateRange nautical miles around own ship with the AIS pen. It
        /// draws only while the activation zone is enabled, so it depends on both the config flag
        /// and IsAISDisplayEnabled.
        /// </summary>
        public void PlotAISActivationZone(SKCanvas drawingContext)
        {
            if (IsAISActivationZoneEnabled)
            {
                DrawRangeRing(drawingContext, AdornerHelper.AisPen, InstrumentPanel.TheInstrumentPanel.RouterConfig.AisActivateRange); // in NM
            }
        }

        /// <summary>
        /// A reference to the fix handler that provides the ships
        /// current position.
        /// </summary>
        private IFixHandler OnFix { get; set; }

        /// <summary>
        /// Converts a radius in nautical miles into screen pixels and draws a circle around the
        /// latest fix. Nothing is drawn when there is no fix or no view.
        /// </summary>
        private void DrawRangeRing(SKCanvas drawingContext, SKPaint pen, double nm)
        {
            // OnFix is the instrument panel set in the constructor. The latest fix it returns
            // gives the ring centre.
            IFix f = OnFix.GetLatest();
            if (((f != null)) && (GISView != null))
            {
                GPoint point1 = new GPoint(f.GeogPosition.Longitude, f.GeogPosition.Latitude);

                // Get a second point vertically 
                double latDiff = f.GeogPosition.Latitude + nm / 60.0;
                // The second point lies due north: one nautical mile equals one minute of
                // latitude, so nm/60 gives degrees. For example, a 3 NM ring adds 0.05 degrees of
                // latitude to the ship's position.
                TextPoint p = new TextPoint(latDiff, f.GeogPosition.Longitude);

                // The radius is measured on screen as the pixel distance between centre and north
                // point. Using the Euclidean distance keeps the length right even when a rotated
                // view moves the north point off the vertical.
                System.Numerics.Vector2 cVec2 = GISView.GetPixelPoint(point1);
                GPoint point = new GPoint((float)p.Longitude, (float)p.Latitude);
                System.Numerics.Vector2 tVec2 = GISView.GetPixelPoint(point);

                double dw = Math.Abs(tVec2.X - cVec2.X);
                double dh = Math.Abs(tVec2.Y - cVec2.Y);
                float screenRadius = (float)Math.Sqrt(dw * dw + dh * dh);

                drawingContext.DrawCircle(PointAdapter.Convert(cVec2), screenRadius, pen);
            }
        }

        /// <summary>
        /// Draws one line from the last logged track point for vesselID to toPt. Both ends are
        /// shifted by longOffset so the line follows the wrapped map copy. Nothing is drawn when
        /// AIS target tracking is off, when no point is logged, or when there is no view. Errors
        /// are caught and passed to ExceptionHandler.
        /// </summary>
        public void PlotTrackHistory(SKCanvas drawingContext, string vesselID, GeogPosition toPt, float longOffset)
        {
            try
            {
                if (InstrumentPanel.TheInstrumentPanel.RouterConfig.IsTrackingAISTargets)
                {
                    // PlotTarget looks up the logger key as "AIS " followed by the MMSI, so that
                    // format must match whatever key the track logger stores.
                    TrackPoint p = InstrumentPanel.TheInstrumentPanel.VesselTrackLogger.LastTrackPoint(vesselID);

                    if (p != null)
                    {
                        GeogPosition fromPt = p.GeogPosition;
                        // GPoint takes longitude first, unlike TextPoint elsewhere in this class,
                        // which takes latitude first.
                        GPoint from = new GPoint(fromPt.Longitude + longOffset, fromPt.Latitude);
                        GPoint to = new GPoint(toPt.Longitude + longOffset, toPt.Latitude);

                        if (GISView != null)
                        {
                            System.Numerics.Vector2 p1 = GISView.GetPixelPoint(from);
                            System.Numerics.Vector2 p2 = GISView.GetPixelPoint(to);

                            AdornerHelper.PlotLine(drawingContext, PastTrackTargetPen, PointAdapter.Convert(p1), PointAdapter.Convert(p2));
                        }
                    }
                }

            }
            catch (Exception err)
            {
                new ExceptionHandler(err);
            }
        }

        /// <summary>
        /// Every call adds RefreshAdorner, and the base OnUpdate if it is set, to the AIS tracker's
        /// update event. Delegates stack, so each enable call needs one matching OnAISShutDown to
        /// remove what it added.
        /// </summary>
        private void OnAISEnabled()
        {
            if (this.AISReceiver != null)
            {
                this.AISReceiver.AISTracker.OnUpdate += RefreshAdorner;

                if (this.OnUpdate != null)
                {
                    AISReceiver.AISTracker.OnUpdate += this.OnUpdate;
                }
            }
        }

        /// <summary>
        /// Mirrors OnAISEnabled for the ARPA tracker.
        /// </summary>
        private void OnARPAEnabled()
        {
            if (this.ARPAReceiver != null)
            {
                this.ARPAReceiver.ARPATracker.OnUpdate += RefreshAdorner;

                if (this.OnUpdate != null)
                {
                    ARPAReceiver.ARPATracker.OnUpdate += this.OnUpdate;
                }
            }
        }

        /// <summary>
        /// Removes the same handlers OnAISEnabled added. If OnUpdate has changed since then, the
        /// removal looks for the new delegate.
        /// </summary>
        private void OnAISShutDown()
        {
            if (this.AISReceiver != null)
            {
                this.AISReceiver.AISTracker.OnUpdate -= RefreshAdorner;

                if (this.OnUpdate != null)
                {
                    AISReceiver.AISTracker.OnUpdate -= this.OnUpdate;
                }
            }
        }

        /// <summary>
        /// Mirrors OnAISShutDown for the ARPA tracker.
        /// </summary>
        private void OnARPAShutdown()
        {
            if (this.ARPAReceiver != null)
            {
                this.ARPAReceiver.ARPATracker.OnUpdate -= RefreshAdorner;

                if (this.OnUpdate != null)
                {
                    ARPAReceiver.ARPATracker.OnUpdate -= this.OnUpdate;
                }
            }
        }

        /// <summary>
        /// Chooses red danger styling. It returns true for an alarm in Set status only while Flash
        /// is true, and for a Silence status at any time. It returns false for other statuses or
        /// when the target has no alarm.
        /// </summary>
        private bool PaintRed(AISTarget aisTarget)
        {
            bool paintRed = false;


            if (aisTarget.Alarm != null)
            {

                if ((aisTarget.Alarm.Status == AlertStatus.Set) && (Flash == true))
                {
                    paintRed = true;
                }
                else if (aisTarget.Alarm.Status == AlertStatus.Silence)
                {
                    paintRed = true;
                }

            }

            return paintRed;
        }

        /// <summary>
        /// Draws one AIS or ARPA target at its dead-reckoned position plus a longitude offset of 0,
        /// -360 or +360 degrees. Targets off screen are skipped. AIS targets go through the vessel,
        /// SART, aid-to-navigation, SAR-aircraft or base-station branches and then get the lost,
        /// selected and safety-message overlays. All other targets are treated as ARPA and cast to
        /// IARPATarget.
        /// </summary>
        private void PlotTarget(SKCanvas drawingContext, ITrackedTarget target, GBounds pixelBounds, float offset)
        {
            try
            {
                if (target != null)
                {
                    // Get the target position
                    ITarget pt = target;

                    // A target needs a fix with a position and a DR position to be drawn. The
                    // symbol is placed at DR, not at the fix.
                    IFix fix = pt.Fix;
                    if ((pt != null) && (fix != null) && (fix.GeogPosition != null) && (target.DR != null))
                    {
                        // The names are swapped: x holds latitude and y holds longitude plus the
                        // offset. This matches TextPoint, whose constructor takes latitude first.
                        float x = (float)target.DR.Latitude;
                        float y = (float)target.DR.Longitude +offset;

                        TextPoint textPoint = new TextPoint(x, y);

                        // Set the text for the point
                        textPoint.Text = string.IsNullOrWhiteSpace(pt.Name) ? pt.ID : pt.Name;

                        GPoint point = new GPoint((float)textPoint.Longitude, (float)textPoint.Latitude);

                        System.Numerics.Vector2 textVec2 = GISView.GetPixelPoint(point);

                        // The test uses the symbol's projected pixel, so shifted copies outside
                        // the view are skipped here.
                        if (pixelBounds.Contains(textVec2.X, textVec2.Y))
                        {
                            AISTarget aisTarget = null;
                            // A target must both report IsAis and be an AISTarget to take the AIS
                            // branch. Anything else falls to the ARPA branch, which casts to
                            // IARPATarget.
                            if (target.IsAis && target is AISTarget)
                            {
                                aisTarget = (AISTarget)target;
                            }

                            if (aisTarget != null)
                            {
                                // An AIS heading of 511 means no heading is available, so COG is
                                // used instead. A SAR-class target reporting heading 0 with a
                                // different COG also falls back to COG.
                                bool headingIsCogForThisTarget = !(aisTarget.HDG == 511);
                                // For example, a "SAR" target with HDG 0 and COG 90 is drawn using
                                // 90. With HDG 0 and COG 0, it keeps using HDG.
                                if ((aisTarget.Class == "SAR") &&
                                     (aisTarget.HDG == 0) && (aisTarget.COG != aisTarget.HDG))
                                    headingIsCogForThisTarget = false;

                                // Apply any rotation
                                double finalHDG = InstrumentPanel.ApplyHeadUpRotation(headingIsCogForThisTarget ? aisTarget.HDG : aisTarget.COG, 0);


                                // Set for vessels with heading 511 or COG 360, both of which are
                                // AIS not-available values. Awake and sleeping vessels then get a
                                // NODATA symbol with no rotation.
                                bool showHeadingPixelsAsUnknown = false;



                                if (aisTarget.IsVessel)
                                {
                                    // This check is separate from headingIsCogForThisTarget. A
                                    // vessel with a valid HDG but COG 360 is still shown as having
                                    // unknown heading.
                                    if ((aisTarget.HDG == 511) ||
                                        (aisTarget.COG == 360))
                                        showHeadingPixelsAsUnknown = true;


                                    // The danger branch takes priority over sleeping state. It
                                    // draws the danger symbol, a red-styled label and vector, the
                                    // outline with the danger pen, and the track line.
                                    if (PaintRed(aisTarget))
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISDGR02", finalHDG)).RenderToScreen(drawingContext, textPoint);

                                        PlotTargetInfo(drawingContext, target, offset, textPoint, true);
                                        PlotAISVesselSymbol(drawingContext, offset, textPoint, finalHDG, aisTarget, AdornerHelper.DangerPen, true);

                                        // Track-history key; it must match the key the vessel
                                        // track logger uses for this MMSI.
                                        string key = string.Format("AIS {0}", aisTarget.MMSI);
                                        PlotTrackHistory(drawingContext, key, aisTarget.GeogPosition, offset);
                                    }
                                    else if (!aisTarget.IsSleeping)
                                    {
                                        // An awake vessel with unknown heading gets only the
                                        // NODATA symbol: no label, vector, outline or track line.
                                        // The SAR overlay is also skipped in that case.
                                        if (showHeadingPixelsAsUnknown == true)
                                        {
                                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISVES02_NODATA", 0)).RenderToScreen(drawingContext, textPoint);
                                        }
                                        else
                                        {
                                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISVES02", finalHDG)).RenderToScreen(drawingContext, textPoint);

                                            PlotTargetInfo(drawingContext, target, offset, textPoint);
                                            PlotAISVesselSymbol(drawingContext, offset, textPoint, finalHDG, aisTarget, AdornerHelper.AisActivePen);

                                            string key = string.Format("AIS {0}", aisTarget.MMSI);
                                            PlotTrackHistory(drawingContext, key, aisTarget.GeogPosition, offset);


                                            if (aisTarget.IsSar)
                                            {
                                                PlotSAR(drawingContext, textPoint, finalHDG);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Sleeping vessels get a symbol and an optional SAR
                                        // overlay only. Labels, vectors and track lines are drawn
                                        // only for awake or danger targets.
                                        if (showHeadingPixelsAsUnknown == true)
                                        {
                                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSLP02_NODATA", 0)).RenderToScreen(drawingContext, textPoint);

                                        }
                                        else
                                        {
                                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSLP02", finalHDG)).RenderToScreen(drawingContext, textPoint);
                                        }
                                        if (aisTarget.IsSar)
                                        {
                                            PlotSAR(drawingContext, textPoint, finalHDG);
                                        }
                                    }
                                }
                                else if (aisTarget.IsSart)
                                {
                                    PlotSART(drawingContext, textPoint);
                                }
                                else if (aisTarget.IsAidToNavigation)
                                {
                                    PlotAidToNavigation(drawingContext, offset, aisTarget);
                                }
                                else if (aisTarget.IsAircraftSAR)
                                {

                                    // Only fixed-wing and helicopter types have a symbol; any
                                    // other aircraft type draws nothing here. The lost, selected
                                    // and safety overlays below still run.
                                    switch (aisTarget.AircraftType)
                                    {
                                        case AircraftType.FixedWing:

                                            PlotSARTAIRCRAFT(drawingContext, textPoint, finalHDG);
                                            break;
                                        case AircraftType.Helicopter:

                                            PlotSARTHELICOPTER(drawingContext, textPoint, finalHDG);
                                            break;
                                    }

                                }
                                else if (aisTarget.IsBaseStation)
                                {
                                    PlotBaseStation(drawingContext, offset, aisTarget);
                                }

                                // These overlays apply to every AIS kind, not just vessels. The
                                // lost mark shows only while Flash is true.
                                if (aisTarget.IsLost)
                                {
                                    if (Flash)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISLST02", finalHDG)).RenderToScreen(drawingContext, textPoint); 
                                    }
                                }

                                if (aisTarget.IsSelected)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSEL01", finalHDG)).RenderToScreen(drawingContext, textPoint);
                                }

                                // Plot any safety messages
                                PlotSafetyMessageStatus(drawingContext, textPoint, aisTarget);
                            }
                            else
                            {
                                // Apply any rotation
                                double finalARPACOG = InstrumentPanel.ApplyHeadUpRotation(target.Vector.Course, 0);

                                // ARPA symbol choice: acquisition targets whose acquisition type
                                // starts with "A" get ARPAQS02, and other acquisition targets get
                                // ARPAQS01. Targets not in acquisition get ARPATG02. All three are
                                // rotated by the head-up-adjusted course.
                                if (((IARPATarget)target).IsAcquisition)
                                {
                                    if (((IARPATarget)target).AcquisitionType.StartsWith("A"))
                                    {
                                         ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPAQS02", finalARPACOG)).RenderToScreen(drawingContext, textPoint);
                                    }
                                    else
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPAQS01", finalARPACOG)).RenderToScreen(drawingContext, textPoint);
                                    }
                                }
                                else
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPATG02", finalARPACOG)).RenderToScreen(drawingContext, textPoint);
                                }

                                // ARPA targets always get a label and vector. They reuse the AIS
                                // lost and selected symbols.
                                PlotTargetInfo(drawingContext, target, offset, textPoint);

                                if (target.IsLost)
                                {
                                    if (Flash)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISLST02", finalARPACOG)).RenderToScreen(drawingContext, textPoint);
                                    }
                                }

                                if (target.IsSelected)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSEL01", finalARPACOG)).RenderToScreen(drawingContext, textPoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
               new ExceptionHandler(err);
            }
        }


        /// <summary>
        /// Draws an aid-to-navigation symbol at the target's reported position, not its DR, plus
        /// any status caption. Virtual and real aids use separate symbol sets. Each set has
        /// branches for off-position, mobile and fixed aids, and fixed aids are chosen by aid type.
        /// When the AIS message has no aid-to-navigation report, nothing is drawn.
        /// </summary>
        private void PlotAidToNavigation(SKCanvas drawingContext, float offset, AISTarget aisTarget)
        {
            // Data is cast straight to AISMsg. A different payload type throws here, and the
            // exception is caught in PlotTarget.
            var aisMessage = ((AISMsg)aisTarget.Data);
            var aidToNav = aisMessage.AidToNavigatonReport;

            TextPoint textPoint = new TextPoint(aisTarget.GeogPosition.Latitude, aisTarget.GeogPosition.Longitude + offset);

            GPoint point = new GPoint((float)textPoint.Longitude, (float)textPoint.Latitude);
            var textVec2 = GISView.GetPixelPoint(point);

            // Caption anchor is moved left by twice and up by three times the helper's text
            // offset, so the text sits above and left of the symbol.
            double xOffset = 2 * AdornerHelper.TextOffset; // pixels
            double yOffset = 3 * AdornerHelper.TextOffset; // pixels



            SKPoint textpoint = new SKPoint((float)(textVec2.X - xOffset), (float)(textVec2.Y - yOffset));


            if (aidToNav != null)
            {
                // Virtual aids use the "V" symbol names. When one is off position, it is captioned
                // "Missing", drawn with fill and outline at the caption anchor.
                if (aidToNav.IsVirtual) // image set v
                {
                    if (aidToNav.IsOff)
                    {
                        using (SKTextBlob sKTextBlob = AdornerHelper.GetFormattedText("Missing", AdornerHelper.OverlayTextFontSize, "Arial"))
                        {
                            drawingContext.DrawText(sKTextBlob, textpoint.X, textpoint.Y, AdornerHelper.WarnBrush);
                            drawingContext.DrawText(sKTextBlob, textpoint.X, textpoint.Y, AdornerHelper.TextOutlinePen);
                        }

                        // "Position off orange square" image set v
                        ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-OFF")).RenderToScreen(drawingContext, textPoint);
                    }
                    else
                    {
                        // Mobile virtual aids choose between two symbols based on the raw report
                        // status value: values from 176 to 190 inclusive select the heading
                        // version. Mobile aids get no type symbol and no status caption.
                        if (aisTarget.IsMobile) // image set m or x
                        {
                            var imageSet = (aidToNav.AtoNStatus >= 176 && aidToNav.AtoNStatus <= 190) ? "AISATNMOBVIR" : "AISATNMOBNOHEADVIR";
                            ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter(imageSet)).RenderToScreen(drawingContext, textPoint);
                        }
                        else
                        {
                            switch (aidToNav.AidType)
                            {
                                case (int)NavAidTypes.RACON:

                                    // RACON virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-RACON")).RenderToScreen(drawingContext, textPoint);
                                    break;


                                case (int)NavAidTypes.Emergency:

                                    // Emergency virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATNV_EMERGENCY")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalN:
                                case (int)NavAidTypes.BeaconCardinalN:

                                    // cardinal N virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-CARDINAL-NORTH")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalE:
                                case (int)NavAidTypes.BeaconCardinalE:

                                    // cardinal E virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-CARDINAL-EAST")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalS:
                                case (int)NavAidTypes.BeaconCardinalS:

                                    // cardinal S virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-CARDINAL-SOUTH")).RenderToScreen(drawingContext, textPoint);
                                    break;                    

                                case (int)NavAidTypes.CardinalW:
                                case (int)NavAidTypes.BeaconCardinalW:

                                    // cardinal W virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-CARDINAL-WEST")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.SafeWater:
                                case (int)NavAidTypes.BeaconSafeWater:

                                    // safety virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-SAFE")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.IsolatedDanger:
                                case (int)NavAidTypes.BeaconIsolatedDanger:

                                    // isolated danger virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-ISOLATED-DANGER")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.StarboardHandMark:
                                case (int)NavAidTypes.BeaconStarboard:

                                    // starboard virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-STBD")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.PortHandMark:
                                case (int)NavAidTypes.BeaconPort:

                                    // port virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-PORT")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.SpecialMark:
                                case (int)NavAidTypes.BeaconSpecialMark:

                                    // special virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V-SPECIAL")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                default:

                                    // virtual image set yellow
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02V")).RenderToScreen(drawingContext, textPoint);
                                    break;

                            }
                            // The caption comes from the target's AtoNStatus enum, not from the
                            // report's raw status used for the mobile test above. At most one
                            // caption is drawn, and any other status draws none.
                            switch (aisTarget.AtoNStatus)
                            {
                                case AtoNStatus.NoRacon:
                                    textpoint = DrawYellowWithBlackOutlineText("No racon", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.NotMonitored:
                                    textpoint = DrawYellowWithBlackOutlineText("Not monitored", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.RaconError:
                                    textpoint = DrawYellowWithBlackOutlineText("Racon err", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.NoLight:
                                case AtoNStatus.LightOFF:
                                    textpoint = DrawYellowWithBlackOutlineText("Unlit", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.LightError:
                                    textpoint = DrawYellowWithBlackOutlineText("Error", textpoint, drawingContext);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // A real aid that is off position gets an "Off Posn" caption and the OFF
                    // symbol, and no type symbol.
                    if (aidToNav.IsOff)
                    {
                        // "Position off orange square"
                        var altText = "Off Posn";
                        textpoint = DrawYellowWithBlackOutlineText(altText, textpoint, drawingContext);

  
                        ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-OFF")).RenderToScreen(drawingContext, textPoint);
                    }
                    else
                    {
                        // For a mobile real aid, only the status range 176 to 190 adds the
                        // direction arrow, whose angle comes from that status. Outside that range,
                        // the no-heading symbol is drawn alone.
                        if (aisTarget.IsMobile)
                        {
                            if ((aidToNav.AtoNStatus >= 176 && aidToNav.AtoNStatus <= 190))
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATNMOB")).RenderToScreen(drawingContext, textPoint);

                                // Render any heading as a message
                                PlotAtoNDirectionArrow(drawingContext, textPoint, aisTarget);
                            }  
                            else ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATNMOBNOHEAD")).RenderToScreen(drawingContext, textPoint);
                        }
                        else
                        {
                            switch (aidToNav.AidType)
                            {
                                case (int)NavAidTypes.RACON:
                                    // RACON
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-RACON")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.Emergency:
                                    // Emergency
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN_EMERGENCY")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                case (int)NavAidTypes.CardinalN:
                                case (int)NavAidTypes.BeaconCardinalN:
                                    // cardinal N
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-CARDINAL-NORTH")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalE:
                                case (int)NavAidTypes.BeaconCardinalE:
                                    // cardinal E
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-CARDINAL-EAST")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalS:
                                case (int)NavAidTypes.BeaconCardinalS:
                                    // cardinal S
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-CARDINAL-SOUTH")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.CardinalW:
                                case (int)NavAidTypes.BeaconCardinalW:
                                    // cardinal W
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-CARDINAL-WEST")).RenderToScreen(drawingContext, textPoint);
                                    break;

                                case (int)NavAidTypes.SafeWater:
                                case (int)NavAidTypes.BeaconSafeWater:
                                    // safety
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-SAFE")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                case (int)NavAidTypes.IsolatedDanger:
                                case (int)NavAidTypes.BeaconIsolatedDanger:
                                    // isolated danger
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-ISOLATED-DANGER")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                case (int)NavAidTypes.StarboardHandMark:
                                case (int)NavAidTypes.BeaconStarboard:
                                    // starboard
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-STBD")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                case (int)NavAidTypes.PortHandMark:
                                case (int)NavAidTypes.BeaconPort:
                                    // port
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-PORT")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                case (int)NavAidTypes.SpecialMark:
                                case (int)NavAidTypes.BeaconSpecialMark:
                                    // special
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02-SPECIAL")).RenderToScreen(drawingContext, textPoint); 
                                    break;

                                default:
                                    // default
                                    ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN02")).RenderToScreen(drawingContext, textPoint);
                                    break;

                            }

                            // Same captions as the virtual branch. Each call returns an anchor one
                            // text line higher, but only one caption is drawn per call.
                            switch(aisTarget.AtoNStatus)
                            {
                                case AtoNStatus.NoRacon:
                                    textpoint = DrawYellowWithBlackOutlineText("No racon", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.NotMonitored:
                                    textpoint = DrawYellowWithBlackOutlineText("Not monitored", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.RaconError:
                                    textpoint = DrawYellowWithBlackOutlineText("Racon err", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.NoLight:
                                case AtoNStatus.LightOFF:
                                    textpoint = DrawYellowWithBlackOutlineText("Unlit", textpoint, drawingContext);
                                    break;
                                case AtoNStatus.LightError:
                                    textpoint = DrawYellowWithBlackOutlineText("Error", textpoint, drawingContext);
                                    break;
                            }

                            // Only real, fixed light-vessel aids get the dimension outline from
                            // PlotAtoNHighlight.
                            if (aidToNav.AidType == (int)NavAidTypes.LightVessel)
                            {
                                PlotAtoNHighlight(drawingContext, textPoint, aisTarget);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Turns the report's direction, as derived from the status value, into a screen angle with
        /// the head-up rotation and draws the arrow symbol.
        /// </summary>
        private void PlotAtoNDirectionArrow(SKCanvas canvas, TextPoint textPoint, AISTarget aisTarget)
        {

            double course = InstrumentPanel.ApplyHeadUpRotation(
              (double)AidToNavigatonReport.GetReportedDirectionDegrees(aisTarget.AtoNStatus),
               0);

            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISATNMOBDIRARROW", course)).RenderToScreen(canvas, textPoint);
        }


        /// <summary>
        /// Outlines a light vessel's reported size around its position using the A, B, C and D
        /// dimensions in metres. When all four are equal and A+B is at least 2, it draws a circle
        /// of radius A. When they differ and are large enough on screen, it draws a box. It draws
        /// nothing when the dimensions are equal but sum below 2.
        /// </summary>
        private void PlotAtoNHighlight(SKCanvas canvas, TextPoint textPoint, AISTarget aisTarget)
        {
            // Find the screen location of a position
            SKPaint brush = AdornerHelper.PenProvider.Invoke("SOLD-2", S52Brush.CHBLK);

            // The centre pixel comes from the TextPoint's projected coordinates rather than from
            // latitude and longitude, unlike the other conversions in this method.
            var projPoint = PointAdapter.ConvertToVector2(textPoint.Projected);
            var p = GISView.GetPixelPointFromProjected(projPoint);

            bool isEqualDims = (aisTarget.A == aisTarget.B) && (aisTarget.B == aisTarget.C) && (aisTarget.C == aisTarget.D);
            int dimSum = aisTarget.A + aisTarget.B;

            // For example, with A=B=C=D=50 m, isEqualDims is true and dimSum is 100. A circle is
            // drawn whose radius is the pixel height of a 50 m northward step.
            if (isEqualDims && (dimSum >= 2))
            {
                // Display a circle around the light
                float NM = aisTarget.A / 1852f;

                // 1852 metres make one nautical mile, so A/1852 is the northward distance in NM
                // passed to the rhumb-line step at bearing 0.
                GPoint pt = GeogPosition.RLDestination(new GeogPosition((float)textPoint.Latitude,
                                                           (float)textPoint.Longitude, true),
                                                           0,
                                                           NM).Point;



                var ppt = GISView.GetPixelPoint(pt);
                // Only the vertical pixel difference is used for the radius. This holds while
                // north points straight up on screen.
                float radius = Math.Abs(ppt.Y - p.Y);



                canvas.DrawCircle(
                      p.X,
                      p.Y,
                      radius,
                      brush);

            }

            // Display a rectangle around the light
            if (!isEqualDims && (Math.Max(Math.Max(aisTarget.A, aisTarget.B), Math.Max(aisTarget.C, aisTarget.D)) *1000 / GISView.ViewScale >= 9))
            {
                // This block runs only when the dimensions are not all equal and the largest,
                // times 1000 divided by ViewScale, is at least 9. For example, a 100 m maximum
                // gives 10 at scale 10000 and is drawn, but gives 5 at scale 20000 and is not.
                float ax = aisTarget.A / 1852f;
                float bx = aisTarget.B / 1852f;
                float cx = aisTarget.C / 1852f;
                float dx = aisTarget.D / 1852f;

                GeogPosition gp = new GeogPosition((float)textPoint.Latitude,
                                                           (float)textPoint.Longitude, true);




                // A is stepped north, B south, C west (270 degrees) and D east (90 degrees), each
                // converted from metres to NM.
                GPoint p1 = GeogPosition.RLDestination(gp, 0, ax).Point;
                GPoint p2 = GeogPosition.RLDestination(gp, 180, bx).Point;
                GPoint p3 = GeogPosition.RLDestination(gp, 270, cx).Point;
                GPoint p4 = GeogPosition.RLDestination(gp, 90, dx).Point;

                var p1p = GISView.GetPixelPoint(p1);
                var p2p = GISView.GetPixelPoint(p2);
                var p3p = GISView.GetPixelPoint(p3);
                var p4p = GISView.GetPixelPoint(p4);

                // The box's left edge is the west point, its top the north point, and its width
                // and height the east-west and north-south pixel spans. This assumes a north-up
                // view.
                canvas.DrawRect(p3p.X, p1p.Y, p4p.X - p3p.X, p2p.Y - p1p.Y, brush);
            }
        }

        /// <summary>
        /// Draws the text twice at the same point, filled with WarnBrush and then stroked with
        /// TextOutlinePen. It returns a point one font-size higher, so a second caption placed
        /// there would sit above the first.
        /// </summary>
        private SKPoint DrawYellowWithBlackOutlineText(string strText, SKPoint offsetScreenPoint, SKCanvas drawingContext)
        {
            using (SKTextBlob sKTextBlob = AdornerHelper.GetFormattedText(strText, AdornerHelper.OverlayTextFontSize, "Arial"))
            {
                drawingContext.DrawText(sKTextBlob, offsetScreenPoint.X, offsetScreenPoint.Y, AdornerHelper.WarnBrush);
                drawingContext.DrawText(sKTextBlob, offsetScreenPoint.X, offsetScreenPoint.Y, AdornerHelper.TextOutlinePen);
            }
            // Screen Y grows downward, so subtracting the font size moves the next line up.
            return new SKPoint(offsetScreenPoint.X, offsetScreenPoint.Y - AdornerHelper.OverlayTextFontSize);
        }

        /// <summary>
        /// The SAR overlay is rotated like the vessel symbol it sits on.
        /// </summary>
        private void PlotSAR(SKCanvas drawingContext, TextPoint textPoint, double rotation)
        {
            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISATN.SAR", rotation)).RenderToScreen(drawingContext, textPoint);
        }

        private void PlotSART(SKCanvas drawingContext, TextPoint textPoint)
        {
            ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN.SART")).RenderToScreen(drawingContext, textPoint);
        }


        private void PlotSARTAIRCRAFT(SKCanvas drawingContext, TextPoint textPoint, double totalRotation)
        {
            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISATN.SART.AIRCRAFT", totalRotation)).RenderToScreen(drawingContext, textPoint);
        }


        private void PlotSARTHELICOPTER(SKCanvas drawingContext, TextPoint textPoint, double totalRotation)
        {
            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISATN.SART.HELICOPTER", totalRotation)).RenderToScreen(drawingContext, textPoint);
        }


        /// <summary>
        /// Base stations are placed at their fix position plus the longitude offset, ignoring the
        /// TextPoint PlotTarget built from DR. They are drawn unrotated.
        /// </summary>
        private void PlotBaseStation(SKCanvas drawingContext, double offset, IAISTarget target)
        {
            TextPoint textPoint = new TextPoint((float)target.Fix.GeogPosition.Latitude, (float)target.Fix.GeogPosition.Longitude + offset);
            ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("AISATN.BASESTATION")).RenderToScreen(drawingContext, textPoint);
        }

        /// <summary>
        /// Draws a scaled hull outline and, when a true heading exists, a heading line with a
        /// turn-rate marker at its tip. The totalRotation argument is replaced inside with the
        /// head-up rotation of the chosen heading. The pen passed in also selects the branch: the
        /// DangerPen reference switches to danger styling.
        /// </summary>
        private void PlotAISVesselSymbol(SKCanvas drawingContext, double longOffset, TextPoint textPoint, double totalRotation, AISTarget aisTarget, SKPaint pen, bool paintRed = false)
        {
            try
            {
                // Translate to actual position
                bool headingIsCogForThisTarget = !(aisTarget.HDG == 511);
                // HDG 511 means no heading is available, so COG is used. For example, HDG 511 with
                // COG 45 gives 45 degrees.
                double headingDegrees = headingIsCogForThisTarget ? aisTarget.HDG : aisTarget.COG;
                // Offset from center..
                // Make ToStern negative map southward or 'down' into the 2D screen, translating GPS coordinates to TextPoint
                double southShiftInMeters = aisTarget.ToStern * -1;
                // The antenna offsets move the fix toward the hull reference point relative to the
                // heading: stern distance is negated into a southward shift, and port distance
                // becomes the eastward shift.
                double eShiftInMeters = aisTarget.ToPort;

                Fix f = new Fix();

                // The shifted position sits in a new Fix, so the target's own fix is left
                // unchanged for the heading line below.
                f.GeogPosition = aisTarget.Fix.GetShiftedPosition(headingDegrees,
                                                                  eShiftInMeters,
                                                                  southShiftInMeters);

                IFix fix = f;

                // No outline is drawn when the beam is zero or negative, which also covers targets
                // with no reported dimensions.
                if ((aisTarget.Beam > 0))
                {
                    AdornerHelper.PlotVesselScaledOutline(drawingContext, longOffset, aisTarget.Length, aisTarget.Beam, fix, headingDegrees, GISView, pen);
                }

                // Apply any rotation
                totalRotation = InstrumentPanel.ApplyHeadUpRotation(headingDegrees, 0);

                // Reference comparison with DangerPen. Only callers passing that exact pen get the
                // danger-pen heading line, and any other pen gets the AIS heading pen.
                if (pen == AdornerHelper.DangerPen)
                {

                    if (headingIsCogForThisTarget)
                    {

                        GPoint headPoint = AdornerHelper.PlotVesselHeading(drawingContext, longOffset, aisTarget.Length, aisTarget.Beam, aisTarget.Fix, headingDegrees, GISView, AdornerHelper.DangerPen);
                        // The turn marker is placed at the heading-line end point that the helper
                        // returns. GPoint's y is latitude and x is longitude, matching TextPoint's
                        // latitude-first order.
                        textPoint = new TextPoint(headPoint.y, headPoint.x);

                        // ROT
                        if (aisTarget.ROT > 0)
                        {

                            if (paintRed == true)
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN05", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                            else
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN01", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                        }
                        if (aisTarget.ROT < 0)
                        {
                            if (paintRed == true)
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN06", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                            else
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN02", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                        }
                  

                    }

                }
                else
                {
                    if ((headingIsCogForThisTarget))
                    {
                        GPoint headPoint = AdornerHelper.PlotVesselHeading(drawingContext, longOffset, aisTarget.Length, aisTarget.Beam, aisTarget.Fix, headingDegrees, GISView, AdornerHelper.AisHeadingPen);
                        textPoint = new TextPoint(headPoint.y, headPoint.x);

                        // ROT
                        if (aisTarget.ROT > 0)
                        {
                            if (paintRed == true)
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN05", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                            else
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN03", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                        }
                        if (aisTarget.ROT < 0)
                        {
                            if (paintRed == true)
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN06", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                            else
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISTRN04", totalRotation)).RenderToScreen(drawingContext, textPoint);
                            }
                        }

                    }

                }
            }
            catch (Exception err)
            {
                new ExceptionHandler(err);

            }
        }

        /// <summary>
        /// Draws an unread safety-message marker at half size, shifted by the offsets (default 30
        /// pixels left and up) from the target's TextPoint. Other message states draw nothing.
        /// </summary>
        private void PlotSafetyMessageStatus(SKCanvas drawingContext, TextPoint textPoint, AISTarget aisTarget, float offsetX = -30, float offsety = -30)
        {
            // Scale and translation are combined into one matrix, which the presenter gets at
            // construction.
            SKMatrix a = SKMatrix.CreateScaleTranslation(0.5f , 0.5f, offsetX, offsety);
            

            
            // Finally determine the render function
            if (aisTarget.SafetyMessageStatus == SafetyMessageStatus.UnRead)
            {
                // A new presenter is built on each call instead of one fetched from the
                // AdornerHelper providers.
                SimpleSymbolPresenter symbol1 = new SimpleSymbolPresenter("SEALLAISSAFETYUNREAD".ToString(), a, GISView);
                symbol1.RenderToScreen(drawingContext, textPoint);
            }
        }



        /// <summary>
        /// Draws the speed vector and, only when zoomed in past scale 1:500000, a name label. The
        /// label is placed 16 pixels right and down from the given TextPoint's pixel and coloured
        /// by whether the target is AIS or ARPA.
        /// </summary>
        private void PlotTargetInfo(SKCanvas drawingContext, ITrackedTarget target, float offset, TextPoint textPoint, bool paintRed = false)
        {
            try
            {

                // The vector is drawn at every scale, before the zoom check.
                PlotVector(drawingContext, target, offset, paintRed);

                //  Determine the current scale as a numeric ratio 
                double viewScale = GISView.ViewScale;


                // If the scale is less than 500000 then we have zoomed in enough to display the name
                if (viewScale < 500000)
                {

                    // Falls back to the ID when the name is empty or whitespace, so ARPA targets
                    // without names show their IDs.
                    String showMMSI = string.IsNullOrWhiteSpace(target.Name) ? string.Format("{0}", target.ID) : target.Name;

                    GPoint point = new GPoint((float)textPoint.Longitude, (float)textPoint.Latitude);
                    System.Numerics.Vector2 textVec2 = GISView.GetPixelPoint(point);

                    // Move the text away from the vessel symbol 
                    textVec2.X = textVec2.X + 16;
                    // Screen Y grows downward, so this moves the label below and to the right of
                    // the symbol.
                    textVec2.Y = textVec2.Y + 16;

                    // Show different depending on ARPA or AIS
                    if (target.IsAis)
                        using (SKTextBlob sKTextBlob = AdornerHelper.GetFormattedText(showMMSI, AdornerHelper.OverlayTextFontSize, "Arial"))
                        {
                            drawingContext.DrawText(sKTextBlob, textVec2.X, textVec2.Y, AdornerHelper.TrackedAISTargetBrush);
                        }
                    else
                        using (SKTextBlob sKTextBlob = AdornerHelper.GetFormattedText(showMMSI, AdornerHelper.OverlayTextFontSize, "Arial"))
                        {
                            drawingContext.DrawText(sKTextBlob, textVec2.X, textVec2.Y, AdornerHelper.TrackedARPATargetBrush);
                        }

                }

            }
            catch (Exception err)
            {
                new ExceptionHandler(err);
            }
        }

        /// <summary>
        /// Draws a dashed vector from the DR position to where the target will be after
        /// VectorLengthInMinutes at its current speed and course. Speed times minutes over 60 gives
        /// the distance; for example, 12 knots over 6 minutes gives 1.2 NM. Both ends are shifted
        /// by longOffset. Minute and six-minute tick symbols are added along long vectors.
        /// </summary>
        private void PlotVector(SKCanvas drawingContext, ITrackedTarget target, float longOffset, bool paintRed = false)
        {
            try
            {
                // Nothing is drawn without a DR position or a vector.
                GeogPosition currentPosition = target.DR;

                // Make sure we have a current position and a vector
                if ((currentPosition != null) && (target.Vector != null))
                {
                    // Create an end point based on speed and course
                    GeogPosition end = GeogPosition.RLDestination(target.DR,
                                                                  target.Vector.Course, target.Vector.Speed * InstrumentPanel.TheInstrumentPanel.RouterConfig.VectorLengthInMinutes / 60.0);

                    IVesselVector oVector = target.Vector;

                    SKPaint vectorPen;

                    // Red dashed pen when paintRed is set. AIS and ARPA targets otherwise get the
                    // same black dashed pen.
                    if (paintRed)
                    {
                        vectorPen = AdornerHelper.PenProvider.Invoke("DASH-1", S52Brush.CHRED);
                    }
                    else if (target.IsAis)
                    {
                        vectorPen = AdornerHelper.PenProvider.Invoke("DASH-1", S52Brush.CHBLK);
                    }
                    else
                    {
                        vectorPen = AdornerHelper.PenProvider.Invoke("DASH-1", S52Brush.CHBLK);
                    }

                    // Work out end point
                    GPoint to = AdornerHelper.DenormaliseForDisplay(currentPosition.Point, end.Point, 0);

                    // Get pixels
                    GPoint pFrom = currentPosition.Point.Clone(longOffset, 0);
                    // Clone shifts the longitude by longOffset so the vector lines up with the
                    // wrapped copy being drawn.
                    GPoint pTo = to.Clone(longOffset, 0);

                    if (GISView != null)
                    {
                        System.Numerics.Vector2 p1 = GISView.GetPixelPoint(pFrom);
                        System.Numerics.Vector2 p2 = GISView.GetPixelPoint(pTo);

                        AdornerHelper.PlotLine(drawingContext, vectorPen, PointAdapter.Convert(p1), PointAdapter.Convert(p2));

                        // If the vector is longer than 50 pixels plot the steps
                        if (Math.Sqrt(Math.Pow((p2.X - p1.X), 2) + Math.Pow((p2.Y - p1.Y), 2)) > 50)
                        {
                            // Tick marks are drawn only when the vector is longer than 50 pixels.
                            // There is one tick per minute for minutes 1 up to
                            // VectorLengthInMinutes-1. For example, with a 12-minute vector, ticks
                            // fall at 1 through 11, and the end minute gets none.
                            for (int i = 1; i < InstrumentPanel.TheInstrumentPanel.RouterConfig.VectorLengthInMinutes; i++)
                            {
                                // Distance to the i-th minute along the course. For example, at 12
                                // knots, minute 3 is 0.6 NM out.
                                double t = ((double)i / 60.0) * oVector.Speed;

                                GeogPosition g = GeogPosition.RLDestination(currentPosition, oVector.Course, t);
                                TextPoint tp = new TextPoint(g.Latitude, g.Longitude);

                                // Apply rotation if required
                                if (InstrumentPanel.ApplyHeading)
                                {
                                    double finalCOG = InstrumentPanel.ApplyHeadUpRotation(oVector.Course, 0);

                                    if (paintRed && Flash)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPONE03", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                    else if (target.IsAis)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISONE01", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                    else
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPONE01", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                }
                                else if (paintRed)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPONE03", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                                else if (target.IsAis)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISONE01", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                                else
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPONE01", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                            }

                            // Six-minute ticks are drawn after and on top of the minute ticks, at
                            // 6, 12 and so on while below VectorLengthInMinutes. A 12-minute
                            // vector gets one at 6 only.
                            for (int i = 6; i < InstrumentPanel.TheInstrumentPanel.RouterConfig.VectorLengthInMinutes; i += 6)
                            {
                                double t = ((double)i / 60.0) * oVector.Speed;

                                GeogPosition g = GeogPosition.RLDestination(currentPosition, oVector.Course, t);
                                TextPoint tp = new TextPoint(g.Latitude, g.Longitude);

                                // Apply rotation if required
                                if (InstrumentPanel.ApplyHeading)
                                {
                                    double finalCOG = InstrumentPanel.ApplyHeadUpRotation(oVector.Course, 0);

                                    if (paintRed && Flash)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPSIX03", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                    else if (target.IsAis)
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSIX01", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                    else
                                    {
                                        ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPSIX01", finalCOG)).RenderToScreen(drawingContext, tp);
                                    }
                                }
                                else if (paintRed && Flash)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPSIX03", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                                else if (target.IsAis)
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISSIX01", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                                else
                                {
                                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("ARPSIX01", oVector.Course)).RenderToScreen(drawingContext, tp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure drawing this vector is handed to ExceptionHandler. The caller then
                // carries on with the label.
                new ExceptionHandler(err);
            }
        }
    }
}
