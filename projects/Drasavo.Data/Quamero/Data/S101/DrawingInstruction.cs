/*
 * Holds one instruction string such as "ColorFill:X" together with the feature it belongs to, and
 * splits that string into a command name and comma-separated parameters. Parsing happens inside
 * the constructor, so each derived command class can read Command as soon as its own constructor
 * body starts. Each derived class maps Command to its CommandType by comparing it with the string
 * constants declared here. Those comparisons use C# string equality, which is ordinal and
 * case-sensitive.
 */
namespace Quamero.Data.S101
{
    public class DrawingInstruction
    {
        /// <summary>
        /// These are the command names the derived classes recognise. Each derived constructor
        /// compares Command against its own subset, so changing a value here changes which
        /// instruction text maps to which type.
        /// </summary>
        public const string csPointInstruction = "PointInstruction";

        public const string csLineInstruction = "LineInstruction";

        public const string csLineInstructionUnsuppressed = "LineInstructionUnsuppressed";

        public const string csColorFill = "ColorFill";

        public const string csAreaFillReference = "AreaFillReference";

        public const string csPixmapFill = "PixmapFill";

        public const string csSymbolFill = "SymbolFill";

        public const string csHatchFill = "HatchFill";

        public const string csTextInstruction = "TextInstruction";

        public const string csCoverageFill = "CoverageFill";

        public const string csNullInstruction = "NullInstruction";

        public const string csDash = "Dash";

        public const string csLineSymbol = "LineSymbol";

        public const string csLineStyle = "LineStyle";

        public const string csDrawingPriority = "DrawingPriority";

        public const string csViewingGroup = "ViewingGroup";

        public const string csDisplayPlane = "DisplayPlane";

        public const string csScaleMinimum = "ScaleMinimum";

        public const string csScaleMaximum = "ScaleMaximum";

        public const string csLocalOffset = "LocalOffset";

        public const string csLinePlacement = "LinePlacement";

        public const string csAreaPlacement = "AreaPlacement";

        public const string csAreaCRS = "AreaCRS";

        public const string csRotation = "Rotation";

        public const string csScaleFactor = "ScaleFactor";

        public const string csFontColor = "FontColor";

        public const string csFontBackgroundColor = "FontBackgroundColor";

        public const string csFontSize = "FontSize";

        public const string csFontProportion = "FontProportion";

        public const string csFontWeight = "FontWeight";

        public const string csFontSlant = "FontSlant";

        public const string csFontSerifs = "FontSerifs";

        public const string csFontUnderline = "FontUnderline";

        public const string csFontStrikethrough = "FontStrikethrough";

        public const string csFontUpperline = "FontUpperline";

        public const string csFontReference = "FontReference";

        public const string csTextAlignHorizontal = "TextAlignHorizontal";

        public const string csTextAlignVertical = "TextAlignVertical";

        public const string csTextVerticalOffset = "TextVerticalOffset";

        public const string csOverrideColor = "OverrideColor";

        public const string csOverrideAll = "OverrideAll";

        public const string csClearOverride = "ClearOverride";

        public const string csSpatialReference = "SpatialReference";

        public const string csAugmentedPoint = "AugmentedPoint";

        public const string csAugmentedRay = "AugmentedRay";

        public const string csAugmentedPath = "AugmentedPath";

        public const string csPolyline = "Polyline";

        public const string csArc3Points = "Arc3Points";

        public const string csArcByRadius = "ArcByRadius";

        public const string csAnnulus = "Annulus";

        public const string csClearGeometry = "ClearGeometry";

        public const string csNumericAnnotation = "NumericAnnotation";

        public const string csSymbolAnnotation = "SymbolAnnotation";

        public const string csCoverageColor = "CoverageColor";

        public const string csLookupEntry = "LookupEntry";

        public const string csSimple = "_simple_";

        /// <summary>
        /// This is the raw instruction text, read only by Parse. It must not be null, because Parse
        /// calls Split on it.
        /// </summary>
        private string instruction;

        public DrawingInstruction(string instruction, S101Feature s101Feature)
        {
            this.S101Feature = s101Feature;

            this.instruction = instruction;
            // Parse is virtual and runs here, before any derived constructor body. An override
            // would therefore run before its own class's constructor has assigned anything.
            this.Parse();
        }

        public S101Feature S101Feature { get; set; }

        /// <summary>
        /// Splits on every colon, so only the text before the first colon becomes Command and only
        /// the part between the first and second colon becomes Parameters. An instruction with no
        /// colon gets an empty Parameters string.
        /// </summary>
        public virtual void Parse()
        {
            // For example, "A:b,c:d" splits into ["A", "b,c", "d"], and the third piece is
            // dropped. An empty instruction yields [""], so Command becomes the empty string.
            var sSplit = this.instruction.Split(":".ToCharArray());

            this.Command = sSplit[0];
            this.Parameters = sSplit.Length > 1 ? sSplit[1] : string.Empty;

            // ParametersList is never null: an empty Parameters still splits into a one-element
            // array holding "", so its Length is at least 1. For example, "b,c" gives ["b", "c"],
            // and "b,,c" keeps the empty middle entry.
            this.ParametersList = this.Parameters.Split(",".ToCharArray());
        }

        public string Command { get; private set; }

        public string Parameters { get; private set; }

        public string[] ParametersList { get; private set; }
    }
}
