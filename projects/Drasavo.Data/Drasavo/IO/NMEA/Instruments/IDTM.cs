using System;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Offsets are in minutes of arc, for example 0.5 min is 30 arc-seconds.
    /// </summary>
    public interface IDTM
    {
        String Datum{ get; set; }		            //Local datum code (3 uppercase letters)
        double LatOffsetMin{ get; set; }	        //Latitude offset in minutes
        string LocalDatum { get; set; }		        //Local datum subdivision code
        string LocalDatumStub { get; set; }		    //User defined local datum description data stub (up to 12 characters)
        double LonOffsetMin { get; set; }		    //Longitude offset in minutes
    }
}
