/*
 * Holds where an image file is placed: its file name, a start point and optional extents, all
 * fixed once constructed.
 */
namespace Quamero.Media {
    public class ImageInfo {

        public ImageInfo(string fileName, Drasavo.Data.Point startPoint, Drasavo.Data.Point? extents = null) {
            FileName = fileName;
            StartPoint = startPoint;
            // Extents stays null when the caller omits it.
            Extents = extents;
        }

        public string FileName {
            get;
            private set;
        }

        public Drasavo.Data.Point StartPoint {
            get;
            private set;
        }

        public Drasavo.Data.Point? Extents {
            get;
            private set;
        }
    }
}
