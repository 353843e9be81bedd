using System.ComponentModel;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// An item of a filter list with a check mark: the list's toggle switches bind to IsChecked
    /// (two way) and show Item.
    /// </summary>
    public class CheckedListItem<T> : INotifyPropertyChanged
    {
        // ---------------------------------------------------------------------------------------
        private bool isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public CheckedListItem(T item, bool isChecked)
        {
            Item = item;
            this.isChecked = isChecked;
        }

        public T Item { get; }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
                }
            }
        }
    }
}
