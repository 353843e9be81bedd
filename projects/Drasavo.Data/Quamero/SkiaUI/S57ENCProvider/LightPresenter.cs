/*
 * Draws light symbols on top of what SymbolPresenter already renders. LightPresenter can add
 * bearing lines as extra ENCSymbols that the base render draws. MajorLightPresenter adds a ring 1
 * mm wide around the point, and SectoredLightPresenter adds a filled band between two bearings
 * plus optional legs and an arc line. Bearings pass through MapToDisplay, which adds 90 degrees,
 * so bearing 0 gives a display angle of 90 degrees and a point straight down on Skia's y-down
 * canvas. SectoredLightPresenter expects SetFilledArc before RenderToLayer; SetFixedLegs and
 * SetLineArc are optional.
 */
using System;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.S52;
using SkiaSharp;

namespace Quamero.SkiaUI.S57ENCProvider
{

    public class LightPresenter : SymbolPresenter
    {
        public double AvaloniaFactor = 4;

        /// <summary>
        /// Dashed pen provider shared by every bearing line this presenter adds; it is built once
        /// in the constructor.
        /// </summary>
        protected ENCTheme.PenProvider legBearingPen;
        public LightPresenter(S52Options options) :  base(options)
        {

            legBearingPen = ENCTheme.ScaledPen("DASH-1", S52Brush.SECTR1);
        }

        /// <summary>
        /// Builds an open two-point path from the origin, which is the light's own point, to a
        /// point `length` pixels away along the display angle. For example, bearing 0 with a length
        /// of L px gives angle 90 and an end point of (0, L). The path is wrapped in an ENCSymbol
        /// and added to Symbols, so it is drawn by the base RenderToLayer at the projected point.
        /// </summary>
        public void AddBearingLine(double bearing, double mmLength)
        {
            var length = ENCTheme.ScaleMMToPixel(mmLength);
            var origin = LightPresenter.MapToDisplay(bearing)*Math.PI/180; //degrees to radians
            var c = Math.Cos(origin);
            var s = Math.Sin(origin);

            var p = new SKPoint((float) (length*c), (float) (length*s));

            var path = new SKPath();
            path.AddPoly(new[] {default(SKPoint), p}, false);

            ENCSymbol symbol = new ENCSymbol
            {
                IsVisible = true
            };
            symbol.SymbolPaths.Add(path);
            // NullBrush fill and an identity-scale transform mean only the dashed pen is drawn,
            // and SymbolPresenter's path.Transform leaves the line unchanged.
            symbol.fill = new ENCTheme.BrushProvider(ENCTheme.NullBrush);
            symbol.pen = legBearingPen;
            symbol.transform = SKMatrix.CreateScale(1, 1);
            this.AddSymbol(symbol);
        }

        /// <summary>
        /// Adds 90 degrees and subtracts 360 while the result is 360 or more. For example, 300
        /// becomes 390 and then 30. The loop only handles the upper end, so an input below -90
        /// returns a negative angle.
        /// </summary>
        protected static double MapToDisplay(double angle)
        {
            var a = angle + 90;
            while (a >= 360)
                a = a - 360;
            return a;
        }
    }

    public class MajorLightPresenter : LightPresenter
    {
        private readonly S52Brush brushID;

        private readonly float radius;

        public MajorLightPresenter(S52Options options, S52Brush brushID, double mmRadius) : base(options)
        {
            this.brushID = brushID;
            this.radius = (float) mmRadius;
        }

        /// <summary>
        /// The base symbols are added to the result first. A ring centred on the origin is then
        /// placed at the projected point through each PathRendering's location. Its inner and outer
        /// circles lie 0.5 mm inside and outside the radius; for example, a radius of 2.0 mm gives
        /// circles of 1.5 mm and 2.5 mm.
        /// </summary>
        public override void RenderToLayer(TextPoint point, RenderingResult result)
        {
            base.RenderToLayer(point, result);

            var location = PointAdapter.Convert(point.Projected);

            var inner = (float)ENCTheme.ScaleMMToPixel(this.radius - 0.5);
            var outer = (float)ENCTheme.ScaleMMToPixel(this.radius + 0.5);

            var pivot = new SKPoint(0, 0);

            var innerBounds = new SKRect(pivot.X - inner, pivot.Y - inner, pivot.X + inner, pivot.Y + inner);
            var outerBounds = new SKRect(pivot.X - outer, pivot.Y - outer, pivot.X + outer, pivot.Y + outer);

            var arcOuterPath = new SKPath();
            arcOuterPath.AddArc(outerBounds, 0, 360);

            var arcInnerPath = new SKPath();
            arcInnerPath.AddArc(innerBounds, 0, 360);

            // Subtracting the inner circle from the outer one leaves only the band between them to
            // be filled with the brush. Both circles are then outlined separately with the same
            // pen.
            var fillPath = new PathRendering(arcOuterPath.Op(arcInnerPath, SKPathOp.Difference),
                ENCTheme.Brush(this.brushID)(),
                location);
            result.AddRendering(fillPath);

            var outerEdgePath = new PathRendering(arcOuterPath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(), location);
            result.AddRendering(outerEdgePath);

            var innerEdgePath = new PathRendering(arcInnerPath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(), location);
            result.AddRendering(innerEdgePath);
        }
    }

