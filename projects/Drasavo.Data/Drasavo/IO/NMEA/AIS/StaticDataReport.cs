/*
 * Decodes a two-part static data message from a packed byte array. Decode stores the array and
 * runs Test, which reads the header fields. Test then reads either the vessel name or the call
 * sign, vendor ID and dimensions, depending on the two-bit part number. Every property recomputes
 * its value from the stored array on each read, and returns 0 or an empty string when the array is
 * too short for its field. Text fields are built from six-bit characters cut out by Get6Bit and
 * converted by AISMsg.Decode6BitChar.
 */
using System;
using System.Text;

namespace Drasavo.IO.NMEA.AIS
{
    public class StaticDataReport
    {
        /// <summary>
        /// Holds the caller's array by reference, so later changes to it show up in later reads. It
        /// is null until Decode runs, and any property read before that fails.
        /// </summary>
        private byte[] data;
        public void Decode(byte[] data)
        {
            this.data = data;
            Test();
        }

        /// <summary>
        /// Reads each field and discards the value, so any exception a getter throws surfaces from
        /// Decode. Part 0 reads only the name; every other part number reads the call sign, vendor
        /// ID and four dimensions.
        /// </summary>
        public void Test()
        {
            _ = this.AISMsgType;
            _ = RepeatIndicator;
            _ = MMSI;

            if (PartNumber == 0)
            {
                _ = VesselName;
            }
            else
            {
                _ = CallSign;
                _ = VenderID;
                _ = ToBow;
                _ = ToStern;
                _ = ToPort;
                _ = ToStarBoard;
            }
        }

        public AISMsgType AISMsgType
        {
            get
            {
                AISMsgType result = AISMsgType.UnKnown;
                if (data.Length != 0)
                {
                    // Takes bits 0–5 of the message. A number with no named member, such as 10, is
                    // returned cast to the enum rather than as UnKnown.
                    int value = data[0] >> 2;
                    try
                    {
                        result = (AISMsgType)value;
                    }
                    catch { }
                }
                return result;
            }
        }

        public int RepeatIndicator
        {
            get
            {
                int result = 0;
                if (data.Length != 0)
                {
                    result = data[0] & 0x03;
                }
                return result;
            }
        }

        public int MMSI
        {
            get
            {
                int result = 0;
                if (data.Length > 4)
                {
                    int first = data[1];
                    int next = data[2];
                    int last = data[3];
                    int lastNibble = data[4];
                    lastNibble = lastNibble >> 2;
                    //rearrange order 
                    first = first << 22;
                    next = next << 14;
                    last = last << 6;
                    // Combines thirty bits: all of data[1] to data[3] and the top six of data[4].
                    // With data[1] = 1 and the rest 0 the result is 1 << 22 = 4194304.
                    result = first | next | last | lastNibble;
                }
                return result;
            }
        }

        public int PartNumber
        {
            get
            {
                int result = 0;
                if (data.Length > 4)
                {
                    // The low two bits of data[4] select the part; Test treats 0 as the name part
                    // and any other value as the second part.
                    result = data[4] & 0x03;
                }
                return result;
            }
        }

        public string VesselName
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[20];
                byte[] temp = new byte[20];

