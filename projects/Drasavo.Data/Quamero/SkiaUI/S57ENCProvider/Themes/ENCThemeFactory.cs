/*
 * Turns an embedded XAML resource into a dictionary of SkiaSharp fill paints. Load reads the named
 * resource text, parses it as XML, and maps each keyed SolidColorBrush colour to a fill SKPaint
 * stored under that key. Failures are reported through ExceptionHandler and never thrown: a bad
 * brush is skipped, and a failure elsewhere returns whatever was gathered so far.
 */
using Drasavo.Data.General;
using SkiaSharp;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace  Quamero.SkiaUI.S57ENCProvider.Themes
{
    // Create a theme from resource files.
    public class ENCThemeFactory
    {
        public Dictionary<string, SKPaint> ResourceDictionary { get; private set; }

        public ENCThemeFactory()
        {
        }

        // Load a theme from a resource file.
        public ResourceDictionary Load(string fileName)
        {
            ResourceDictionary rtn = new ResourceDictionary();

            ResourceBuilder resBuilder = new ResourceBuilder();
            XDocument themeConfig;

            // Read the theme's config.
            string fullFileName = "Quamero.SkiaUI.S57ENCProvider.Themes." + fileName + ".xamlres";

            try
            {
                // The resource name is the namespace prefix, the given file name and the
                // ".xamlres" extension, so "Day" resolves to
                // "Quamero.SkiaUI.S57ENCProvider.Themes.Day.xamlres".
                string xaml = ResHelper.ReadResource(fullFileName);

                // Create an XML document from the theme's config file.
                using (var stream = new MemoryStream())
                {
                    // StreamWriter buffers its output, so Flush is needed before loading, and
                    // Position must go back to 0 because writing leaves it at the end, where
                    // XDocument.Load would find no root element and throw.
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(xaml);
                    writer.Flush();
                    stream.Position = 0;
                    themeConfig = XDocument.Load(stream);
                }


                // Read the brush defintions.
                XNamespace presentations = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                // Matched by full name in the WPF presentation namespace, so brushes declared
                // under another namespace are not found.
                var solidBrushes = themeConfig.Descendants(presentations + "SolidColorBrush");
                int cnt = 0;

                foreach (var element in solidBrushes)
                {
                    try
                    {
                        // Key is matched by local name only, so x:Key in any namespace counts;
                        // brushes without a key are skipped.
                        XAttribute xKey = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");

                        if (xKey != null)
                        {
                            // Get the definition's key.
                            string key = xKey.Value;

                            // Get the color. 
                            XAttribute xValue = element.Attributes().FirstOrDefault(a => a.Name == "Color");

                            SKPaint skPaint = new SKPaint();
                            
                            skPaint.Style = SKPaintStyle.Fill;
                            // Color must be an attribute with no namespace; if it is absent,
                            // xValue is null and the exception is caught below. SKColor.Parse
                            // takes hex text such as "#FF0000".
                            skPaint.Color = SKColor.Parse(xValue.Value);


                            rtn[key] = skPaint;
                        }

                        cnt++;
                    }
                    catch (System.Exception ex)
                    {
                        // The error is reported and the loop goes on with the next brush.
                        new ExceptionHandler(ex, "Error parsing SolidColorBrush.");
                    }
                }


                // Read the integer values.
                var ints = themeConfig.Descendants(presentations + "Int32");
                cnt = 0;

                foreach (var element in ints)
                {
                    XAttribute xKey = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");

                    if (xKey != null)
                    {
                        // Get the definition's key.
                        string key = xKey.Value;

                        // Get the value.
                        XAttribute xValue = element.Attributes().FirstOrDefault();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Covers a failed resource read or XML parse; rtn still returns with whatever
                // brushes were stored before the failure.
                new ExceptionHandler(ex, "Error parsing " + fullFileName);
            }

            return rtn;
        }
    }
}
