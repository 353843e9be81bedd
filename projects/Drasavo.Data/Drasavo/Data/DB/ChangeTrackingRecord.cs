using System.ComponentModel;

namespace Drasavo.Data.DB
{
    /// <summary>
    /// Base of the catalogue records: a property change is announced and marks the record as
    /// changed, so SaveChanges writes only new and changed records.
    /// </summary>
    public abstract class ChangeTrackingRecord : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True after a property change until the record is saved.
        /// </summary>
        public bool HasChanges { get; set; }

        public void NotifyPropertyChanged(string propertyName)
        {
            HasChanges = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void AcceptChanges()
        {
            HasChanges = false;
        }
    }
}
