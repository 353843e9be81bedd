using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components.Instrumentation.PropertiesPanels;
using Drasavo.UI.Components.SkiaUI.Common;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.UI.Utils.Popups;
using Quamero.Data.S100;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for TitleBarControl.xaml
    /// </summary>
    public partial class TitleBarControl : UserControl
    {
        private HelpPanel helpPanel = new HelpPanel();
        private QuameroPopup helpPopup;

        private OrderBasket basketPanel = new OrderBasket();
        private QuameroPopup basketPopup;


        private NavTexPanel navTexPanel = new NavTexPanel();
        private QuameroPopup navTexPopup;

        public Action<System.IO.DriveInfo> OnSave;

        public Action OnTakeScreenShot;

        /// <summary>
        /// Callers own TitleBarWindow, the database managers and GlobeController, and must set them
        /// before the buttons that use them are pressed. The help and basket popups are created on
        /// first click, so ClosePopups and the click handlers have to cope with them still being
        /// null.
        /// </summary>
        public TitleBarControl()
        {
            InitializeComponent();
        }

        #region Public properties

        public Window TitleBarWindow { get; set; }
        public AbstractSQLDBManager SQLLiteDBManager { get; set; }
        public S100_DatabaseManager S100_DatabaseManager { get; set; }
        public ENCBordersLayerProvider ENCBordersLayerProvider { get; set; }
        public GlobeController GlobeController { get; set; }

        /// <summary>
        /// The setter adds the value to the panel's delegate with += and never replaces it.
        /// Assigning twice leaves both handlers attached, and assigning null does not detach
        /// anything already there.
        /// </summary>
        public Action DisplayAlertsPanel
        {
            get => uiAlertsPanel.DisplayAlertsPanel;
            set => uiAlertsPanel.DisplayAlertsPanel += value;
        }

        /// <summary>
        /// Same add-only behaviour as DisplayAlertsPanel: each assignment adds another handler on
        /// the help panel.
        /// </summary>
        public Action LicenceUpdated
        {
            get => helpPanel.LicenceUpdated;

            set => helpPanel.LicenceUpdated += value;
        }

        /// <summary>
        /// Add-only, like LicenceUpdated. The help panel spells the member CheckLicenceOnline.
        /// </summary>
        public Action CheckLicenceOnLine
        {
            get => helpPanel.CheckLicenceOnline;
            set => helpPanel.CheckLicenceOnline += value;
        }

        /// <summary>
        /// Add-only, like LicenceUpdated.
        /// </summary>
        public Action GetLicenceOnline
        {
            get => helpPanel.GetLicenceOnline;
            set => helpPanel.GetLicenceOnline += value;
        }
        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Each popup is checked for null because it only exists after its button has been clicked
        /// once. The on-screen keyboard is closed here too, so one call clears every overlay the
        /// title bar can open.
        /// </summary>
        public void ClosePopups()
        {
            if (helpPopup != null) helpPopup.IsOpen = false;
            if (basketPopup != null) basketPopup.IsOpen = false;
            if (navTexPopup != null) navTexPopup.IsOpen = false;
            KeyBoard.Kill();
        }


        #endregion Public methods

        #region Dependency properties

        #region Show Save Button
        public bool ShowSaveButton
        {
            get => (bool)GetValue(ShowSaveButtonProperty);
            set => SetValue(ShowSaveButtonProperty, value);
        }

        /// <summary>
        /// The default is false, which matches the Collapsed visibility in the XAML. WPF does not
        /// run the callback for the default value, so the two must be kept in step by hand.
        /// </summary>
        public static readonly DependencyProperty ShowSaveButtonProperty =
            DependencyProperty.Register("ShowSaveButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowSaveButtonPropertyChangedCallback)));

        private static void ShowSaveButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiSaveButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiSaveButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Save Button


        #region Show OSK Button
        public bool ShowOSKButton
        {
            get => (bool)GetValue(ShowOSKButtonProperty);
            set => SetValue(ShowOSKButtonProperty, value);
        }

        public static readonly DependencyProperty ShowOSKButtonProperty =
            DependencyProperty.Register("ShowOSKButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowOSKButtonPropertyChangedCallback)));

        private static void ShowOSKButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiOSKButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiOSKButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show OSK Button

        #region Show Help Button
        public bool ShowHelpButton
        {
            get => (bool)GetValue(ShowHelpButtonProperty);
            set => SetValue(ShowHelpButtonProperty, value);
        }

        public static readonly DependencyProperty ShowHelpButtonProperty =
            DependencyProperty.Register("ShowHelpButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowHelpButtonPropertyChangedCallback)));

        private static void ShowHelpButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiHelpButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiHelpButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Help Button


        #region Show Close Button
        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        /// <summary>
        /// The default is true, while the XAML leaves uiCloseButton visible. If one is changed
        /// without the other, the button and the property disagree until the property is next set.
        /// </summary>
        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register("ShowCloseButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(true, new PropertyChangedCallback(ShowCloseButtonPropertyChangedCallback)));

        private static void ShowCloseButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiCloseButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiCloseButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Close Button

        #region Show Min Max Buttons
        public bool ShowResizeButtons
        {
            get => (bool)GetValue(ShowResizeButtonsProperty);
            set => SetValue(ShowResizeButtonsProperty, value);
        }

        /// <summary>
        /// The default is true, and it also affects dragging: OnDragWindow only restores a
        /// maximised window before a drag while these buttons are shown.
        /// </summary>
        public static readonly DependencyProperty ShowResizeButtonsProperty =
            DependencyProperty.Register("ShowResizeButtonsProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(true, new PropertyChangedCallback(ShowResizeButtonsPropertyChangedCallback)));

        private static void ShowResizeButtonsPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiMinButton.Visibility = Visibility.Visible;
                    thisUserControl.uiMaxButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiMinButton.Visibility = Visibility.Collapsed;
                    thisUserControl.uiMaxButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Min Max Buttons

        #region Show Clock
        public bool ShowClock
        {
            get => (bool)GetValue(ShowClockProperty);
            set => SetValue(ShowClockProperty, value);
        }


        /// <summary>
        /// Stops the alerts panel and the clock. Call this when the title bar is being torn down,
        /// because neither is stopped by the Unloaded handler.
        /// </summary>
        public void Disconnect()
        {
            this.AlertsIndicatorPanel.Disconnect();
            this.uiClockControl.Disconnect();
        }
        public static readonly DependencyProperty ShowClockProperty =
            DependencyProperty.Register("ShowClockProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowClockPropertyChangedCallback)));

        private static void ShowClockPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    // The clock is initialised again every time it is shown, not only on first
                    // display, so each show starts it afresh.
                    thisUserControl.uiClockControl.InitialiseTimeControl();
                    thisUserControl.uiClockControl.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiClockControl.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Clock

        #region Show Alerts
        public AlertsIndicatorPanel AlertsIndicatorPanel
        {
            get => uiAlertsPanel;
        }

        public bool ShowAlerts
        {
            get => (bool)GetValue(ShowAlertsProperty);
            set => SetValue(ShowAlertsProperty, value);
        }

        public static readonly DependencyProperty ShowAlertsProperty =
            DependencyProperty.Register("ShowAlertsProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowAlertsPropertyChangedCallback)));

        private static void ShowAlertsPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiAlertsPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiAlertsPanel.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Alerts

        #region Text
        public string TitleText
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("TextProperty", typeof(string), typeof(TitleBarControl), new UIPropertyMetadata("", new PropertyChangedCallback(TextPropertyChangedCallback)));

        private static void TextPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                thisUserControl.uiTitleText.Text = (string)args.NewValue;
            }
        }
        #endregion Text

        #region Icon
        public string CloseIcon
        {
            get => (string)GetValue(CloseIconProperty);
            set => SetValue(CloseIconProperty, value);
        }

        public static readonly DependencyProperty CloseIconProperty =
            DependencyProperty.Register("CloseIconProperty", typeof(string), typeof(TitleBarControl), new UIPropertyMetadata("", new PropertyChangedCallback(CloseIconPropertyChangedCallback)));

        private static void CloseIconPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                thisUserControl.uiCloseButton.IconName = (string)args.NewValue;
            }
        }
        #endregion Icon

        #region Scale Text
        public string ScaleText
        {
            get => (string)GetValue(ScaleTextProperty);
            set => SetValue(ScaleTextProperty, value);
        }

        public static readonly DependencyProperty ScaleTextProperty =
            DependencyProperty.Register("ScaleTextProperty", typeof(string), typeof(TitleBarControl), new UIPropertyMetadata("", new PropertyChangedCallback(ScaleTextPropertyChangedCallback)));

        private static void ScaleTextPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                thisUserControl.uiScaleText.Text = (string)args.NewValue;
            }
        }
        #endregion Scale Text

        #region CogSog Text
        public string CogSogText
        {
            get => (string)GetValue(CogSogTextProperty);
            set => SetValue(CogSogTextProperty, value);
        }

        public static readonly DependencyProperty CogSogTextProperty =
            DependencyProperty.Register("CogSogTextProperty", typeof(string), typeof(TitleBarControl), new UIPropertyMetadata("", new PropertyChangedCallback(CogSogTextPropertyChangedCallback)));

        private static void CogSogTextPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                thisUserControl.uiCogSogText.Text = (string)args.NewValue;
            }
        }
        #endregion CogSog Text

        #region Show Basket Button
        public bool ShowBasketButton
        {
            get => (bool)GetValue(ShowBasketButtonProperty);
            set => SetValue(ShowBasketButtonProperty, value);
        }

        public static readonly DependencyProperty ShowBasketButtonProperty =
            DependencyProperty.Register("ShowBasketButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowBasketButtonPropertyChangedCallback)));

        private static void ShowBasketButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiBasketButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiBasketButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Show Basket Button

        #region Show Nav Tex Button
        public bool ShowNavTexButton
        {
            get => (bool)GetValue(ShowNavTexButtonProperty);
            set => SetValue(ShowNavTexButtonProperty, value);
        }

        public static readonly DependencyProperty ShowNavTexButtonProperty =
            DependencyProperty.Register("ShowNavTexButtonProperty", typeof(bool), typeof(TitleBarControl), new UIPropertyMetadata(false, new PropertyChangedCallback(ShowNavTexButtonChangedCallback)));

        private static void ShowNavTexButtonChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var thisUserControl = (TitleBarControl)property;

            if (args.NewValue != null)
            {
                if ((bool)args.NewValue)
                {
                    thisUserControl.uiNavTexButton.Visibility = Visibility.Visible;
                }
                else
                {
                    thisUserControl.uiNavTexButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Raised by the NAVTEX receiver through UpdateUI, which may come from a thread other than
        /// the UI thread, so the work is marshalled with Dispatcher.Invoke. Invoke blocks the
        /// caller until the button has been updated.
        /// </summary>
        private void UpdateNavTex()
        {
            this.Dispatcher.Invoke(() =>
            {
                int unReadMessages = 0;
                // With no instrument panel or no receiver, the count stays 0 and the button shows
                // 0 instead of keeping an old number.
                if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.NavTexReceiver != null)
                {
                    var yesterday = DateTime.UtcNow.AddDays(-1);
                    // Counts history rows whose type is NavTex, whose Status is 0 and whose time
                    // stamp falls within the last 24 hours in UTC. For example, at 12:00 UTC a
                    // message stamped 12:30 UTC the day before is counted, but one stamped at
                    // 11:59 the day before is not.
                    unReadMessages = InstrumentPanel.TheInstrumentPanel.NavTexReceiver.DB.OtherEventHistory.Where(x => x.ObjectType == typeof(NavTex).FullName && x.Status == 0 && x.Time_Stamp >= DateTime.UtcNow.AddDays(-1)).Count();
                }
                // The integer count is used directly as the button content.
                this.uiNavTexButton.Content = unReadMessages;
            });
        }

        #endregion Show Nav Tex Button

        #endregion Dependency properties

        #region Events

        private void OnMinimizeWindow(object sender, RoutedEventArgs e)
        {
            if (this.TitleBarWindow != null)
            {
                this.TitleBarWindow.WindowState = WindowState.Minimized;
            }
        }

        private void OnMaximizeWindow(object sender, RoutedEventArgs e)
        {
            if (this.TitleBarWindow != null)
            {
                if (this.TitleBarWindow.WindowState == WindowState.Maximized)
                {
                    this.TitleBarWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    this.TitleBarWindow.WindowState = WindowState.Maximized;
                }
            }
        }

        private void OnCloseWindow(object sender, RoutedEventArgs e)
        {
            if (this.TitleBarWindow != null)
            {
                this.TitleBarWindow.Close();
            }
        }

        /// <summary>
        /// Hooked to MouseLeftButtonDown on the root grid. DragMove needs the left button to be
        /// down, and this handler is the reason it is.
        /// </summary>
        private void OnDragWindow(object sender, MouseButtonEventArgs e)
        {
            if (this.TitleBarWindow != null)
            {
                // A maximised window is restored to normal before the drag so that it can be
                // moved. When the resize buttons are hidden, the window is left maximised.
                if (this.TitleBarWindow.WindowState == WindowState.Maximized && this.ShowResizeButtons)
                {
                    this.TitleBarWindow.WindowState = WindowState.Normal;
                }
                this.TitleBarWindow.DragMove();
            }
        }



        /// <summary>
        /// The popup and its panel are built on the first click and reused after that.
        /// SQLLiteDBManager is copied into the panel only at that point, so a manager assigned
        /// later never reaches the help panel.
        /// </summary>
        private void uiHelpButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.helpPopup == null)
            {
                var thisButton = (Button)sender;
                helpPanel.SQLLiteDBManager = this.SQLLiteDBManager;
                this.helpPopup = QuameroPopup.CreateButtonPopup(thisButton, this.helpPanel, string.Empty, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                // This lambda reads S100_DatabaseManager each time it runs, not when it is
                // created. It returns an empty string unless S100 extensions are enabled and a
                // manager is set.
                helpPanel.AdditionalPortrayalInfo = () =>
                {
                    StringBuilder sb = new StringBuilder();
                    if (AppConfig.Current.IsS100ExtensionsEnabled && this.S100_DatabaseManager != null)
                    {
                        sb.AppendLine("S100 extensions are enabled");
                        sb.AppendLine($"S101 Feature catalogue version =  {this.S100_DatabaseManager.S101CatalogueManager.S101FeatureCatalouge.VersionNumber}");
                        sb.AppendLine($"S101 Portrayal catalogue version = {this.S100_DatabaseManager.S101CatalogueManager.S101PortrayalCatalogue.Version}");
                    }
                    return sb.ToString();
                };

            }
            this.helpPopup.IsOpen = true;
        }

        private void uiOSKButton_Click(object sender, RoutedEventArgs e)
        {
            KeyBoard.Launch();
        }


        /// <summary>
        /// With no drive detected, the user is told and the drive popup is not opened. Otherwise
        /// the actual save happens when a drive is picked in uiDriveSelector.
        /// </summary>
        private void uiSaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.uiDriveSelector.DriveCount == 0)
            {
                Drasavo.UI.Utils.Popups.MessageBox.Show("Cannot detect any USB devices.  Please insert a USB device to save the file.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }
            this.SavePopup.IsOpen = true;
        }


        #region Alerts Indicator Panel

        /// <summary>
        /// Each call subscribes UpdateNavTex again, so calling this more than once makes every
        /// receiver update refresh the count several times. The count is refreshed immediately so
        /// the button is correct before the first update arrives. The receiver is assumed to exist
        /// whenever NAVTEX is enabled.
        /// </summary>
        public void ConfigureTitleBarInstruments()
        {
            uiAlertsPanel.ConfigureAlertsIndicatorPanel();
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig.NavTexEnabled)
            {
                var navTexReceiver = InstrumentPanel.TheInstrumentPanel.NavTexReceiver;
                navTexReceiver.UpdateUI += this.UpdateNavTex;
                UpdateNavTex();
            }
        }

        /// <summary>
        /// Choosing a drive both starts the save through OnSave and closes the popup. Nothing
        /// happens when OnSave is unset, apart from the popup closing.
        /// </summary>
        private void uiDriveSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.OnSave?.Invoke(uiDriveSelector.SelectedDrive);
            this.SavePopup.IsOpen = false;
        }

        #endregion AlertsIndicatorPanel

        #region Order
        /// <summary>
        /// The popup and its Closed handler are created only once, so the handler is never attached
        /// twice. The provider, the database manager and the close callback are reassigned on every
        /// open, so values set after the first click still take effect. The send status is also
        /// cleared on every open.
        /// </summary>
        private void uiBasketButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.basketPopup == null)
            {
                var thisButton = (Button)sender;
                this.basketPopup = QuameroPopup.CreateButtonPopup(thisButton, this.basketPanel, string.Empty, System.Windows.Controls.Primitives.PlacementMode.Bottom);
                this.basketPopup.Closed += BasketPopup_Closed;
            }
            this.basketPanel.uiSendStatus.Text = string.Empty;
            this.basketPanel.ENCBordersLayerProvider = this.ENCBordersLayerProvider;
            this.basketPanel.SQLDBManager = this.SQLLiteDBManager;
            this.basketPopup.IsOpen = true;
            this.basketPanel.Close = () => CloseOrderBasket();
        }

        /// <summary>
        /// Used by the basket panel's Close callback. It is only assigned after basketPopup exists,
        /// so the popup is not null here.
        /// </summary>
        private void CloseOrderBasket()
        {
            this.basketPopup.IsOpen = false;
        }

        /// <summary>
        /// Closing the basket, by any route, refreshes the globe's layers, so GlobeController must
        /// be set before the basket is used.
        /// </summary>
        private void BasketPopup_Closed(object? sender, EventArgs e)
        {
            this.GlobeController.LayerManager.RefreshLayers();
        }

        #endregion Order

        /// <summary>
        /// The basket button is bound to the current order so that it can show its state. The
        /// NAVTEX count is filled in on load as well.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.uiBasketButton.DataContext = AppConfig.Current.Order;
            UpdateNavTex();
        }

        /// <summary>
        /// A closed NAVTEX popup is thrown away together with its panel and rebuilt, so each
        /// opening shows a fresh panel. If the popup is still open, it is simply kept open.
        /// </summary>
        private void uiNavTexButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.navTexPopup != null && !this.navTexPopup.IsOpen)
            {
                this.navTexPanel = null;
                this.navTexPopup = null;
            }
            if (this.navTexPopup == null)
            {
                this.navTexPanel = new NavTexPanel();
                var thisButton = (Button)sender;
                this.navTexPopup = QuameroPopup.CreateButtonPopup(thisButton, this.navTexPanel, string.Empty, System.Windows.Controls.Primitives.PlacementMode.Bottom);
            }
            this.navTexPopup.IsOpen = true;
        }

        /// <summary>
        /// Undoes the subscription made in ConfigureTitleBarInstruments. Any exception is swallowed
        /// so that unloading never fails, which also means a failed unsubscribe goes unnoticed.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (InstrumentPanel.TheInstrumentPanel != null
                    && InstrumentPanel.TheInstrumentPanel.NavTexReceiver != null)
                {
                    var navTexReceiver = InstrumentPanel.TheInstrumentPanel.NavTexReceiver;
                    navTexReceiver.UpdateUI -= this.UpdateNavTex;
                }
            }
            catch { }
        }

        #endregion Events

        /// <summary>
        /// Nothing happens when no screenshot handler is set.
        /// </summary>
        private void uiIconButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnTakeScreenShot != null) OnTakeScreenShot.Invoke();
        }
    }




}
