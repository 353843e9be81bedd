/*
 * A checklist entry with a description and a completion flag; the owning PhaseChecklist counts as
 * complete only when every entry's IsComplete is set, and each set raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace Drasavo.Data.VoyagePlan
{
    [Serializable]
    public class PhaseChecklistItem : INotifyPropertyChanged
    {
        private bool isComplete;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to read the plan's checklists back.
        /// </summary>
        public PhaseChecklistItem()
        {
        }

        public PhaseChecklistItem(string description)
        {
            Description = description;
        }

        public string Description { get; set; }

        public bool IsComplete
        {
            get { return isComplete; }
            set
            {
                // The event is raised even when the value does not change.
                isComplete = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsComplete)));
            }
        }
    }
}
