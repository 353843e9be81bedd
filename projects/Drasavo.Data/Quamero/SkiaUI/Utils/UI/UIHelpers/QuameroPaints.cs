/*
 * Holds one paint per theme colour and per notification category, each cloned from a base paint
 * and recoloured. Paints are created once in the constructor and returned by reference, so callers
 * share the same instances.
 */
namespace Quamero.SkiaUI.Utils.UI.UIHelpers
{
    using SkiaSharp;

    public class QuameroPaints
    {
        /// <summary>
        /// Template every derived paint is cloned from; GetCategoryPaint returns it directly for
        /// unlisted categories.
        /// </summary>
        private SKPaint basePaint;

        public SKPaint Light { get; }
        public SKPaint Dark { get; }
        public SKPaint Info { get; }
        public SKPaint Warning { get; }
        public SKPaint Error { get; }
        public SKPaint Debug { get; }

        public QuameroPaints()
        {
            // The parameterless form starts from a plain antialiased paint, so its derived paints
            // keep the default fill style.
            basePaint = new SKPaint
            {
                IsAntialias = true
            };

            Light = GetPaint(ThemeGenericColours.Light);
            Dark = GetPaint(ThemeGenericColours.Dark);
            Info = GetPaint(Category.INFO);
            Warning = GetPaint(Category.WARNING);
            Error = GetPaint(Category.ERROR);
            Debug = GetPaint(Category.DEBUG);
        }

        public QuameroPaints(SKPaint basePaint)
        {
            this.basePaint = basePaint;

            Light = GetPaint(ThemeGenericColours.Light);
            Dark = GetPaint(ThemeGenericColours.Dark);
            Info = GetPaint(Category.INFO);
            Warning = GetPaint(Category.WARNING);
            Error = GetPaint(Category.ERROR);
            Debug = GetPaint(Category.DEBUG);
        }

        /// <summary>
        /// Releases the four category paints; Light, Dark and the base paint are not touched here.
        /// </summary>
        public void Dispose()
        {
            Info.Dispose();
            Warning.Dispose();
            Error.Dispose();
            Debug.Dispose();
        }

        public SKPaint GetCategoryPaint(Category category)
        {
            switch (category)
            {
                case Category.INFO: return Info;
                case Category.WARNING: return Warning;
                case Category.ERROR: return Error;
                case Category.DEBUG: return Debug;
                default: return basePaint;
            }
        }

        private SKPaint GetPaint(Category category)
        {
            // Cloning keeps basePaint's stroke settings while each colour change stays local; an
            // unlisted category gets the clone with the base colour.
            SKPaint paint = basePaint.Clone();

            switch (category)
            {
                case Category.INFO: paint.Color = SKColor.Parse("#20A6C1"); break;
                case Category.WARNING: paint.Color = SKColors.Orange; break;
                case Category.ERROR: paint.Color = SKColors.IndianRed; break;
                case Category.DEBUG: paint.Color = SKColors.Gray; break;
            }

            return paint;
        }

        private SKPaint GetPaint(ThemeGenericColours colour)
        {
            // Same cloning pattern for the theme colours; any other value keeps the base colour.
            SKPaint paint = basePaint.Clone();

            switch (colour)
            {
                case ThemeGenericColours.Light: paint.Color = SKColors.White; break;
                case ThemeGenericColours.Dark: paint.Color = SKColors.Black; break;
            }

            return paint;
        }
    }
}
