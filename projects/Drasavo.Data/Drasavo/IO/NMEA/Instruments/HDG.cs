/*
 * Turns an HDG sentence (magnetic sensor heading with deviation and variation) into an IHeading
 * reading. The constructor decodes the parsed sentence's fields into the properties and then marks
 * the reading type as magnetic. HeadingReceiver stores every such instance as its current heading
 * and sets its TrafficLight.
 */
using System;
using NMEA;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    public class HDG : IHeading, ISensorReading
    {
        public HDG(NMEAStandardSentence sentence)
        {


            // ReadingType is set to "M" only after decoding. Every instance built from a sentence
            // therefore carries "M", even when the sentence is not an HDG or decoding stops on an
            // exception.
            DecodeHDG(sentence);
            ReadingType = "M";
        }

        public HDG()
        { }

        private void DecodeHDG(NMEAStandardSentence sentence)
        {
            try
            {

                //$--HDG,x.x,x.x,a,x.x,a*hh<CR><LF>
                //HDM,x.x,M*7D
                //where:
                //        HDG          Heading - Deviation & Variation
                //        x.x          Magnetic Sensor heading in degrees
                //        x.x          Magnetic Deviation, degrees
                //        a            Magnetic Deviation direction, E = Easterly, W = Westerly
                //        x.x          Magnetic Variation degrees
                //        a            Magnetic Variation direction, E = Easterly, W = Westerly
                //        hh           Mandatory NMEA checksum

                if (sentence.SentenceID == SentenceIdentifiers.HDG)
                {
                    double dblReading;
                    // An empty or non-numeric field stores 0, so a missing heading reads as 0
                    // degrees. The deviation and variation fields below behave the same way.
                    double.TryParse(Convert.ToString(sentence.parameters[0],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblReading);
                    Reading = dblReading;
                    double dblMagDev;
                   
                    double.TryParse(Convert.ToString(sentence.parameters[1],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblMagDev);
                    MagDev = dblMagDev;
                    // The E/W letters are kept exactly as given and are not applied as a sign to
                    // MagDev or MagVar.
                    MagDevEW = Convert.ToString(sentence.parameters[2]);
                    double dblMagVar;
                    double.TryParse(Convert.ToString(sentence.parameters[3],
                                CultureInfo.InvariantCulture), NumberStyles.Number,
                                CultureInfo.InvariantCulture, out dblMagVar);
                    MagVar = dblMagVar;
                    MagVarEW = Convert.ToString(sentence.parameters[4]);
                }
            }
            catch { }
        }

        #region IHeading Members
        public double Reading{get;set;}
        public double MagDev{get;set;}
        public string MagDevEW{get;set;}
        public double MagVar{get;set;}
        public string MagVarEW{get;set;}

        public string ReadingType
        {
            get;
            set;
        }

        public TrafficLight TrafficLight
        {
            get;
            set;
        }

        #endregion
    }
}
