/*
 * Holds a settings item that raises PropertyChanged by name for bound listeners and carries two
 * optional callbacks, which DoUpdate runs in order.
 */
using System;
using System.ComponentModel;

namespace Drasavo.UI.Utils.Instrumentation.Adorners
{
    public class ConfigItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Action OnUpdate { get; set; }
        public Action OnSave { get; set; }

        /// <summary>
        /// Runs OnUpdate before OnSave and skips whichever is unset, so with neither assigned the
        /// call does nothing.
        /// </summary>
        public void DoUpdate()
        {
            if(OnUpdate != null)
            {
                OnUpdate();
            }

            if(OnSave != null)
            {
                OnSave();
            }
        }

        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers the notification is silently dropped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
