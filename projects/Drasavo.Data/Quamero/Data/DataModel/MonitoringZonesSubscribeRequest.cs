/*
 * Chooses how monitoring-zone alerts are delivered: email and/or phone.
 */
namespace Quamero.Data.DataModel
{
    public class MonitoringZonesSubscribeRequest
    {

        public bool Email { get; set; }

        public string PhoneNumber { get; set; }
    }
}
