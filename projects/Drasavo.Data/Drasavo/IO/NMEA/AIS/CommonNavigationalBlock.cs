/*
 * Exposes the fields of a position report packed in a byte array: header, navigation status, rate
 * of turn, speed, position, course, heading, time stamp, maneuver and radio status. Each property
 * reads or writes a fixed run of bits, and setters mask neighbouring bits so they change only
 * their own field. Because this is a struct holding an array reference, all copies share the same
 * bytes. A setter on any copy changes every copy and the caller's array, while Decode on a copy
 * repoints only that copy. A static flag can force the heading to 511 for every instance.
 */
using Drasavo.Data.General;
using System;

namespace Drasavo.IO.NMEA.AIS
{
    ///<summary>Class for AIS message type 1,2 and 3 data</summary>
    /// <see>Chapter 5.3.3.2</see>
    public struct CommonNavigationalBlock
    {
        /// <summary>
        /// Static, so setting it affects every block at once; HeadingTrue checks it on each read.
        /// </summary>
        public static bool SimulateHeadingFail = false;

        /// <summary>
        /// Null in a default-constructed struct. Only RepeatIndicator and the NavigationStatus
        /// getter check for null; the other members throw NullReferenceException in that state.
        /// </summary>
        private byte[] data;

        public CommonNavigationalBlock(byte[] data)
        {
            this.data = data;
        }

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
                if (this.data != null && this.data.Length > 0)
                {
                    tmp = this.data[0] & 0x3;
                }
                return tmp;
            }
            set
            {
                int identifier = Convert.ToInt32(this.AISMsgType) << 2;
                this.data[0] = Convert.ToByte(identifier | value);
            }
        }

        public string Source
        {
            get
            {
                // Any non-zero repeat indicator counts as repeated.
                if (this.RepeatIndicator == 0)
                    return "Non-repeated";

                return "Repeated";
            }
        }

        public int MMSI
        {
            get
            {
                // Uses the same 30-bit layout as AisReport.MMSI: data[1] to data[3] and the top 6
                // bits of data[4].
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
            set
            {
                // Keeps the low 2 bits of data[4], which hold the top of the navigation status.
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
                this.data[4] = bits5_0;
            }
        }

        public NavigationStatus NavigationStatus
        {
            get
            {
                NavigationStatus tmp = NavigationStatus.NotDefined;
                if (this.data != null && this.data.Length > 6)
                {
                    // Builds the 4-bit status from the low 2 bits of data[4] above the top 2 bits
                    // of data[5]. The cast does not check the range.
                    int maskedbits3_0 = Convert.ToInt32(this.data[4] & 0x3);
                    int bits7_4 = Convert.ToInt32(this.data[5]);
                    maskedbits3_0 = maskedbits3_0 << 2;
                    bits7_4 = bits7_4 >> 6;
                    tmp = (NavigationStatus)(maskedbits3_0 + bits7_4);
                }
                return tmp;
            }
            set
            {
                if (this.data.Length > 6)
                {
                    // Example: status 5 (binary 0101) puts 01 in the low bits of data[4] and 01 in
                    // the top bits of data[5]. The other bits of both bytes are kept.
                    int tmpInt = ((int)value) >> 2;
                    this.data[4] = (byte)((this.data[4] & 0xFC) | (tmpInt & 0x3));
                    tmpInt = ((int)value) << 6;
                    tmpInt = tmpInt & 0xC0;
                    this.data[5] = Convert.ToByte((this.data[5] & 0x3F) | tmpInt);

                }
            }        
        }

        public Double RateOfTurn
        {
            get
            {
                double tmpRet = 0;
                if (this.data.Length > 6)
                {
                    // Builds the 8-bit raw rate from the low 6 bits of data[5] and the top 2 bits
                    // of data[6]; bit 7 is the sign.
                    int bits13_8 = Convert.ToInt32(this.data[5] & 0x3F) << 2;
                    int bits7_6 = Convert.ToInt32(this.data[6]);
                    bits7_6 = bits7_6 >> 6;
                    int bits13_0 = bits13_8 + bits7_6;
                    // Raw 128 is the most negative 8-bit value, and it is returned as 0 rather
                    // than decoded.
                    if (bits13_0 == 128)
                    {
                        tmpRet = 0;
                    }
                    else
                    {
                        tmpRet = bits13_0;
                        // The rate is (raw / 4.733)^2 with the raw sign restored, and a negative
                        // raw value becomes its magnitude through 256 - raw. Example: raw 10 gives
                        // (10 / 4.733)^2 ≈ 4.46, and raw 246 gives -4.46.
                        if (bits13_0 >> 7 == 1)
                        {
                            tmpRet = (256 - tmpRet);		// two well known modes for turns
                            tmpRet = tmpRet / 4.733;
                            tmpRet = Math.Pow(tmpRet, 2) * (-1);
                        }
                        else
                        {
                            tmpRet = tmpRet / 4.733;
                            tmpRet = Math.Pow(tmpRet, 2);
                        }
                    }
                }
                return tmpRet;
            }
            set
            {
                // Inverts the getter: 4.733 × √|value|, truncated, negated for negative input,
                // then stored as the low 8 bits of its two's complement. Example: 200 gives 66,
                // written as 16 in the low 6 bits of data[5] and binary 10 at the top of data[6].
                // Reading it back yields about 194.45, so truncation loses precision. -200 stores
                // 190, which reads back as about -194.45.
                double roundedSquareRooted = Math.Sqrt(Math.Abs(value)) * 4.733;                
                int tmp12_0 = (int)roundedSquareRooted;
                if (value < 0)
                {
                    tmp12_0 = tmp12_0 * -1;
                }
                byte bits11_6 = (byte)((tmp12_0 >> 2) & 0x3F);
                byte bits5_0 = (byte)(tmp12_0 << 6);
                // The 0xC0 and 0x3F masks keep the navigation-status bits of data[5] and the speed
                // bits of data[6].
                this.data[5] = (byte)(this.data[5] & 0xC0 | bits11_6);
                this.data[6] = (byte)(this.data[6] & 0x3F | bits5_0);
            }
        }

        public double SpeedOverGround
        {
            get
            {
                double tmp = 0;
                if (this.data.Length > 8)
                {
                    // Builds the 10-bit speed in tenths from the low 6 bits of data[6] above the
                    // top nibble of data[7]. Example: raw 140 returns 14.0.
                    int maskedbits9_4 = Convert.ToInt32(this.data[6] & 0x3F) << 4;
                    int bits7_4 = Convert.ToInt32(this.data[7]);
                    bits7_4 = bits7_4 >> 4;
                    tmp = maskedbits9_4 + bits7_4;
                }
                return tmp / 10;
            }
            set
            {
                // Converts to tenths, truncated toward zero, then splits the value at bit 4.
                // Example: 14 gives 140 = 0x8C, so 8 goes into the low 6 bits of data[6] and C
                // into the top nibble of data[7]. It reads back as 14.0.
                int speedInt = (int)(value * 10);
                int bytefiller = speedInt >> 4;
                this.data[6] = (byte)((this.data[6] & 0xC0) | (bytefiller & 0x3F));
                int bits3_0 = speedInt << 4;
                this.data[7] = (byte)((this.data[7] & 0x0F) | (bits3_0 & 0xF0));

            }        
        }

        public bool IsDGPSFix
        {
            get
            {
                bool tmp = false;
                if (this.data.Length > 8)
                {
                    // Reads bit 3 of data[7]. The setter writes 1 or 0 there and keeps the other
                    // bits.
                    tmp = ((this.data[7] & 0x8) >> 3) != 0;
                }
                return tmp;
            }
            set
            {
                byte filler = Convert.ToByte(Convert.ToInt32(value) << 3);
                this.data[7] = Convert.ToByte((this.data[7] & 0xF7) | filler);

            }        
        }

        public double Longitude
        {
            get
            {
                double tmp = 0;
                if (this.data.Length > 11)
                {
                    // Builds a 28-bit value from the low 3 bits of data[7], all of data[8] to
                    // data[10] and the top bit of data[11], at shifts 25, 17, 9, 1 and 0. Sign bit
                    // 27 and the 600000 divisor work as in the other position getters.
                    int bits27_25 = Convert.ToInt32(this.data[7] & 0x7);
                    int bits24_17 = Convert.ToInt32(this.data[8]);
                    int bits16_9 = Convert.ToInt32(this.data[9]);
                    int bits8_1 = Convert.ToInt32(this.data[10]);
                    int bits0 = Convert.ToInt32(this.data[11]);
                    bits0 >>= 7;

                    int tmp27_0 = (bits27_25 << 25) + (bits24_17 = bits24_17 << 17) + (bits16_9 = bits16_9 << 9) + (bits8_1 = bits8_1 << 1) + bits0;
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
                // Scales and wraps into 28 bits as for reading. The little-endian bytes are then
                // shifted right by 1, so their lowest bit lands at the top of data[11].
                int tmpLon = (int)(value * 600000);
                if (tmpLon < 0)
                {
                    tmpLon = tmpLon + (int)(Math.Pow(2, 28));
                }
                // The low 7 bits of data[11] belong to latitude and are kept, and so are the top 5
                // bits of data[7].
                int tmp0 = Convert.ToInt32(this.data[11]) & 0x7F;

                byte[] toInsert = BitConverter.GetBytes(tmpLon);

                byte bits27_25 = (byte)(toInsert[3] >> 1);
                byte bits24_17 = (byte)((toInsert[3] << 7) | (toInsert[2] >> 1));
                byte bits16_9 = (byte)((toInsert[2] << 7) | toInsert[1] >> 1);
                byte bits8_1 = (byte)((toInsert[1] << 7) | toInsert[0] >> 1);
                byte bits0 = (byte)((toInsert[0] << 7) | tmp0);

                this.data[7] = (byte)((this.data[7] & 0xF8) | (bits27_25 & 0x7));
                this.data[8] = bits24_17;
                this.data[9] = bits16_9;
                this.data[10] = bits8_1;
                this.data[11] = bits0;

            }        
        }

        public Double Latitude
        {
            get
            {
                double latitude = 0;
                if (this.data.Length > 14)
                {
                    // Builds a 27-bit value from the low 7 bits of data[11], all of data[12] and
                    // data[13], and the top nibble of data[14].
                    int bits26_20 = Convert.ToInt32(this.data[11] & 0x7F);
                    int bits19_12 = Convert.ToInt32(this.data[12]);
                    int bits11_4 = Convert.ToInt32(this.data[13]);
                    int bits3_0 = Convert.ToInt32(this.data[14]);
                    bits3_0 >>= 4;
                    int tmp26_0 = (bits26_20 << 20) + (bits19_12 = bits19_12 << 12) + (bits11_4 = bits11_4 << 4) + bits3_0;
                    latitude = tmp26_0;
                    if (tmp26_0 >> 26 == 1)
                    {
                        latitude = latitude - (Math.Pow(2, 27));
                    }

                }
                return latitude / 600000;
            }
            set
            {
                int tmpLat = (int)(value * 600000);
                if (tmpLat < 0)
                {
                    tmpLat = tmpLat + (int)(Math.Pow(2, 27));
                }
                // Keeps the low nibble of data[14], which is the top of COG. The bytes are shifted
                // left by 4, and data[11] keeps its top bit, the last longitude bit.
                int tmp0 = Convert.ToInt32(this.data[14]) & 0xF;

                byte[] toInsert = BitConverter.GetBytes(tmpLat);

                byte bits26_19 = (byte)((toInsert[3] << 4) | toInsert[2] >> 4);
                byte bits18_11 = (byte)((toInsert[2] << 4) | toInsert[1] >> 4);
                byte bits10_3 = (byte)((toInsert[1] << 4) | toInsert[0] >> 4);
                byte bits2_0 = (byte)((toInsert[0] << 4) | tmp0);

                this.data[11] = (byte)((this.data[11] & 0x80) | (bits26_19 & 0x7F));
                this.data[12] = bits18_11;
                this.data[13] = bits10_3;
                this.data[14] = bits2_0;
            }
        }

        public Double COG
        {
            get
            {
                double tmpRet = 0;
                if (this.data.Length > 15)
                {
                    // Builds the 12-bit course in tenths of a degree from the low nibble of
                    // data[14] and all of data[15].
                    int bits11_8 = Convert.ToInt32(this.data[14] & 0xF);
                    int bits7_0 = Convert.ToInt32(this.data[15]);

                    tmpRet = (bits11_8 << 8) + bits7_0;
                }
                return tmpRet / 10;
            }
            set
            {
                // Example: 90.5 gives 905 = 0x389, so data[14] gets 3 in its low nibble and
                // data[15] gets 0x89. The high byte is ORed in unmasked, so the value must stay
                // below 4096 tenths to keep the latitude nibble intact.
                int toInsert = (int)(value * 10);

                int tmp11_8 = Convert.ToInt32(this.data[14] & 0xF0);
                byte[] bytesToInsert = BitConverter.GetBytes(toInsert);
                byte bits11_8 = (byte)(tmp11_8 | bytesToInsert[1]);
                byte bits7_0 = bytesToInsert[0];

                this.data[14] = bits11_8;
                this.data[15] = bits7_0;
            }
        }

        public int HeadingTrue
        {
            get
            {
                // 511 is the largest 9-bit value. It is returned without looking at the data while
                // the flag is set.
                if (SimulateHeadingFail)
                {
                    return 511;
                }
                int tmp = 0;
                if (this.data.Length > 17)
                {
                    // Builds the 9-bit heading from all of data[16] above the top bit of data[17].
                    int masked11_3 = Convert.ToInt32(this.data[16]);
                    int bits2_0 = Convert.ToInt32(this.data[17]);
                    bits2_0 = bits2_0 >> 7;

                    tmp = (masked11_3 << 1) + bits2_0;
                }
                return tmp;
            }
            set
            {
                // Example: 200 writes 100 to data[16] and 0 to the top bit of data[17]. The other
                // 7 bits of data[17] are kept.
                byte masked11_3 = (byte)(value >> 1);
                byte bits2_0 = (byte)(value << 7);

                this.data[16] = masked11_3;
                this.data[17] = (byte)((this.data[17] & 0x7F) | bits2_0);
            }
        }

        public int TimeStamp
        {			//^the second when the station was logged
            get
            {
                int tmp = 0;
                if (this.data.Length > 17)
                {
                    // The second is bits 6 to 1 of data[17].
                    int bits6_1 = Convert.ToInt32(this.data[17] & 0x7F) >> 1;
                    tmp = bits6_1;
                }
                return tmp;
            }
            set
            {
                // Keeps bit 7 (heading) and bit 0 (maneuver) of data[17]. The value must fit in 6
                // bits.
                byte bits6_1 = (byte)(((short)value) << 1);
                byte bits62 = (byte)(this.data[17] & 0x1);
                this.data[17] = (byte)((this.data[17] & 0x80) | bits6_1 | bits62);

            }        
        }

        public Maneuver Maneuver
        {
            get
            {
                Maneuver tmp = Maneuver.NotAvailable;
                if (this.data.Length > 18)
                {
                    // Builds the 2-bit maneuver from bit 0 of data[17] above the top bit of
                    // data[18].
                    int bits2_1 = (Convert.ToInt32(this.data[17] & 0x1) << 1);
                    int bit0 = Convert.ToInt32(this.data[18]) >> 7;
                    tmp = (Maneuver)(bits2_1 + bit0);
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
                    // Reads bit 3 of data[18].
                    tmp = ((Convert.ToInt32(this.data[18]) >> 3) & 0x1) != 0;
                }
                return tmp;
            }        
        }

        public int RadioStatus
        {
            get
            {
                int tmp = 0;
                // Uses the same 19-bit layout as in BaseStationReport: the low 3 bits of data[18],
                // then data[19] and data[20].
                if (this.data.Length >= 21)
                {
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
        /// Reads each field and writes it back, but RateOfTurn, SpeedOverGround and HeadingTrue
        /// receive fixed values (200, 14 and 200). A call therefore changes the shared bytes, and
        /// the other round trips rely on each setter inverting its getter.
        /// </summary>
        public void Test()
        { 
            AISMsgType tmp1 = this.AISMsgType;
            this.AISMsgType = tmp1;

            int tmp2 = this.RepeatIndicator;
            this.RepeatIndicator = tmp2;
            
            int tmp3 = this.MMSI;
            this.MMSI = tmp3; 
            
            NavigationStatus tmp4 = this.NavigationStatus;
            this.NavigationStatus = tmp4;

            double tmp5 = this.RateOfTurn;
            this.RateOfTurn = 200; 
            
            double tmp6 = this.SpeedOverGround;
            this.SpeedOverGround = 14;
            
            bool tmp7 = this.IsDGPSFix;
            this.IsDGPSFix = tmp7;
            
            double tmp8 = this.Longitude;
            this.Longitude = tmp8;
            
            double tmp9 = this.Latitude;
            this.Latitude = tmp9;
            
            double tmp10 = this.COG;
            this.COG = tmp10;
            
            int tmp11 = this.HeadingTrue;
            this.HeadingTrue = 200;
            
            int tmp12 = this.TimeStamp;
            this.TimeStamp = tmp12;

            Maneuver tmp13 = this.Maneuver;
            
            bool tmp14 = this.IsRAIM;
            int tmp15 = this.RadioStatus;
        }
    }
}
