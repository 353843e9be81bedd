/*
 * Read-write shape of one event history record: a string ID, a log time and a separate time stamp,
 * an object type, an integer status and an XML text payload.
 */
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface IOtherEventHistory
    {
        string ID
        {
            get;
            set;
        }

        DateTime Log_Time
        {
            get;
            set;
        }

        string ObjectType
        {
            get;
            set;
        }

        int Status
        {
            get;
            set;
        }

        DateTime Time_Stamp
        {
            get;
            set;
        }

        string XML
        {
            get;
            set;
        }
    }
}
