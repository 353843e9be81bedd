namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Letter commands follow path syntax: upper case takes absolute coordinates, lower case
    /// offsets from the current point, and "+" means the operands may repeat.
    /// </summary>
    public enum CommandType
    {
        M = 0, // M<x,y>+
        m = 1, // m<dx,dy>+
        L = 2, // L<x,y>+
        l = 3, // l<dx,dy>+
        H = 4, // H<x>+
        h = 5, // h<dx>+
        V = 6, // V<y>+
        v = 7, // v<dy>+
        Z = 8, // Z
        z = 9, // z
        A = 10,// A<rx,ry> <x-axis-rotation> <large-arc-flag>,<sweep-flag> <x,y>+
        a = 11,// a<rx,ry> <x-axis-rotation> <large-arc-flag>,<sweep-flag> <dx,dy>+
        S = 12,// S<x2,y2> <x,y>+
        s = 13,// s<dx2,dy2> <dx,dy>+
        C = 14, // C<x1,y1> <x2,y2> <x,y>+
        c = 15, // c<dx1,dy1> <dx2,dy2> <dx,dy>+
    }
}
