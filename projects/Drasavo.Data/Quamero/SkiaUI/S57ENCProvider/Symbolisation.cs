/*
 * Holds the display settings and drawing instructions chosen for one chart object: a key,
 * priority, display category, viewing group, visibility options, and lists of symbol and text
 * instructions plus single sounding, line, fill, pattern and conditional instructions.
 * CloneConfiguration copies only the settings, giving empty instruction lists, while Clone copies
 * the settings and then the instructions. Both copies give the clone new lists and a new
 * visibility set, but the instruction objects inside are shared with the original. The Has and
 * Count properties read the instruction lists live, so they reflect additions made after
 * construction.
 */
using System.Collections.Generic;
using Drasavo.Data.S52;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class Symbolisation
    {
        /// <summary>
        /// Defaults: empty key, priority 0, drawn over radar, base display category, no viewing
        /// group, empty lists and no scale override.
        /// </summary>
        public Symbolisation()
        {
            Key = "";
            Priority = 0;
            OverRadar = true;
            Category = DisplayCategory.DisplayBase;
            ViewingGroup = string.Empty;
            Symbols = new List<SymbolInstruction>();
            Text = new List<TextInstruction>();
            VisibilityOptions = new HashSet<VisibilityControl>();
        }

        /// <summary>
        /// Instruction lists stay empty in the copy and the single instructions stay null;
        /// VisibilityOptions gets its own set so changes to one do not affect the other.
        /// </summary>
        public Symbolisation CloneConfiguration()
        {
            var copy = new Symbolisation();
            copy.Key = Key;
            copy.Priority = Priority;
            copy.OverRadar = OverRadar;
            copy.Category = Category;
            copy.ViewingGroup = ViewingGroup;
            copy.VisibilityOptions = new HashSet<VisibilityControl>(VisibilityOptions);
            copy.SCAMINOverride = SCAMINOverride;
            return copy;
        }

        /// <summary>
        /// The lists are new, but both symbolisations hold the same instruction objects, so
        /// changing one instruction is seen through both.
        /// </summary>
        public Symbolisation Clone()
        {
            Symbolisation copy = CloneConfiguration();
            copy.Symbols = new List<SymbolInstruction>(Symbols);
            copy.Text = new List<TextInstruction>(Text);
            copy.Sounding = Sounding;
            copy.SimpleLine = SimpleLine;
            copy.ComplexLine = ComplexLine;
            copy.ColourFill = ColourFill;
            copy.PatternFill = PatternFill;
            copy.Conditional = Conditional;
            return copy;
        }

        /// <summary>
        /// True when any single instruction is set or either list has entries; a freshly built
        /// object returns false.
        /// </summary>
        public bool HasInstructions
        {
            get
            {
                return Conditional != null ||
                        Sounding != null ||
                        SimpleLine != null ||
                        ComplexLine != null ||
                        ColourFill != null ||
                        PatternFill != null ||
                        Symbols.Count > 0 ||
                        Text.Count > 0;
            }
        }

        /// <summary>
        /// A sounding counts only if it holds at least one symbol; a Sounding with an empty symbol
        /// list alone returns false.
        /// </summary>
        public bool HasPointInstructions
        {
            get
            {
                return Symbols.Count > 0 || Text.Count > 0 || (Sounding != null && Sounding.Symbols.Count > 0);
            }
        }

        /// <summary>
        /// Example: two symbol instructions and a sounding with three symbols give 5; without a
        /// sounding it is 2.
        /// </summary>
        public int SymbolCount
        {
            get
            {
                return Symbols.Count + (Sounding != null ? Sounding.Symbols.Count : 0);
            }
        }

        public string Key { get; set; }

        public int Priority { get; set; }

        public bool OverRadar { get; set; }

        public DisplayCategory Category { get; set; }

        public string ViewingGroup { get; set; }

        /// <summary>
        /// The setter is private, so callers add to this list; only Clone gives an object a
        /// different list.
        /// </summary>
        public List<SymbolInstruction> Symbols { get; private set; }

        public List<TextInstruction> Text { get; private set; }

        public SoundingInstruction Sounding { get; set; }

        public SimpleLineInstruction SimpleLine { get; set; }

        public ComplexLineInstruction ComplexLine { get; set; }

        public ColourFillInstruction ColourFill { get; set; }

        public PatternFillInstruction PatternFill { get; set; }

        public ConditionalInstruction Conditional { get; set; }

        public HashSet<VisibilityControl> VisibilityOptions { get; private set; }

        /// <summary>
        /// Null means no override; the value is carried over by both copy methods.
        /// </summary>
        public double? SCAMINOverride { get; set; }

        public const int cTextPriority = 8;
    }
}
