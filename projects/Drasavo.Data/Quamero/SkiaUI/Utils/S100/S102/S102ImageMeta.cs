/*
 * Describes one requested S102 image and builds its file path from a base path, an image type, 2D
 * or 3D, and an optional timestamp; S102Cache sets its Image and State.
 */
using SkiaSharp;
using System.IO;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class S102ImageMeta
    {
        public S102ImageMeta(string path, bool is3D = false, bool isWLA = false)
        {
            BasePath = path;
            Is3D = is3D;
            IsWLA = isWLA;
        }
        public S102ImageMeta(string path, string type, bool is3D = false, bool isWLA = false)
        {
            BasePath = path;
            Type = type;
            Is3D = is3D;
            IsWLA = isWLA;
        }
        public string BasePath { get; set; }
        public string Type { get; set; }
        public bool Is3D { get; set; }
        public bool IsWLA { get; set; }
        public int Timestamp { get; set; }
        public SKImage Image { get; set; }

        public RequestState State { get; set; }

        public string FilePath => GetFilePathForType(Type);

        /// <summary>
        /// Without WLA the base path acts as a file stem and the type is appended; with WLA it is a
        /// directory and the file name starts with Timestamp. Example for "_base" in 3D:
        /// "X_base_3D" plus ImageExtension, or, at timestamp 5, Path.Combine(X, "5_base_3D" plus
        /// ImageExtension). Unknown or null types return BasePath unchanged.
        /// </summary>
        public string GetFilePathForType(string type)
        {
            switch (type)
            {
                case "_base":
                    var append_string = Is3D ? "_3D" : "_2D";
                    if (!IsWLA)
                    {
                        return BasePath + type + append_string + S102Service.ImageExtension;
                    }
                    return Path.Combine(BasePath, $"{Timestamp}{type}{append_string}{S102Service.ImageExtension}");
                case "_nogo":
                case "_safetycontour":
                    if (!IsWLA)
                    {
                        return BasePath + type + S102Service.ImageExtension;
                    }
                    return Path.Combine(BasePath, $"{Timestamp}{type}{S102Service.ImageExtension}");
                case "_ctr":
                    if (!IsWLA)
                    {
                        return BasePath + S102Service.ContourExtension;
                    }
                    return Path.Combine(BasePath, $"{Timestamp}{S102Service.ContourExtension}");
                default:
                    return BasePath;
            }
        }
    }
}