    public class SectoredLightPresenter : LightPresenter
    {
        /// <summary>
        /// Bearings are in degrees and sector2 must not be below sector1, or the constructor
        /// throws. A sector that crosses 0 can therefore only be given with sector2 beyond 360, for
        /// example 350 and 370.
        /// </summary>
        public SectoredLightPresenter(S52Options options, double sector1, double sector2) : base(options)
        {
            if (sector2 < sector1)
            {
                throw new ArgumentOutOfRangeException("sector2","< sector1");
            }

            this.sector1 = sector1;
            this.sector2 = sector2;

            // The sector geometry is tied to fixed bearings, so the presenter is flagged as not
            // rotation invariant.
            this.IsRotationInvariant = false;
        }

        /// <summary>
        /// Stores the leg length in pixels. Until this is called, pxLegLength stays at -1 and
        /// CreateFixedLeg returns null, so no legs are drawn.
        /// </summary>
        public void SetFixedLegs(double mmLength)
        {
            this.pxLegLength = ENCTheme.ScaleMMToPixel(mmLength);
        }

        /// <summary>
        /// Returns two closed two-point polys from the origin to each sector limit. Each limit is
        /// mapped with MapToDisplay, so they match the bearing lines of LightPresenter. Any length
        /// above -1 counts as set, including 0.
        /// </summary>
        private SKPath CreateFixedLeg()
        {
            if (this.pxLegLength > -1)
            {
                var origin1 = LightPresenter.MapToDisplay(sector1) * Math.PI / 180; //degrees to radians
                var c1 = Math.Cos(origin1);
                var s1 = Math.Sin(origin1);

                var origin2 = LightPresenter.MapToDisplay(sector2) * Math.PI / 180; //degrees to radians
                var c2 = Math.Cos(origin2);
                var s2 = Math.Sin(origin2);

                var p1 = new SKPoint((float) (this.pxLegLength*c1), (float) (this.pxLegLength*s1));
                var p2 = new SKPoint((float) (this.pxLegLength*c2), (float) (this.pxLegLength*s2));

                var path = new SKPath();
                path.AddPoly(new[] {default(SKPoint), p1}, true);
                path.AddPoly(new[] {default(SKPoint), p2}, true);

                return path;
            }
            return null;
        }

        private readonly double sector1;
        private readonly double sector2;

        /// <summary>
        /// Stores the arc line radius in pixels, which turns on CreatLineArc. It shares
        /// centrePoint, sweep and startAngle with SetFilledArc, and both write the same values, so
        /// their order does not matter.
        /// </summary>
        public void SetLineArc(double mmRadius)
        {
            this.pxLineRadius = ENCTheme.ScaleMMToPixel(mmRadius);

            this.centrePoint = new SKPoint(0, 0);
            // The radius is used as is, since pxLineRadius is already in pixels.
            this.lineRadius = (float)this.pxLineRadius;

            this.arcLineBounds = new SKRect(centrePoint.X - lineRadius, centrePoint.Y - lineRadius,
                    centrePoint.X + lineRadius, centrePoint.Y + lineRadius);

            // Unlike MapToDisplay, the start angle is not wrapped. For example, sector1 45 and
            // sector2 135 give start 135 and sweep 90, while sector1 300 gives start 390.
            this.sweep = (float)(this.sector2 - this.sector1);
            this.startAngle = (float)this.sector1 + 90;
        }

        private SKPath CreatLineArc()
        {
            if (this.pxLineRadius > -1)
            {
                return CreateSectorPath(this.lineRadius, this.centrePoint, this.arcLineBounds, this.sweep,
                    this.startAngle);
            }
            return null;
        }

        /// <summary>
        /// -1 marks a leg or arc line as not requested; the Create methods test for values above
        /// -1.
        /// </summary>
        private double pxLegLength = -1;
        private double pxLineRadius = -1;

