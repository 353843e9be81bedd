/*
 * Decodes the depth-below sentences DBT, DBS and DBK into depths in feet, meters and fathoms, each
 * with its unit field. Parameters 0 to 5 alternate between value and unit; any other sentence ID
 * leaves every property at its default. Any exception, such as fewer than six parameters, goes to
 * ExceptionHandler and keeps the values decoded before it. TrafficLight is not set here and is
 * left for the receiver.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    using Drasavo.Data.General;
    using global::NMEA;
    using System;
    using System.Globalization;

    /// <summary>
    /// </summary>
    public class DBx : IDBx
    {
        /// <summary>
        /// </summary>
        /// <param name="sentence">Sentence</param>
        public DBx(NMEAStandardSentence sentence)
        {
            this.Decode(sentence);
        }

        /// <summary>
        /// </summary>
        /// <param name="sentence">Sentence</param>
        private void Decode(NMEAStandardSentence sentence)
        {
            try
            {
                if (sentence.SentenceID == SentenceIdentifiers.DBT || sentence.SentenceID == SentenceIdentifiers.DBS
                    || sentence.SentenceID == SentenceIdentifiers.DBK)
                {
                    double value;
                    // A field that is empty or does not parse with invariant culture leaves the
                    // property at 0, because the property is only assigned when TryParse succeeds.
                    if (double.TryParse(Convert.ToString(sentence.parameters[0], CultureInfo.InvariantCulture),NumberStyles.Number,CultureInfo.InvariantCulture, out value))
                    {
                        this.Feet = value;
                    }

                    // Unit fields are copied as received, without checking them against the
                    // expected unit.
                    this.FeetUnits = Convert.ToString(sentence.parameters[1]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[2], CultureInfo.InvariantCulture),NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    {
                        this.Meters = value;
                    }

                    this.MetersUnits = Convert.ToString(sentence.parameters[3]);

                    if (double.TryParse(Convert.ToString(sentence.parameters[4], CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    {
                        this.Fathoms = value;
                    }

                    this.FatomUnits = Convert.ToString(sentence.parameters[5]);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// </summary>
        public Double Feet { get; private set; }

        /// <summary>
        /// </summary>
        public String FeetUnits { get; private set; }

        /// <summary>
        /// </summary>
        public Double Meters { get; private set; }

        /// <summary>
        /// </summary>
        public String MetersUnits { get; private set; }

        /// <summary>
        /// </summary>
        public Double Fathoms { get; private set; }

        /// <summary>
        /// </summary>
        public String FatomUnits { get; private set; }

        /// <summary>
        /// Gets or sets the traffic light
        /// </summary>
        public TrafficLight TrafficLight { get; set; }
    }
}
