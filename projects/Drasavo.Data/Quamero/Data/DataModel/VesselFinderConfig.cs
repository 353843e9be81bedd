/*
 * Per-customer collection schedule for a list of IMO numbers. IsTimeToCollect checks the last call
 * against the rate to decide whether collection is due.
 */
using System;
using System.Collections.Generic;


namespace Quamero.Data.DataModel
{
    public class VesselFinderConfig
    {
        private string id = Guid.NewGuid().ToString();

        public VesselFinderConfig()
        {
            this.Key = this.GetType().Name;
            this.IMONumbers = new List<string>();
        }

        public string Key { get; set; }

        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Name { get; set; }

        public string CustomerID { get; set; }

        public string UserID { get; set; }



        /// <summary>
        /// Data Collection Rate in Hours
        /// </summary>
        public float Rate { get; set; }

        public DateTime LastCall { get; set; }


        public List<string> IMONumbers { get; set; }


        /// <summary>
        /// Returns true on the first run, while LastCall is still DateTime.MinValue. After that,
        /// collection is due once UtcNow passes LastCall plus Rate hours, so a LastCall of 10:00
        /// with Rate 1.5 becomes due after 11:30. LastCall is therefore read as UTC.
        /// </summary>
        public bool IsTimeToCollect()
        {
            if (this.LastCall == DateTime.MinValue)
            {
                return true;
            }
            return DateTime.UtcNow > this.LastCall.AddHours(this.Rate);

        }
    }
}
