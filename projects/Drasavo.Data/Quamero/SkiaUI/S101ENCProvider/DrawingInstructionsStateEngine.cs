/*
 * Collects the styling and geometry state that a run of S-101 drawing instructions sets up before
 * the drawing commands that use it. Callers pass each state command to the matching Capture
 * overload in instruction order. They then read the resulting fields (Paint, Rotation,
 * AugmentedRay, AugmentedPath) or call CreateS101TextRendering, which applies the captured text
 * style, offset, rotation and ray displacement to a new text item. Captured state stays until a
 * later command of the same kind overwrites it, so command order decides what each drawing command
 * sees.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100.S101;
using Quamero.Data.S101;
using Quamero.Media;
using SkiaSharp;
using System;
using System.Globalization;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class DrawingInstructionsStateEngine
    {
        /// <summary>
        /// Null until a ViewingGroup visibility command is captured; AreViewingGroupsEnabled treats
        /// null as not enabled.
        /// </summary>
        public string[] ViewingGroups;
        /// <summary>
        /// Dash on and off lengths in scaled units; empty means a solid line. The value is kept
        /// across later LineStyle captures.
        /// </summary>
        public float[] Intervals = Array.Empty<float>();
        /// <summary>
        /// Replaced whole by each LineStyle capture; until then augmented lines are drawn with a
        /// default paint.
        /// </summary>
        public SKPaint Paint = new SKPaint();
        /// <summary>
        /// The caller must set this before any ArcByRadius capture, or the arc is computed but not
        /// stored. Each AugmentedRay or ArcByRadius command resets it rather than replacing it.
        /// </summary>
        public SKPath? AugmentedPath;
        /// <summary>
        /// End offset of the ray in scaled units with Y pointing up, so consumers subtract Y when
        /// drawing in screen coordinates.
        /// </summary>
        public SKPoint AugmentedRay;
        /// <summary>
        /// Raw angle and scaled distance of the last AugmentedRay. Later geometry commands do not
        /// clear these, unlike HasAugmentedRay, and they drive the text displacement.
        /// </summary>
        public float AugmentedRayDirection;
        public float AugmentedRayDistance;
        public bool HasAugmentedRay;
        /// <summary>
        /// Angle in degrees from the last Rotation command; zero counts as no rotation when text is
        /// processed.
        /// </summary>
        public float Rotation;
        public string FontColor;
        public string FontSize;
        public string FontSlant;
        /// <summary>
        /// Already multiplied by the symbol scale factor.
        /// </summary>
        public SKPoint LocalOffset;
        public string TextAlignHorizontal;
        public string TextAlignVertical;
        public string SpatialReference;
        public LinePlacement LinePlacement;

        /// <summary>
        /// Only ViewingGroup commands are recorded, and their parameter array replaces any earlier
        /// list.
        /// </summary>
        public void Capture(VisibilityCommand command)
        {
            if (command.CommandType == VisibilityCommandType.ViewingGroup)
            {
                ViewingGroups = command.ParametersList;
            }
        }

        public void Capture(TransFormationCommand command)
        {
            string[] parameters = command.ParametersList;
            switch (command.CommandType)
            {
                case TransFormationCommandType.Rotation:
                    {
                        // Only the second parameter is read as the angle; an unparsable value
                        // leaves the previous rotation in place.
                        if (float.TryParse(parameters[1],
                    System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out float theta))
                        {
                            Rotation = theta;
                        }
                    }
                    break;
                case TransFormationCommandType.LocalOffset:
                    {
                        // Both coordinates must parse or the previous offset stays. For example,
                        // "2" and "-1" give (2*S, -1*S), where S is SkiaSymbol.ScaleFactor.
                        if (float.TryParse(parameters[0],
                    System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out float x)
                            && float.TryParse(parameters[1],
                    System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out float y))
                        {
                            LocalOffset = new SKPoint(x * SkiaSymbol.ScaleFactor, y * SkiaSymbol.ScaleFactor);
                        }
                    }
                    break;
                case TransFormationCommandType.LinePlacement:
                    {
                        if (float.TryParse(parameters[1],
                    System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out float placement))
                        {
                            // The first parameter selects relative placement only when it is
                            // exactly "Relative"; any other text gives absolute placement.
                            LinePlacement = new LinePlacement(parameters[0] == "Relative", placement);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void Capture(LineStyleCommand command, SkiaHelperExtensions skiaHelper)
        {
            // Matches on either the command string or the enum type. Dash must be captured before
            // LineStyle, because the paint is built from whatever Intervals hold at that moment.
            if (command.Command == "Dash" || command.CommandType == LineStyleCommandType.Dash)
            {
                Intervals = GetDashIntervals(command.ParametersList);
            }
            if (command.Command == "LineStyle" || command.CommandType == LineStyleCommandType.LineStyle)
            {
                Paint = skiaHelper.GetSimpleLineStyle(command, this.Intervals);
            }
        }

        public void Capture(GeometryCommand command, SKPoint? point = null)
        {
            // Either geometry command first discards the previous augmented geometry, so only the
            // latest ray or arc gets drawn.
            if (command.Command == "AugmentedRay" || command.Command == "ArcByRadius")
            {
                if (AugmentedPath != null)
                {
                    AugmentedPath.Reset();
                }
                HasAugmentedRay = false;
            }
            // Without a point, the arc command only clears the previous geometry.
            if (command.Command == "ArcByRadius" && point.HasValue)
            {
                string[] parameters = command.ParametersList;
                SKPoint realPoint = point.Value;
                // Center offsets are added unscaled while the radius is scaled; float.Parse throws
                // on bad input.
                SKPoint center = new SKPoint(realPoint.X + float.Parse(parameters[0], CultureInfo.InvariantCulture), realPoint.Y + float.Parse(parameters[1], CultureInfo.InvariantCulture));
                float radius = float.Parse(parameters[2], CultureInfo.InvariantCulture) * SkiaSymbol.ScaleFactor;
                // Skia measures angles from the positive X axis, so subtracting 90 makes 0 point
                // straight up on screen: an instruction angle of 0 becomes -90.
                float startAngle = float.Parse(parameters[3], CultureInfo.InvariantCulture) - 90;
                float sweepAngle = float.Parse(parameters[4], CultureInfo.InvariantCulture);
                // Bounding square of the circle, which AddArc needs: for example, centre (10,20)
                // with radius 5 gives (5,15)-(15,25).
                SKRect arcRect = new SKRect(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
                SKPath arcPath = new SKPath();
                arcPath.AddArc(arcRect, startAngle, sweepAngle);
                AugmentedPath?.AddPath(arcPath);
            }

            if (command.CommandType == GeometryCommandType.AugmentedRay)
            {
                string[] parameters = command.ParametersList;
                // The angle is parameter 1 and the length is parameter 3; only the length is
                // scaled.
                float theta = float.Parse(parameters[1], CultureInfo.InvariantCulture);
                float distance = float.Parse(parameters[3], CultureInfo.InvariantCulture) * SkiaSymbol.ScaleFactor;
                AugmentedRayDirection = theta;
                AugmentedRayDistance = distance;
                // The angle is measured clockwise from up, so sin gives X and cos gives Y. For
                // example, 90 degrees with distance d gives (d, ~0), a ray to the right, and 0
                // degrees gives (0, d), straight up.
                double rad = theta * Math.PI / 180;
                float y = (float)Math.Cos(rad) * distance;
                float x = (float)Math.Sin(rad) * distance;
                AugmentedRay = new SKPoint(x, y);
                HasAugmentedRay = true;
            }
            if (command.CommandType == GeometryCommandType.SpatialReference)
            {
                // Stores the raw parameter string; nothing here interprets it.
                SpatialReference = command.Parameters;
            }
        }

        public void Capture(TextStyleCommand command)
        {
            // Values are stored as raw strings and only interpreted in ProcessS101TextRendering,
            // where unrecognised values leave the text defaults unchanged.
            string parameter = command.Parameters;
            switch (command.CommandType)
            { 
                case TextStyleCommandType.FontColor:
                    this.FontColor = parameter;
                    break;
                case TextStyleCommandType.FontSize:
                    this.FontSize = parameter;
                    break;
                case TextStyleCommandType.FontSlant:
                    this.FontSlant = parameter;
                    break;
                case TextStyleCommandType.TextAlignHorizontal:
                    this.TextAlignHorizontal = parameter;
                    break;
                case TextStyleCommandType.TextAlignVertical:
                    this.TextAlignVertical = parameter;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every listed group must be enabled. Groups missing from the display options dictionary
        /// count as enabled, and an empty list returns true.
        /// </summary>
        public bool AreViewingGroupsEnabled()
        {
            if (ViewingGroups == null)
            {
                return false;
            }
            var displayOptionsEnabled = S101ENCDisplayOptions.TheENCDisplayOptions.ViewingGroupsEnabledDictionary;
            bool allEnabled = true;
            foreach (var vg in ViewingGroups)
            {
                if (displayOptionsEnabled.TryGetValue(vg, out var displayOpts))
                {
                    if (!displayOpts.IsEnabled)
                    {
                        allEnabled = false;
                        break;
                    }
                }
            }
            return allEnabled;
        }

        public S101TextRendering CreateS101TextRendering(string text, SKPoint? point = null)
        {
            var skiaText = new S101TextRendering(text);
            // Without a point, the text keeps its default PixelPoint.
            if (point != null)
            {
                skiaText.PixelPoint = point.Value;
            }
            return ProcessS101TextRendering(skiaText);
        }

        public S101TextRendering ProcessS101TextRendering(S101TextRendering skiaText)
        {
            // Moves the text along the last augmented ray, skipped when either the angle or the
            // distance is zero. Subtracting 90 converts the up-based angle to Skia's X-axis one: 0
            // degrees gives cos 0 and sin -1, so the text moves up by the distance, while 90 moves
            // it right.
            if (AugmentedRayDirection != 0 && AugmentedRayDistance != 0)
            {
                double rad = (AugmentedRayDirection - 90) * Math.PI / 180;
                double newX = skiaText.PixelPoint.X + AugmentedRayDistance * Math.Cos(rad);
                double newY = skiaText.PixelPoint.Y + AugmentedRayDistance * Math.Sin(rad);
                skiaText.PixelPoint = new SKPoint((float)newX, (float)newY);
            }
            if (this.FontColor != null)
            {
                // The colour is looked up from the token rather than parsed.
                skiaText.Color = S101SkiaExtension.OnGetColourFromToken(this.FontColor);
            }
            // Parses with the current culture; a fractional or missing size leaves the item's
            // default size.
            if (int.TryParse(this.FontSize, out int fontSize))
            {
                skiaText.FontSize = fontSize;
            }
            if (this.FontSlant != null)
            {
                // Only Upright and Italics are recognised; other values keep the item's default
                // style.
                switch (this.FontSlant)
                {
                    case "Upright":
                        skiaText.FontStyle = SKFontStyle.Normal;
                        break;
                    case "Italics":
                        skiaText.FontStyle = SKFontStyle.Italic;
                        break;
                    default:
                        break;
                }
            }
            if (this.TextAlignHorizontal != null)
            {
                // Start, Center and End map to Skia's Left, Center and Right; any other value
                // keeps the item's alignment.
                switch (this.TextAlignHorizontal)
                {
                    case "Start":
                        skiaText.TextAlign = SKTextAlign.Left;
                        break;
                    case "Center":
                        skiaText.TextAlign = SKTextAlign.Center;
                        break;
                    case "End":
                        skiaText.TextAlign = SKTextAlign.Right;
                        break;
                    default:
                        break;
                }
            }
            if (this.TextAlignVertical != null)
            {
                skiaText.TextAlignVertical = this.TextAlignVertical;
            }
            // Shifts the angle by 90 degrees for the canvas, so 90 becomes 0. A zero rotation
            // leaves the item unrotated rather than turned by -90.
            if (this.Rotation != 0)
            {
                skiaText.Rotation = this.Rotation - 90;
            }
            // Always assigned, so the offset from the last LocalOffset applies, or zero if none
            // was captured.
            skiaText.Offset = this.LocalOffset;

            return skiaText;
        }

        /// <summary>
        /// Reads the dash length from parameter 1 and uses it for both the dash and the gap: for
        /// example, 3 gives {3*S, 3*S}.
        /// </summary>
        private float[] GetDashIntervals(string[] parameters)
        {
            float dashLength = float.Parse(parameters[1], CultureInfo.InvariantCulture);
            return new float[] { dashLength * SkiaSymbol.ScaleFactor, dashLength * SkiaSymbol.ScaleFactor };
        }
    }
}
