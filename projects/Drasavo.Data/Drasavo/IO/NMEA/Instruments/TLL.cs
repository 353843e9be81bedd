/*
 * Decodes an NMEA TLL sentence into a target number, a signed decimal-degree position, a status
 * and a target ID. Decoding happens once in the constructor; a field that fails to parse keeps its
 * default, and an exception stops decoding with earlier fields already set.
 */
using Drasavo.Data.Navigation;

using NMEA;

using System.Globalization;

namespace Drasavo.IO.NMEA.Instruments
{
    public class TLL
    {
        public TLL(NMEAStandardSentence sentence)
        {
            Decode(sentence);
        }

        public int TargetNumber { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string TargetStatus { get; set; }

        public string TargetID { get; set; }

        private void Decode(NMEAStandardSentence sentence)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.TLL)
                {
                    int intValue = 0;
                    double doubleValue = 0;

                    if (int.TryParse(System.Convert.ToString(sentence.parameters[0]), out intValue))
                    {
                        this.TargetNumber = intValue;
                    }

                    var location = new GeogPosition(0, 0, true);

                    string latitude = System.Convert.ToString(sentence.parameters[1]);
                    // Latitude is ddmm.mm: two characters of degrees, then up to five characters
                    // of minutes, so "5130.50" gives 51 + 30.50/60 = 51.508333. Characters past
                    // those five are not read, and a failed parse leaves latitude at 0.
                    if (latitude.Length > 2 && int.TryParse(latitude.Substring(0, 2), out intValue)
                    && double.TryParse(latitude.Substring(2, System.Math.Min(5, latitude.Length - 2)), NumberStyles.Number, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        location.Latitude = intValue + (doubleValue / 60);
                        location.IsNorth = System.Convert.ToString(sentence.parameters[2]).Contains("N");
                    }

                    string longitude = System.Convert.ToString(sentence.parameters[3]);
                    // Longitude has three degree digits, so "00012.00" gives 0 + 12.00/60 = 0.2.
                    if (longitude.Length > 3 && int.TryParse(longitude.Substring(0, 3), out intValue)
                    && double.TryParse(longitude.Substring(3, System.Math.Min(5, longitude.Length - 3)), NumberStyles.Number, CultureInfo.InvariantCulture, out doubleValue))
                    {
                        location.Longitude = intValue + (doubleValue / 60);
                        location.IsEast = System.Convert.ToString(sentence.parameters[4]).Contains("E");
                    }

                    // The IsNorth/IsEast setters above already signed the values: south and west
                    // are negative.
                    this.Latitude = location.Latitude;
                    this.Longitude = location.Longitude;

                    // Status letters are tested by containment in the order T, Q, L; any other
                    // value leaves TargetStatus null.
                    if (System.Convert.ToString(sentence.parameters[7]).Contains("T"))
                    {
                        this.TargetStatus = "Tracking";
                    }
                    else
                    if (System.Convert.ToString(sentence.parameters[7]).Contains("Q"))
                    {
                        this.TargetStatus = "Query";
                    }
                    else
                    if (System.Convert.ToString(sentence.parameters[7]).Contains("L"))
                    {
                        this.TargetStatus = "Lost";
                    }

                    // The ID comes from parameter 5, the sixth field.
                    this.TargetID = System.Convert.ToString(sentence.parameters[5]);
                }
            }
            catch { }
        }
    }
}
