/*
 * Reads altitude, position and course over ground from the packed message bytes in the inherited
 * data array. Each property pulls its bits from fixed byte offsets every time it is read.
 * Neighbouring fields share bytes: data[11] gives its top bit to longitude and its low seven bits
 * to latitude, and data[14] gives its top four bits to latitude and its low four to course. A
 * property returns 0 when the array is too short to hold the last byte it needs.
 */
namespace Drasavo.IO.NMEA.AIS
{
    public class SARAircraftPositionReport : AisReport
    {
        public int Altitude
        {
            get
            {
                // The field ends in data[6], so an array of six or fewer bytes yields 0.
                if (data.Length <= 6)
                {
                    return 0;
                }
                int intMsg = (data[4] & 0x03);//2bit
                int nextWord = data[5];
                int lastWord = data[6];
                lastWord = lastWord >> 6;
                // Twelve bits come from three places: two from data[4], eight from data[5] and the
                // top two of data[6]. For example, 1, 0 and 0x40 give (1 << 10) + 0 + 1 = 1025.
                return (intMsg << 10) + (nextWord << 2) + lastWord;
            }
        }
        public double Longitude
        {
            get
            {
                double value = 0;

                if (data.Length > 11)
                {
                    int msgFirst = (data[7] & 0x7);//3bit
                    int msgNext = data[8];
                    int msgLast = data[9];
                    int lastNibble = data[10];
                    int leftMost = data[11];
                    leftMost = leftMost >> 7;

                    //rearrange order 
                    msgFirst = msgFirst << 25;
                    msgNext = msgNext = msgNext << 17;
                    msgLast = msgLast = msgLast << 9;
                    lastNibble = lastNibble = lastNibble << 1;

                    // The 28 bits are the low three of data[7], all of data[8] to data[10] and the
                    // top bit of data[11].
                    int newValue = msgFirst + msgNext + msgLast + lastNibble + leftMost;
                    value = newValue;

                    //The most significant bit of the 28 bit longitude is the sign
                    if ((newValue >> 27) == 1)
                    {
                        // Subtracting 2^28 turns a set sign bit into a negative value, so a raw
                        // 268435455 becomes -1.
                        value = value - 268435456;
                    }
                }
                // The count is divided by 600000 (60 × 10000), so a raw 600000 returns 1.0.
                return value / (600000);
            }
        }
        public double Latitude
        {
            get
            {
                double value = 0;
                if (data.Length > 14)
                {
                    int msgFirst = (data[11] & 0x7F);//7bit
                    int msgNext = data[12];
                    int msgLast = data[13];
                    int lastNibble = data[14];

                    //rearrange order 
                    msgFirst = msgFirst << 20;
                    msgNext = msgNext = msgNext << 12;
                    msgLast = msgLast = msgLast << 4;
                    lastNibble = lastNibble >> 4;

                    int newValue = msgFirst + msgNext + msgLast + lastNibble;
                    value = newValue;

                    //The most significant bit of the 27 bit latitude is the sign
                    if ((newValue >> 26) == 1)
                    {
                        // Subtracting 2^27 restores the sign of the 27-bit field, so a raw
                        // 134217727 becomes -1.
                        value = value - 134217728;
                    }
                }
                return value / (600000);
            }
        }
        public double COG
        {
            get
            {
                double value = 0;
                if (data.Length > 15)
                {
                    int msgFirst = (data[14] & 0x0F);//4bit
                    int msgLast = data[15];

                    // The low four bits of data[14] and all of data[15] form 12 bits. For example,
                    // 0x0E and 0x10 give 3600, which becomes 360.0 after the division by ten.
                    value = (msgFirst << 8) + msgLast;
                }
                return value / 10;
            }
        }
    }
}
