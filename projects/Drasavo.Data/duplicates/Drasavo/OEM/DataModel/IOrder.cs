/*
 * Order contract and implementation: a vessel's basket of OrderItem lines with identifiers, send
 * and receive times, and a total quantity.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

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

	public class Order : IOrder
	{
		public Order()
		{
			// LastUpdate is stamped with the current UTC time at construction; the other times
			// stay at their defaults.
			LastUpdate = DateTime.UtcNow;
		}
		/// <summary>
		/// Appends to Items as it stands, so Items must already exist; the other Add creates the
		/// list when needed.
		/// </summary>
		public void Add(OrderItem item)
		{
			Items.Add(item);
		}
		public void Add(string productID, string description, string productType, int qty)
		{
            // Creates the list on first use, so an order built without items can still be filled
            // through this overload.
            if (Items==null)
            {
                Items = new List<OrderItem>();
            }
            OrderItem item = new OrderItem();
            item.ProductDescription = description;
            item.ProductID = productID;
            item.ProductQuantity = qty;
            item.ProductType = productType;

            Items.Add(item);
		}
		/// <summary>
		/// Sums the quantities of all lines rather than counting the lines; for example, quantities
		/// 2 and 3 give 5. Items must be set.
		/// </summary>
		public int BasketSize
        {
            get
            {
                int totalCount = 0;
                foreach (OrderItem item in Items)
                {
                    totalCount += item.ProductQuantity;
                }
                return totalCount;
            }
        }
		
        public DateTime LastUpdate { get; set; }
		public string GUID { get; set; }
		public string SystemID { get; set; }
		public string IMONumber { get; set; }
		public string VesselName { get; set; }
		public DateTime Sent { get; set; }
		public DateTime Received { get; set; }
		public List<OrderItem> Items { get; set; }
		public int VoyagePlanID { get; set; }
		public int ActiveStatus { get; set; }
	}
}
