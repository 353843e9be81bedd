// Stand-in for Patagames.Pdf.Net.Controls.Wpf.PdfViewer (Pdfium.Net SDK, not served here): shows every
// page of a PDF file as an image, one under the other; Docnet.Core (PDFium) renders the pages.
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Docnet.Core;
using Docnet.Core.Models;

namespace Patagames.Pdf.Net.Controls.Wpf
{
    public class PdfViewer : StackPanel
    {
        public string FilePath { get; private set; }

        public void LoadDocument(string path, string password = null)
        {
            CloseDocument();
            // The file is read into memory so it is not held open while shown.
            byte[] bytes = File.ReadAllBytes(path);
            using (var reader = DocLib.Instance.GetDocReader(bytes, password, new PageDimensions(1.5)))
            {
                for (int i = 0; i < reader.GetPageCount(); i++)
                {
                    using (var page = reader.GetPageReader(i))
                    {
                        int width = page.GetPageWidth();
                        int height = page.GetPageHeight();
                        byte[] bgra = page.GetImage();
                        var bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, bgra, width * 4);
                        bitmap.Freeze();
                        Children.Add(new Image { Source = bitmap, Stretch = Stretch.None });
                    }
                }
            }
            FilePath = path;
        }

        public void CloseDocument()
        {
            Children.Clear();
            FilePath = null;
        }
    }
}
