/*
 * Declares a callback that maps a numeric reading to a SkiaSharp colour.
 */
using System.Numerics;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100.Model;
using Drasavo.Data.Geodesy;
using Drasavo.Data.Navigation;
using SkiaSharp;

namespace old
{
    public delegate SKColor OnGetColour(double reading);
}
