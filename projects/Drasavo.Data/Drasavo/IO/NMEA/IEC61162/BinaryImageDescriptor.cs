/*
 * Builds the image descriptor that follows the header in the first datagram of a binary image
 * transfer. The constructor fixes the data type and status text. Length computes the packed size
 * from the process-wide BinaryMessageHeader.Version, and DataGram packs the fields in that same
 * version's layout, so Length and the packed bytes agree for a given Version. BinaryImageMessage
 * sends the descriptor and BinaryMessageBuilder parses the same layout back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Drasavo.Data;
using Drasavo.Data.General;


namespace Drasavo.IO.NMEA.IEC61162
{
    public class BinaryImageDescriptor
    {
        public BinaryImageDescriptor(string dataType, string statusInformation, UInt16 ackDestPort)
        {
            Status = 0;
            Channel = 1;
            Device = 1;
            // A NUL terminator is appended, so TypeLength and Length both count it: "JPEG" becomes
            // 5 characters.
            DataType = dataType + "\0";
            AckDestPort = ackDestPort;
            StatusInformation = statusInformation;
        }


        public uint Length
        {
            get
            {
                // Version 1 packs 4+4+2+1+1+1 = 13 fixed bytes: length, image length, status,
                // channel, device and type length. Later versions replace channel and device with
                // the 2-byte ack port and add a 2-byte status length, giving 15. Example: type
                // "JPEG" with empty status gives 5+0+13 = 18, or 20 in later versions.
                return BinaryMessageHeader.Version == 1 ? Convert.ToUInt32(DataType.Length + StatusInfomrationLength + 13) : Convert.ToUInt32(DataType.Length + StatusInfomrationLength + 15);

            }
        }

        public uint ImageLength { get; set; }
        public ushort Status { get; set; }
        public byte Channel { get; set; }
        public byte Device { get; set; }

        /// <summary>
        /// Cast to byte, so the type string, terminator included, must stay within 255 characters.
        /// </summary>
        public byte TypeLength
        {
            get
            {
                return (byte)DataType.Length;
            }
        }
        public string DataType
        {
            get;
            private set;
        }
        public ushort StatusInfomrationLength
        {
            get
            {
                // Null and empty status both count as zero length.
                if (!string.IsNullOrEmpty(StatusInformation))
                    return (ushort)StatusInformation.Length;
                return 0;
            }
        }

        public string StatusInformation { get; set; }

        public ushort AckDestPort
        {
            get;
            private set;
        }

        public byte[] DataGram
        {
            get
            {

                byte[] data = new byte[Length];

                try
                {
                    int index = 0;

                    byte[] d = ByteUtilities.UInt32ToByte(Length);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt32ToByte(ImageLength);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    d = ByteUtilities.UInt16ToByte(Status);
                    d.CopyTo(data, index);
                    index = index + d.Length;


                    if (BinaryMessageHeader.Version == 1)
                    {
                        data[index] = Channel;
                        index = index + 1;

                        data[index] = Device;
                        index = index + 1;
                    }
                    else
                    {
                        d = ByteUtilities.UInt16ToByte(AckDestPort);
                        d.CopyTo(data, index);
                        index = index + d.Length;
                    }

                    data[index] = TypeLength;
                    index = index + 1;

                    // ASCII gives one byte per character, so the bytes written match the character
                    // counts that Length adds up.
                    d = Encoding.ASCII.GetBytes(DataType);
                    d.CopyTo(data, index);
                    index = index + d.Length;

                    if (BinaryMessageHeader.Version > 1)
                    {
                        d = ByteUtilities.UInt16ToByte(StatusInfomrationLength);
                        d.CopyTo(data, index);
                        index = index + d.Length;
                    }


                    d = Encoding.ASCII.GetBytes(StatusInformation);
                    d.CopyTo(data, index);
                }
                catch (Exception ex)
                {
                    // Any exception during packing goes to ExceptionHandler and the array is still
                    // returned, with unwritten bytes left zero.
                    new ExceptionHandler(ex);
                }

                return data;



            }
        }
    }
}
