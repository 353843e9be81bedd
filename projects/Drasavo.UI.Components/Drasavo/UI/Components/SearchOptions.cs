/*
 * Holds six on/off filters for search results and announces every change through
 * INotifyPropertyChanged so bound views can refresh. Each setter stores its value first, then
 * raises PropertyChanged with its own property name.
 */
using System.ComponentModel;

namespace Drasavo.UI.Components 
{
    public class SearchOptions : INotifyPropertyChanged
    {

        /// <summary>
        /// Every filter starts true, so all categories show until a setter turns one off.
        /// </summary>
        bool showEncFeatures = true;
        public bool ShowENCFeatures
        {
            get { return this.showEncFeatures; }
            // Raises the event even when the value is unchanged, so listeners may get repeated
            // notices.
            set
            {
                showEncFeatures = value;
                this.NotifyPropertyChanged(nameof(ShowENCFeatures));
            }
        }

        bool showHazards = true;
        public bool ShowHazards
        {
            get { return this.showHazards; }
            set
            {
                showHazards = value;
                this.NotifyPropertyChanged(nameof(ShowHazards));
            }
        }

        bool showAIONotices = true;
        public bool ShowAIONotices 
        {
            get { return this.showAIONotices; }
            set
            {
                showAIONotices = value;
                this.NotifyPropertyChanged(nameof(ShowAIONotices));
            }
        }

        bool showDrillingRigs = true;
        public bool ShowDrillingRigs
        {
            get { return this.showDrillingRigs; }
            set
            {
                this.showDrillingRigs = value;
                // nameof(this.ShowDrillingRigs) yields the same string as
                // nameof(ShowDrillingRigs).
                this.NotifyPropertyChanged(nameof(this.ShowDrillingRigs));
            }
        }

        bool showNavWarnings = true;
        public bool ShowNavWarnings
        {
            get { return showNavWarnings; }
            set
            {
                showNavWarnings = value;
                this.NotifyPropertyChanged(nameof(this.ShowNavWarnings));
            }
        }

        bool showPiracy = true;
        public bool ShowPiracy
        {
            get { return this.showPiracy; }
            set
            {
                showPiracy = value;
                this.NotifyPropertyChanged(nameof(this.ShowPiracy));
            }
        }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Public, so outside code can raise a notice for any name; with no subscribers the call
        /// does nothing.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
