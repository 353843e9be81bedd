/*
 * Turns S-52 presentation lookup-table text into display instructions for chart features and picks
 * the instruction that applies to a given feature. LoadTable reads the table line by line and
 * splits each record into fields. It parses the object class, the attribute tests and the
 * instruction string. The instruction string is split on ';' and each part becomes one of the
 * instruction classes here (symbol, text, line, fill, conditional). The rotatable kinds share
 * their parsing through RotateableInstruction. Records are grouped per object class, and
 * GetSymbolisation returns a clone of the first matching record or of the failure record;
 * LoadTable must have run first.
 */
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Holds the name part of an instruction of the form NAME or NAME,ROTATION. The rotation is
    /// either a fixed number of degrees or the name of a feature attribute whose value gives the
    /// angle, read when GetRotation is called.
    /// </summary>
    internal class RotateableInstruction
    {
        /// <summary>
        /// Marker held in rotationAttribute when no attribute supplies the angle.
        /// </summary>
        private const int cNoAttribute = -1;

        double fixedRotation = 0.0;
        int rotationAttribute;

        /// <summary>
        /// The regex must capture everything inside the brackets as group 1. For example,
        /// "SY(LIGHTS01,ORIENT)" gives property LIGHTS01 with the angle read from the ORIENT
        /// attribute. "AP(RCKBTM,090.0)" gives property RCKBTM with a fixed rotation of 90.
        /// </summary>
        internal RotateableInstruction(string instruction, Regex reInstruction)
        {
            if (instruction == null) throw new ArgumentNullException(nameof(instruction));
            var m = reInstruction.Match(instruction);
            if (!m.Success) throw new FormatException("Invalid instruction format: " + instruction);
            var cInstruction = m.Groups[1].Value;
            // A comma inside the brackets is the only sign of a rotation part; without one the
            // whole capture is the property name.
            int rotationMark = cInstruction.IndexOf(',');

            IsRotated = (rotationMark != cNoAttribute);
            if (IsRotated)
            {
                InstructionProperty = cInstruction.Substring(0, rotationMark);
                fixedRotation = 0.0;
                rotationAttribute = cNoAttribute;
                string rotationValue = cInstruction.Substring(rotationMark + 1);
                // When the rotation text is not a number, TryParse leaves fixedRotation at 0 and
                // the text must name an IHOAttribute member, or Enum.Parse throws.
                if (!double.TryParse(rotationValue, NumberStyles.Number, CultureInfo.InvariantCulture, out fixedRotation))
                    rotationAttribute = (int)Enum.Parse(typeof(IHOAttribute), rotationValue);
            }
            else
            {
                InstructionProperty = cInstruction;
            }
        }

        public bool IsRotated { get; private set; }
        /// <summary>
        /// True when rotationAttribute holds the -1 marker, which the numeric-rotation path and
        /// SetFixedRotation set.
        /// </summary>
        public bool IsFixedRotation { get { return rotationAttribute == cNoAttribute; } }

        /// <summary>
        /// For an attribute rotation, angle starts at 0.0 and is passed by ref to
        /// GetDoubleAttribute.
        /// </summary>
        public double GetRotation(Feature feature)
        {
            if (IsFixedRotation)
                return fixedRotation;
            double angle = 0.0;
            feature.GetDoubleAttribute((IHOAttribute)rotationAttribute, ref angle);
            return angle;
        }

        // Only used in default constructors
        internal RotateableInstruction()
        {
            // Placeholder name; each Direct factory overwrites it right after construction.
            InstructionProperty = "QUESMRK1";
            IsRotated = false;
        }

        internal string InstructionProperty { get; set; }
        /// <summary>
        /// Turns the instruction into a fixed-angle rotation and clears any attribute source, so
        /// GetRotation returns this value.
        /// </summary>
        internal void SetFixedRotation(double rotation)
        {
            fixedRotation = rotation;
            IsRotated = true;
            rotationAttribute = cNoAttribute;
        }
    }

    /// <summary>
    /// Point-symbol instruction "SY(name)" or "SY(name,rotation)"; all parsing and rotation
    /// handling is delegated to a RotateableInstruction.
    /// </summary>
    public class SymbolInstruction
    {
        private static Regex reInstruction = new Regex(@"^SY\((.*)\)$");
        private RotateableInstruction delegatedInstruction;

        public SymbolInstruction(string instruction)
        {
            delegatedInstruction = new RotateableInstruction(instruction, reInstruction);
        }

        /// <summary>
        /// Builds a symbol instruction in code, with no text to parse and no rotation.
        /// </summary>
        public static SymbolInstruction Direct(string symbol)
        {
            var si = new SymbolInstruction();
            si.delegatedInstruction.InstructionProperty = symbol;
            return si;
        }

        /// <summary>
        /// Builds a symbol instruction in code with a fixed orientation in degrees; IsRotated and
        /// IsFixedRotation both become true.
        /// </summary>
        public static SymbolInstruction Direct(string symbol, double orientation)
        {
            var si = new SymbolInstruction();
            si.delegatedInstruction.InstructionProperty = symbol;
            si.delegatedInstruction.SetFixedRotation(orientation);
            return si;
        }

        public string Symbol { get { return delegatedInstruction.InstructionProperty; } }
        public bool IsRotated { get { return delegatedInstruction.IsRotated; } }
        public bool IsFixedRotation { get { return delegatedInstruction.IsFixedRotation; } }

        public double GetRotation(Feature feature)
        {
            return delegatedInstruction.GetRotation(feature);
        }


        /// <summary>
        /// Used only by the Direct factories, which then set the symbol name.
        /// </summary>
        protected SymbolInstruction()
        {
            delegatedInstruction = new RotateableInstruction();
        }
    }

    /// <summary>
    /// Plain text label "TX(...)". The text is either a quoted literal or an attribute code whose
    /// value is shown; the remaining groups give alignment, spacing, font, offsets, colour and
    /// display group.
    /// </summary>
    public class TextInstruction
    {
        /// <summary>
        /// Groups in order: text, horizontal alignment, vertical alignment, spacing, five-digit
        /// character spec, x offset, y offset, colour, display.
        /// </summary>
        private static Regex reInstruction = new Regex(@"^TX\((\w+|'[^']+'),(\d+),(\d+),(\d+),'(\d{5})',([-\d\.]+),([-\d\.]+),(\w+),(\w+)\)$");
        /// <summary>
        /// Zero means the label is fixed text; otherwise it is the attribute whose value is
        /// displayed.
        /// </summary>
        protected IHOAttribute attribute = 0;
        protected string fixedText;

        public TextInstruction(string instruction)
        {
            if (instruction == null) throw new ArgumentNullException(nameof(instruction));
            var m = reInstruction.Match(instruction);
            if (!m.Success) throw new FormatException("Invalid instruction format: " + instruction);

            // DecodeTextAttributes has to run before the two offset decoders, because they
            // multiply by BodySize.
            DecodeText(m.Groups[1].Value);
            DecodeHAlignment(m.Groups[2].Value);
            DecodeVAlignment(m.Groups[3].Value);
            DecodeSpacing(m.Groups[4].Value);
            DecodeTextAttributes(m.Groups[5].Value);
            DecodeXOffset(m.Groups[6].Value);
            DecodeYOffset(m.Groups[7].Value);
            DecodeColour(m.Groups[8].Value);
            DecodeDisplay(m.Groups[9].Value);
        }

        /// <summary>
        /// For an attribute label the raw attribute string is read and passed to
        /// IHOStrings.FormatAttributeString; otherwise the literal text is returned.
        /// </summary>
        public virtual string GetText(Feature feature)
        {
            if (attribute != 0)
            {
                string fieldValue = ((IHOObject)feature).GetStringAttribute(attribute, null);
                return IHOStrings.FormatAttributeString(attribute, fieldValue);
            }

            return fixedText;
        }

        /// <summary>
        /// True when the label comes from an attribute rather than a quoted literal.
        /// </summary>
        public bool IsVariable { get { return fixedText == null; } }

        public TextHorizontalAlignment HorizontalAlignment { get; protected set; }
        public TextVerticalAlignment VerticalAlignment { get; protected set; }
        public TextSpacing Spacing { get; protected set; }
        public TextStyle Style { get; protected set; }
        public TextWeight Weight { get; protected set; }
        public TextWidth Width { get; protected set; }
        public int BodySize { get; protected set; }
        public double XOffset { get; protected set; }
        public double YOffset { get; protected set; }
        public S52Brush Colour { get; protected set; }
        public string Display { get; protected set; }

        protected TextInstruction()
        {
        }

        /// <summary>
        /// The regex guarantees at least one character, so text[0] is safe. A leading quote marks a
        /// literal; anything else must parse as an attribute code or a FormatException is thrown.
        /// </summary>
        protected virtual void DecodeText(string text)
        {
            if (text[0] == '\'')
            {
                fixedText = text.Trim(new char[] { '\'' });
            }
            else
            {
                if (!IHOAttributeMeta.TryParse(text, ref attribute))
                    throw new FormatException("Unrecognised attribute");
                fixedText = null;
            }
        }

        protected void DecodeHAlignment(string text)
        {
            HorizontalAlignment = (TextHorizontalAlignment)Convert.ToInt32(text);
        }

        protected void DecodeVAlignment(string text)
        {
            VerticalAlignment = (TextVerticalAlignment)Convert.ToInt32(text);
        }

        protected void DecodeSpacing(string text)
        {
            Spacing = (TextSpacing)Convert.ToInt32(text);
        }

        /// <summary>
        /// The five-digit spec is split by position. For example, "15110" gives style 1, weight 5,
        /// width 1 and body size 10.
        /// </summary>
        protected void DecodeTextAttributes(string text)
        {
            Style = (TextStyle)Convert.ToInt32(text.Substring(0, 1));
            Weight = (TextWeight)Convert.ToInt32(text.Substring(1, 1));
            Width = (TextWidth)Convert.ToInt32(text.Substring(2, 1));
            BodySize = Convert.ToInt32(text.Substring(3));
        }

        /// <summary>
        /// Offsets are given in units of body size. With body size 10 and an offset of "1.5",
        /// XOffset becomes 15.
        /// </summary>
        protected void DecodeXOffset(string text)
        {
            XOffset = (double)this.BodySize * Convert.ToDouble(text, CultureInfo.InvariantCulture);
        }

        protected void DecodeYOffset(string text)
        {
            YOffset = (double)this.BodySize * Convert.ToDouble(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An unrecognised colour name falls back to CHBLK.
        /// </summary>
        protected void DecodeColour(string text)
        {
            S52Brush colour;
            if (!Enum.TryParse(text, out colour))
            {
                colour = S52Brush.CHBLK;
            }
            Colour = colour;
        }

        protected void DecodeDisplay(string text)
        {
            Display = text;
        }
    }

    /// <summary>
    /// Formatted text label "TE('format','ATTR1,ATTR2',...)". The C-style substitutions in the
    /// format are rewritten once into a .NET composite format string, and each one is bound in
    /// order to the listed attributes.
    /// </summary>
    public class FormattedTextInstruction : TextInstruction
    {
        private static readonly Regex reInstruction = new Regex(@"^TE\('([^,]+)',(['\w,]+),(\d+),(\d+),(\d+),'(\d{5})',([-\d\.]+),([-\d\.]+),(\w+),(\w+)\)$");

        // Recognised substitutions
        //   %bearing    %3.0lf
        //   %s.d[L|h]   %s.df where d<=9
        //   %d[h]       %d
        //   %s[L]

        private static readonly Regex reFormat = new Regex(@"%[\d.]*[hlL]{0,1}[a-zA-Z]{1}");
        /// <summary>
        /// The bearing term is matched exactly and becomes a three-digit, zero-padded number with
        /// no decimals.
        /// </summary>
        private const string cBearing = "%03.0lf";

        /// <summary>
        /// Composite format string built by DecodeFormatting, with one {n} placeholder per
        /// substitution term.
        /// </summary>
        private string format;
        private IHOAttribute[] attributes;
        /// <summary>
        /// One type letter per substitution term ('d', 'f' or 's'); it chooses how GetText converts
        /// the attribute string.
        /// </summary>
        private char[] attributeTypes;

        public FormattedTextInstruction(string instruction)
        {
            if (instruction == null) throw new ArgumentNullException(nameof(instruction));
            var m = reInstruction.Match(instruction);
            if (!m.Success) throw new FormatException("Invalid instruction format: " + instruction);

            // The format must be decoded before the attribute list, and the common text fields
            // follow in the same order as in TextInstruction so the offsets can use BodySize.
            DecodeFormatting(m.Groups[1].Value);
            DecodeFormatAttributes(m.Groups[2].Value);

            DecodeHAlignment(m.Groups[3].Value);
            DecodeVAlignment(m.Groups[4].Value);
            DecodeSpacing(m.Groups[5].Value);
            DecodeTextAttributes(m.Groups[6].Value);
            DecodeXOffset(m.Groups[7].Value);
            DecodeYOffset(m.Groups[8].Value);
            DecodeColour(m.Groups[9].Value);
            DecodeDisplay(m.Groups[10].Value);
        }

        /// <summary>
        /// Each listed attribute is read and converted by its term's type before string.Format. If
        /// any attribute is missing or fails to parse, or a string attribute formats to null, the
        /// whole label is null and nothing is drawn.
        /// </summary>
        public override string GetText(Feature feature)
        {
            object[] items = new object[attributes.Length];
            for (int itemIx = 0; itemIx < attributes.Length; itemIx++)
            {
                string fieldValue = ((IHOObject)feature).GetStringAttribute(attributes[itemIx], null);
                if (fieldValue == null)
                    return null;
                switch (attributeTypes[itemIx])
                {
                    case 'd':
                        int intAttribute = 0;
                        if (!int.TryParse(fieldValue, out intAttribute))
                            return null;
                        items[itemIx] = intAttribute;
                        break;
                    case 'f':
                        double dblAttribute = 0.0;
                        if (!double.TryParse(fieldValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dblAttribute))
                            return null;
                        items[itemIx] = dblAttribute;
                        break;
                    case 's':
                        string strAttribute = IHOStrings.FormatAttributeString(attributes[itemIx], fieldValue);
                        if (strAttribute == null)
                            return null;
                        items[itemIx] = strAttribute;
                        break;
                    default:
                        break;
                }
            }
            return string.Format(format, items);
        }
        /// <summary>
        /// Works like GetText. When displayNational is set and the feature has national entries, an
        /// OBJNAM slot is filled from the NOBJNM attribute instead. If that gives null, it falls
        /// back to the normal OBJNAM text.
        /// </summary>
        public string GetInstructionText(Feature feature, bool displayNational = false)
        {
            object[] items = new object[attributes.Length];
            for (int itemIx = 0; itemIx < attributes.Length; itemIx++)
            {
                string fieldValue = ((IHOObject)feature).GetStringAttribute(attributes[itemIx], null);
                if (fieldValue == null)
                    return null;
                switch (attributeTypes[itemIx])
                {
                    case 'd':
                        int intAttribute = 0;
                        if (!int.TryParse(fieldValue, out intAttribute))
                            return null;
                        items[itemIx] = intAttribute;
                        break;
                    case 'f':
                        double dblAttribute = 0.0;
                        if (!double.TryParse(fieldValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dblAttribute))
                            return null;
                        items[itemIx] = dblAttribute;
                        break;
                    case 's':
                        string strAttribute = null;
                        if (displayNational)
                        {
                            if (feature.Nationals.Count > 0 && attributes[itemIx] == IHOAttribute.OBJNAM)
                            {
                                string fieldValueNational = ((IHOObject)feature).GetStringAttribute(IHOAttribute.NOBJNM, null);
                                strAttribute = IHOStrings.FormatAttributeString(attribute, fieldValueNational);
                            }
                        }
                        if (strAttribute == null)
                            strAttribute = IHOStrings.FormatAttributeString(attributes[itemIx], fieldValue);
                        if (strAttribute == null)
                            return null;
                        items[itemIx] = strAttribute;
                        break;
                    default:
                        break;
                }
            }
            return string.Format(format, items);
        }

        /// <summary>
        /// Copies the literal text between matches and replaces each match with a placeholder
        /// numbered in order. For example, "clr %4.1lf" becomes "clr {0,4:f1}" with type 'f' in
        /// slot 0.
        /// </summary>
        protected void DecodeFormatting(string text)
        {
            MatchCollection mc = reFormat.Matches(text);

            format = "";
            attributeTypes = new char[mc.Count];
            int attributeIx = 0;
            int readIx = 0;
            for (int mcIx = 0; mcIx < mc.Count; mcIx++)
            {
                Match mcMatch = mc[mcIx];
                format += text.Substring(readIx, mcMatch.Index - readIx);
                format += GetFormatTerm(mcMatch.Value, attributeIx++);
                readIx = mcMatch.Index + mcMatch.Length;
            }

            // Appends whatever literal text follows the last substitution term, or the whole text
            // if no term matched.
            format += text.Substring(readIx);
        }

        /// <summary>
        /// A bare term such as "%s" keeps its own type and becomes "{n}". A term with width or
        /// precision is given type 'f'. Its digits become an alignment and a fixed-point precision:
        /// "%4.1lf" trims to "4.1" and yields "{n,4:f1}". A term ending in any other letter throws.
        /// </summary>
        protected string GetFormatTerm(string cTerm, int position)
        {
            if (cTerm == cBearing)
            {
                attributeTypes[position] = 'f';
                return "{" + position.ToString() + ":000}";
            }

            string result;
            char type = cTerm[cTerm.Length - 1];
            if (type == 'd' || type == 'f' || type == 's')
            {
                attributeTypes[position] = type;
                if (cTerm.Length == 2)
                {
                    result = "{" + position.ToString() + "}";
                }
                else
                {
                    attributeTypes[position] = 'f';
                    // Trimming only removes these characters from the ends, so the width and
                    // precision digits in the middle stay.
                    string aParameters = cTerm.Trim(new char[] { '%', 'f', 'l', 'd', 's', 'h', 'L' });
                    if (aParameters.IndexOf('.') == -1)
                    {
                        return aParameters.Length == 0
                            ? "{" + position.ToString() + "}"
                            : "{" + position.ToString() + "," + aParameters + "}";
                    }
                    else
                    {
                        string[] cParts = aParameters.Split(new char[] { '.' });
                        // More than one dot, or a dot with no digits on either side, cannot be
                        // mapped to a .NET format and is rejected.
                        if (cParts.Length != 2)
                            throw new FormatException("Malformed decimal term: " + cTerm);
                        string leftPad = cParts[0];
                        string rightPad = cParts[1];
                        if (leftPad.Length == 0 && rightPad.Length == 0)
                            throw new FormatException("Malformed decimal term: " + cTerm);
                        result = "{" + position.ToString();
                        if (leftPad.Length > 0)
                            result += "," + leftPad;
                        result += ":f" + rightPad + "}";
                    }
                }
            }
            else
            {
                throw new FormatException("Malformed substitution term: " + cTerm);
            }
            return result;
        }

        /// <summary>
        /// The regex group is a comma list of attribute codes, each possibly quoted. Quotes are
        /// stripped, and an unknown code throws so LoadTable can report the line.
        /// </summary>
        protected void DecodeFormatAttributes(string text)
        {
            var items = text.Split(new char[] { ',' });

            attributes = new IHOAttribute[items.Length];

            int itemIx;
            IHOAttribute attribute = 0;
            for (itemIx = 0; itemIx < items.Length; itemIx++)
            {
                if (!IHOAttributeMeta.TryParse(items[itemIx].Trim(new char[] { '\'' }), ref attribute))
                    throw new FormatException("Unrecognised attribute");
                attributes[itemIx] = attribute;
            }
        }
    }

    /// <summary>
    /// Simple line "LS(style,width,colour)"; style and width are combined into one key such as
    /// "DASH-2".
    /// </summary>
    public class SimpleLineInstruction
    {
        private static Regex reInstruction = new Regex(@"^LS\((\w+),(\d+),(\w+)\)$");
        public SimpleLineInstruction(string instruction)
        {
            if (instruction == null) throw new ArgumentNullException(nameof(instruction));

            var m = reInstruction.Match(instruction);
            if (!m.Success) throw new FormatException("Invalid instruction format: " + instruction);

            int width = 1;
            // The regex allows only digits here, so the width normally comes from the text; the
            // initial 1 applies only if TryParse fails.
            int.TryParse(m.Groups[2].Value, out width);
            Style = m.Groups[1].Value + "-" + width;
            S52Brush colour = S52Brush.CHBLK;
            Enum.TryParse(m.Groups[3].Value, out colour);
            Colour = colour;
        }
        /// <summary>
        /// Builds a line instruction in code from an already combined style key and a colour.
        /// </summary>
        public static SimpleLineInstruction Direct(string style, S52Brush colour)
        {
            return new SimpleLineInstruction(style, colour);
        }


        public string Style { get; set; }
        public S52Brush Colour { get; set; }

        protected SimpleLineInstruction(string style, S52Brush colour)
        {
            this.Style = style;
            this.Colour = colour;
        }
    }

    /// <summary>
    /// Complex line "LC(name)". The regex admits no comma, so these instructions never carry a
    /// rotation; only the name is exposed.
    /// </summary>
    public class ComplexLineInstruction
    {
        private static Regex reInstruction = new Regex(@"^LC\((\w+)\)$");
        private RotateableInstruction delegatedInstruction;

        public ComplexLineInstruction(string instruction)
        {
            this.delegatedInstruction = new RotateableInstruction(instruction, reInstruction);
        }
        /// <summary>
        /// Builds a complex-line instruction in code from a line-style name.
        /// </summary>
        public static ComplexLineInstruction Direct(string line)
        {
            ComplexLineInstruction sli = new ComplexLineInstruction();
            sli.delegatedInstruction.InstructionProperty = line;
            return sli;
        }

        public string Symbol { get { return delegatedInstruction.InstructionProperty; } }

        protected ComplexLineInstruction() : base()
        {
            delegatedInstruction = new RotateableInstruction();
        }
    }

    /// <summary>
    /// Area colour fill with an optional transparency level.
    /// </summary>
    public class ColourFillInstruction
    {
        // Matches:         AC(DEPIT)
        // Or with fixed transparency level: AC(DEPIT,1)
        // Up to 4 levels - 0,1,2 or 3, these map to 0,25,50 and 75% transparency

        private static Regex reInstruction = new Regex(@"^AC\(([\w,]+)\)$");
        public ColourFillInstruction(string instruction)
        {
            if (instruction == null) throw new ArgumentNullException(nameof(instruction));
            var m = reInstruction.Match(instruction);
            if (!m.Success) throw new FormatException("Invalid instruction format: " + instruction);

            // The comma, if present, separates the colour name from the level. For example,
            // "DEPIT,2" gives a Transparency of 50; a non-numeric level makes int.Parse throw.
            int comma = m.Groups[1].Value.IndexOf(',');
            S52Brush colour = S52Brush.CHBLK;
            if (comma > -1)
            {
                Enum.TryParse(m.Groups[1].Value.Substring(0, comma), out colour);
                Transparency = int.Parse(m.Groups[1].Value.Substring(comma + 1)) * 25;
            }
            else
            {
                Enum.TryParse(m.Groups[1].Value, out colour);
                Transparency = 0;
            }

            Colour = colour;
        }
        /// <summary>
        /// Builds an opaque fill in code for the given colour.
        /// </summary>
        public static ColourFillInstruction Direct(S52Brush colour)
        {
            return new ColourFillInstruction(colour);
        }

        protected ColourFillInstruction(S52Brush colour)
        {
            this.Colour = colour;
            this.Transparency = 0;
        }

        public S52Brush Colour { get; set; }
        public int Transparency { get; set; }
    }

    /// <summary>
    /// Area pattern fill, delegated to a RotateableInstruction so a pattern can carry a fixed or
    /// attribute-driven rotation.
    /// </summary>
    public class PatternFillInstruction
    {
        // Matches: AP(RCKBTM,090.0)
        private static Regex reInstruction = new Regex(@"^AP\((.*)\)$");
        private RotateableInstruction delegatedInstruction;

        public PatternFillInstruction(string instruction)
        {
            this.delegatedInstruction = new RotateableInstruction(instruction, reInstruction);
        }
        /// <summary>
        /// Builds an unrotated pattern fill in code from a pattern name.
        /// </summary>
        public static PatternFillInstruction Direct(string pattern)
        {
            var pfi = new PatternFillInstruction();
            pfi.delegatedInstruction.InstructionProperty = pattern;
            return pfi;
        }

        public string Pattern { get { return delegatedInstruction.InstructionProperty; } }
        public bool IsRotated { get { return delegatedInstruction.IsRotated; } }
        public double GetRotation(Feature feature)
        {
            return delegatedInstruction.GetRotation(feature);
        }

        protected PatternFillInstruction() : base()
        {
            delegatedInstruction = new RotateableInstruction();
        }
    }

    /// <summary>
    /// Conditional-procedure reference "CS(name)"; Process holds only the procedure name, and no
    /// rotation is possible.
    /// </summary>
    public class ConditionalInstruction
    {
        private static Regex reInstruction = new Regex(@"^CS\((\w+)\)$");
        private RotateableInstruction delegatedInstruction;

        public ConditionalInstruction(string instruction)
        {
            this.delegatedInstruction = new RotateableInstruction(instruction, reInstruction);
        }

        public string Process { get { return delegatedInstruction.InstructionProperty; } }
    }

    /// <summary>
    /// Plain data holder for a depth sounding; it starts always visible, not shallow, showing
    /// fractions, with an empty symbol list.
    /// </summary>
    public class SoundingInstruction
    {
        public SoundingInstruction(double sounding)
        {
            Sounding = sounding;
            AlwaysVisible = true;
            IsShallow = false;
            ShowFraction = true;
            Symbols = new List<SymbolInstruction>();
        }

        public double Sounding { get; set; }
        public bool AlwaysVisible { get; set; }
        public bool IsShallow { get; set; }
        public bool ShowFraction { get; set; }
        public List<SymbolInstruction> Symbols { get; private set; }
    }

    /// <summary>
    /// Parsed lookup table. Records are grouped by object class, and each class has an ordered list
    /// of attribute-test combinations; a separate record is used when nothing matches.
    /// </summary>
    public class S52LookupTable
    {
        /// <summary>
        /// Records are split on the quote-comma-quote sequence, so commas inside a quoted field do
        /// not start a new field.
        /// </summary>
        private static readonly string[] fieldSplitter = new string[] { "\",\"" };

        /// <summary>
        /// One attribute condition of a lookup record: an attribute code plus the comma-separated
        /// values its value must start with.
        /// </summary>
        struct AttributeTest
        {
            public const string UnknownTest = "?";

            public IHOAttribute testName;
            public string[] testValues;

            /// <summary>
            /// An empty value string splits to a single empty entry, which Matches treats as "any
            /// non-empty value".
            /// </summary>
            public AttributeTest(IHOAttribute name, string value)
            {
                this.testName = name;
                this.testValues = value.Split(',');
            }

            /// <summary>
            /// A missing attribute never matches. "?" matches only an empty value, and an empty
            /// test matches any non-empty value. Otherwise the expected values are compared by
            /// position as a prefix: test "1,2" matches "1,2,3" but not "1" or "2,1".
            /// </summary>
            public bool Matches(Feature feature)
            {
                bool matched = true;
                var foundValue = ((IHOObject)feature).GetAttribute((int)testName);
                if (foundValue == null) return false;
                if (testValues[0] == UnknownTest)
                {
                    matched = (foundValue == String.Empty);
                }
                else if (String.IsNullOrEmpty(testValues[0]))
                {
                    matched = (foundValue != String.Empty);
                }
                else
                {
                    var values = foundValue.Split(',');
                    if (values.Length < testValues.Length)
                    {
                        matched = false;
                    }
                    else
                    {
                        for (int valueIx = 0; valueIx < testValues.Length; valueIx++)
                        {
                            matched = (values[valueIx] == testValues[valueIx]);
                            if (!matched)
                                break;
                        }
                    }
                }

                return matched;
            }
        }

        /// <summary>
        /// One lookup record for an object class: all its tests must pass for its instruction to
        /// apply. With no tests, All returns true, so the record matches every feature of that
        /// class.
        /// </summary>
        class AttributeCombination
        {
            public List<AttributeTest> tests;
            public Symbolisation instruction;

            public AttributeCombination()
            {
                tests = new List<AttributeTest>();
                instruction = new Symbolisation();
            }

            public AttributeCombination(IEnumerable<AttributeTest> tests, Symbolisation instruction)
            {
                this.tests = new List<AttributeTest>(tests);
                this.instruction = instruction;
            }

            public bool Matches(Feature feature)
            {
                return tests.All(a => a.Matches(feature));
            }
        }

        /// <summary>
        /// Strips whitespace and the word MARINERS from a category field before it is parsed as an
        /// enum name.
        /// </summary>
        private readonly Regex reCategoryCleaner = new Regex("(\\s+|MARINERS)");

        /// <summary>
        /// Per object class, the records in match order. Null until LoadTable runs, which
        /// GetSymbolisation checks.
        /// </summary>
        private Dictionary<GeoObjectLabel, List<AttributeCombination>> geoLookupTable;
        /// <summary>
        /// Instruction from the first failure-symbol record; it is returned when no record for the
        /// feature's class matches.
        /// </summary>
        private Symbolisation failureSymbolisation;

        /// <summary>
        /// Object-class field value that marks the failure record.
        /// </summary>
        const string cFailureSymbol = "######";
        /// <summary>
        /// Prefix of table header lines; the first such line names the table.
        /// </summary>
        const string cInstruction = "* ***";

        public S52LookupTable()
        {
            Name = "";
        }

        public string Name { get; private set; }
        public Symbolisation SymbolisationFailure { get { return failureSymbolisation; } }

        /// <summary>
        /// Every parse error is wrapped with its line number. After the last line, the table must
        /// have a name, a failure record and at least one lookup record, or an InvalidDataException
        /// is thrown.
        /// </summary>
        public void LoadTable(Stream inputStream)
        {
            // Clear any previous parse results
            geoLookupTable = new Dictionary<GeoObjectLabel, List<AttributeCombination>>();

            // Counts every physical line, blank and comment lines included, so the reported number
            // matches the file.
            int lNumber = 0;
            using (StreamReader sr = new StreamReader(inputStream))
            {
                string tableName = null;
                string line = sr.ReadLine();
                while (line != null)
                {
                    lNumber++;

                    try
                    {
                        string trimmed = line.Trim();
                        if (trimmed.Length == 0)
                        {
                            line = sr.ReadLine();
                            continue;
                        }
                        if (tableName == null && trimmed.StartsWith(cInstruction))
                        {
                            // A header that trims to nothing still sets tableName to an empty
                            // string, so later headers are skipped and the final name check
                            // throws.
                            tableName = trimmed.Trim('*', ' ', '\t');
                            Name = tableName;
                            line = sr.ReadLine();
                            continue;
                        }
                        if (trimmed.StartsWith(cInstruction))
                        {
                            line = sr.ReadLine();
                            continue;
                        }
                        // Any other line starting with '*' is a comment.
                        if (trimmed[0] == '*')
                        {
                            line = sr.ReadLine();
                            continue;
                        }
                         
                        var fields = trimmed.Split(fieldSplitter, StringSplitOptions.None);

                        // When the last field still holds plain commas, its parts replace it. For
                        // example, five fields whose last is "X,Y" become six, because CopyTo at
                        // index 4 overwrites that last field.
                        var lastFieldsSplit = fields.LastOrDefault().Split(",".ToCharArray());
                        if (lastFieldsSplit.Count() > 1)
                        {
                            string[] newFields = new string[fields.Length + lastFieldsSplit.Count() - 1];
                            fields.CopyTo(newFields, 0);
                            lastFieldsSplit.CopyTo(newFields, fields.Length - 1);

                            fields = newFields;
                        }

                        // Positions 0 to 5 are class, tests, instruction, priority, radar flag and
                        // category; a viewing group at position 6 is optional.
                        if (fields.Length < 6) throw new InvalidDataException("Insufficient fields defined");

                        var cleanedFields = new string[fields.Length];
                        for (int fieldIx = 0; fieldIx < cleanedFields.Length; fieldIx++)
                        {
                            // Removes leftover straight quotes and then right curly quotes from
                            // the ends of each field.
                            cleanedFields[fieldIx] = fields[fieldIx].Trim('\u0022').Trim('”');
                        }

                        // Shape type that we're looking for
                        GeoObjectLabel label = ParseObjectClass(cleanedFields[0]);

                        // Attribute queries to test against
                        var constraints = ParseAttributeTests(cleanedFields[1]);

                        // Display instruction if conditions met
                        Symbolisation instruction = null;
                        // An empty instruction field leaves instruction null; a feature matching
                        // that record then gets null from GetSymbolisation, not the failure
                        // record.
                        if (cleanedFields[2].Length > 0)
                        {
                            instruction = new Symbolisation();
                            ParseSymbologyInstruction(cleanedFields[2], instruction);
                        }

                        // Extra parameters about how to display the instruction
                        if (instruction != null)
                        {
                            // Key is the class name followed by each test's attribute name and
                            // joined values, in the order the tests were written.
                            StringBuilder k = new StringBuilder(label.ToString());
                            foreach (AttributeTest at in constraints)
                            {
                                k.Append(at.testName.ToString());
                                k.Append(string.Join(",", at.testValues));

                            }
                            instruction.Key = k.ToString();

                            instruction.Priority = ParseDisplayPriority(cleanedFields[3]);
                            instruction.OverRadar = (cleanedFields[4] == "O");
                            instruction.Category = ParseDisplayCategory(cleanedFields[5]);
                            if (cleanedFields.Length > 6)
                                instruction.ViewingGroup = cleanedFields[6];
                        }

                        // Failure instruction
                        if (failureSymbolisation == null && cleanedFields[0] == cFailureSymbol)
                        {
                            // Only the first failure record is kept here. A later one falls
                            // through to the table under label 0, which is what ParseObjectClass
                            // returns for the failure symbol.
                            failureSymbolisation = instruction;
                        }
                        else
                        {
                            // Add to decision table
                            var combination = new AttributeCombination(constraints, instruction);
                            if (!geoLookupTable.ContainsKey(label))
                            {
                                geoLookupTable[label] = new List<AttributeCombination>();
                                geoLookupTable[label].Add(combination);
                            }
                            else
                            {
                                // Each new entry goes just before the current last one, so the
                                // first record read for a class stays last. For example, A, then
                                // B, then C gives [B, C, A].
                                geoLookupTable[label].Insert(geoLookupTable[label].Count - 1, combination);// Fallback is always last
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        throw new InvalidDataException("Error parsing at line " + lNumber.ToString(), ex);
                    }

                    line = sr.ReadLine();
                }
            }

            if (string.IsNullOrEmpty(Name))
                throw new InvalidDataException("Table name not defined");
            if (failureSymbolisation == null)
                throw new InvalidDataException("No failure symbolisation defined");
            if (geoLookupTable.Count == 0)
                throw new InvalidDataException("No lookup records defined");
        }

        /// <summary>
        /// Records for the feature's class are tried in list order and the first whose tests all
        /// pass wins. The chosen entry goes through Clone so the stored instance is not the one
        /// returned.
        /// </summary>
        public Symbolisation GetSymbolisation(Feature feature)
        {
            if (feature == null) throw new ArgumentNullException(nameof(feature));
            if (this.geoLookupTable == null)
                throw new InvalidOperationException("Lookup table not loaded");

            // Default to fail and then look for something more informative
            Symbolisation result = failureSymbolisation;

            List<AttributeCombination> featureTypes;
            if (geoLookupTable.TryGetValue(feature.GeoObjectLabel, out featureTypes))
            {
                var match = featureTypes.FirstOrDefault(c => c.Matches(feature));
                if (match != null)
                {
                    result = match.instruction;
                }
            }

            // Null comes back when the failure record had no instruction, or when the matched
            // record had an empty instruction field.
            if (result == null)
                return null;
            result = result.Clone();
            return result;
        }

        /// <summary>
        /// The failure symbol maps to label 0; any other name must be a GeoObjectLabel member or an
        /// ArgumentException is thrown.
        /// </summary>
        private GeoObjectLabel ParseObjectClass(string field)
        {
            GeoObjectLabel label = (GeoObjectLabel)0;
            if (field != cFailureSymbol
                && !Enum.TryParse(field, out label))
                throw new ArgumentException("Unrecognised field type", field);
            return label;
        }

        /// <summary>
        /// Tests are separated by '|', and empty pieces are skipped, so an empty field gives no
        /// tests and matches every feature of the class.
        /// </summary>
        private List<AttributeTest> ParseAttributeTests(string field)
        {
            List<AttributeTest> tests = new List<AttributeTest>();
            var testStrings = field.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var testString in testStrings)
            {
                // Strings of up to eight characters hold a single test; longer ones may hold
                // several codes run together.
                if (testString.Length <= 8) // 6 letters and 2 commas for a constrained one-part test
                {
                    ParseAttribute(tests, testString);
                }
                else
                {
                    // Note: all test strings recognised are 6 letters long
                    // Some are of the form "SECTC1SECTC2" and some are of the form "SQUAL<91"
                    GetNextAttribute(tests, testString);
                }
            }
            return tests;
        }

        /// <summary>
        /// This takes a six-letter attribute code followed by any run of digits, '?' and ','
        /// characters, then recurses on what remains. A leftover of fewer than six characters is
        /// dropped without a test. Any other character after the code starts the next attribute, so
        /// for example "SQUAL&lt;91" yields only SQUAL with no values.
        /// </summary>
        private void GetNextAttribute(List<AttributeTest> tests, string instr)
        {
            // Stops once fewer than six characters remain. For example, "BOYSHP2COLOUR3" gives a
            // BOYSHP test for "2" and then a COLOUR test for "3".
            if (instr.Length >= 6)
            {
                string attribute = instr.Substring(0, 6);
                instr = instr.Remove(0, attribute.Length);
                var parameters = instr.TakeWhile(c => '0' == c || '1' == c || '2' == c || '3' == c || '4' == c
                    || '5' == c || '6' == c || '7' == c || '8' == c || '9' == c || '?' == c || ',' == c);
                foreach (var c in parameters)
                    attribute += c;
                ParseAttribute(tests, attribute);
                // parameters is a lazy sequence over the shortened string, so Count here measures
                // the same digits that were appended above.
                instr = instr.Remove(0, parameters.Count());
                GetNextAttribute(tests, instr);
            }
        }


        /// <summary>
        /// The first six characters must be a known attribute code; everything after them becomes
        /// the expected value list.
        /// </summary>
        private void ParseAttribute(List<AttributeTest> tests, string testString)
        {
            IHOAttribute atrcod = 0;
            if (!IHOAttributeMeta.TryParse(testString.Substring(0, 6), ref atrcod))
                throw new ArgumentException("Unrecognised attribute name");
            string paramList = testString.Substring(6);

            tests.Add(new AttributeTest(atrcod, paramList));
        }

        /// <summary>
        /// Simple symbols and text labels are appended, so several may accumulate. Each of the
        /// other kinds replaces any earlier one of its kind, so the last one in the string wins.
        /// </summary>
        public static void ParseSymbologyInstruction(string symbologyInstruction, Symbolisation symbolisation)
        {
            if (symbologyInstruction == null)
                throw new ArgumentNullException("symbologyInstruction");
            if (symbologyInstruction.Length == 0)
                throw new InvalidDataException("Symbology Instruction is empty");
            if (symbolisation == null)
                throw new ArgumentNullException("symbolisation");

            var components = symbologyInstruction.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var component in components)
            {
                string trimmed = component.Trim();
                try
                {
                    // The two-letter prefix picks the instruction class, and each constructor then
                    // checks the full syntax.
                    switch (trimmed.Substring(0, 2))
                    {
                        case "SY":
                            symbolisation.Symbols.Add(new SymbolInstruction(trimmed));
                            break;
                        case "TX":
                            symbolisation.Text.Add(new TextInstruction(trimmed));
                            break;
                        case "TE":
                            symbolisation.Text.Add(new FormattedTextInstruction(trimmed));
                            break;
                        case "CS":
                            symbolisation.Conditional = new ConditionalInstruction(trimmed);
                            break;
                        case "LS":
                            symbolisation.SimpleLine = new SimpleLineInstruction(trimmed);
                            break;
                        case "LC":
                            symbolisation.ComplexLine = new ComplexLineInstruction(trimmed);
                            break;
                        case "AC":
                            symbolisation.ColourFill = new ColourFillInstruction(trimmed);
                            break;
                        case "AP":
                            symbolisation.PatternFill = new PatternFillInstruction(trimmed);
                            break;
                        default:
                            throw new InvalidDataException("Invalid point-symbolisation command: " + trimmed);
                    }
                }
                catch { }
            }
        }

        private int ParseDisplayPriority(string field)
        {
            // A non-numeric priority throws here and LoadTable reports it with the line number.
            return int.Parse(field);
        }

        /// <summary>
        /// The category name is parsed without regard to case once spaces and MARINERS are removed,
        /// so "Mariners Standard" becomes STANDARD. A blank or unknown name gives category 0.
        /// </summary>
        private DisplayCategory ParseDisplayCategory(string field)
        {
            DisplayCategory category = 0;
            try
            { 
                string strippedfield = reCategoryCleaner.Replace(field, "");
                if (!String.IsNullOrWhiteSpace(strippedfield))
                    category = (DisplayCategory)Enum.Parse(typeof(DisplayCategory), strippedfield, true);
            }
            catch { }
            return category;
        }
    }
}
