/*
 * On load, looks up this machine's ENC system and licence through a web client, displays the
 * licence and user permit, and passes the licence, converted to bytes, to the S63 protection
 * scheme.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.IO;
using Drasavo.Data.ENC.OEMProcesses;
using Quamero.Ends.WebClient;

namespace Quamero.SkiaUI.WPF
{
    /// <summary>
    /// Interaction logic for WindowAbout.xaml
    /// </summary>
    public partial class WindowAbout : Window
    {
        
        public WindowAbout()
        {
            InitializeComponent();            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var o_webClient = new WebClient();

            string lo_machineId =  MachineInfo.MachineGUID;
            var o_ENCSystem = o_webClient.GetENCSytem(lo_machineId).Result;   
            this.uiLicence.Text = o_webClient.GetLicence(lo_machineId);
            // Without a system, only the licence is shown and the cipher bytes stay unset.
            if (o_ENCSystem != null)
            {
                this.uiUPN.Text = o_ENCSystem.UserPermit;
                var logResult = o_webClient.GetTrackLog(o_ENCSystem.IMONumber, 30);
                // The bytes come from the licence string just displayed.
                S63ProtectionScheme.CypherBytes = ByteArrayConverter.StringToByteArray(uiLicence.Text);
            }
        }        
    }
}
