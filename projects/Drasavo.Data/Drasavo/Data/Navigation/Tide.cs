/*
 * Describes a tide event deriving from Set, with a phase, a time, a height, station details and a
 * position. Changing Phase or Time calls NotifyPropertyChanged with the property name; the other
 * properties do not.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Drasavo.Data.Navigation
{
    #region Classes

    [Serializable]
    public class Tide : Set
    {
        /// <summary>
        /// New instances start with phase LW and the current UTC time.
        /// </summary>
        public Tide()
        {
            phase = TidePhase.LW;
            dateTime = DateTime.UtcNow;
        }

        #region Private Variables

        private TidePhase phase;
        private DateTime dateTime;

        [XmlIgnore]
        private List<string> tideStations = new List<string>();

        #endregion

        #region Public Properties

        public TidePhase Phase
        {
            get
            {
                return phase;
            }
            set
            {
                phase = value;
                NotifyPropertyChanged("Phase");
            }
        }

        public DateTime Time
        {
            get
            {
                return dateTime;
            }
            set
            {
                dateTime = value;
                NotifyPropertyChanged("Time");
            }
        }


        public double Height { get; set; }

        /// <summary>
        /// StationName, StationNumber and GeogPosition are skipped by XmlSerializer, so they are
        /// lost in an XML round trip.
        /// </summary>
        [XmlIgnore]
        public string StationName { get; set; }

        [XmlIgnore]
        public string StationNumber { get; set; }

        /// <summary>
        /// Read-only property that returns the live list; callers change the stations by editing
        /// it.
        /// </summary>
        public List<string> TideStations
        {
            get
            {
                return tideStations;
            }
        }

        [XmlIgnore]
        public GeogPosition GeogPosition
        {
            get;
            set;
        }

        #endregion

    }

    #endregion
}
