/*
 * Application settings class whose constructor and two event handlers are empty, so only
 * ApplicationSettingsBase behaviour applies.
 */
using System.Configuration;

namespace Quamero.ECDIS.Properties {
    
    
    public sealed partial class Settings : ApplicationSettingsBase {
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
        }
    }
}
