/*
 * Holds the raster layers and contour lines produced for one bathymetry grid, and turns each
 * stored pixel buffer into a SkiaSharp image when asked. ImageProvider keeps the grid size so that
 * every getter can build an image from its bytes. A getter returns null while its bytes are unset.
 * ResourceResult pairs one image with a point list.
 */
using System.Collections.Generic;
using Quamero.Data.S100;
using Quamero.Data.S104;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class ResourceResult
    {
        public SkiaSharp.SKImage Image { get; set; }
        public List<GM_Point> Points { get; set; }
    }

    public class ImageProvider
    {
        public ImageProvider(int nx, int ny)
        {
            Nx = nx;
            Ny = ny;
        }

        public int Nx { get; private set; }
        public int Ny { get; private set; }
        /// <summary>
        /// S102ReadingsInterpolator.GenerateImages fills each layer with Nx*Ny*4 bytes, stored as
        /// blue, green, red, alpha per node, with grid row 0 placed last.
        /// </summary>
        public byte[] BaseImageBytes { get; set; }
        public byte[] Base3DImageBytes { get; set; }
        public byte[] NoGoImageBytes { get; set; }
        public byte[] SafetyContourImageBytes { get; set; }
        public List<List<GM_Point>> S102Contour { get; set; }

        public SkiaSharp.SKImage GetBaseImage()
        {
            return BaseImageBytes == null ? null : S100SkiaExtensions.CreateSKImage(Nx, Ny, BaseImageBytes);
        }
        public SkiaSharp.SKImage GetBase3DImage()
        {
            return Base3DImageBytes == null ? null : S100SkiaExtensions.CreateSKImage(Nx, Ny, Base3DImageBytes);
        }

        public SkiaSharp.SKImage GetNoGoImage()
        {
            return NoGoImageBytes == null ? null : S100SkiaExtensions.CreateSKImage(Nx, Ny, NoGoImageBytes);
        }

        public SkiaSharp.SKImage GetSafetyContourImage()
        {
            return SafetyContourImageBytes == null ? null : S100SkiaExtensions.CreateSKImage(Nx, Ny, SafetyContourImageBytes);
        }

    }
}
