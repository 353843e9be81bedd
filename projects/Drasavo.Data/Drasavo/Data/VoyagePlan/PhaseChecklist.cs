using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// The checks of one plan phase (appraisal or planning). The phase can be approved only when
    /// every check is complete; a list with no checks holds nothing back.
    /// </summary>
    [Serializable]
    public class PhaseChecklist : ObservableCollection<PhaseChecklistItem>
    {
        [XmlIgnore]
        public bool IsComplete => this.All(i => i.IsComplete);
    }
}
