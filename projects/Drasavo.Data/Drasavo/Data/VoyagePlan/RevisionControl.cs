using System;
using System.ComponentModel;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// Phase and approval state of a plan, with who changed it last and when.
    /// </summary>
    [Serializable]
    public class RevisionControl : INotifyPropertyChanged
    {
        private string modifiedBy = string.Empty;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public PlanPhase CurrentPhase { get; set; } = PlanPhase.Review;

        public bool ApprovalFlag { get; set; }

        public string ModifiedBy
        {
            get { return modifiedBy; }
            set
            {
                modifiedBy = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ModifiedBy)));
            }
        }

        public DateTime ModifiedDateTime { get; set; }
    }
}
