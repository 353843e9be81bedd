/*
 * Proprietary NMEA sentence carrying its identifier as text plus the manufacturer code,
 * convertible to the standard sentence form.
 */
#region Using directives

using System;

#endregion

namespace NMEA
{
    sealed public class NMEAProprietarySentence : NMEASentence
    {
        public string SentenceIDString { get; set; }
        public ManufacturerCodes Manufacturer { get; set; }

        /// <summary>
        /// SentenceID keeps its default when the text names no SentenceIdentifiers member. The
        /// parameters array is shared by reference, not copied, and the talker is P.
        /// </summary>
        public NMEAStandardSentence ConvertToNmeaStandardSentence()
        {
            NMEAStandardSentence result = new NMEAStandardSentence();
            SentenceIdentifiers Id;
            if (Enum.TryParse(SentenceIDString, out Id))
                result.SentenceID = Id;
            result.parameters = this.parameters;
            result.TalkerID = TalkerIdentifiers.P;
            return result;
        }
    }
}
