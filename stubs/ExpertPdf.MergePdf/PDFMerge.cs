// Stand-in for ExpertPdf.MergePdf (the ExpertPdf merge library is not served here): PDFMerge appends
// the pages of PDF files in order and saves them as one document, handing the work on to PDFsharp.
// LicenseKey is kept as given; the stand-in checks no key.
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace ExpertPdf.MergePdf
{
    public enum PDFPageOrientation
    {
        Portrait,
        Landscape
    }

    public class PdfDocumentOptions
    {
        public PDFPageOrientation PdfPageOrientation { get; set; }
    }

    public class PDFMerge
    {
        // ---
        private readonly List<string> files = new List<string>();

        public PDFMerge()
        {
        }

        public PDFMerge(PdfDocumentOptions options)
        {
        }

        public string LicenseKey { get; set; }

        public void AppendPDFFile(string filePath)
        {
            files.Add(filePath);
        }

        public void SaveMergedPDFToFile(string outFilePath)
        {
            using (var output = new PdfDocument())
            {
                foreach (var file in files)
                {
                    using (var input = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                    {
                        foreach (var page in input.Pages)
                            output.AddPage(page);
                    }
                }
                output.Save(outFilePath);
            }
        }
    }
}
