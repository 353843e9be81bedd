/*
 * Decodes a voyage and static data message from a packed byte array. Decode only stores the array;
 * each property then extracts its bits from fixed byte offsets on every read, so values follow the
 * array's current contents. Neighbouring fields split bytes between them; for example, data[34]
 * feeds FixType, Month and Day. Most properties return 0, false or an empty string when the array
 * is too short for their field. ShipType and CargoCategory are both derived from the single byte
 * data[29] through its decimal digits.
 */
using System;
using System.Text;

namespace Drasavo.IO.NMEA.AIS
{
    public class VoyagerReport
    {
        /// <summary>
        /// Holds the caller's array by reference and stays null until Decode runs, so any property
        /// read before then fails. Derived classes can read it.
        /// </summary>
        protected byte[] data;

        /// <summary>
        /// No field is read here, so a short or malformed array shows up only when a property is
        /// read.
        /// </summary>
        public void Decode(byte[] data)
        {
            this.data = data;
        }
        public AISMsgType AISMsgType
        {
            get
            {
                AISMsgType result = AISMsgType.UnKnown;
                if (data.Length != 0)
                {
                    // Takes the top six bits of the first byte. A number with no named member,
                    // such as 10, comes back as that number cast to the enum rather than as
                    // UnKnown.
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
                    // Takes the low two bits of the first byte, the bits the type leaves over.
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
                    result = first | next | last | lastNibble;
                }
                return result;
            }
        }
        public int AISVersion
        {
            get
            {
                int result = 0;
                if (data.Length > 4)
                {
                    // Takes bits 38–39, the low two bits of data[4], whose top six end the MMSI.
                    result = data[4] & 0x03;
                }
                return result;
            }
        }
        public int IMONumber
        {
            get
            {
                int result = 0;
                if (data.Length > 9)
                {
                    int first = data[5];
                    int next = data[6];
                    int last = data[7];
                    int lastNibble = data[8];
                    lastNibble = lastNibble >> 2;
                    //rearrange order 
                    first = first << 22;
                    next = next << 14;
                    last = last << 6;
                    // Uses the same 30-bit layout as MMSI, four bytes further on: data[5] to
                    // data[7] and the top six bits of data[8].
                    result = first | next | last | lastNibble;
                }
                return result;
            }
        }
        public string CallSign
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[7];
                byte[] temp = new byte[7];

