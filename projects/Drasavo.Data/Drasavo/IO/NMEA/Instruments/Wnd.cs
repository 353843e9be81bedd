/*
 * Decodes a wind sentence, MWD or MWV, into angle, speed, units and direction reference. Decoding
 * happens once in the constructor, and AnemometerReciever sets TrafficLight afterwards. An
 * exception during decoding goes to ExceptionHandler and leaves whatever was decoded before it.
 */
using NMEA;

using System;
using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    public class Wnd : IWnd
    {
        public Wnd(NMEAStandardSentence sentence)
        {
            Decode(sentence);
        }

        private void Decode(NMEAStandardSentence sentence)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.MWD)
                {
                    double val;
                    if (ConvertToDouble(sentence.parameters[0], out val))
                    {
                        Angle = val;
                    }
                    Reference = GetDirectionReference(Convert.ToString(sentence.parameters[1]));

                    // Speed in metres per second from parameter 6 wins; the knots value in
                    // parameter 4 is used only when that field is empty or unreadable. Units
                    // changes only when one of them parses, so with neither, Speed and Units keep
                    // their defaults.
                    if (ConvertToDouble(sentence.parameters[6], out val))
                    {
                        Speed = val;
                        Units = "m/s";
                    }
                    else if (ConvertToDouble(sentence.parameters[4], out val))
                    {
                        Speed = val;
                        Units = "kn";
                    }
                }

                //PNMWV #$PNMWV,000.0,R,0.42,N,A
                //  #$WIMWV,<1>,<2>,<3>,<4>,<5>*48
                //  #<1> Wind Angle, 0 to 360 degrees
                //  #<2> Reference, R = Relative, T = True
                //  #<3> Wind Speed
                //  #<4> Wind Speed Units, K/M/N
                //  #<5> Status, A = Data Valid

                if (sentence.SentenceID == SentenceIdentifiers.MWV)
                {
                    double val;
                    if (ConvertToDouble(sentence.parameters[0], out val))
                    {
                        Angle = val;
                    }
                    Reference = GetDirectionReference(Convert.ToString(sentence.parameters[1]));
                    // A speed that fails to parse leaves Speed at 0, but Units is still set from
                    // parameter 3.
                    if (ConvertToDouble(sentence.parameters[2], out val))
                    {
                        Speed = val;
                    }
                    Units = GetUnits(Convert.ToString(sentence.parameters[3]));
                }
            }
            catch (Exception ex)
            {
                new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Any letter other than R or T gives null.
        /// </summary>
        private DirectionReference? GetDirectionReference(string value)
        {
            switch (value)
            {
                case "R": return DirectionReference.Relative;
                case "T": return DirectionReference.True;
                default: return null;
            }
        }

        /// <summary>
        /// N, M and K map to kn, m/s and km/h; any other value gives null.
        /// </summary>
        private string GetUnits(string value)
        {
            switch (value)
            {
                case "N": return "kn";
                case "M": return "m/s";
                case "K": return "km/h";
                default: return null;
            }
        }

        /// <summary>
        /// Formats and parses with the invariant culture, so "12.5" reads as 12.5 under any locale;
        /// empty or non-numeric fields return false with value set to 0.
        /// </summary>
        internal bool ConvertToDouble(object val, out double value)
        {
            return double.TryParse(Convert.ToString(val, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        #region IWnd implements

        public double Angle { get; set; }

        public double Speed { get; set; }

        public string Units { get; set; }

        public DirectionReference? Reference { get; set; }

        #endregion IWnd implements

        public TrafficLight TrafficLight { get; set; }
    }
}
