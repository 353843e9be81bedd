/*
 * Declares two delegates: one takes a tile Uri, the other maps a reading to a colour.
 */
using Quamero.SkiaUI.GlobeViewer;
using System;

namespace Quamero.SkiaUI.Utils
{
    public delegate void GetTileData(System.Uri uri);
    public delegate SkiaSharp.SKColor OnGetColour(double reading);
}
