/*
 * Holds and packs the fixed header that starts every binary datagram. The constructor stores a
 * 6-byte token, the two IDs and the header's own version. DataGram packs the fields in that
 * version's layout, at the size Length reports. BinaryImageMessage puts this header in front of
 * each fragment, and BinaryMessageBuilder reads the same layout back.
 */
using System;
using System.Text;
using Drasavo.Data;
using Drasavo.Data.General;

namespace Drasavo.IO.NMEA.IEC61162
{
    public class BinaryMessageHeader
    {
        public int RetransmitCounter;

        public BinaryMessageHeader(HeaderToken token, string srcID, string destID, UInt16 version)
        {
            HeaderToken = token;

            // The token field is 6 bytes: the 5-character token is copied in and the last byte
            // stays 0.
            byte[] tokenBytes = new byte[6] { 0, 0, 0, 0, 0, 0 };

            // Any token other than RaUdP is written as RrUdP.
            if (token == HeaderToken.RaUdP)
                Encoding.ASCII.GetBytes("RaUdP").CopyTo(tokenBytes, 0);
            else
                Encoding.ASCII.GetBytes("RrUdP").CopyTo(tokenBytes, 0);

            Token = Encoding.ASCII.GetString(tokenBytes);
            SrcID = srcID;
            DestID = destID;
            Channel = 1;
            Device = 1;
            HeaderVersion = version;
        }

        /// <summary>
        /// Process-wide version used when writing descriptors; HeaderVersion sets the header's
        /// version field, layout and Length.
        /// </summary>
        public static UInt16 Version = 1;
        public HeaderToken HeaderToken
        {
            get;
            private set;
        }

        public string Token
        {
            get;
            private set;
        }

        public UInt16 HeaderVersion
        {
            get;
            private set;
        }


        public string SrcID { get; set; }
        public string DestID { get; set; }
        public UInt16 Type { get; set; }

        public uint BlockID { get; set; }
        public uint SequenceNumber { get; set; }
        public uint MaxSequence { get; set; }

        public UInt16 Length
        {
            get
            {
                // Version 1 is 6 token + 2 version + 6 source + 6 destination + 2 type + 4 block +
                // 4 sequence + 4 maximum = 34 bytes. Later versions add a 2-byte length field plus
                // the channel and device bytes, giving 38.
                return HeaderVersion == 1 ? Convert.ToUInt16(34) : Convert.ToUInt16(38);



            }
        }
        public byte Channel { get; set; }
        public byte Device { get; set; }

        public byte[] DataGram
        {
            get
            {
                // Sized and filled by HeaderVersion so the layout always matches Length.
                byte[] data = new byte[Length];
                try
                {
                    int index = 0;

                    byte[] d = Encoding.ASCII.GetBytes(Token);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt16ToByte(HeaderVersion);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    // Only later versions carry the length field, written just after the version.
                    if (HeaderVersion > 1)
                    {
                        d = ByteUtilities.UInt16ToByte(Length);
                        d.CopyTo(data, index);
                        index = index + d.Length;
                    }

                    // The index moves a fixed 6 bytes, so each ID occupies a 6-byte field and a
                    // shorter ID leaves the rest zero.
                    d = Encoding.ASCII.GetBytes(SrcID);
                    d.CopyTo(data, index);
                    index = index + 6;

                    d = Encoding.ASCII.GetBytes(DestID);
                    d.CopyTo(data, index);
                    index = index + 6;

                    d = ByteUtilities.UInt16ToByte(Type);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt32ToByte(BlockID);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt32ToByte(SequenceNumber);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt32ToByte(MaxSequence);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    // Channel and device are packed only for later versions; the 34 bytes of
                    // version 1 leave no room for them.
                    if (HeaderVersion > 1)
                    {
                        data[index] = Channel;
                        index = index + 1;

                        data[index] = Device;
                        index = index + 1;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception goes to ExceptionHandler and the partly filled array is still
                    // returned.
                    new ExceptionHandler(ex);
                }

                return data;
            }
        }
    }
}
