using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// One product of the voyage-plan checklist. Chart cells keep their database ID in ProductID so
    /// the cell can be looked up again after a reload.
    /// </summary>
    [Serializable]
    public class ProductCheckListItem : IProductCheckListItem, INotifyPropertyChanged
    {
        private OnBoardStatus onBoardStatus = OnBoardStatus.UnKnown;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the item when its on-board status changes (ENCBordersLayerProvider redraws the cell).
        /// </summary>
        [field: NonSerialized]
        public event Action<object> UpdateObservers;

        public string ShortName { get; set; }

        public string Description { get; set; }

        public string Supplier { get; set; }

        public string ProductType { get; set; }

        public long ProductID { get; set; }

        public int Leg { get; set; }

        /// <summary>
        /// Set for chart cells, clear for publications.
        /// </summary>
        public bool IsENC { get; set; }
        public CorrectionStatus CorrectionStatus { get; set; }

        public OnBoardStatus OnBoardStatus
        {
            get { return onBoardStatus; }
            set
            {
                onBoardStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OnBoardStatus)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OnBoardStatusStr)));
                UpdateObservers?.Invoke(this);
            }
        }

        /// <summary>
        /// The status as shown: its display string, or its name when it has none.
        /// </summary>
        [XmlIgnore]
        public string OnBoardStatusStr
        {
            get
            {
                var info = typeof(OnBoardStatus).GetField(onBoardStatus.ToString());
                var attributes = info == null ? null : (EnumDisplayStringAttribute[])info.GetCustomAttributes(typeof(EnumDisplayStringAttribute), false);
                return attributes != null && attributes.Length > 0 ? attributes[0].DisplayString : onBoardStatus.ToString();
            }
        }
    }
}
