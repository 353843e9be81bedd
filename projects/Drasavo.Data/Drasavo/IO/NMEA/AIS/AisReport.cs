/*
 * Keeps one AIS message as a byte array and decodes the header fields that report types share:
 * message type, repeat indicator and MMSI. Each is read from and written back to fixed bit
 * positions. Subclasses such as AidToNavigatonReport reach the same array through the protected
 * field, and use Get6Bit to pull 6-bit text characters from a bit offset. Decode only stores the
 * array, so getters see the bytes as they are at call time and setters change the caller's array.
 */
using System;

namespace Drasavo.IO.NMEA.AIS
{
    ///<summary>Class for AIS message header data</summary>
    public class AisReport
    {
        /// <summary>
        /// Holds the packed message bits, most significant bit first in data[0]. It is null until
        /// Decode or a subclass constructor sets it, and the getters dereference it without a null
        /// check.
        /// </summary>
        protected byte[] data;

        ///<summary>Decode binary AIS msg into local members</summary>        
        public void Decode(byte[] data)
        {
            this.data = data;
        }

        public byte[] Data
        {
            get
            {
                return this.data;
            }
        }

        public AISMsgType AISMsgType
        {
            get
            {
                AISMsgType tmp = AISMsgType.UnKnown;
                if (this.data.Length > 0)
                {
                    // The type is the top 6 bits of data[0]. An empty array gives UnKnown.
                    int bits7_2 = Convert.ToInt32(this.data[0] >> 2);
                    try
                    {
                        tmp = (AISMsgType)bits7_2;
                    }
                    catch { }
                }
                return tmp;
            }
            set
            {
                if (this.data.Length > 0)
                {
                    // Keeps the two repeat-indicator bits of data[0]. Convert.ToByte throws
                    // OverflowException for an enum value above 63, because the shifted result
                    // would no longer fit in a byte.
                    int valueToInsert = Convert.ToInt32(value) << 2;
                    int bit1_0 = this.data[0] & 0x3;
                    this.data[0] = Convert.ToByte(valueToInsert | bit1_0);
                }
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
            set 
            {
                // Rebuilds data[0] from the current type and the new value. The value is ORed in
                // unmasked, so it must lie in 0 to 3 to leave the type bits alone.
                int identifier = Convert.ToInt32(this.AISMsgType) << 2;                
                this.data[0] = Convert.ToByte(identifier | value);    
            }    
        }

        public int MMSI
        {
            get
            {
                int tmp30_0 = 0;
                // Builds the 30-bit MMSI from all of data[1] to data[3] and the top 6 bits of
                // data[4], placed at shifts 22, 14, 6 and 0. Example: zeros in data[1..3] and 0x04
                // in data[4] give 1. A buffer of 4 bytes or fewer gives 0.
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
            set
            {
                // The low 2 bits of data[4] belong to the next field and are kept. Each output
                // byte joins one value byte shifted left by 2 with the top 2 bits of the next
                // lower byte, relying on little-endian order. Bits of value above bit 29 are
                // dropped by the byte casts.
                int tmp1_0 = Convert.ToInt32(this.data[4] & 0x3);
                int maskout30_0 = value;
                byte[] MMSIBytes = BitConverter.GetBytes(maskout30_0);
                byte maskedbyte5_0 = (byte)((MMSIBytes[3] << 2) | MMSIBytes[2] >> 6);
                byte maskedbyte8_6 = (byte)((MMSIBytes[2] << 2) | MMSIBytes[1] >> 6);
                byte bits7_6 = (byte)((MMSIBytes[1] << 2) | MMSIBytes[0] >> 6);
                byte bits5_0 = (byte)((MMSIBytes[0] << 2) | tmp1_0);

                this.data[1] = maskedbyte5_0;
                this.data[2] = maskedbyte8_6;
                this.data[3] = bits7_6;
                this.data[4] = bits5_0;            }        
        }
    
        

        ///<summary>Extracts a 6-bit int from AIS ascii block</summary>
        protected int Get6Bit(int bitIndex)
        {
            int tmpRet = 0, rightBits = 0, chRet = -1;
            // A bit offset maps to byte bitIndex / 8 and offset bitIndex % 8. The bitIndex < 6
            // branch gives the same offset.
            int byteIndex = bitIndex / 8;
            int subBits;

            if (bitIndex < 6)
                subBits = bitIndex;
            else
                subBits = bitIndex % 8;

            try
            {
                if (byteIndex < this.data.Length)
                {
                    // Only offsets 0, 2, 4 and 6 are handled; any other offset leaves tmpRet at 0.
                    // Example: bitIndex 44 is byte 5, offset 4, giving the low nibble of data[5]
                    // shifted left by 2 plus the top 2 bits of data[6].
                    switch (subBits)
                    {
                        case 0:
                            {
                                tmpRet = this.data[byteIndex] >> 2; // 7-2
                                break;
                            }
                        case 2:
                            {
                                tmpRet = this.data[byteIndex] & 0x3F; // 5-0
                                break;
                            }
                        case 4:
                            {
                                tmpRet = (this.data[byteIndex] & 0x0F) << 2; // 3-0
                                // When the following byte is missing, its bits count as 0.
                                if (byteIndex + 1 < this.data.Length)
                                {
                                    rightBits = this.data[byteIndex + 1] >> 6; // 7-6
                                }
                                break;
                            }
                        case 6:
                            {
                                tmpRet = (this.data[byteIndex] & 0x03) << 4; // 1-0
                                if (byteIndex + 1 < this.data.Length)
                                {
                                    rightBits = this.data[byteIndex + 1] >> 4;  // 7-4
                                }
                                break;
                            }
                    }                    
                    chRet = tmpRet | rightBits;                
                }
            }
            catch { }
            // -1 means the start byte lay past the end of the data, or an exception was swallowed.
            return chRet;
        }
    }
}
