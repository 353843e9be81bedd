/*
 * Pairs a fixed item with a selection flag that notifies bound listeners through
 * INotifyPropertyChanged whenever the flag is set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Drasavo.Data.Utils
{
    public class SelectableItem<T> : INotifyPropertyChanged
    {
        public T Item { get; }

        public SelectableItem(T item)
        {
            Item = item;
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Raises the event on every set, even when the value is unchanged; the caller-name
                // attribute supplies IsSelected as the property name.
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