        private double filledRadius;

        private S52Brush fillBrushID;

        private SKPoint centrePoint;

        private float innerRadius;

        private float outerRadius;

        private SKRect arcInnerBounds;
        private SKRect arcOuterBounds;

        private float lineRadius;
        private SKRect arcLineBounds;

        private float sweep;
        private float startAngle;

        /// <summary>
        /// RenderToLayer reads the radii, bounds and brush that this method sets, so this method is
        /// expected to run first; fields left at their defaults give zero radii. As with
        /// MajorLightPresenter, the band runs 0.5 mm either side of the radius.
        /// </summary>
        public void SetFilledArc(S52Brush brushID, double mmRadius)
        {
            this.filledRadius = mmRadius;
            this.fillBrushID = brushID;

            this.centrePoint = new SKPoint(0, 0);
            this.innerRadius = (float)ENCTheme.ScaleMMToPixel(this.filledRadius-0.5);
            this.outerRadius = (float)ENCTheme.ScaleMMToPixel(this.filledRadius+0.5);

            this.arcInnerBounds = new SKRect(centrePoint.X-innerRadius, centrePoint.Y-innerRadius,
                    centrePoint.X+ innerRadius, centrePoint.Y+ innerRadius);
            this.arcOuterBounds = new SKRect(centrePoint.X-outerRadius, centrePoint.Y-outerRadius,
                    centrePoint.X+ outerRadius, centrePoint.Y+ outerRadius);

            this.sweep = (float) (this.sector2 - this.sector1);
            this.startAngle = (float) this.sector1 + 90;
        }

        /// <summary>
        /// The order of the additions is: base symbols, filled sector band, both sector outlines,
        /// then legs and the arc line when they are configured. All are placed at the same
        /// projected location.
        /// </summary>
        public override void RenderToLayer(TextPoint point, RenderingResult result)
        {
            var location = PointAdapter.Convert(point.Projected);
            base.RenderToLayer(point, result);

            var arcOuterPath = CreateSectorPath(this.outerRadius, this.centrePoint, this.arcOuterBounds, this.sweep, this.startAngle);
            var arcInnerPath = CreateSectorPath(this.outerRadius, this.centrePoint, this.arcInnerBounds, this.sweep, this.startAngle);

            // Difference leaves the area between the two wedge outlines to be filled with the
            // chosen brush.
            var fillPath = new PathRendering(arcOuterPath.Op(arcInnerPath, SKPathOp.Difference), ENCTheme.Brush(this.fillBrushID)(), location);
            result.AddRendering(fillPath);

            var outerEdgePath = new PathRendering(arcOuterPath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(), location);
            result.AddRendering(outerEdgePath);

            var innerEdgePath = new PathRendering(arcInnerPath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(), location);
            result.AddRendering(innerEdgePath);

            var legPath = CreateFixedLeg();;
            if (legPath != null)
            {
                var fixedLeg = new PathRendering(legPath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(),
                    location);
                result.AddRendering(fixedLeg);
            }

            var linePath = CreatLineArc();
            if (linePath != null)
            {
                var arcLine = new PathRendering(linePath, ENCTheme.ScaledPen("SOLD-SECTORLIGHTS", S52Brush.OUTLW)(),
                    location);
                result.AddRendering(arcLine);
            }
        }

        /// <summary>
        /// Builds a closed pie wedge: a line from the centre to the circle at startAngle, an arc
        /// over `sweep` degrees on the given bounds, and a line back to the centre. Passing false
        /// to ArcTo joins the arc to the current point instead of starting a new contour. For
        /// example, a start of 135 and a sweep of 90 gives a wedge from display angle 135 to 225.
        /// </summary>
        private static SKPath CreateSectorPath(float outerRadius, SKPoint centerPoint, SKRect arcOuterBounds, float sweep, float startAngle)
        {
            var arcOuterPath = new SKPath();
            arcOuterPath.MoveTo(centerPoint);
            var startPointAngle = (float) (Drasavo.Data.Navigation.GeogPosition.DEGREEStoRADIANS*startAngle);
            var startPointX = centerPoint.X + (float) (outerRadius*Math.Cos(startPointAngle));
            var startPointY = centerPoint.Y + (float) (outerRadius*Math.Sin(startPointAngle));
            arcOuterPath.LineTo(startPointX, startPointY);
            arcOuterPath.ArcTo(arcOuterBounds, startAngle, sweep, false);
            arcOuterPath.LineTo(centerPoint);
            arcOuterPath.Close();
            return arcOuterPath;
        }
    }
}
