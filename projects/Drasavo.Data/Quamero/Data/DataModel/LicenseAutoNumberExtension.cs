/*
 * Per-machine counter that hands out sequential numbers.
 */
using System;


namespace Quamero.Data.DataModel
{
    public class LicenseAutoNumberExtension
    {
        private string id = Guid.NewGuid().ToString();

        public LicenseAutoNumberExtension(string machineID)
        {
            this.Key = GetKey(machineID);
        }


        public string Key { get; set; }

        public string ID { get => this.id; set => this.id = value; }

        public int AutoNumber { get; set; }

        /// <summary>
        /// Post-increment returns the value before adding one, so an AutoNumber of 5 returns 5 and
        /// leaves 6.
        /// </summary>
        public int IncrmentAutoNumber()
        {
            return this.AutoNumber++;
        }


        /// <summary>
        /// Adds no separator, so machine M1 gives LicenseAutoNumberExtensionM1.
        /// </summary>
        public static string GetKey(string machineID)
        {
            return typeof(LicenseAutoNumberExtension).Name + machineID;
        }
    }
}
