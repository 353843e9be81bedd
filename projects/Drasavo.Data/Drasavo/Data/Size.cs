/*
 * Holds a width and a height as doubles; nothing checks or converts them.
 */
namespace Drasavo.Data
{
    public struct Size
    {
        public double Width;
        public double Height;

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }
    }
}
