/*
 * Decodes a base station report from a byte array: header, UTC date and time, fix flag, position,
 * fix type, RAIM flag and radio status. Each field is read by masking and shifting bits across
 * byte boundaries. The class has its own copies of the header getters rather than deriving from
 * AisReport, and it has no setters. Decode stores the array reference and then runs Test, which
 * reads a set of getters once and discards the results. Any exception those getters throw for the
 * stored bytes therefore surfaces from Decode.
 */
using System;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// AIS Message 4: Base Station Report
    /// Same as Message 1, except this type has no navigational status, ROT, SOG, or COG parameters.
    /// </summary>
    public class BaseStationReport
    {  
        /// <summary>
        /// Holds a reference to the caller's bytes, not a copy. It is null until Decode runs, so
        /// every getter throws before then.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Decode binary AIS msg into local members
        /// </summary>        
        public void Decode(byte[] data)
        {
            this.data = data;
            Test();
        }

        public AISMsgType AISMsgType
        {
            get
            {
                AISMsgType tmp = AISMsgType.UnKnown;
                if (this.data.Length > 0)
                {
                    int bits7_2 = Convert.ToInt32(this.data[0] >> 2);
                    try
                    {
                        tmp = (AISMsgType)bits7_2;
                    }
                    catch { }
                }
                return tmp;
            }
        }

        public int RepeatIndicator
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 0)
                {
                    tmp = this.data[0] & 0x3;
                }
                return tmp;
            }
        }

        public int MMSI
        {
            get
            {
                int tmp30_0 = 0;
                if (this.data.Length > 4)
                {
                    byte masked5_0 = this.data[1];
                    int masked8_6 = Convert.ToInt32(this.data[2]);
                    int bits7_6 = Convert.ToInt32(this.data[3]);
                    int bits5_0 = Convert.ToInt32(this.data[4]);
                    bits5_0 >>= 2;

                    int tmpMasked5_0 = Convert.ToInt32(masked5_0);
                    int tmp5_0 = tmpMasked5_0 << 22;
                    masked8_6 <<= 14;
                    bits7_6 <<= 6;
                    tmp30_0 = tmp5_0 | masked8_6 | bits7_6 | bits5_0;

                }
                return tmp30_0;
            }
        }

        public int UTCYear
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 6)
                {
                    // Builds the 14-bit year from the low 2 bits of data[4], all of data[5] and
                    // the top nibble of data[6]. Example: data[4] & 3 = 1, data[5] = 0 and data[6]
                    // = 0x30 give 4096 + 3 = 4099.
                    int masked11_8 = Convert.ToInt32(this.data[4] & 0x3);
                    int bits7_4 = Convert.ToInt32(this.data[5]);
                    int shifted3_0 = Convert.ToInt32(this.data[6]);
                    int tmp11_8 = masked11_8 << 12;
                    bits7_4 <<= 4;
                    shifted3_0 >>= 4;
                    tmp = tmp11_8 | bits7_4 | shifted3_0;
                }
                return tmp;
            }
        }

        public int UTCMonth
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 6)
                {
                    // The month is the low nibble of data[6], right after the year bits.
                    tmp = Convert.ToInt32(this.data[6] & 0x0F);
                }
                return tmp;
            }        
        }

        public int UTCDay
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 7)
                {
                    // The day is the top 5 bits of data[7].
                    tmp = Convert.ToInt32(this.data[7]) >> 3;
                }
                return tmp;
            }        
        }
        
        public int UTCHour
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 8)
                {
                    // Builds the 5-bit hour from the low 3 bits of data[7] above the top 2 bits of
                    // data[8].
                    int masked4_0 = Convert.ToInt32(this.data[7] & 0x7);
                    int bits7_6 = Convert.ToInt32(this.data[8]);
                    masked4_0 <<= 2;
                    bits7_6 >>= 6;
                    tmp = masked4_0 | bits7_6;
                }
                return tmp;
            }        
        }
        
        public int UTCMin
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 8)
                {
                    // The minute is the low 6 bits of data[8]; the second getter below takes the
                    // top 6 bits of data[9].
                    tmp = Convert.ToInt32(this.data[8] & 0x3F);
                }
                return tmp;
            }        
        }
        
        public int UTCSec
        {
            get
            {
                int tmp = 0;
                if (this.data.Length > 9)
                {
                    tmp = Convert.ToInt32(this.data[9]) >> 2;
                }
                return tmp;
            }        
        }

        public bool IsFix
        {
            get
            {
                bool tmp = false;
                if (this.data.Length > 8)
                {
                    // Reads bit 1 of data[9].
                    tmp = ((this.data[9] & 0x2) >> 1) != 0;
                }
                return tmp;
            }        
        }

        public double Longitude
        {
            get
            {
                double tmp = 0;
                if (this.data.Length > 11)
                {
                    // Builds a 28-bit value from bit 0 of data[9] as the sign bit, all of data[10]
                    // to data[12], and the top 3 bits of data[13]. Two's complement handling and
                    // the 600000 divisor work as in the other position getters.
                    int masked27_27 = Convert.ToInt32(this.data[9] & 0x1);
                    int masked26_19 = Convert.ToInt32(this.data[10]);
                    int masked18_11 = Convert.ToInt32(this.data[11]);
                    int bits10_3 = Convert.ToInt32(this.data[12]);
                    int bits2_0 = Convert.ToInt32(this.data[13]);
                    bits2_0 >>= 5;

                    int t27 = masked27_27 << 27;
                    masked26_19 = masked26_19 << 19;
                    masked18_11 = masked18_11 << 11;
                    bits10_3 = bits10_3 << 3;
                    int tmp27_0 = t27 + masked26_19 + masked18_11 + bits10_3 + bits2_0;
                    tmp = tmp27_0;
                    if (tmp27_0 >> 27 == 1)
                    {
                        tmp = tmp - (Math.Pow(2, 28));
                    }


                }
                return tmp / 600000;
            }
        }

        public double Latitude
        {
            get
            {
                double tmp = 0;
                if (this.data.Length > 14)
                {
                    // Builds a 27-bit value from the low 5 bits of data[13], all of data[14] and
                    // data[15], and the top 6 bits of data[16], at shifts 22, 14, 6 and 0.
                    int bits26_22 = Convert.ToInt32(this.data[13] & 0x1F);
                    int bits21_13 = Convert.ToInt32(this.data[14]);
                    int bits12_5 = Convert.ToInt32(this.data[15]);
                    int bits4_0 = Convert.ToInt32(this.data[16]);
                    bits4_0 >>= 2;
                    int tmp26_0 = (bits26_22 << 22) + (bits21_13 = bits21_13 << 14) + (bits12_5 = bits12_5 << 6) + bits4_0;
                    tmp = tmp26_0;
                    if (tmp26_0 >> 26 == 1)
                    {
                        tmp = tmp - (Math.Pow(2, 27));
                    }

                }
                return tmp / 600000;
            }        
        }

        public EPFDFixTypes FixType
        {
            get
            {
                EPFDFixTypes tmp = EPFDFixTypes.Undefined;
                if (this.data.Length > 17)
                {
                    // Builds a 4-bit code from the low 2 bits of data[16] and the top 2 bits of
                    // data[17]. The cast to EPFDFixTypes does no range check, so an undefined code
                    // yields an unnamed enum value.
                    int bits4_0 = Convert.ToInt32(this.data[16] & 0x3) << 2;
                    int bits7_6 = Convert.ToInt32(this.data[17]) >> 6;
                    tmp = (EPFDFixTypes)(bits4_0 + bits7_6); 
                }
                return tmp;
            }        
        }

        public bool IsRAIM
        {
            get
            {
                bool tmp = false;
                if (this.data.Length > 18)
                {
                    // Bit 3 of byte 18.
                    tmp = ((this.data[18] & 0x8) >> 3) != 0;
                }
                return tmp;
            }        
        }

        public int RadioStatus
        {
            get
            {
                int tmp = 0;
                if (this.data.Length >= 21)
                {
                    // Builds a 19-bit value from the low 3 bits of data[18], then data[19] and
                    // data[20]; it needs at least 21 bytes. Example: 0x01, 0x02 and 0x03 give
                    // 65536 + 512 + 3 = 66051.
                    int masked18_16 = Convert.ToInt32(this.data[18] & 0x7);
                    int bits15_8 = Convert.ToInt32(this.data[19]);
                    int bits7_0 = Convert.ToInt32(this.data[20]);
                    int t18_16 = masked18_16 << 16;
                    bits15_8 = bits15_8 = bits15_8 << 8;
                    tmp = t18_16 + bits15_8 + bits7_0;

                }
                return tmp;
            }        
        }

        /// <summary>
        /// Reads these properties in order and drops every value; the year, month, day and minute
        /// getters are not among them.
        /// </summary>
        public void Test()
        { 
            AISMsgType tmp1 = this.AISMsgType;

            int tmp2 = this.RepeatIndicator;
            
            int tmp3 = this.MMSI;
            
            int tmp8 = this.UTCHour;
            int tmp9 = this.UTCSec;

            bool tmp10 = this.IsFix;

            double tmp11 = this.Longitude;
            double tmp12 = this.Latitude;

            EPFDFixTypes tmp13 = this.FixType;

            bool tmp14 = this.IsRAIM;
            int tmp15 = this.RadioStatus;
        }
    }
}
