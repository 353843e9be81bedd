/*
 * Reads and writes the fields of an AIS report packed bit by bit in a byte array held by the base
 * class: aid type, the Destination text, position, the four dimensions, and several status bits.
 * Each getter masks and shifts bits that cross byte boundaries, and recomputes its value from the
 * current bytes on every call. Because of this, a setter's change shows up in the next read.
 * Setters write straight into the array the caller passed in. A static helper turns the COG_
 * direction statuses into whole degrees.
 */
using Drasavo.Data.General;
using System;

namespace Drasavo.IO.NMEA.AIS
{
    public class AidToNavigatonReport : AisReport
    {
        /// <summary>
        /// Maps each COG_ status to its angle, 45 degrees apart. Any other status returns 0, the
        /// same result as COG_000, so callers cannot tell the two apart from the result.
        /// </summary>
        public static int GetReportedDirectionDegrees(AtoNStatus direction)
        {
            switch (direction)
            {
                // The full name is needed here. Inside this class, the bare name AtoNStatus in an
                // expression binds to the int property of that name, not to the enum.
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_000:
                    return 0;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_045:
                    return 45;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_090:
                    return 90;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_135:
                    return 135;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_180:
                    return 180;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_225:
                    return 225;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_270:
                    return 270;
                case Drasavo.IO.NMEA.AIS.AtoNStatus.COG_315:
                    return 315;
                default:
                    return 0;
            }
        }


        public AidToNavigatonReport()
        { }


        /// <summary>
        /// Keeps a reference to the caller's array, not a copy. The setters below therefore write
        /// into that array, and later changes made by the caller show in the getters.
        /// </summary>
        public AidToNavigatonReport(byte[] data)
        {
            this.data = data;            
        }

        
        public int AidType 
        {
            get 
            {
                int tmp = 0;
                // Builds a 5-bit value: the low 2 bits of data[4] become the top bits and the top
                // 3 bits of data[5] the low bits. Example: data[4] = 0x02 and data[5] = 0xA0 give
                // (2 << 3) | 5 = 21. A buffer of 5 bytes or fewer gives 0.
                if (this.data.Length > 5)
                {
                    int bits2_1 = this.data[4] & 0x03;
                    int bits8_6 = Convert.ToInt32(this.data[5]);
                    bits8_6 >>= 5;
                    tmp = (bits2_1 << 3) | bits8_6;
                }
                return tmp;
            }        
        }


        public string Destination
        {
            get
            {
                int[] val = new int[20];

                byte[] ascii = new byte[20];

                int index = 0;
                // Reads one 6-bit character every 6 bits from bit 43 while i <= 157, 20 characters
                // in all.
                for (int i = 43; i <= 157; i += 6)
                {
                    // Get6Bit returns -1 when the start byte lies past the end of the data, and
                    // that -1 is passed on to Decode6BitChar unchanged.
                    val[index] = Get6Bit(i);
                    ascii[index] = (byte)AISMsg.Decode6BitChar(val[index]);
                    index++;
                }

                // Trim removes '@' only at both ends, so any '@' inside the text stays.
                return System.Text.Encoding.ASCII.GetString(ascii).Trim('@');
            }
        }
            

        public double Longitude
        {
            get
            {
                double tmp = 0;
                // Builds the 28-bit raw value from the low nibble of data[20] and all of data[21]
                // to data[23]. If bit 27 is set, the value is negative in two's complement and
                // 2^28 is subtracted. Dividing by 600000 turns 1/10000-minute units into degrees
                // (60 × 10000). Example: raw 0xFFFFFFF becomes -1, about -0.0000017 degrees.
                if (this.data.Length > 25)
                {
                    int bits27_24 = this.data[20] & 0x0F;
                    int bits23_16 = Convert.ToInt32(this.data[21]);
                    int bits15_8 = Convert.ToInt32(this.data[22]);
                    int bits7_0 = Convert.ToInt32(this.data[23]);
                    int t27_24 = bits27_24 << 24;
                    bits23_16 = bits23_16 << 16;
                    bits15_8 = bits15_8 << 8;
                    int tmp27_0 = t27_24 + bits23_16 + bits15_8 + bits7_0;
                    tmp = tmp27_0;
                    if (tmp27_0 >> 27 == 1)
                    {
                        tmp = tmp - (Math.Pow(2, 28));
                    }


                }
                return tmp / 600000;
            }
            set
            {
                // Scales degrees back to 1/10000 minutes, truncating toward zero, and adds 2^28 to
                // a negative result to get its 28-bit two's complement form. Example: -1 degree
                // becomes -600000, then 267835456.
                int longValue = (int)(value * 600000);
                if (longValue < 0)
                {
                    longValue = longValue + (int)(Math.Pow(2, 28));
                }

                byte octet4 = this.data[11];
                // The indexing assumes BitConverter's little-endian byte order, so tmpBytes[0] is
                // the lowest byte. Only the low nibble of data[20] is replaced; its upper nibble
                // is kept.
                byte[] tmpBytes = BitConverter.GetBytes(longValue);
                this.data[20] = (byte)((this.data[20] & 0xF0) | (tmpBytes[3] & 0x0F));
                this.data[21] = tmpBytes[2];
                this.data[22] = tmpBytes[1];
                this.data[23] = tmpBytes[0];
            }
        }
        