                // Characters whose byte lies past the end of a short array get -1 from Get6Bit
                // before conversion.
                if (data.Length >= 15)
                {
                    int index = 0;
                    // Twenty 6-bit characters starting at bit 40; the last character starts at
                    // bit 40 + 19 × 6 = 154.
                    for (int i = 40; i <= 154; i = i + 6)
                    {
                        line[index] = Get6Bit(i);
                        temp[index] = (byte)AISMsg.Decode6BitChar(line[index]);
                        index++;
                    }
                    // Trimming '@' drops the padding at both ends of the name.
                    value = System.Text.ASCIIEncoding.ASCII.GetString(temp).Trim('@');
                }
                return value;
            }
        }

        public int ShipType
        {
            get
            {
                int result = 0;
                if (data.Length > 5)
                {
                    // Returns the whole sixth byte, data[5], with no bit shifting.
                    result = data[5];
                }
                return result;
            }
        }

        public string VenderID
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[7];
                byte[] temp = new byte[7];

                if (data.Length >= 17)
                {
                    int index = 0;
                    // Seven characters read from bit 48; the loop stops once i passes 84.
                    for (int i = 48; i <= 84; i = i + 6)
                    {
                        line[index] = Get6Bit(i);
                        temp[index] = (byte)AISMsg.Decode6BitChar(line[index]);
                        index++;
                    }
                    value = System.Text.ASCIIEncoding.ASCII.GetString(temp).Trim('@');
                }
                return value;
            }
        }

        public string CallSign
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[7];
                byte[] temp = new byte[7];

                if (data.Length >= 17)
                {
                    int index = 0;
                    // Seven characters read from bit 90; the loop stops once i passes 126.
                    for (int i = 90; i <= 126; i = i + 6)
                    {
                        line[index] = Get6Bit(i);
                        temp[index] = (byte)AISMsg.Decode6BitChar(line[index]);
                        index++;
                    }
                    value = System.Text.ASCIIEncoding.ASCII.GetString(temp).Trim('@');
                }
                return value;
            }
        }

        public int ToBow
        {
            get
            {
                int result = 0;
                if (data.Length > 17)
                {
                    int first = (data[16] & (0xFF >> 4));
                    int last = data[17];
                    last = last >> 3;
                    // Forms nine bits from the low four of data[16] and the top five of data[17].
                    // For example, 0x01 and 0x08 give (1 << 5) | 1 = 33.
                    result = (first << 5) | last;
                }
                return result;
            }
        }

        public int ToStern
        {
            get
            {
                int result = 0;
                if (data.Length > 18)
                {
                    int first = (data[17] & (0xFF >> 5));
                    int last = data[18];
                    last = last >> 2;
                    // Forms nine bits from the low three of data[17] and the top six of data[18],
                    // the bits ToBow leaves over.
                    result = (first << 6) | last;
                }
                return result;
            }
        }

        public int ToPort
        {
            get
            {
                int result = 0;
                if (data.Length > 19)
                {
                    int first = (data[18] & (0xFF >> 6));
                    int last = data[19];
                    last = last >> 4;
                    // Forms six bits from the low two of data[18] and the top four of data[19].
                    result = (first << 4) | last;
                }
                return result;
            }
        }

        public int ToStarBoard
        {
            get
            {
                int result = 0;
                if (data.Length > 20)
                {
                    int first = (data[19] & (0xFF >> 4));
                    int last = data[20];
                    last = last >> 6;
                    // Joins the low four bits of data[19] with the top two of data[20]. The four
                    // dimensions together use bits 132 to 161, which is 9 + 9 + 6 + 6 bits.
                    result = (first << 2) | last;
                }
                return result;
            }
        }

        /// <summary>
        /// Cuts out the six bits that start at bitIndex, using byteIndex = bitIndex / 8 and offset
        /// = bitIndex % 8. Offsets 0 and 2 stay within one byte. Offsets 4 and 6 join the byte's
        /// low bits with the top bits of the next byte, which count as 0 when there is no next
        /// byte. For example, bit 154 is byte 19 at offset 2, which gives data[19] &amp; 0x3F.
        /// </summary>
        private int Get6Bit(int bitIndex)
        {
            int bit1 = 0;
            int bit2 = 0;
            int result = -1;
            int byteIndex = bitIndex / 8;
            int nibbleIndex;
            if (bitIndex < 6) { nibbleIndex = bitIndex; }
            else
            {
                nibbleIndex = bitIndex % 8;
            }

            try
            {
                if (byteIndex < data.Length)
                {
                    switch (nibbleIndex)
                    {
                        case 0:
                            bit1 = data[byteIndex] >> 2;
                            break;
                        case 2:
                            bit1 = (data[byteIndex] & 0x3F);
                            break;
                        case 4:
                            bit1 = (data[byteIndex] & 0xF) << 2;
                            if (byteIndex + 1 < data.Length) { bit2 = ((data[byteIndex + 1]) >> 6); }
                            break;
                        case 6:
                            bit1 = (data[byteIndex] & 0x3) << 4;
                            if (byteIndex + 1 < data.Length) { bit2 = ((data[byteIndex + 1]) >> 4); }
                            break;
                    }
                    result = bit1 | bit2;
                }
            }
            catch
            { }

            // Returns -1 when the first byte is past the end, and 0 for an odd offset. No caller
            // produces an odd offset, since every loop steps by six from an even start.
            return result;
        }
    }
}
