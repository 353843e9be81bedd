/*
 * Edits the own ship's AIS voyage data and sends it. When the data context changes, the panel
 * keeps the bound AISTarget and preselects its navigation status and cargo category. The transmit
 * button then reads the current control values and passes them to the instrument panel's AIS
 * receiver.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.IHO;
using Drasavo.UI.Utils.ValueConverters;
using Drasavo.UI.Utils.Popups;
using Drasavo.Data.Navigation;
using System.Xml.Serialization;
using Drasavo.Data;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.UI.Components.PropertiesPanel
{
  /// <summary>
  /// Interaction logic for AISOwnshipPanel.xaml
  /// </summary>
  public partial class AISOwnshipPanel : UserControl
  {
    private AISTarget target;

    public AISOwnshipPanel()
    {
      InitializeComponent();
    }

    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // The DataContext must be an AISTarget whose Data is an AISMsg, or these casts throw.
      this.target = (AISTarget)this.DataContext;
      uiNavigationStatus.SelectedItem = ((AISMsg)this.target.Data).CommonNavigationalBlock.NavigationStatus;
      uiCargoCategory.SelectedItem = this.target.CargoCategory;
    }

    private void uiTransmitButton_Click(object sender, RoutedEventArgs e)
    {
      // Ship type is taken unchanged from the bound target, not from a control. The draft is
      // truncated to an int, and the ETA is converted with Convert.ToDateTime.
      InstrumentPanel.TheInstrumentPanel.AISReceiver.TransmitOwnshipUpdate(this.target.ShipType, (CargoCategory)uiCargoCategory.SelectedItem, (NavigationStatus)uiNavigationStatus.SelectedItem, (int)uiDraft.Value, uiDestination.Text, new DateTime?(Convert.ToDateTime(uiETA.Value)));
    }
  }
}