        public double Latitude
        {
            get
            {
                double tmp = 0;
                // Builds the 27-bit raw value from all of data[24] to data[26] and the top 3 bits
                // of data[27]. Bit 26 is the sign, handled as for longitude but with 2^27.
                if (this.data.Length > 27)
                {
                    byte bits26_19 = this.data[24];
                    int bits18_11 = Convert.ToInt32(this.data[25]);
                    int bits10_3 = Convert.ToInt32(this.data[26]);
                    int bits2_0 = Convert.ToInt32(this.data[27]);
                    bits2_0 >>= 5;
                    int tmp26_0 = (bits26_19 << 19) + (bits18_11 = bits18_11 << 11) + (bits10_3 = bits10_3 << 3) + bits2_0;
                    tmp = tmp26_0;
                    if (tmp26_0 >> 26 == 1)
                    {
                        tmp = tmp - (Math.Pow(2, 27));
                    }

                }
                return tmp / 600000;
            }
            set
            {
                // Uses the same scaling as the longitude setter, but wraps negative values into
                // 27-bit two's complement with 2^27.
                int latValue = (int)(value * 600000);
                if (latValue < 0)
                {
                    latValue = latValue + (int)(Math.Pow(2, 27));
                }
                byte octet4 = this.data[27];
                byte[] tmpBytes = BitConverter.GetBytes(latValue);
                // The value is shifted left 5 across four bytes, so its lowest 3 bits land in the
                // top of data[27]. The low 5 bits of data[27] are kept.
                byte b = (byte)((tmpBytes[3] << 5) | tmpBytes[2] >> 3);
                byte j = (byte)((tmpBytes[2] << 5) | tmpBytes[1] >> 3);
                byte k = (byte)((tmpBytes[1] << 5) | tmpBytes[0] >> 3);
                byte i = (byte)(tmpBytes[0] << 5);
                this.data[24] = b;
                this.data[25] = j;
                this.data[26] = k;
                this.data[27] = (byte)((this.data[27] & 0x1F) | i);                
            }
        }


        public int DimensionToBow_A 
        {
            get 
            {
                // Builds a 9-bit value from the low 5 bits of data[27] and the high nibble of
                // data[28]. The dimension getters check no length, so a buffer shorter than the
                // bytes they read throws IndexOutOfRangeException.
                int bits8_4 = Convert.ToInt32(this.data[27] & 0x1F);
                int bits3_0 = Convert.ToInt32(this.data[28] & 0xF0);
                return ((bits8_4) << 4) | (bits3_0 >> 4);
            }        
        }


        public int DimensionToStern_B
        {
            get 
            {
                // Builds 9 bits: the low nibble of data[28] as the top bits and the top 5 bits of
                // data[29] as the low bits.
                int bits9_5 = Convert.ToInt32(this.data[28] & 0x0F);
                int bits4_0 = Convert.ToInt32(this.data[29] & 0xF8);
                return ((bits9_5) << 5) | (bits4_0 >> 3);
            }        
        }


        public int DimensionToPort_C
        {
            get 
            {
                // Builds 6 bits: the low 3 bits of data[29] above the top 3 bits of data[30].
                int bits14_10 = Convert.ToInt32(this.data[29] & 0x7);
                int bits9_0 = Convert.ToInt32(this.data[30] & 0xE0);
                return ((bits14_10) << 3) | (bits9_0 >> 5);
            }        
        }


        public int DimensionToStarboard_D
        {
            get 
            {
                // Builds 6 bits: the low 5 bits of data[30] above the top bit of data[31].
                int bits14_10 = Convert.ToInt32(this.data[30] & 0x1F);
                int bits9_0 = Convert.ToInt32(this.data[31] & 0x80);
                return ((bits14_10) << 1) | (bits9_0 >> 7);
            }        
        }


        public bool IsOff
        { 
            get
            {
                // Masking with 0x1F and then shifting by 4 leaves only bit 4 of data[32].
                int tmp = (this.data[32] & 0x1F) >> 4;
                return tmp == 1;
            }        
        }

        public int AtoNStatus
        {
            get
            {
                // Reads an 8-bit value split at a nibble boundary: the low nibble of data[32] is
                // its high half and the high nibble of data[33] its low half.
                int bits3_0 = Convert.ToInt32(this.data[32] & 0x0F);
                int bits0_7 = Convert.ToInt32(this.data[33] & 0xF0);
                return ((bits3_0) << 4) | (bits0_7 >> 4);
            }
            set
            {
                // Writes the halves back to the same places, keeping the upper nibble of data[32]
                // and the lower nibble of data[33]. Example: 0x5A puts 5 into data[32] and A into
                // data[33]. The high half is ORed in unmasked, so value must fit in 8 bits for the
                // upper nibble of data[32] to stay intact.
                byte bits3_0 = ((byte)(value >> 4));
                byte bits4_0 = (byte)(value << 4);

                this.data[32] = Convert.ToByte(this.data[32] & 0xF0 | bits3_0);
                this.data[33] = Convert.ToByte(this.data[33] & 0x0F | bits4_0);

            }     
        }


        public bool IsVirtual 
        {         
            get
            {
                // The 0x7 mask and the shift by 2 leave only bit 2 of data[33].
                int bits2 = ((this.data[33] & 0x7) >> 2);
                return bits2 == 1;
            }
            set
            {
                // get byte #33
                int index = 33;

                int bitPosition = 2;
                // value of bitPosition [0..7] 
                byte n = (byte)(1 << bitPosition);
                byte b = this.data[index];
                if (value)
                {
                    // flag enabled
                    this.data[index] |= n;
                }
                else
                {
                    // flag disabled;
                    this.data[index] &= unchecked((byte)~n);
                }
            }        
        }
    }
}
