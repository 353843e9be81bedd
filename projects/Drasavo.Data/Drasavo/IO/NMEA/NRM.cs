/*
 * Represents a NAVTEX receiver mask sentence: a function code, a frequency, sets of navigation
 * areas and message types, and a status character where 'C' marks a configuration message. Encode
 * packs each set into a 32-bit mask, writes it as upper-case text in most-significant-byte-first
 * order, and builds an EINRM sentence with a checksum. Decode reverses this from a parsed
 * sentence, reading each mask as hex and adding every enum member whose bit is set. The default
 * constructor starts with status 'R', while the parsing constructor takes status from field 4.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using NMEA;

namespace Drasavo.IO.NMEA
{
    public class NRM
    {
		#region Constructors

		/// <summary>
		/// A new mask is not a configuration message and has empty area and type sets.
		/// </summary>
		public NRM()
        {
            NavAreas = new HashSet<NavArea>();
            MessageTypes = new HashSet<NavTextType>();
            Status = 'R';

        }

        /// <summary>
        /// Status is set only by Decode; if decoding fails before field 4, Status keeps the char
        /// default '\0'.
        /// </summary>
        public NRM(NMEAStandardSentence sentence)
        {
            NavAreas = new HashSet<NavArea>();
            MessageTypes = new HashSet<NavTextType>();
            Decode(sentence);
        }

		#endregion

		#region Properties

		public FunctionCode FunctionCode { get; set; }

        public Frequency Frequency { get; set; }
        public HashSet<NavArea> NavAreas { get; set; }
        public HashSet<NavTextType> MessageTypes { get; set; }

		public char Status { get; private set; }

		/// <summary>
		/// 'C' reads as true; setting false writes 'R', and any other decoded letter also reads as
		/// false.
		/// </summary>
		public Boolean IsConfigurationMessage
		{
			get { return Status == 'C'; }
			set
			{
				if (value)
				{
					Status = 'C';
				}
				else
				{
					Status = 'R';
				}
			}
		}

        #endregion

        #region Methods

        public string Encode()
        {
            var sentence = string.Empty;


            byte[] navTextBytes;
            // Four zero bytes give a 32-bit mask; an area whose numeric value is outside 0–31
            // makes Set throw.
            var navAreaBits = new System.Collections.BitArray(new byte[4]);
            foreach (var item in this.NavAreas)
            {
                navAreaBits.Set((int)item, true);
            }

            navTextBytes = new byte[4];
            var navTextBits = new System.Collections.BitArray(navTextBytes);
            foreach (var item in this.MessageTypes)
            {
                navTextBits.Set((int)item, true);
            }

            // Example: areas with values 0 and 9 set bits 0 and 9. CopyTo gives bytes 01 02 00 00,
            // and reversal gives 00 00 02 01. Decode parses that text as 0x201 = 513 and finds
            // bits 0 and 9 again.
            byte[] area = ConvertToByte(navAreaBits);
            navTextBytes = ConvertToByte(navTextBits);

            string navArea = ByteArrayConverter.ByteArrayToString(area).ToUpper();
            string navText = ByteArrayConverter.ByteArrayToString(navTextBytes).ToUpper();

            // Fields in order are function code, frequency, area mask, type mask and status.
            sentence = $"EINRM,{FunctionCode},{Frequency},{navArea},{navText},{Status}";
            var nh = new NmeaHelper(null);
            sentence = nh.AddChecksum(sentence);
            return sentence;

        }

        /// <summary>
        /// CopyTo packs bit 0 into the low bit of byte 0. Reversing puts the most significant byte
        /// first, so the mask text reads as one number for Decode's hex parse.
        /// </summary>
        private byte[] ConvertToByte(System.Collections.BitArray bits)
        {
            if (bits.Count != 32)
                throw new ArgumentException("bits");

            byte[] ret = new byte[4];
            bits.CopyTo(ret, 0);
            Array.Reverse(ret);
            return ret;
        }

        private void Decode(NMEAStandardSentence sentence)
        {
            try
            {
                // Sentences other than NRM leave every property at its default.
                if (sentence.SentenceID == SentenceIdentifiers.NRM)
                {
                    // A numeric field that fails to parse leaves its property unchanged rather
                    // than failing the decode.
                    if (int.TryParse(Convert.ToString(sentence.parameters[0]), out int numberOf))
                    {
                        this.FunctionCode = (FunctionCode)numberOf;
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[1]), out numberOf))
                    {
                        this.Frequency = (Frequency)numberOf;
                    }
                    // The mask is read as hex, matching the format Encode writes.
                    if (int.TryParse(Convert.ToString(sentence.parameters[2]), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out numberOf))
                    {
                        // On little-endian machines BitConverter.GetBytes yields the low byte
                        // first, so BitArray index n is bit n of the parsed number.
                        System.Collections.BitArray val = new System.Collections.BitArray(BitConverter.GetBytes(numberOf));
                        // Only defined enum values are tested; set bits with no matching member
                        // are ignored.
                        foreach (var item in Enum.GetValues(typeof(NavArea)))
                        {
                            if (val.Get((int)item))
                            {
                                this.NavAreas.Add((NavArea)item);
                            }
                        }
                    }
                    if (int.TryParse(Convert.ToString(sentence.parameters[3]), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out numberOf))
                    {
                        System.Collections.BitArray val = new System.Collections.BitArray(BitConverter.GetBytes(numberOf));
                        foreach (var item in Enum.GetValues(typeof(NavTextType)))
                        {
                            if (val.Get((int)item))
                            {
                                this.MessageTypes.Add((NavTextType)item);
                            }
                        }
                    }
                    // An empty status field throws here; the catch hands it to ExceptionHandler
                    // and keeps whatever was decoded before.
                    this.Status = Convert.ToString(sentence.parameters[4])[0];
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        #endregion
    }
}
