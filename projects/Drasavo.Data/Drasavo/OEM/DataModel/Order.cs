/*
 * Keeps one vessel order as a list of OrderItem entries plus vessel and identity fields, raising
 * PropertyChanged as the basket changes. Items enter through Add, which drops any item whose
 * ProductID is already present, and leave through Remove or Clear. GetJSON and SetJSON round-trip
 * the order through Newtonsoft.Json, and ToString and ToTxtString render the same items as plain
 * text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Drasavo.OEM.DataModel
{
    public interface IOrder
    {
        string GUID { get; set; }
        string SystemID { get; set; }
        string IMONumber { get; set; }
        string VesselName { get; set; }
        DateTime Sent { get; set; }
        DateTime Received { get; set; }
        List<OrderItem> Items { get; set; }
        int VoyagePlanID { get; set; }
        int BasketSize { get; }
        int ActiveStatus { get; set; }
    }

    public class Order : IOrder, INotifyPropertyChanged
    {
        /// <summary>
        /// Every new order gets its own random GUID. The GUID setter, SetJSON and Clear are the
        /// only other members here that replace it.
        /// </summary>
        private string guid = Guid.NewGuid().ToString();
        private List<OrderItem> itemList = new List<OrderItem>();

        public Order()
        {
            // Stamped in UTC at construction only. No other member here updates it, and SetJSON
            // leaves it unchanged.
            LastUpdate = DateTime.UtcNow;
        }

        public DateTime LastUpdate { get; set; }

        public string GUID
        { 
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        public string SystemID
        { get; set; }

        public string IMONumber
        { get; set; }

        public string VesselName
        { get; set; }

        public DateTime Sent
        { get; set; }

        public DateTime Received
        {
            get; set;
        }

        public int ActiveStatus
        {
            get; set;
        }

        public int VoyagePlanID { get; set; }

        /// <summary>
        /// Serializes every public readable property except BasketSize. Because each item's Price
        /// is readable, serializing also reads every price and may call the lookup.
        /// </summary>
        public string GetJSON()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void SetJSON(string json)
        {
            // The fields are copied onto this instance rather than replacing it, so handlers on
            // PropertyChanged stay attached.
            var loaded = (Order)JsonConvert.DeserializeObject(json, typeof(Order));
            this.GUID = loaded.GUID;
            this.SystemID = loaded.SystemID;
            this.IMONumber = loaded.IMONumber;
            this.VesselName = loaded.VesselName;
            this.Sent = loaded.Sent;
            this.Received = loaded.Received;
            this.ActiveStatus = loaded.ActiveStatus;
            this.VoyagePlanID = loaded.VoyagePlanID;
            // The same list object is emptied and refilled, so a held reference to Items sees the
            // loaded contents. No event is raised.
            itemList.Clear();
            foreach(var item in loaded.Items)
            {
                this.Items.Add(item);
            }
        }

        [JsonIgnore]
        public int BasketSize
        {
            get => Items.Count();
        }

        public List<OrderItem> Items
        {
            get
            {
                return itemList;
            }
            set
            {
                itemList = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Add(OrderItem item)
        {
            // A duplicate ProductID is dropped silently with no event. For example, adding IDs
            // "A", "B", then "A" again leaves BasketSize at 2.
            if (itemList.Where(x => x.ProductID == item.ProductID).ToList().Count() == 0)
            {
                itemList.Add(item);
                NotifyPropertyChanged("BasketSize");
            }
        }

        /// <summary>
        /// Setting the quantity on the new item already runs its price lookup, before Add decides
        /// whether to keep the item.
        /// </summary>
        public void Add(string productID, string description, string productType, int qty)
        {
            OrderItem item = new OrderItem();
            item.ProductDescription = description;
            item.ProductID = productID;
            item.ProductQuantity = qty;
            item.ProductType = productType;

            Add(item);
        }

        /// <summary>
        /// Both events fire even when the item was not in the list.
        /// </summary>
        public void Remove(OrderItem item)
        {
            itemList.Remove(item);
            NotifyPropertyChanged("BasketSize");
            NotifyPropertyChanged("Items");
        }

        public void Clear()
        {
            itemList.Clear();
            // The emptied order carries a new identity instead of the old one.
            guid= Guid.NewGuid().ToString();
            NotifyPropertyChanged("BasketSize");
            NotifyPropertyChanged("Items");
        }

        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public override string ToString()
        {
            var txt = new StringBuilder();

            txt.AppendLine(this.VesselName);
            txt.AppendLine(this.IMONumber);
            txt.AppendLine(this.GUID);

            foreach (var item in this.Items)
            {
                // Quantity and price are not part of this text.
                string row = string.Format("{0} Products    {1}     {2}", item.ProductType, item.ProductID, item.ProductDescription);
                txt.AppendLine(row);
            }
            return txt.ToString();
        }

        public string ToTxtString()
        {
            var txt = new StringBuilder();
            // The header has five columns, and the last three are always empty. Each row follows
            // the same layout.
            string title = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", "Product Type", "Product Number", string.Empty, string.Empty, string.Empty);
            txt.AppendLine(title);
            foreach (var item in this.Items)
            {
                // A case-sensitive match: only types containing "PRIRORIO" keep their own name, and
                // every other type is exported as "ENC Units".
                string encType = item.ProductType.Contains("PRIRORIO") ? item.ProductType : "ENC Units";

                string row = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", encType, item.ProductID, string.Empty, string.Empty, string.Empty);
                txt.AppendLine(row);

            }

            txt.AppendLine("#ShipName| " + this.VesselName);
            txt.AppendLine("#IMO|" + this.IMONumber);
            // This footer line carries the GUID, not the SystemID property.
            txt.AppendLine("#System ID |" + this.GUID);

            return txt.ToString();
        }

    }
}
