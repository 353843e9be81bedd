/*
 * Holds a settings entry that raises property-change notifications and, on request, runs optional
 * update and save callbacks.
 */
using System;
using System.ComponentModel;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation {
    public class ConfigItem : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        public Action OnUpdate { get; set; }
        public Action OnSave { get; set; }
        /// <summary>
        /// Runs OnUpdate before OnSave, so a save sees the updated state; a null callback is
        /// skipped.
        /// </summary>
        public void DoUpdate() {
            if (OnUpdate != null)
                OnUpdate();

            if (OnSave != null)
                OnSave();
        }
        public void NotifyPropertyChanged(String info) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
