/*
 * Contract for one logbook entry. The time, position, sea state, wind direction, fix type, fix
 * quality and note can be both read and written. The text forms of latitude, longitude, wind
 * direction and state, and the CoG and SoG values, can only be read.
 */
using System;

using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    public interface ILogbookItem
    {
        DateTime DateTime
        {
            get;
            set;
        }

        GeogPosition Position
        {
            get;
            set;
        }

        SeaState SeaState
        {
            get;
            set;
        }

        WindDirection WindDirection
        {
            get;
            set;
        }

        FixType FixType
        {
            get;
            set;
        }

        FixQuality FixQuality
        {
            get;
            set;
        }

        string LatitudeAsString
        {
            get;
        }
        string LongitudeAsString
        {
            get;
        }

        string WindDirectionAsString
        {
            get;
        }

        string StateAsString
        {
            get;
        }

        string Note
        {
            get;
            set;
        }

        double CoG
        {
            get;
        }

        double SoG
        {
            get;
        }
    }
}
