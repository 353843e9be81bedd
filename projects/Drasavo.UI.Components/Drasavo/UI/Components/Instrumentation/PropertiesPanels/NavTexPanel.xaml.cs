/*
 * Loads the stored NAVTEX messages when the control loads and shows a count line above them. The
 * messages are listed newest first.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Quamero.Sqlite;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// The NAVTEX pop-up of the title bar: the messages that the NAVTEX receiver has stored, newest
    /// first.
    /// </summary>
    public partial class NavTexPanel : UserControl
    {
        public NavTexPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If any link in this chain is null, or the receiver's DB is not an NMEA_DBManager,
            // messages ends up null and the panel shows "No messages found".
            var nmeaDb = InstrumentPanel.TheInstrumentPanel?.NavTexReceiver?.DB as NMEA_DBManager;
            // ToList takes a sorted snapshot, so the count and the list shown agree even if
            // NavTexList changes later.
            var messages = nmeaDb?.NavTexList?.OrderByDescending(m => m.Time).ToList();
            if (messages != null && messages.Count > 0)
            {
                this.uiNavTexMessagesText.Text = $"{messages.Count} messages";
                // The list is set as the DataContext only when it has messages; an empty result
                // leaves the previous DataContext in place.
                this.uiNavTexMessages.DataContext = messages;
            }
            else
            {
                this.uiNavTexMessagesText.Text = "No messages found";
            }
        }
    }
}
