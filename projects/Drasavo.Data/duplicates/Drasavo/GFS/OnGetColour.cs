/*
 * Turns a reading into a colour, matching ReadingsPresenter's colour methods.
 */
using SkiaSharp;

namespace Drasavo.GFS;

public delegate SKColor OnGetColour(double reading);
