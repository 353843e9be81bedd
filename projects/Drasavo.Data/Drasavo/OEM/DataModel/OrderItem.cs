/*
 * Describes one order line whose Price comes from the static LookUpPriceList delegate. That
 * delegate is called with the ProductID and returns prices keyed by quantity. The result is cached
 * per item, and setting ProductQuantity refreshes it and raises PropertyChanged for Price.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Drasavo.OEM.DataModel
{
    public class OrderItem : IOrderItem, INotifyPropertyChanged
    {
        [JsonIgnore]
        private bool isSelected;
        /// <summary>
        /// Shared by every OrderItem. While it is null, Price is always an empty string.
        /// </summary>
        public static Func<string, Dictionary<int, string>> LookUpPriceList;

        [JsonIgnore]
        private Dictionary<int, string> priceList = null;
        /// <summary>
        /// A new item starts with quantity 3.
        /// </summary>
        private int productQuantity = 3;

        public OrderItem()
        {

        }

        public string ProductType
        { get; set; }

        public string ProductID
        { get; set; }

        public int ProductQuantity
        {
            get
            {
                return productQuantity;
            }
            set
            {
                this.productQuantity = value;
                // Reading Price fills the cache. Only "Price" is announced, and "ProductQuantity"
                // is not.
                var p = Price;
                NotifyPropertyChanged("Price");
            }
        }
        public string ProductDescription
        { get; set; }
        public long ENCId
        { get; set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        public string Price
        {
            get
            {
                string price = string.Empty;
                // Once a non-null list has been cached, it is never fetched again, even if
                // ProductID later changes. A null result is retried on the next read.
                if(LookUpPriceList!= null && priceList == null)
                {
                    priceList = LookUpPriceList.Invoke(this.ProductID);
                }

                if (priceList != null)
                {
                    if(priceList.ContainsKey(ProductQuantity))
                    {
                        price = priceList[ProductQuantity];
                    }
                    else
                    {
                        // If the quantity has no entry, the dictionary's first enumerated value is
                        // used. For example, with {1:"10", 5:"40"} and quantity 3, the result is
                        // not "40". An empty dictionary yields null.
                        price = priceList.Values.FirstOrDefault();
                    }
                }
                return price;
            }
        }
    }
}
