/*
 * A panel for entering course and speed over ground by hand. The course control wraps past its
 * ends, and when the panel unloads both values go to the instrument panel's manual fixing device
 * as doubles.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.UI.Utils.Adorners;

namespace Drasavo.UI.Components.PropertiesPanel
{
	/// <summary>
	/// Interaction logic for DRPanel.xaml
	/// </summary>
	public partial class DRPanel : UserControl
	{

		public DRPanel()
		{
			this.InitializeComponent();
		}

		private void uiCoG_ValueChanged( object sender, RoutedPropertyChangedEventArgs<decimal> e )
		{
			// Wraps the course: stepping up from 359 to 360 gives 0, and stepping down from 0 to
			// -1 gives 359.
			if ( e.NewValue == 360 )
			{
				this.uiCoG.Value = 0;
			}

			if ( e.NewValue == -1)
			{
				this.uiCoG.Value = 359;
			}

		}

		private void UserControl_Unloaded_1( object sender, RoutedEventArgs e )
		{
			InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.CoG = ( double ) this.uiCoG.Value;
			InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.SoG = ( double ) this.uiSoG.Value;

		}
	}
}
