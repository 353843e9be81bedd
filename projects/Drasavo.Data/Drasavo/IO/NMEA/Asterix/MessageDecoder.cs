/*
 * Decodes ASTERIX datagrams, handling only category 240 radar video, and batches them for the
 * image encoder. Receivers push raw datagrams onto DataInStack. ProcessDataInStack pops a fixed
 * batch, runs each through Decode and queues the results on MessageQueue. Decode reads the
 * category, length and FSPEC, then DecodeCat240 walks the FSPEC bits and reads each present data
 * item in order from the same reader. Each decoded message also raises the running maxima
 * RadialCount, Cat240SampleCount and Cat240Range; Cat240SampleCount is what the encoder uses to
 * scale its image.
 */
using Drasavo.Data.General;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Drasavo.IO.NMEA.Asterix
{
    public class MessageDecoder
    {
        public ConcurrentStack<Byte[]> DataInStack { get; private set; } = new ConcurrentStack<byte[]>();
        public ConcurrentQueue<AsterixMessage> MessageQueue { get; private set; } = new ConcurrentQueue<AsterixMessage>();

        /// <summary>
        /// Raw azimuth counts are divided by this and multiplied by 360, so with 65536 a raw value
        /// of 16384 gives 90 degrees.
        /// </summary>
        public double AzimuthScale { get; set; } = 65536;


        public MessageDecoder()
        {
        }

        /// <summary>
        /// Returns null for categories other than 240, and also when decoding fails before a
        /// message is built. Exceptions go to ExceptionHandler and are not rethrown. The length
        /// field is stored but does not limit how much is read.
        /// </summary>
        public AsterixMessage Decode(byte[] data)
        {
            int repeatIndex = 0;
            AsterixMessage emessage = null;
            List<byte[]> fspecList = new List<byte[]>();
       

            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {

                    try
                    {
                        int category = reader.ReadByte();
                        int length = ByteUtilities.ByteToInt16(reader.ReadBytes(2));

                        byte[] fspecByte = new byte[] { reader.ReadByte() };
                        fspecList.Add(fspecByte);
                        BitArray fspecb = new BitArray(fspecByte);

                        // BitArray index 0 is the least significant bit of the byte, which is the
                        // FSPEC extension bit; while it is set another FSPEC byte follows.
                        // repeatIndex stays 0 here.
                        bool extend = fspecb[repeatIndex];

                        while (extend == true)
                        {
                            fspecByte = new byte[] { reader.ReadByte() };
                            fspecList.Add(fspecByte);
                            BitArray fspecex = new BitArray(fspecByte);
                            extend = fspecex[repeatIndex];

                        }

                        switch (category)
                        {
                            case 240:
                                {
                                   
                                    emessage = DecodeCat240(reader, fspecList);
                                    emessage.Cat = category;
                                    emessage.Len = length;

                                    Cat240Message cat240Message = (Cat240Message)emessage;

                                    if (cat240Message.Distance > Cat240Range)
                                    {
                                        Cat240Range = cat240Message.Distance;
                                    }
                                    // Cat240SampleCount keeps the largest start range plus cell
                                    // count seen, ignoring values of 4096 or more.
                                    long count = cat240Message.Start_Rg + cat240Message.NB_Cells;
                                    if (count > Cat240SampleCount && count<4096)
                                    {
                                        Cat240SampleCount = count;
                                    }

                                    // RadialCount keeps the largest number of FSPEC bytes seen in
                                    // one message.
                                    if (fspecList.Count() > RadialCount)
                                    {
                                        RadialCount = fspecList.Count();
                                    }


                                } break;

                            default:
                                {

                                } break;


                        }
                    }
                    catch (Exception e)
                    {

                        new ExceptionHandler(e);
                    }
                }


            }
                return emessage;
        }
        /// <summary>
        /// popCount is a field, but it is reset to 0 after each completed batch.
        /// </summary>
        int popCount = 0;
        /// <summary>
        /// Returns false and does nothing until more than 8195 datagrams are waiting. It then pops
        /// 8195, newest first because the stack is last-in first-out, and queues each decoded
        /// result, including null for data that is not category 240 or fails to decode. Next it
        /// discards the rest, counted at that moment, and returns true to signal a batch on
        /// MessageQueue. Datagrams pushed during the clearing survive to the next batch.
        /// </summary>
        public Boolean ProcessDataInStack()
        {
            Boolean result = false;

            byte[] data;

            int stackSize = 8195;
            if (DataInStack.Count > stackSize)
            {
                while (popCount<stackSize)
                {
                    if (DataInStack.TryPop(out data))
                    {
                        Cat240Message emessage = (Cat240Message)this.Decode(data);
                        MessageQueue.Enqueue(emessage);
                        popCount++;
                    }

                }

                if (popCount >= stackSize)
                {
                    int stackCount = DataInStack.Count;
                    System.Console.WriteLine(string.Format("Clearing {0}", stackCount));
                    for (int index = 0; index < stackCount; index++)
                    {
                        DataInStack.TryPop(out data);
                    }

                    result = true;
                    popCount = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads data items in FSPEC order from a reader positioned just after the FSPEC. Each case
        /// must consume exactly its item's bytes, or every later item is misread.
        /// </summary>
        private Cat240Message DecodeCat240(BinaryReader reader, List<byte[]> fspecList)
        {

            Cat240Message message = new Cat240Message();

            int fspecIndex = 0;
            int fspecLoop = 7;
            int fspecBits = 8;
            int bitValueIndex = 0;
            int repeat = 0;
            UInt16 startAzi;
            byte[] data;

            foreach (byte[] fspecByte in fspecList)
            {
                BitArray bitArray = new BitArray(fspecByte);
                // Each FSPEC byte flags seven items, from its most significant bit down to bit 1.
                // dataItem numbers them across bytes, so the first bit of the second FSPEC byte is
                // item 8 (1 × 7 + 1).
                for (int index = 1; index <= fspecLoop; index++)
                {
                    bitValueIndex = fspecBits - index;
                    int dataItem = (fspecIndex * fspecLoop) + index;


                    if (bitArray[bitValueIndex])
                    {

                        switch (dataItem)
                        {

                            case 1:
                                {
                                    message.SystemAreaCode = (int)reader.ReadByte();
                                    message.SystemIdentificationCode = (int)reader.ReadByte();
                                }
                                break;
                            case 2:// "000 : Report Type"
                                {
                                    message.MessageType = (int)reader.ReadByte();
                                }
                                break;

                            case 3: // 4 bytes
                                {
                                    message.MsgIndex = ByteUtilities.ByteToInt32(reader.ReadBytes(4));
                                }
                                break;

                            case 4:
                                {
                                    repeat = (int)reader.ReadByte();
                                    data = reader.ReadBytes(repeat);
                                    message.Summary = Encoding.ASCII.GetString(data);
                                }
                                break;

                            // Both azimuths are 2-byte raw counts scaled by AzimuthScale. Cell_Du
                            // is a 4-byte count in units of 1e-9 seconds.
                            case 5://,"010 : Video Header Periodic" - complete section
                                {
                                    //start of collection - 12 bytes
                                    data = reader.ReadBytes(12);
                                    startAzi = ByteUtilities.ByteToUInt16(data.Take(2).ToArray());
                                    message.Start_Az = ((double)startAzi / AzimuthScale) * 360;
                                    startAzi = ByteUtilities.ByteToUInt16(data.Skip(2).Take(2).ToArray());
                                    message.End_Az = ((double)startAzi / AzimuthScale) * 360;

                                    message.Start_Rg = ByteUtilities.ByteToInt32(data.Skip(4).Take(4).ToArray());
                                    message.Cell_Du = ByteUtilities.ByteToInt32(data.Skip(8).Take(4).ToArray()) * Math.Pow(10, -9);

                                }
                                break;
                            case 6://,"011 : Video Header Nano" - complete section
                                {
                                    startAzi = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));
                                    message.Start_Az = ((double)startAzi / AzimuthScale) * 360;
                                    startAzi = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));
                                    message.End_Az = ((double)startAzi / AzimuthScale) * 360;

                                    message.Start_Rg = ByteUtilities.ByteToInt32(reader.ReadBytes(4));
                                    // Same layout as item 5, but the cell duration is in units of
                                    // 1e-15 seconds.
                                    message.Cell_Du = ByteUtilities.ByteToInt32(reader.ReadBytes(4)) * Math.Pow(10, -15);

                                }
                                break;

                            case 7://"020 : Video Header Format" - complete section - 2 bytes
                                {
                                    int comp = (int)reader.ReadByte();
                                    message.CompressionApplied = (comp == 0) ? false : true;
                                    // Resolution selects the sample width later used by
                                    // ReadSampleAmplitude, so this item must be read before the
                                    // video blocks, as FSPEC order ensures.
                                    message.Resolution = (int)reader.ReadByte();
                                }
                                break;
                            case 8://"030 : Video Cell Counts" - complete section - 5 bytes
                                {
                                    data = reader.ReadBytes(2);
                                    message.NB_ValidBlocks = ByteUtilities.ByteToInt16(data);
                                    data = reader.ReadBytes(3);
                                    byte[] data4 = new byte[4];
                                    // The 3-byte cell count goes into the last three bytes of a
                                    // zeroed 4-byte array before conversion.
                                    data.CopyTo(data4, 1);

                                    message.NB_Cells = ByteUtilities.ByteToInt32(data4);
                                }
                                break;

                            case 9://,"040 : Video Block Low Data - complete section

                                // Video block items start with a repeat count byte. Each block is
                                // 4, 64 or 256 bytes and is passed with its loop index so that
                                // cell numbers continue across blocks.
                                repeat = (int)reader.ReadByte();
                                for (int loop = 0; loop < repeat; loop++)
                                {
                                    data = reader.ReadBytes(4);
                                    message.ReadSampleAmplitude(loop, data);
                                }
                                break;

                            case 10://050 : Video Block Medium Data  
                                repeat = (int)reader.ReadByte();
                                for (int loop = 0; loop < repeat; loop++)
                                {
                                    data = reader.ReadBytes(64);
                                    message.ReadSampleAmplitude(loop, data);
                                }
                                break;

                            case 11://060 : Video Block High Data
                                repeat = (int)reader.ReadByte();
                                for (int loop = 0; loop < repeat; loop++)
                                {
                                    data = reader.ReadBytes(256);
                                    message.ReadSampleAmplitude(loop, data);
                                }
                                break;

                            case 12://080 : Video Block Service(Compound)
                                // These 3 bytes are read only to keep the reader aligned; their
                                // contents are not used.
                                data = reader.ReadBytes(3);
                                break;

                        }

                    }


                }
                fspecIndex = fspecIndex + 1;
            }

            return message;
        }

        /// <summary>
        /// Running maximum over all decoded messages; it is never reduced.
        /// </summary>
        public long RadialCount { get; private set; }

        public long Cat240SampleCount { get; private set; }

        public double Cat240Range { get; private set; }


    }

    /// <summary>
    /// Base type for decoded messages, carrying the category and the length field from the datagram
    /// header.
    /// </summary>
    public class AsterixMessage
    {
        public int Cat { get; set; }
        public int Len { get; set; }
    }



}
