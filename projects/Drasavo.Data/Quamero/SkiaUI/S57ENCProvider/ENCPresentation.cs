/*
 * Holds the value types that carry styled drawing data for chart features, plus a cache of
 * presenters. ENCResourceSymbolRef and TextInstruction carry resource keys and text settings;
 * ENCSymbol and ENCText turn them into paths, pens, brushes and sizes by looking them up through
 * ENCTheme. PresenterCache keeps four string-keyed dictionaries, one each for point, text, line
 * and area presenters.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using SkiaSharp;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public struct ENCSymbol
    {
        List<SKPath> _symbolPaths;

        /// <summary>
        /// Created on first read when the field is null, as in a default-constructed struct.
        /// Because ENCSymbol is a struct, that new list is stored only in the copy the getter was
        /// called on.
        /// </summary>
        public List<SKPath> SymbolPaths
        {
            get
            {
                if (_symbolPaths == null)
                {
                    _symbolPaths = new List<SKPath>();
                }
                return _symbolPaths;
            }
            set
            {
                _symbolPaths = value;
            }
        }
        public ENCTheme.PenProvider pen;

        public ENCTheme.BrushProvider fill;

        public SKMatrix transform;

        public String symbolName;

        bool isVisible;

        public ENCSymbol(ENCResourceSymbolRef symbolRef) 
        {
            isVisible = true;
            symbolName = symbolRef.symbol;
            // The paths, pen and fill are fetched from ENCTheme by the reference's keys; the
            // transform is copied as given.
            _symbolPaths = ENCTheme.SymbolResource(symbolRef.symbol);
            pen = ENCTheme.ScaledPen(symbolRef.pen, symbolRef.stroke);
            fill = ENCTheme.Brush(symbolRef.fill, symbolRef.transparency);
            transform = symbolRef.transform;
        }

        public void SetVisiblity(bool isVisible)
        {
            this.isVisible = isVisible;
        }

        public ENCSymbol(List<SKPath> symbol, string symbolName, ENCTheme.PenProvider pen, ENCTheme.BrushProvider fill, ENCTheme.BrushProvider stroke)
        {
            this.symbolName = symbolName;
            isVisible = true;
            _symbolPaths = symbol;
            this.pen = pen;
            this.fill = fill;

            // A scale of 1 by 1 is the identity, so a symbol built this way starts untransformed.
            transform = SKMatrix.CreateScale(1, 1);
        }

        public bool IsVisible 
        {
            set { isVisible = value; }
            get { return isVisible; }
        }

        /// <summary>
        /// PreConcat makes the new matrix apply to points before the existing one. For example,
        /// with an existing scale of 2 and an applied translate of (5, 0), the point (1, 0) goes to
        /// (6, 0) and then to (12, 0). The struct is changed in place, so calling this on a copy
        /// leaves the original unchanged.
        /// </summary>
        public void ApplyTransform(SKMatrix transform)
        {
            this.transform = this.transform.PreConcat(transform);
        }
    }

    public struct ENCText
    {
        public string text;

        public ENCTheme.BrushProvider brush;

        public string displayGrouping;

        public double size;

        public TextHorizontalAlignment horizontalAlignment;
        public TextVerticalAlignment verticalAlignment;

        public TextWeight weight;

        public double xOffset;
        public double yOffset;

        const double ptToWPF = 4.0 / 3.0; // From http://msdn.microsoft.com/en-us/library/system.windows.documents.textelement.fontsize.aspx

        const double fontSizeScale = 1;

        /// <summary>
        /// The text colour always gets a transparency of 0.
        /// </summary>
        public ENCText(string textString, TextInstruction instruction)
        {
            text = textString;
            displayGrouping = instruction.Display;
            brush = ENCTheme.Brush(instruction.Colour, 0);
            horizontalAlignment = instruction.HorizontalAlignment;
            verticalAlignment = instruction.VerticalAlignment;
            weight = instruction.Weight;
            // The offsets and body size are all scaled by 4/3. For example, a BodySize of 12 gives
            // a size of 16.
            xOffset = ptToWPF * instruction.XOffset;
            yOffset = ptToWPF * instruction.YOffset;
            size = ptToWPF * instruction.BodySize;
        }
    }

    public struct ENCResourcePatternRef
    {
        // Keys for a pattern builder
        public String pen;
        public String stroke;
        public String fill;

        public ENCResourcePatternRef(String penKey, String strokeKey)
        {
            pen = penKey;
            stroke = strokeKey;
            fill = "";
        }

        public ENCResourcePatternRef(String penKey, String strokeKey, String fillKey)
        {
            pen = penKey;
            stroke = strokeKey;
            fill = fillKey;
        }
    }

    public struct ENCResourceSymbolRef
    {
        // Keys for a symbol builder
        public String symbol;
        public String pen;
        public String fill;
        public String stroke;
        public SKMatrix transform;
        public int transparency;

        /// <summary>
        /// The literal 0 picks the int overload, so this constructor yields transparency 0 and an
        /// identity transform.
        /// </summary>
        public ENCResourceSymbolRef(String symbolKey, String penKey, String fillKey, String strokeKey) : this(symbolKey, penKey, fillKey, strokeKey, 0)
        {
        }

        /// <summary>
        /// Keeps the given transform and sets transparency to 0.
        /// </summary>
        public ENCResourceSymbolRef(String symbolKey, String penKey, String fillKey, String strokeKey, SKMatrix transform) : this(symbolKey, penKey, fillKey, strokeKey, transform, 0)
        {
        }

        public ENCResourceSymbolRef(String symbolKey, String penKey, String fillKey, String strokeKey, SKMatrix transform, int transparency)
        {
            symbol = symbolKey;
            pen = penKey;
            fill = fillKey;
            stroke = strokeKey;
            this.transform = transform;
            this.transparency = transparency;
        }

        public ENCResourceSymbolRef(String symbolKey, String penKey, String fillKey, String strokeKey, int transparency)
        {
            symbol = symbolKey;
            pen = penKey;
            fill = fillKey;
            stroke = strokeKey;
            transform = SKMatrix.CreateScale(1, 1);
            this.transparency = transparency;
        }
    }

    /// <summary>
    /// The properties hand out the live dictionaries, so callers add and look up presenters
    /// directly. Points and Text hold SymbolPresenter values, and Lines and Areas hold
    /// ThemedPresenter values.
    /// </summary>
    public class PresenterCache
    {
        private Dictionary<string, SymbolPresenter> pointPresenterCache = new Dictionary<string, SymbolPresenter>();
        private Dictionary<string, SymbolPresenter> textPresenterCache = new Dictionary<string, SymbolPresenter>();
        private Dictionary<string, ThemedPresenter> areaPresenterCache = new Dictionary<string, ThemedPresenter>();
        private Dictionary<string, ThemedPresenter> linePresenterCache = new Dictionary<string, ThemedPresenter>();

        public PresenterCache()
        {
        }

        /// <summary>
        /// Empties all four dictionaries, so later lookups for any key miss until presenters are
        /// added again.
        /// </summary>
        public void Clear()
        {
            pointPresenterCache.Clear();
            textPresenterCache.Clear();
            linePresenterCache.Clear();
            areaPresenterCache.Clear();
        }

        public Dictionary<string, SymbolPresenter> Points
        {
            get { return pointPresenterCache; }
        }

        public Dictionary<string, SymbolPresenter> Text
        {
            get { return textPresenterCache; }
        }

        public Dictionary<string, ThemedPresenter> Lines
        {
            get { return linePresenterCache; }
        }

        public Dictionary<string, ThemedPresenter> Areas
        {
            get { return areaPresenterCache; }
        }
    }
}
