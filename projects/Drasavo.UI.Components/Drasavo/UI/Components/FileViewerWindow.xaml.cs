/*
 * Shows a text, log, image, PDF or XPS file in a window, picking the viewer control from the file
 * extension, and lets the user copy the shown file to a drive. Static entry points resolve names
 * against the calling assembly's folder. The help entry keeps one reused window in a static field
 * that the Closed handler clears, while other files open a new window per call. Three entries
 * first ask for confirmation when the Night theme is used with IsEcdisMode set. LoadFile must run
 * before saving does anything, because the save handler copies the path that LoadFile records.
 */
using Drasavo.Data.General;
using Drasavo.UI.Utils;
using Patagames.Pdf.Net;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using Drasavo.UI.Utils.Popups;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;
using Image = System.Windows.Controls.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Windows.Media.FontFamily;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for FileViewerWindow.xaml
    /// </summary>
    public partial class FileViewerWindow : Window
    {
        /// <summary>
        /// Holds the single help window; DisplayHelp reuses it while it is non-null, and
        /// Window_Closed resets it to null.
        /// </summary>
        private static FileViewerWindow helpWindow = null;
        /// <summary>
        /// This is shared by every viewer window. Save uses the file loaded by its own window instead.
        /// </summary>
        private static string fileNameOnDisplay;

        /// <summary>
        /// Full path recorded by LoadFile after dispatching on the extension, even when no branch
        /// matched; OnSaveFile copies from it and does nothing while it is null.
        /// </summary>
        private string loadedFileName;

        public FileViewerWindow()
        {
            this.InitializeComponent();

            // Gives the title bar a reference to the window it belongs to.
            this.uiTitleBar.TitleBarWindow = this;
            // Subscribed here and removed again in Window_Closed.
            this.uiTitleBar.OnSave += OnSaveFile;
        }

        public static void DisplayHelp()
        {
            bool showManual = true;
            // The prompt appears only when both the Night theme and IsEcdisMode hold, and any
            // answer other than Yes cancels the display.
            if (AppConfig.Current.ApplicationTheme == "Night" && AppConfig.Current.IsEcdisMode)
            {
                if (MessageBox.Show("The QUAMERO Help Manual is not suitable for night mode display.  Are you sure you want to display the Help Manual?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) != MessageBoxResult.Yes)
                {
                    showManual = false;
                }
            }

            if (showManual)
            {
                // The first call creates the window; unlike DisplayFile, the help window does not
                // turn on the save button.
                if (helpWindow == null)
                {
                    helpWindow = new FileViewerWindow();
                    // LoadFile returns the resolved full path, which is kept in the shared field.
                    fileNameOnDisplay = helpWindow.LoadFile("User manual for Quamero.pdf");
                    helpWindow.uiTitleBar.TitleText = "Help Window";
                    helpWindow.Show();
                }
                else
                {
                    // A minimized window is restored before activating, so the reused window comes
                    // back into view.
                    if (helpWindow.WindowState == WindowState.Minimized)
                    {
                        helpWindow.WindowState = WindowState.Normal;
                    }
                    helpWindow.Activate();
                }
            }
        }

        public static void DisplayQuickStart()
        {
            bool showManual = true;
            if (AppConfig.Current.ApplicationTheme == "Night" && AppConfig.Current.IsEcdisMode)
            {
                if (MessageBox.Show("The QUAMERO Quick Start Guide is not suitable for night mode display.  Are you sure you want to display the Quick Start Guide?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) != MessageBoxResult.Yes)
                {
                    showManual = false;
                }
            }

            if (showManual)
            {
                // The .xps extension sends this file through the XPS branch of LoadFile.
                DisplayFile("Quick Start for Quamero.xps", "Help Window");
            }
        }

        public static void DisplayReleaseNotes()
        {
            bool showManual = true;
            if (AppConfig.Current.ApplicationTheme == "Night" && AppConfig.Current.IsEcdisMode)
            {
                if (MessageBox.Show("The QUAMERO Release Notes are not suitable for night mode display.  Are you sure you want to display the Release Notes?", "",
                    MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) != MessageBoxResult.Yes)
                {
                    showManual = false;
                }
            }

            if (showManual)
            {
                // The .pdf extension sends this file through the PDF branch of LoadFile.
                DisplayFile("Quamero Release Notes.pdf", "Release Notes");
            }
        }

        public static void DisplayFile(string fileName, string windowTitle = "File Viewer")
        {
            // Resolves the name against the folder of the assembly that called DisplayFile, so a
            // bare file name points beside that assembly.
            FileInfo assemblyLocation = new FileInfo(Assembly.GetCallingAssembly().Location);
            fileName = Path.Combine(assemblyLocation.DirectoryName, fileName);
            fileNameOnDisplay = fileName;
            // A missing file opens no window and shows no message, but fileNameOnDisplay has
            // already been set by then.
            if (File.Exists(fileName))
            {
                // Each call makes a new window with the save button shown, and these windows are
                // not tracked anywhere.
                FileViewerWindow fWindow = new FileViewerWindow() { uiTitleBar = { TitleText = windowTitle, ShowSaveButton = true } };
                fWindow.LoadFile(fileName);
                fWindow.Show();
            }
        }

        public string LoadFile(string fileName)
        {
            FileInfo assemblyLocation = new FileInfo(Assembly.GetCallingAssembly().Location);
            // When the name is already rooted, as it is from DisplayFile, Path.Combine returns it
            // unchanged; a relative name is joined to the calling assembly's folder.
            fileName = Path.Combine(assemblyLocation.DirectoryName, fileName);

            // Lower-casing makes the match case-insensitive, so "Guide.PDF" goes to the PDF
            // branch; an unknown extension loads nothing but still records the path.
            string extension = Path.GetExtension(fileName).ToLower();
            switch (extension)
            {
                case ".txt":
                case ".log":
                    this.LoadTextFile(fileName);
                    break;

                case ".tif":
                case ".png":
                case ".jpg":
                case ".bmp":
                case ".tiff":
                case ".jpeg":
                    this.LoadImageFile(fileName);
                    break;

                case ".pdf":
                    this.LoadPdfFile(fileName);
                    break;

                case ".xps":
                    // The XPS package is opened read-only, and its fixed document sequence is
                    // handed to the document viewer.
                    System.Windows.Xps.Packaging.XpsDocument xpsDocument = new System.Windows.Xps.Packaging.XpsDocument(fileName, FileAccess.Read);
                    this.LoadXpsFile(xpsDocument.GetFixedDocumentSequence());
                    break;
            }

            this.loadedFileName = fileName;
            return fileName;
        }

        private void LoadTextFile(string fileName)
        {
            // The whole file is read at once into a single run inside one paragraph.
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(File.ReadAllText(fileName));
            var fd = new FlowDocument(paragraph);
            this.SetFlowDocumentStyle(ref fd);
            this.uiFlowDocument.Document = fd;
            this.uiFlowDocument.Visibility = Visibility.Visible;
        }

        private void LoadImageFile(string fileName)
        {
            // loads image
            var bitmap = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit, and it needs the absolute
            // path that LoadFile supplies.
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(fileName, UriKind.Absolute);
            bitmap.EndInit();
            var image = new Image();
            image.Source = bitmap;

            // In the Night theme, the shown image is replaced by a colour-inverted copy built
            // through System.Drawing.
            if (AppConfig.Current.ApplicationTheme == "Night")
            {
                #region invert colours

                Bitmap bitmapFile = new Bitmap(fileName);
            Rectangle rect = new Rectangle(0, 0, bitmapFile.Width, bitmapFile.Height);
                // Locking as 32bpp premultiplied ARGB makes every pixel four bytes, stored blue,
                // green, red, alpha in memory.
                BitmapData bmpData = bitmapFile.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);

                int bytes = bmpData.Stride * bmpData.Height;
                byte[] rgbValues = new byte[bytes];

                // copy the RGB values into the array. 
                System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, rgbValues, 0, bytes);

                bitmapFile.UnlockBits(bmpData);

                // Steps one pixel at a time and inverts blue, green and red while leaving alpha
                // alone; for example, a blue value of 200 becomes 55.
                for (int counter = 0; counter < bytes; counter += 4)
                {
                    // invert each pixel 
                    rgbValues[counter + 0] = (byte)(255 - rgbValues[counter + 0]);
                    rgbValues[counter + 1] = (byte)(255 - rgbValues[counter + 1]);
                    rgbValues[counter + 2] = (byte)(255 - rgbValues[counter + 2]);
                }

                // copy the RGB values back to the bitmap
                BitmapData bmpData2 = bitmapFile.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
                // The inverted bytes are written back through a write-only lock of the same
                // rectangle and format.
                System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, bmpData2.Scan0, bytes);
                bitmapFile.UnlockBits(bmpData2);

                // A third lock in plain ARGB exposes the pixels for BitmapSource.Create, which
                // reads them from Scan0 while the lock is held; Bgra32 matches that byte order.
                BitmapData bmpData3 = bitmapFile.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                // Buffer size passed to Create; for a 100 by 50 image it is 100 * 50 * 4 = 20000
                // bytes.
                int Length = (rect.Width * (rect.Height * 4));

                image.Source = BitmapSource.Create(bitmapFile.Width, bitmapFile.Height, bitmapFile.HorizontalResolution, bitmapFile.VerticalResolution, System.Windows.Media.PixelFormats.Bgra32, null, bmpData3.Scan0, Length, bmpData3.Stride);

                //// release the whole object
                bitmapFile.UnlockBits(bmpData3);

                #endregion
            }

            // Text and images both go into the flow document viewer; the image is wrapped in a
            // BlockUIContainer so that a UI element can sit inside the document.
            var flowDocument = new FlowDocument();
            this.SetFlowDocumentStyle(ref flowDocument);
            var imageBlock = new BlockUIContainer(image);
            flowDocument.Blocks.Add(imageBlock);
            this.uiFlowDocument.Document = flowDocument;
            this.uiFlowDocument.Visibility = Visibility.Visible;
        }

        private void LoadPdfFile(string fileName)
        {
            try
            {
                // A missing file leaves the PDF viewer hidden and raises nothing.
                if (File.Exists(fileName))
                {
                    this.pdfScrollViewer.Visibility = Visibility.Visible;
                    // The PDF library is initialised before every document load.
                    PdfCommon.Initialize("YOUR_PDF_LICENSE_KEY");
                    this.pdfViewer.LoadDocument(fileName);
                }
            }
            catch (Exception ex)
            {
                // if error will appear that file is not valid as the viewer is unable to load a locked file
                new ExceptionHandler(ex);
            }
        }

        private void LoadXpsFile(IDocumentPaginatorSource document)
        {
            // Invoke runs synchronously on the window's UI thread, so the viewer is already set
            // when LoadFile returns.
            this.Dispatcher.Invoke(() =>
            {
                this.uiDocumentViewer.Document = document;
                this.uiDocumentViewer.Visibility = Visibility.Visible;
            });
        }

        private void SetFlowDocumentStyle(ref FlowDocument document)
        {
            // Styling comes from application resources looked up by key; FindResource throws when
            // a key is missing, so all four keys must exist.
            document.FontFamily = (FontFamily)Application.Current.FindResource("StandardFont");
            document.FontSize = (double)Application.Current.FindResource("PageStandardFontSize");
            document.Background = (Brush)Application.Current.FindResource("ControlBackgroundBrush");
            document.Foreground = (Brush)Application.Current.FindResource("ControlForegroundBrush");
        }

        /// <summary>
        /// Strange file open cause by PDFium not releasing the file access when being loaded
        /// Below code to help release the file because even the Close button doesn't do?
        /// The file will be release first before the system come to here
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the static reference lets the next DisplayHelp create a fresh window
            // instead of activating a closed one.
            if (helpWindow == this)
            {
                helpWindow = null;
            }
            // Detaches the handler that the constructor added.
            this.uiTitleBar.OnSave -= OnSaveFile;
            try
            {
                if (this.pdfViewer != null)
                {
                    // Closing the document releases the PDF file; errors here go to
                    // ExceptionHandler, so closing the window still completes.
                    this.pdfViewer.CloseDocument();
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        private void CommandBinding_CanExecutePrint(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Reports the bound print command as unavailable and marks the event handled, which
            // stops it from routing further.
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Called by the title bar's save event; the parameter must be exactly a DriveInfo, because
        /// the code compares GetType rather than using a type test.
        /// </summary>
        public void OnSaveFile(object param)
        {
            // Create save folder
            if (param != null && this.loadedFileName != null && param.GetType() == typeof(DriveInfo))
            {
                // The folder name joins the current short date and short time with separators
                // removed, so a time shown as 10:45 becomes 1045; saves within the same minute
                // share one folder.
                string folderPath = Path.Combine(((DriveInfo)param).Name, string.Format("QUAMEROFileExport_{0}_{1}", DateTime.Now.ToShortDateString().Replace("/", "_"), DateTime.Now.ToShortTimeString().Replace(":", "")));
                if (!Directory.Exists(folderPath))
                {
                    // An existing folder is reused, and the copy below overwrites a file of the
                    // same name inside it.
                    Directory.CreateDirectory(folderPath);
                }

                // copy file
                File.Copy(this.loadedFileName, Path.Combine(folderPath, Path.GetFileName(this.loadedFileName)), true);

                // display messagebox
                MessageBox.Show(string.Format("File successfully saved to {0}", folderPath), "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            }
        }
    }
}