                // Seven characters from bit 70 end at bit 112, exactly 14 bytes, which is why 14
                // is the minimum length.
                if (data.Length >= 14)
                {
                    int index = 0;
                    for (int i = 70; i <= 106; i = i + 6)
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
        public string VesselName
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[20];
                byte[] temp = new byte[20];

                // Twenty characters from bit 112 end at bit 232, so 29 bytes are required.
                if (data.Length >= 29)
                {
                    int index = 0;
                    for (int i = 112; i <= 226; i = i + 6)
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

        /// <summary>
        /// Returns the decimal digit at position digitToReturn, counted from the most significant
        /// digit, or 0 when the position is out of range or the input is 0. The digit count is the
        /// ceiling of log10. For 71 that is 2, giving the array [7, 1], so position 0 returns 7 and
        /// position 1 returns 1.
        /// </summary>
        int GetIntSplitValue(int intToSplit, int digitToReturn)
        {
            try
            {
                if (intToSplit == 0)
                    return 0;

                int numberOfDigits = (int)(Math.Ceiling(Math.Log10(intToSplit)));

                int[] digits = new int[numberOfDigits];
                int newValue = intToSplit;

                for (int i = 0; i < numberOfDigits; i++)
                {
                    digits[numberOfDigits - i - 1] = newValue % 10;
                    newValue /= 10;
                }

                if (digitToReturn < digits.Length)
                {
                    return digits[digitToReturn];
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int ShipType
        {
            get
            {
                int result = 0;
                if (data.Length > 29)
                {
                    int type = (int)data[29];

                    int type1 = GetIntSplitValue(type, 0);

                    // A first digit of 2, 4, 7, 8 or 9 collapses the type to that digit; otherwise
                    // the whole byte is kept. So 70 gives 7, while 36 gives 36 and 52 gives 52.
                    if ((type1 > 6) || (type1 == 2) || (type1 == 4))
                    {
                        result = type1;
                    }
                    else
                    {
                        result = type;
                    }

                }
                return result;
            }
        }

        public int CargoCategory
        {
            get
            {
                int result = 0;
                int type = ShipType;
                // Only the collapsed types 2, 4, 7, 8 and 9 carry a category, which is the second
                // decimal digit of data[29]. Byte 71 gives ShipType 7 and category 1, while byte
                // 36 fails the check and gives 0.
                if (((type > 6) || (type == 2) || (type == 4)) && (type < 10))
                {
                    if (data.Length > 29)
                    {
                        int type1 = (int)data[29];
                        int type2 = GetIntSplitValue(type1, 1);

                        result = type2;
                    }
                }
                return result;
            }
        }

        public int ToBow
        {
            get
            {
                int result = 0;
                if (data.Length > 31)
                {
                    int first = (data[30]);
                    int last = data[31];
                    last = last >> 7;
                    // Forms nine bits from all of data[30] and the top bit of data[31].
                    result = (first << 1) | last;
                }
                return result;
            }
        }
        public int ToStern
        {
            get
            {
                int result = 0;
                if (data.Length > 32)
                {
                    int first = (data[31] & (0xff >> 1));
                    int last = data[32];
                    last = last >> 6;
                    // Forms nine bits from the low seven of data[31] and the top two of data[32].
                    result = (first << 2) | last;
                }
                return result;
            }
        }
        public int ToPort
        {
            get
            {
                int result = 0;
                if (data.Length > 32)
                {
                    int first = (data[32] & (0xff >> 2));
                    // Takes the low six bits of data[32]; its top two went to ToStern.
                    result = first;
                }
                return result;
            }
        }
        public int ToStarBoard
        {
            get
            {
                int result = 0;
                if (data.Length > 33)
                {
                    int last = data[33];
                    last = last >> 2;
                    // Takes the top six bits of data[33]; the remaining two begin FixType.
                    result = last;
                }
                return result;
            }
        }
        public int FixType
        {
            get
            {
                int result = 0;
                if (data.Length > 34)
                {
                    int first = (data[33] & 0x03);
                    int last = data[34];
                    last = last >> 6;
                    // Forms four bits from the low two of data[33] and the top two of data[34],
                    // giving 0 to 15.
                    result = (first << 2) | last;
                }
                return result;
            }
        }
        public int Month
        {
            get
            {
                int result = 0;
                if (data.Length > 34)
                {
                    int first = (data[34] & 0x3F);
                    // Takes bits two to five of data[34], a four-bit value from 0 to 15.
                    first = first >> 2;
                    result = first;
                }
                return result;
            }
        }
        public int Day
        {
            get
            {
                int result = 0;
                if (data.Length > 35)
                {
                    int first = (data[34] & (0xff >> 6));
                    int last = data[35];
                    last = last >> 5;
                    // Forms five bits from the low two of data[34] and the top three of data[35],
                    // giving 0 to 31.
                    result = (first << 3) | last;
                }
                return result;
            }
        }
        public int Hour
        {
            get
            {
                int result = 0;
                if (data.Length > 35)
                {
                    // Takes the low five bits of data[35], after the three that end Day.
                    int first = data[35] & 0x1F;
                    result = first;
                }
                return result;
            }
        }
        public int Minutes
        {
            get
            {
                int result = 0;
                if (data.Length > 36)
                {
                    int first = data[36];
                    // Takes the top six bits of data[36], giving 0 to 63.
                    first = first >> 2;
                    result = first;
                }
                return result;
            }
        }
        public float Draught
        {
            get
            {
                int result = 0;
                if (data.Length > 37)
                {
                    int first = data[36] & (0xFF >> 6);
                    int last = data[37];
                    last = last >> 2;
                    // Forms eight bits from the low two of data[36] and the top six of data[37],
                    // then divides by ten. For example, 0x01 and 0x40 give 80, which is returned
                    // as 8.0.
                    result = (first << 6) | last;
                }
                return result / 10f;
            }
        }
        public string Destination
        {
            get
            {
                string value = string.Empty;
                int[] line = new int[20];
                byte[] temp = new byte[20];

                // Destination starts at bit 302, and the last character may start no later than
                // bit 416 or six bits before the end of the data. The array holds 20 entries, so
                // the limit of 416 keeps index below 20: (416 - 302) / 6 + 1 = 20 characters at
                // most.
                int maxBitIndex = Math.Min(((data.Length * 8) - 6), 416);
                {
                    int index = 0;
                    // Bit 302 falls at offset 6 of data[37], so the first character takes its low
                    // two bits and the top four of data[38]. A 50-byte array caps the loop at bit
                    // 394 and yields 16 characters.
                    for (int i = 302; i <= maxBitIndex; i = i + 6)
                    {
                        line[index] = Get6Bit(i);
                        temp[index] = (byte)AISMsg.Decode6BitChar(line[index]);
                        index++;
                    }
                    // Trimming '@' removes the padding at both ends of the destination.
                    value = System.Text.ASCIIEncoding.ASCII.GetString(temp).Trim('@');
                }
                return value;
            }
        }
        public bool DTE
        {
            get
            {
                bool result = false;
                if (data.Length >= 53)
                {
                    int first = data[52] & 0x03;

                    // Only bit 1 of data[52] sets the result; bit 0 passes the mask but is shifted
                    // out.
                    result = (first >> 1) != 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Tests one bit counted from the least significant end, so GetBitValue(0x04, 2) is true.
        /// </summary>
        static bool GetBitValue(byte value, int bitIndex)
        {
            return (value & (1 << bitIndex)) != 0;
        }

        /// <summary>
        /// Extracts the six bits at bitIndex in the same way as the static data reader. It returns
        /// -1 when the byte is past the end, and reads 0 for the part from a missing next byte.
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

            return result;
        }
    }
}
