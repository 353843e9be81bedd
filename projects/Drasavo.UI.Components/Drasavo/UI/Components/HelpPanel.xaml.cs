namespace Drasavo.UI.Components
{
  using Drasavo.Data.ENC.SQLDB;
  using Drasavo.Data.General;
  using Drasavo.UI.Utils;
  using Drasavo.UI.Utils.Interop;
  using Drasavo.UI.Utils.Popups;
  using Drasavo.UI.Utils.ValueConverters;
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

  /// <summary>
  /// Help panel
  /// </summary>
  public partial class HelpPanel : UserControl
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public HelpPanel()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Gets or sets a value to be called when the AVCS licence is updated
    /// </summary>
    public Action LicenceUpdated { get; set; }

    /// <summary>
    /// Gets or sets a value to be called to check the licence online
    /// </summary>
    public Action CheckLicenceOnline { get; set; }

    /// <summary>
    /// Gets or sets a value to be called to get a licence online
    /// </summary>
    public Action GetLicenceOnline { get; set; }

    /// <summary>
    /// Gets or sets the ENC manager.
    /// </summary>
    /// <value>The ENC manager.</value> 
    public AbstractSQLDBManager SQLLiteDBManager { get; set; }

    /// <summary>
    /// Gets or sets an additional S-100 protrayal info value
    /// </summary>
    public Func<string> AdditionalPortrayalInfo { get; set; }

    /// <summary>
    /// Loads the component, sets the data context
    /// </summary>
    /// <param name="sender">Parent of this event</param>
    /// <param name="e">Event arguments</param>
    private void HelpPanel_Loaded(object sender, RoutedEventArgs e)
    {
      // The online check runs before the panel reads the deployment details and binds to
      // AppConfig, so whatever it has already updated is shown.
      if (CheckLicenceOnline != null)
      {
        this.CheckLicenceOnline();
      }

      this.uiApplicationInfo.Text = ApplicationDeploymentInfo.GetDeploymentDetails();
      this.AddAnyAdditionalInfo();

      this.DataContext = AppConfig.Current;

      // With no AppConfig the licence, expiry and permit fields stay unbound and empty, and
      // editing the licence box does nothing.
      if (AppConfig.Current != null)
      {
        var licenceExpiryBinding = new Binding("S63LicenceValidToString")
        {
          Source = AppConfig.Current,
          Mode = BindingMode.OneWay
        };

        this.uiAVCSLicence.SetBinding(TextBlock.TextProperty, licenceExpiryBinding);

        var licenceBinding = new Binding("S63Licence")
        {
          Source = AppConfig.Current,
          Converter = new ByteArrrayConverter(),
          Mode = BindingMode.TwoWay,
          UpdateSourceTrigger = UpdateSourceTrigger.Explicit
        };

        this.uiAVCSLicenceInput.SetBinding(TextBox.TextProperty, licenceBinding);
        // Subscribed only after the TwoWay binding is set, so the text the binding first pushes in
        // does not write back or rerun the licence update. It is removed again in Unloaded, so
        // each load adds exactly one handler.
        this.uiAVCSLicenceInput.TextChanged += this.uiAVCSLicenceInput_TextChanged;

        this.uiUserPermit.DataContext = AppConfig.Current;
        var userPermitBinding = new Binding("UserPermit")
        {
          Source = AppConfig.Current,
          Mode = BindingMode.OneWay
        };

        this.uiUserPermit.SetBinding(TextBlock.TextProperty, userPermitBinding);
      }
    }

    /// <summary>
    /// Add anything additonal to the UI
    /// </summary>
    private void AddAnyAdditionalInfo()
    {
      // Add in additional info when provided
      if (this.AdditionalPortrayalInfo != null)
      {
        // The callback is called on every refresh, not cached. A blank result hides the S-100
        // section.
        string additionalInfo = this.AdditionalPortrayalInfo();

        if (!string.IsNullOrWhiteSpace(additionalInfo))
        {
          this.uiS100Info.Visibility = Visibility.Visible;
          this.uiS100PortrayalInfo.Text = additionalInfo;
        }
        else
        {
          this.uiS100Info.Visibility = Visibility.Collapsed;
        }
      }
    }

    /// <summary>
    /// Help button click event handler
    /// </summary>
    /// <param name="sender">Parent of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiHelpManualButton_Click(
      object sender,
      RoutedEventArgs e)
    {
      FileViewerWindow.DisplayHelp();
    }

    private void uiAVCSReadmeButton_Click(
      object sender,
      RoutedEventArgs e)
    {
      try
      {
        // Searches every subfolder under ENC_ROOT/AVCS, so several Readme.txt files can be found.
        // A missing folder throws, and the catch hands the exception to ExceptionHandler.
        string[] readmeFiles = Directory.GetFiles(
          Path.Combine(this.SQLLiteDBManager.VolumeLoader.AVCSFolder, "ENC_ROOT", "AVCS"),
          "Readme.txt",
          SearchOption.AllDirectories);

        var fileInfoList = new List<FileInfo>();

        foreach (string file in readmeFiles)
        {
          var fileInfo = new FileInfo(file);
          fileInfoList.Add(fileInfo);
        }

        // With several matches the one with the latest creation time is shown, for example the
        // newer of two exchange set readmes.
        FileInfo readMeInfo = fileInfoList
          .OrderBy(f => f.CreationTimeUtc)
          .LastOrDefault();

        // The list is empty exactly when readmeFiles is, so readMeInfo is null only in the else
        // branch.
        if (readmeFiles.Count() > 0)
        {
          this.DisplayFile(readMeInfo.FullName);
        }
        else
        {
          MessageBox.Show(
            "No AVCS Readme.txt file found",
            "Information",
            MessageBoxButton.OK,
            MessageBoxImage.None,
            MessageBoxResult.None);
        }
      }
      catch (Exception ex)
      {
        new ExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Click readme NOAA file event handler
    /// </summary>
    /// <param name="sender">Parent of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiNOAAReadmeButton_Click(
      object sender,
      RoutedEventArgs e)
    {
      // NOAA and PRIMAR keep one readme at a fixed path, so no search is done. DisplayFile reports
      // the file if it is missing.
      string fileName = Path.Combine(this.SQLLiteDBManager.VolumeLoader.NOAAFolder, "ENC_ROOT", "Readme.txt");
      this.DisplayFile(fileName);
    }

    /// <summary>
    /// Click readme PRIMAR file event handler
    /// </summary>
    /// <param name="sender">Parent of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiPrimarReadmeButton_Click(
      object sender,
      RoutedEventArgs e)
    {
      string sFile = Path.Combine(((FolderLookUp)(object)this.SQLLiteDBManager.VolumeLoader).PRIMARFolder, "ENC_ROOT", "Readme.txt");
      this.DisplayFile(sFile);
    }

    /// <summary>
    /// Joins all specified files into one single file
    /// </summary>
    /// <param name="fileList">files to join, in order</param>
    /// <param name="outFile">output file name</param>
    public void JoinFile(string[] fileList, string outFile)
    {
      // Files are copied in 1 KB chunks. A 2,500-byte file takes three reads: 1024, 1024 and 452
      // bytes.
      int bufferSize = 1024;

      var fileInfoList = new List<FileInfo>();

      for (int i = 0; i < fileList.Length; i++)
      {
        // Paths that do not exist are skipped without error, so an empty or all-missing list gives
        // an empty output file.
        var fileInfo = new FileInfo(fileList[i]);

        if (fileInfo.Exists)
        {
          fileInfoList.Add(fileInfo);
        }
      }

      FileStream OutStream = null;

      try
      {
        // Create file to write to
        OutStream = File.Open(outFile, FileMode.Create, FileAccess.Write, FileShare.None);
        int bytesRead = 0;
        byte[] buffer = new byte[bufferSize];

        // Go through the file list
        for (int i = 0; i < fileInfoList.Count; i++)
        {
          FileStream InStream = null;

          try
          {
            // Open the file to read
            InStream = File.Open(fileInfoList[i].FullName, FileMode.Open, FileAccess.Read, FileShare.Read);

            // Read file and write to OutStream
            while ((bytesRead = InStream.Read(buffer, 0, bufferSize)) > 0)
            {
              // Only bytesRead bytes are written, so the stale end of the buffer from a short
              // final read never reaches the output.
              OutStream.Write(buffer, 0, bytesRead);
            }
          }
          finally
          {
            // Close the Input Stream
            if (InStream != null)
            {
              InStream.Close();
            }
          }
        }

        // Everything was ok and all file contents were copied
        OutStream.Flush();
      }
      finally
      {
        // Close the Output Stream
        if (OutStream != null)
        {
          OutStream.Close();
        }
      }
    }

    /// <summary>
    /// Called to display a txt file
    /// </summary>
    /// <param name="sFileName">File name in question</param>
    private void DisplayFile(string sFileName)
    {
      if (File.Exists(sFileName))
      {
        FileViewerWindow.DisplayFile(sFileName, "File Viewer");
      }
      else
      {
        MessageBox.Show(
          string.Format("File {0} not available.", sFileName),
          "Information",
          MessageBoxButton.OK,
          MessageBoxImage.None,
          MessageBoxResult.None);
      }
    }

    /// <summary>
    /// Update in the clipboard the Machine GUID
    /// </summary>
    /// <param name="sender">Sender of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiCopyMachineID_Click(object sender, RoutedEventArgs e)
    {
      // Copies whatever uiMachineGUID currently shows. This panel never sets that text, so it may
      // be empty.
      Clipboard.SetText(this.uiMachineGUID.Text);
    }

    /// <summary>
    /// Puts text held in clipboard into the AVCS License edit control
    /// </summary>
    /// <param name="sender">Sender of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiPaste_Click(object sender, RoutedEventArgs e)
    {
      string licenceText = Clipboard.GetText();

      // The text is assigned only when it differs, so pasting the same key again does not raise
      // TextChanged and redo the licence update.
      if (!string.Equals(licenceText, this.uiAVCSLicenceInput.Text))
      {
        this.uiAVCSLicenceInput.Text = licenceText;
      }
    }

    /// <summary>
    /// Display the release notes for the application
    /// </summary>
    /// <param name="sender">Sender of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiReleaseNotesButton_Click(object sender, RoutedEventArgs e)
    {
      FileViewerWindow.DisplayReleaseNotes();
    }

    /// <summary>
    /// Handles if the license text changes
    /// </summary>
    /// <param name="sender">Sender of this event</param>
    /// <param name="e">Event arguments</param>
    private void uiAVCSLicenceInput_TextChanged(object sender, TextChangedEventArgs e)
    {
      // A wait cursor is shown while the source update and callbacks run. The finally block clears
      // it even if a callback throws.
      Mouse.OverrideCursor = Cursors.Wait;
      try
      {
        // The licence binding uses an Explicit trigger, so AppConfig.Current.S63Licence only
        // changes here, once on every edit, through the byte array converter.
        this.uiAVCSLicenceInput.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        // The cached deployment details are cleared and rebuilt so that they reflect the new
        // licence. The rebuilt text is not put back into uiApplicationInfo, which keeps showing
        // the text from load time.
        ApplicationDeploymentInfo.Clear();
        ApplicationDeploymentInfo.GetDeploymentDetails();
        if (this.LicenceUpdated != null)
        {
          this.LicenceUpdated();
          // The portrayal info is refreshed only when a LicenceUpdated callback is set, because
          // the new licence may change what AdditionalPortrayalInfo returns.
          this.AddAnyAdditionalInfo();
        }
      }
      finally
      {
        Mouse.OverrideCursor = null;
      }
    }

    private void UserControl_Unloaded(
        object sender,
        RoutedEventArgs e)
    {
      this.uiAVCSLicenceInput.TextChanged -= this.uiAVCSLicenceInput_TextChanged;
    }

    private void uiRegister_Click(
      object sender,
      RoutedEventArgs e)
    {
      if (this.GetLicenceOnline != null)
      {
        this.GetLicenceOnline();
      }
    }

    private void uiCheckLicence_Click(
      object sender,
      RoutedEventArgs e)
    {
      // The Check Licence button calls GetLicenceOnline, the same callback as uiRegister_Click,
      // not CheckLicenceOnline.
      if (this.GetLicenceOnline != null)
      {
        this.GetLicenceOnline();
      }
    }
  }
}
