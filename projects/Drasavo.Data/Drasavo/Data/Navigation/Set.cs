/*
 * Stores a direction and a rate as a serializable object; setting either property raises no event
 * by itself, so callers announce changes through NotifyPropertyChanged.
 */
using System;

namespace Drasavo.Data.Navigation {
    [Serializable] public class Set : ISet, System.ComponentModel.INotifyPropertyChanged {
        public Set() {
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info) {
            // The event is null when nothing is subscribed, so this check skips raising it.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
        }

        public double Direction { get; set; }
        public double Rate { get; set; }
    }
}
