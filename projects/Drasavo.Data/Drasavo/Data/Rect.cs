/*
 * Stores a rectangle as plain fields and derives its right and bottom edges from them, e.g. X 10
 * and Width 5 give Right 15.
 */
namespace Drasavo.Data
{
    /// <summary>
    /// A rectangle given by its top-left corner and its size.
    /// </summary>
    public struct Rect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }

        /// <summary>
        /// A zero or negative width or height counts as empty, wherever the corner lies.
        /// </summary>
        public bool IsEmpty { get { return Width <= 0 || Height <= 0; } }
    }
}
