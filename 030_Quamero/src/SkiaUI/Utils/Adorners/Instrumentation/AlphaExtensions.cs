namespace Quamero.SkiaUI.S101ENCProvider
{
    /// <summary>
    /// Lets SkiaHelperExtensions.GetAlpha be called on the transparency itself, as the conning
    /// panel and the S-102 display do.
    /// </summary>
    public static class AlphaExtensions
    {
        public static byte GetAlpha(this int transparency)
            => SkiaHelperExtensions.GetAlpha(transparency);
    }
}
