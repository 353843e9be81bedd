using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using System.Timers;


namespace Drasavo.IO.NMEA.Exec
{
    #region transfer info struct
    /// <summary>
    /// Every property is a string and is null until it is set.
    /// </summary>
    public struct RRTMsessage
    {
        //!--- RRT --- Transfer information
        public string TransferType { get; set; }
        //!--- Name of the route
        public string RouteName { get; set; }
        //!--- Route version
        public string RouteVersion { get; set; }
        //!--- Waypoint ID of the current waypoint
        //!--- Waypoint IDs are supplied by ECDIS. In case no current waypoint it 
        //!--- will contain the original value 0000"
        public string CurrentWaypointID { get; set; }
        //!--- Status of route transfer file
        public string FileStatus { get; set; }
        //!--- Status of content in route transfer file 
        public string ApplicationStatus { get; set; }

        /// <summary>
        /// returns what each of these can be taken to mean :: specification tells us
        /// these values are highly open to interpretation
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string GetFileStatusMessage(string s)
        {
            // Only "A", "E" and "T" are recognised, with a case-sensitive match. Any other value,
            // including null, gives an empty string.
            string msg = string.Empty;
            if (s == "A")
            {	msg = "Successful reception of the route transfer file."; }
            else
            if (s == "E")
            {	msg = "Error in reception of the route transfer file."; }
            else
            if (s == "T")
            {	msg = "Time out in reception of the route transfer file."; }
            return msg;
        }
        public string GetApplicationtatusMessage(string s)
        {
            // Only "A", "V", "P" and "N" are recognised, with a case-sensitive match. Anything
            // else gives an empty string.
            string msg = string.Empty;
            if (s == "A")
            {	msg = "Content of received route accepted and valid."; }
            else
            if (s == "V")
            {	msg = "Content of received route rejected."; }
            else
            if (s == "P")
            {	msg = "Pending, application has not yet evaluated the received route."; }
            else
            if (s == "N")
            {	msg = "Application status not applicable."; }
            return msg;
        }
    }





    #endregion
}
