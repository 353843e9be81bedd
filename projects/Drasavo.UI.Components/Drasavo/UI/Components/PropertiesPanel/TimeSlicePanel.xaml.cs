using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Quamero.Data.S100;

using S100CellManager = Quamero.SkiaUI.Utils.S100.S100CellManager;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for TimeSlicePanel.xaml
    /// </summary>
    public partial class TimeSlicePanel : UserControl
    {
        bool isOpen = false;

        CellDataModelLoader cellDataModelLoader;

        public TimeSlicePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Open this Time Slice Panel for use of Time Slicing the cells based on the provided <see cref="CellDataModelLoader"/>.
        /// </summary>
        /// <param name="cellDataModelLoader">The <see cref="CellDataModelLoader"/> for Time Slicing.</param>
        public void Open(CellDataModelLoader cellDataModelLoader)
        {
            this.cellDataModelLoader = cellDataModelLoader;

            // Preview stays on while the panel is open, and Close turns it off.
            CellDataModelLoader.S100CellManager.Preview = true;

            // Bind runs when cell autoload finishes, so the slider range is only set once
            // timestamps exist. Each Open adds another subscription.
            CellDataModelLoader.S100CellManager.OnCellAutoloadComplete += Bind;

            if (uiSlidingPanel.Visibility == Visibility.Hidden)
            {
                uiSlidingPanel.Visibility = Visibility.Visible;
            }

            // The slide-up animation runs once per open state. isOpen is never cleared, so a later
            // Open does not animate again.
            if (!isOpen)
            {
                var slide = new DoubleAnimation()
                {
                    From = this.ActualHeight,
                    To = 0,
                    Duration = System.TimeSpan.FromSeconds(0.5)
                };

                uiTranslateTransform.BeginAnimation(TranslateTransform.YProperty, slide);
                isOpen = true;
            }
        }

        /// <summary>
        /// Close this <see cref="TimeSlicePanel"/> when not in use to Time Slice.
        /// </summary>
        public void Close()
        {
            uiSlidingPanel.Visibility = Visibility.Hidden;

            // Guards against Close being reached through Unloaded before Open was ever called.
            if (this.CellDataModelLoader != null)
            {
                CellDataModelLoader.S100CellManager.OnCellAutoloadComplete -= Bind;
                CellDataModelLoader.S100CellManager.ShowAllTimeStamps = false;
                CellDataModelLoader.S100CellManager.Preview = false;
            }
        }

        /// <summary>
        /// Access the <see cref="CellDataModelLoader"/> that is currently in use by this Time Slice Panel.
        /// </summary>
        public CellDataModelLoader CellDataModelLoader
        {
            get
            {
                return this.cellDataModelLoader;
            }
        }

        /// <summary>
        /// Provides ability to run code when the Time Slice Panel Refreshes.
        /// </summary>
        public System.Action OnRefresh { get; set; }

        private void Bind()
        {
            // The range starts at 1 and ends at TimestampsCount - 1. For example, 5 timestamps
            // give a range of 1 to 4. The slider never selects index 0.
            if (CellDataModelLoader.S100CellManager.GetWaterLevelAdjustmentTimeStamps().ToList().Count > 0)
            {
                this.uiSlider.Maximum = CellDataModelLoader.S100CellManager.TimestampsCount - 1;
                this.uiSlider.Minimum = 1;
                this.uiSlider.Value = 1;

                CellDataModelLoader.S100CellManager.ShowAllTimeStamps = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void uiSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to a timestamp index.
            CellDataModelLoader.S100CellManager.Timestamp = (int)e.NewValue;

            // The first slider change unsubscribes Bind, so a later autoload does not reset the
            // range and position the user chose.
            CellDataModelLoader.S100CellManager.OnCellAutoloadComplete -= Bind;

            this.uiTimeStamp.Text = " WLA -" + CellDataModelLoader.S100CellManager.GetDateTime().ToString("yyyy-MM-dd HH mm");

            if (OnRefresh != null)
            {
                OnRefresh();
            }
        }
    }
}
