/*
 * The main window of a WPF chart display. The constructor loads resources, touch and hot keys and
 * publishes the window as TheMainWindow. Window_Loaded then pushes configuration into shared
 * static holders and shows a splash. When the main control raises InitialisationComplete,
 * OnInitialisationComplete wires globe, instrument and title-bar events, closes the splash and
 * optionally starts the background updaters. UpdateTitleBar and OnUpdatePosition post work to the
 * dispatcher to write the cursor position, bearing and distance, scale and course/speed into the
 * title bar. appConfig is shared state that LicenceUpdated replaces before restarting instruments
 * and resetting the interface.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Drasavo.Data.ENC;
using Drasavo.IO.Spatial;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Quamero.ECDIS.Properties;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components;
using Quamero.UI.ECDISComponents;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Configuration;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.Windows.Utils;

using Quamero.GlobeViewer;
using Quamero.IO.NMEA;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using Quamero.SkiaUI.Utils.S100;
using GlobeView = Quamero.GlobeViewer.GlobeView;

namespace Quamero.ECDIS {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow:Window {

        // ------------------------------------------------------------------------
        // Private Fields

        private AppConfig appConfig;
        /// <summary>
        /// Created and shown at the end of Window_Loaded, and closed in OnInitialisationComplete,
        /// which checks it for null first.
        /// </summary>
        private Splash splash;

        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed window;
        /// OnInitialisationComplete reaches the main control's managers through it.
        /// </summary>
        public static MainWindow TheMainWindow { get; private set; }



        // ------------------------------------------------------------------------
        // Constructor

        /// <summary>
        /// Instantiates a new instance of the MainWindow class
        /// </summary>
        public MainWindow() {
            // call this first to populate the app settings with the resource dictionaries
            ( (App)App.Current ).LoadResources();

            // Initialise touch
            JTouch.Initialise(this);

            // Hot keys are registered on this window before InitializeComponent builds the XAML
            // content.
            Drasavo.UI.Utils.HelperClasses.HotKeys.Global.RegisterKeyHandler(this);

            // Named XAML elements such as uiMainControl, uiTitleBarControl and uiWidgetsPanel
            // exist only after this call.
            this.InitializeComponent();

            TheMainWindow = this;

            // Hands QuameroPopup the routine that closes every open window except this one.
            QuameroPopup.CloseWindows = CloseChildWindows;
        }



        // ------------------------------------------------------------------------
        // Public Event Methods

        /// <summary>
        /// Event handler for Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // A failure of the policy lockdown is reported through ExceptionHandler and does not
            // stop the rest of loading.
            try {
                WindowsPolicyUtils.LockDown(false);
            } catch (Exception exc) {
                new ExceptionHandler(exc);
            }

            this.WindowState = WindowState.Maximized;

            // Subscribed before the splash is shown; the handler unsubscribes itself, so the setup
            // runs once.
            this.uiMainControl.InitialisationComplete += this.OnInitialisationComplete;

            // Fist time run upgrade to newer version
            if ( Settings.Default.UpgradeSettingsRequired ) {
                // Upgrade copies settings from a previously installed version; clearing and saving
                // the flag limits this to the first run.
                Settings.Default.Upgrade();
                Settings.Default.UpgradeSettingsRequired = false;
                Settings.Default.Save();
            }

            // prep vessel control
            this.appConfig = new AppConfig(Settings.Default);
            // Saving either the AppConfig or its current user-control settings refreshes the title
            // bar.
            this.appConfig.OnSave += this.UpdateTitleBar;

            var userControlSettings = this.appConfig.CurrentUserControlSettings;
            userControlSettings.OnSave += this.UpdateTitleBar;

            // The same AppConfig instance serves voyage plans as both their route validation
            // options and their UKC policy.
            VoyagePlan.RouteValidationOptions = this.appConfig;
            VoyagePlan.CompanyUKCPolicy = this.appConfig;

            GlobeView.GlobeViewTheme.RootFolder = this.appConfig.RootDataFolder;

            // Reads the licence from AppConfig.Current rather than from the instance created
            // above.
            Drasavo.Data.ENC.OEMProcesses.S63ProtectionScheme.CypherBytes = AppConfig.Current.S63Licence;

            // The sign-in that the order basket, status reports and downloads give OEMClient with
            // the OEMWebAPI address.
            Drasavo.Web.Client.OEMClient.DefaultUserName = this.appConfig.OEMWebAPIUserName;
            Drasavo.Web.Client.OEMClient.DefaultPassword = this.appConfig.OEMWebAPIPassword;

            // The alerts indicator is made visible only when instruments are enabled; otherwise it
            // keeps its XAML visibility.
            if ( AppConfig.Current.IsInstrumentsEnabled ) {
                this.uiTitleBarControl.AlertsIndicatorPanel.Visibility = Visibility.Visible;
            }

            // Shown last, so it covers the window until the main control reports that
            // initialisation is complete.
            this.splash = new Splash();
            this.splash.Show();
        }



        /// <summary>
        /// Event handler for Canvas_MouseMove
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Canvas_MouseMove(object sender, MouseEventArgs e) {
            // Every mouse move over the globe viewer refreshes the cursor readout.
            this.UpdateTitleBar();
        }

        /// <summary>
        /// The point is a struct, so scaling it returns a new value and leaves the caller's copy
        /// unchanged; for example, (100, 50) with factors 1.5 and 2 becomes (150, 100).
        /// </summary>
        public System.Windows.Point ApplyViewFactor(System.Windows.Point pointCurrent) {
            pointCurrent.X = pointCurrent.X * MediaConverter.ViewFactorWidth;
            pointCurrent.Y = pointCurrent.Y * MediaConverter.ViewFactorHeight;
            return pointCurrent;
        }

        /// <summary>
        /// Updates the title bar with location information.
        /// </summary>
        public void UpdateTitleBar() {
            // for the moment it has to be on the UI thread
            this.Dispatcher.BeginInvoke((Action)( () => {
                // Synchronize with the Canvas.
                if ( this.uiMainControl.GlobeController != null ) {
                    // Any exception raised while building the texts is swallowed, so a bad
                    // position or an unready panel leaves the title unchanged instead of failing
                    // on the UI thread.
                    try {
                        //Apply viewFactor To Point
                        System.Windows.Point pointCurrent = this.ApplyViewFactor(Mouse.GetPosition(this.uiMainControl.GlobeViewer));

                        // The mouse position is scaled by the view factors before it is converted
                        // to a geographic point on the globe.
                        GPoint pos = this.uiMainControl.GlobeController.GlobePresenter.GetGeographicPoint(pointCurrent.ConvertToVector2());
                        string bearingDistText = string.Empty;

                        // The bearing and distance text stays empty unless the instrument panel
                        // exists and has a position fix.
                        if ( InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.LastFix != null ) {
                            GeogPosition ownShipPos = InstrumentPanel.TheInstrumentPanel.LastFix.GeogPosition;
                            GeogPosition cursorPos = new GeogPosition(pos);

                            // Rhumb-line course and distance from own ship to the cursor, which
                            // are formatted below as degrees true and NM.
                            double brg = ownShipPos.RLCourseTo(cursorPos);
                            double dist = ownShipPos.RLDistTo(cursorPos);

                            StringBuilder bearingDistTextBuilder = new StringBuilder();

                            // Distances under one NM are shown in metres. A course of 45.3 and a
                            // distance of 0.25 gives "(045.3 °T  x " followed by 0.25 ×
                            // METERSinNAUTICALMILE and "m)"; 2.5 gives "(045.3 °T  x 2.5 NM)".
                            // AppendLine adds a trailing newline.
                            if ( dist < 1.0 ) {
                                bearingDistTextBuilder.AppendLine(string.Format("({0:000.0} {2}  x {1:0.0} {3})", brg, dist * GeogPosition.METERSinNAUTICALMILE, "°T", "m"));
                            } else {
                                bearingDistTextBuilder.AppendLine(string.Format("({0:000.0} {2}  x {1:0.0} {3})", brg, dist, "°T", "NM"));
                            }

                            bearingDistText = bearingDistTextBuilder.ToString();
                        }

                        string latString = GeogPosition.FormatAsLatToString(pos);
                        string longString = GeogPosition.FormatAsLongToString(pos);
                        string trueGround = "True Motion";
                        string charts = "";

                        // The display label combines the chart display level and the flags, for
                        // example "Base Display + Other (filtered)".
                        if ( this.appConfig.CurrentUserControlSettings.StandardDisplayIsVisible ) {
                            charts = "Standard Display";
                        } else {
                            charts = "Base Display";
                        }

                        if ( this.appConfig.CurrentUserControlSettings.OtherDisplayIsVisible ) {
                            charts += " + Other";
                        }

                        if ( this.appConfig.CurrentUserControlSettings.DisplayIsFiltered ) {
                            charts += " (filtered)";
                        }
                        // The arguments are not in placeholder order: {1} and {2} are latitude and
                        // longitude, {5} is the bearing text, {0} the scale, {3} the display label
                        // and {4} the motion mode.
                        this.Title = string.Format("Mercator Projection {1} {2} {5} Scale = (1 : {0}) {3} {4}", this.uiMainControl.GlobeController.GlobePresenter.MapScale, latString, longString, charts, trueGround, bearingDistText);

                        this.uiTitleBarControl.TitleText = string.Format("{0} {1} {2}", latString, longString, bearingDistText);
                        this.uiTitleBarControl.ScaleText = string.Format("1 : {0} {1} {2}", this.uiMainControl.GlobeController.GlobePresenter.MapScale, charts, trueGround);

                        // In ECDIS mode the close, resize and basket buttons are hidden and the
                        // alerts are shown; outside it, the reverse.
                        this.uiTitleBarControl.ShowCloseButton = !this.appConfig.IsEcdisMode;
                        this.uiTitleBarControl.ShowResizeButtons = !this.appConfig.IsEcdisMode;
                        this.uiTitleBarControl.ShowBasketButton = !this.appConfig.IsEcdisMode;
                        this.uiTitleBarControl.ShowAlerts = this.appConfig.IsEcdisMode;
                        // The NavTex button follows the router configuration only when an
                        // instrument panel exists; otherwise it keeps its last state.
                        if ( InstrumentPanel.TheInstrumentPanel != null ) {
                            this.uiTitleBarControl.ShowNavTexButton = InstrumentPanel.TheInstrumentPanel.RouterConfig.NavTexEnabled;
                        }
                    } catch {
                    }
                }
            }));
        }



        /// <summary>
        /// A delegate of this is called when the instrument panel updates
        /// </summary>
        public void OnUpdatePosition() {
            // Posted to the dispatcher because it writes to title bar controls.
            this.Dispatcher.BeginInvoke((Action)( () => {
                if ( InstrumentPanel.TheInstrumentPanel != null ) {
                    IVesselVector iBearingSpeed = InstrumentPanel.TheInstrumentPanel.VesselVector;

                    // A course of 123.456 becomes "COG 123.5 " followed by the CourseType value;
                    // speed is formatted the same way.
                    string cogText = string.Format("COG {0:0.0} {1}", iBearingSpeed.Course, iBearingSpeed.CourseType);
                    string sogText = string.Format("SOG {0:0.0} {1}", iBearingSpeed.Speed, iBearingSpeed.SpeedType);
                    this.uiTitleBarControl.CogSogText = cogText + " " + sogText;
                }
            }));
        }


        /// <summary>
        /// Iterates backwards because closing a window removes it from Application.Current.Windows,
        /// so forward indices would skip entries.
        /// </summary>
        private void CloseChildWindows() {
            for ( int i = Application.Current.Windows.Count - 1; i >= 0; i-- ) {
                if ( Application.Current.Windows[i] != this ) {
                    Application.Current.Windows[i].Close();
                }
            }
        }


        /// <summary>
        /// Event handler for uiMainControl.Initialised
        /// </summary>
        public void OnInitialisationComplete() {
            // If any step throws, the error goes to ExceptionHandler and the remaining steps,
            // including closing the splash, do not run.
            try {
                this.uiMainControl.GlobeController.GlobePresenter.OnChangeScale += this.UpdateTitleBar;
                this.uiMainControl.GlobeViewer.MouseMove += this.Canvas_MouseMove;
                this.uiMainControl.GlobeViewer.MouseToolModeChanged += this.uiMainControl.MouseModeChanged;

                // Saves of the router configuration refresh the title bar only if the panel and
                // its RouterConfig exist when initialisation completes.
                if ( InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig != null ) {
                    InstrumentPanel.TheInstrumentPanel.RouterConfig.OnSave += this.UpdateTitleBar;
                }

                //Finnaly close splash screen
                if ( this.splash != null ) {
                    this.splash.Close();
                }
                
                // stop the main control sending its init event
                this.uiMainControl.InitialisationComplete -= this.OnInitialisationComplete;

                // Requests for an image from the main control are answered with JPEG bytes of the
                // screen from ScreenGrab.
                this.uiMainControl.RetreiveImage += this.ScreenGrab;

                // hide tool bar panels when a title bar panel is displayed as they overlay the title bar
                this.uiMainControl.HideTitleBarPanels += this.uiTitleBarControl.ClosePopups;


                // prepare title bar control
                this.uiTitleBarControl.TitleBarWindow = this;

                // The title bar gets the same database managers, ENC border layer provider and
                // globe controller as the main control before ConfigureTitleBarInstruments runs.
                this.uiTitleBarControl.SQLLiteDBManager = MainWindow.TheMainWindow.MainControl.SQLiteDBManager;
                this.uiTitleBarControl.S100_DatabaseManager = MainWindow.TheMainWindow.MainControl.GlobeViewer.S100_DatabaseManager;
                this.uiTitleBarControl.ENCBordersLayerProvider = MainWindow.TheMainWindow.MainControl.ENCBordersLayerProvider;
                this.uiTitleBarControl.GlobeController = MainWindow.TheMainWindow.MainControl.GlobeController;
                this.uiTitleBarControl.ConfigureTitleBarInstruments();

                this.uiTitleBarControl.DisplayAlertsPanel += MainWindow.TheMainWindow.MainControl.DisplayAlarmsPopup;

                // After a licence update, LicenceUpdated rebuilds the configuration and restarts
                // the dependent services.
                this.uiTitleBarControl.LicenceUpdated += this.LicenceUpdated;

                // The title bar calls back into the main control for online licence checks and
                // downloads.
                this.uiTitleBarControl.CheckLicenceOnLine = this.uiMainControl.CheckLicenceOnline;
                this.uiTitleBarControl.GetLicenceOnline = this.uiMainControl.GetLicenceOnline;
                this.uiTitleBarControl.OnTakeScreenShot += TakeScreenShot;
                
                this.ConfigureTitleBar();

                this.Background = new SolidColorBrush(Colors.Black);

                // prepare the VesselControl
                if ( InstrumentPanel.TheInstrumentPanel != null ) {
                    // Instrument updates refresh the COG/SOG text only if the instrument panel
                    // already exists at this point.
                    InstrumentPanel.TheInstrumentPanel.OnUpdate += this.OnUpdatePosition;
                }
                this.BindWidgets();

                // Lets ShutdownManager close this window.
                ShutdownManager.CloseMainWindow = this.Close;

                // The daily online update over the chart database, from the vessel data site of
                // the settings; Window_Closing shuts it down.
                if ( this.appConfig.AutomaticUpdatesEnabled ) {
                    // The updater object is started and not kept here.
                    new AutomaticDataUpdater(new OnlineDataUpdateManager(this.uiMainControl.SQLiteDBManager) { VesselDataUri = this.appConfig.VesselDataUri }).Startup();
                }

                // The hourly status reports to the OEM web API (licence option 11), over the NMEA
                // and chart databases; Window_Closing shuts them down.
                if ( this.appConfig.IsAutomaticStatusReportsEnabled ) {
                    // When there is no instrument panel, null is passed for the NMEA database
                    // manager.
                    new Drasavo.Quamero.WebApi.StatusReporter(InstrumentPanel.TheInstrumentPanel?.NmeaDBManager, this.uiMainControl.SQLiteDBManager).Startup();
                }
            } catch ( Exception exc ) {
                new ExceptionHandler(exc);
            }
        }

        /// <summary>
        /// Captures the screen that contains the origin point to ScreenGrab.png under the root data
        /// folder's Images directory, replacing any earlier grab, then opens it in the file viewer.
        /// </summary>
        private void TakeScreenShot()
        {
            string filePath = Path.Combine(AppConfig.Current.RootDataFolder, "Images", "ScreenGrab.png");

            //Get the PrimaryScreen thumbnail.
            System.Drawing.Rectangle rect = System.Windows.Forms.Screen.GetBounds(System.Drawing.Point.Empty);

            // The Graphics object is disposed before the bitmap is saved, and the bitmap is
            // disposed after saving.
            using ( System.Drawing.Bitmap image = new System.Drawing.Bitmap(rect.Width, rect.Height) ) {

                using ( System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image) ) {

                    g.CopyFromScreen(System.Drawing.Point.Empty, System.Drawing.Point.Empty, rect.Size);
                }

                image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // Opens the saved image under the title "Report Window".
            FileViewerWindow.DisplayFile(filePath, "Report Window");
        }

        private void LicenceUpdated() {
            // Replaces the configuration with a fresh AppConfig built from Settings.Default and
            // subscribes the title bar to the new instance and its user-control settings.
            this.appConfig = new AppConfig(Settings.Default);
            this.appConfig.OnSave += this.UpdateTitleBar;

            var userControlSettings = this.appConfig.CurrentUserControlSettings;
            userControlSettings.OnSave += this.UpdateTitleBar;

            // Carries the globe viewer's S-100 settings over to the new configuration.
            this.appConfig.S100AppSettings = this.uiMainControl.GlobeViewer.S100AppSettings;

            // When S-100 extensions are not licensed, the S-101, S-102, S-104 and S-111 auto-load
            // switches are all turned off.
            if ( this.appConfig.S100AppSettings is S100AppSettings s100AppSettings && !Drasavo.UI.Utils.AppConfig.Current.IsS100ExtensionsEnabled ) {
                s100AppSettings.S101AutoLoad = s100AppSettings.S102AutoLoad = s100AppSettings.S104AutoLoad = s100AppSettings.S111AutoLoad = false;
                // The S-100 cell manager applies the switches when it is handed the settings.
                this.uiMainControl.GlobeViewer.S100CellManager.AppSettings = s100AppSettings;
            }

            // The instruments are shut down and then started asynchronously; the start is not
            // awaited here.
            this.uiMainControl.ShutDownInstruments();
            this.uiMainControl.StartUpInstrumentsAsync();

            this.uiMainControl.ResetENCManager();
            this.uiMainControl.RefreshPRIRORIO();

            this.uiMainControl.ResetUserInterface();

            this.ConfigureTitleBar();
        }

        /// <summary>
        /// Sets only the close button, clock and alerts; UpdateTitleBar also sets the resize,
        /// basket and NavTex buttons.
        /// </summary>
        private void ConfigureTitleBar() {
            this.uiTitleBarControl.ShowCloseButton = !this.appConfig.IsEcdisMode;
            this.uiTitleBarControl.ShowClock = this.appConfig.IsEcdisMode;
            this.uiTitleBarControl.ShowAlerts = this.appConfig.IsEcdisMode;
        }

        /// <summary>
        /// Event handler for Help_CanExecute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Help is always available.
            e.CanExecute = true;
        }

        /// <summary>
        /// Event handler for Help_Executed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_Executed(object sender, ExecutedRoutedEventArgs e) {
            FileViewerWindow.DisplayHelp();
        }

        /// <summary>
        /// Exposes the XAML main control to other code through TheMainWindow.
        /// </summary>
        public MainControl MainControl {
            get {
                return uiMainControl;
            }
        }

        /// <summary>
        /// Writes the bitmap as a JPEG to a fixed path, replacing any file already there.
        /// </summary>
        private void SaveToFile(System.Drawing.Bitmap image) {
            //Save the screen as a JPEG.
            string filePath = "C:\\VesselData\\Images\\ScreenGrab.jpg";
            if ( filePath != string.Empty ) {
                image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// Captures the screen that contains the origin point and returns it encoded as JPEG bytes.
        /// </summary>
        private byte[] ScreenGrab2() {
            byte[] buff = null;

            //Get the PrimaryScreen thumbnail.
            System.Drawing.Rectangle rect = System.Windows.Forms.Screen.GetBounds(System.Drawing.Point.Empty);

            using ( System.Drawing.Bitmap image = new System.Drawing.Bitmap(rect.Width, rect.Height) ) {

                using ( System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image) ) {

                    g.CopyFromScreen(System.Drawing.Point.Empty, System.Drawing.Point.Empty, rect.Size);
                }

                using ( MemoryStream ms = new MemoryStream() ) {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    // ToArray copies only the bytes written by the encoder.
                    buff = ms.ToArray();
                    ms.Close();
                }
            }

            return buff;
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so buff is assigned before it is returned; if the
        /// capture fails, the error is reported and null is returned.
        /// </summary>
        private byte[] ScreenGrab() {
            byte[] buff = null;
            this.Dispatcher.Invoke((Action)( () => {
                try {
                    buff = this.ScreenGrab2();
                } catch ( Exception exc ) {
                    new ExceptionHandler(exc);
                }

            }));
            return buff;
        }

        private void ToolsButton_Clicked() {
            // Toggles the widget panel with the "rollingroad" widget.
            this.ToggleWidgetFullScreenMode("rollingroad");
        }

        private void VesselButton_Clicked() {
            // Toggles the widget panel with the "perspective" widget.
            this.ToggleWidgetFullScreenMode("perspective");
        }

        /// <summary>
        /// Toggles rather than switches: when the panel is hidden it is shown and loads the given
        /// widget; otherwise it is hidden and unloaded, whichever widget was requested.
        /// </summary>
        private void ToggleWidgetFullScreenMode(string widget) {
            if ( this.uiWidgetsPanel.Visibility == Visibility.Hidden ) {
                this.uiWidgetsPanel.Visibility = Visibility.Visible;
                this.uiWidgetsPanel.Load(widget);
            } else {
                this.uiWidgetsPanel.Visibility = Visibility.Hidden;
                this.uiWidgetsPanel.Unload();
            }
        }

    }
}
