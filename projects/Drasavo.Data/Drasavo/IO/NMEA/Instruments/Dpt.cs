/*
 * Decodes a DPT sentence into a depth in meters, with parameter 0 as the depth and parameter 1 as
 * the offset. A negative offset is added to the depth, while a positive one is only stored in
 * Offset. Exceptions go to ExceptionHandler and keep what was decoded before them.
 */
namespace Drasavo.IO.NMEA.Instruments
{    
    using Drasavo.Data.General;
    using global::NMEA;
    using System;
    using System.Globalization;

    /// <summary>
    /// </summary>
    public class Dpt : IDpt
    {
        /// <summary>
        /// </summary>
        /// <param name="sentence">Sentence</param>
        public Dpt(NMEAStandardSentence sentence)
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
                if (sentence.SentenceID == SentenceIdentifiers.DPT)
                {
                    double value;
                    // hasDepth records whether parameter 0 parsed, so the offset is only applied
                    // to a real depth and not to the default 0.
                    bool hasDepth = this.ConvertToDouble(sentence.parameters[0], out value);
                    if (hasDepth)
                    {
                        this.Meters = value;
                    }

                    if (this.ConvertToDouble(sentence.parameters[1], out value))
                    {
                        this.Offset = value;
                        // Example: depth 12.4 with offset -1.5 gives Meters 10.9; with offset 0.8,
                        // Meters stays 12.4 and Offset holds 0.8.
                        if (hasDepth && this.Offset<0)
                        {
                            this.Meters = this.Meters + this.Offset;
                        }
                        
                    }

                    // Set whenever the sentence is a DPT, even if the depth field did not parse.
                    this.MetersUnits = "m";
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="val">
        /// </param>
        /// <param name="value">
        /// </param>
        /// <returns>
        /// </returns>
        internal bool ConvertToDouble(object val, out double value)
        {
            // Parsing uses the invariant culture, and NumberStyles.Number allows a sign, a decimal
            // point and thousands separators, so "1,234.5" gives 1234.5; a null field becomes an
            // empty string, fails to parse and yields false with 0.
            return double.TryParse(Convert.ToString(val, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// </summary>
        public Double Meters { get; private set; }

        /// <summary>
        /// </summary>
        public Double Offset { get; private set; }

        /// <summary>
        /// </summary>
        public String MetersUnits { get; private set; }

        /// <summary>
        /// Gets or sets the traffic light
        /// </summary>
        public TrafficLight TrafficLight { get; set; }
    }
}
