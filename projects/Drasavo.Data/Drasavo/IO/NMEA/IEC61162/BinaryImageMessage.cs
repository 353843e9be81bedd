/*
 * Splits one block of image bytes into datagrams ready to send. The constructor draws a block ID
 * once from the shared counter, then loops once per fragment. The first datagram carries a
 * BinaryMessageHeader, a BinaryImageDescriptor holding the total image length, and up to
 * DataGramMaxSize data bytes; each later datagram carries a header and the next slice. All
 * fragments share the block ID and maximum sequence, and their sequence numbers run upward from 1,
 * matching how BinaryMessageBuilder reassembles them.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using System;
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.IEC61162
{
    public class BinaryImageMessage
    {
        private BinaryImageDescriptor imageDescriptor;
        private BinaryMessageHeader header;
        public int DataGramMaxSize = 1024;

        /// <summary>
        /// Static, so block IDs are shared by every instance in the process.
        /// </summary>
        static int nextBlockID = 0;
        public static uint GetNextBlockID()
        {
            // Seeded on first use from Random.Next(1, Int32.MaxValue / 2), whose upper bound is
            // exclusive, and incremented before returning, so the first ID is seed + 1. At
            // Int32.MaxValue the counter drops to 0 and the increment makes it 1, so the result is
            // never 0 and no reseed happens after that.
            if (nextBlockID == 0)
            {
                nextBlockID = new Random().Next(1, Int32.MaxValue / 2);
            }
            else if (nextBlockID == Int32.MaxValue)
            {
                nextBlockID = 0;
            }

            nextBlockID++;

            return Convert.ToUInt32(nextBlockID);
        }
        /// <summary>
        /// This is to build UdP messages to be sent
        /// </summary>
        public BinaryImageMessage(HeaderToken token, MessageType msgType)
        {
        }

        /// <summary>
        /// Given a block of Image Data, respective fragments are created
        /// </summary>
        /// <param name="data">Image Transfer Block of data</param>
        /// <param name="dataType">Datatype, XML/JPEG etc</param>
        /// <param name="ackDestPort">Acknowledgement Destination port;
        /// default = "60026" for Receiver.
        /// To receive Acknowledgement at senders end you can provide 60025 port here
        /// </param>
        /// <param name="statusMessage">Status Message, "" is default</param>
        public BinaryImageMessage(byte[] data, HeaderToken token, string dataType, ushort ackDestPort = 60026, string statusMessage = "", string srcID = "XXXXXX", string destId = "XXXXXX", int dataGramMaxSize = 1024)
        {
            // Set before the null check; with null data the constructor returns and DataGrams
            // stays null.
            this.DataGramMaxSize = dataGramMaxSize;

            if (data == null)
            {
                return;
            }

            DataGrams = new List<DataGram>();
            RetransmitCounter = 0;

            // One more than the number of full slices: 2500 bytes at 1024 gives 3 fragments of
            // 1024, 1024 and 452 bytes. An exact multiple such as 2048 also gives 3, and the last
            // fragment then carries a header only. Empty data gives 1 fragment holding just the
            // header and the descriptor.
            uint maxSequence = (uint)((data.Length / DataGramMaxSize) + 1);
            uint sequenceID = 1;

            int index = 0;
            int length;
            uint blockID = 0;

            for (int count = 1; count <= maxSequence; count++)
            {
                try
                {
                    int arrayIndex = 0;
                    if (count == 1)
                    {
                        // The descriptor does not count against DataGramMaxSize, so the first
                        // datagram can hold header + descriptor + a full slice.
                        if (((data.Length - index) > DataGramMaxSize))
                        {
                            length = DataGramMaxSize;
                        }
                        else
                        {
                            length = (data.Length - index);
                        }
                        header = new BinaryMessageHeader(token, srcID, destId, BinaryMessageHeader.Version);
                        header.Type = 1;
                        // The ID is drawn only here and is reused by every later fragment of this
                        // block.
                        header.BlockID = blockID = GetNextBlockID();
                        header.MaxSequence = maxSequence;
                        header.SequenceNumber = sequenceID;

                        imageDescriptor = new BinaryImageDescriptor(dataType, statusMessage, ackDestPort);
                        // The receiver compares the reassembled byte count against this total.
                        imageDescriptor.ImageLength = (uint)data.Length;
                        StatusMessage = statusMessage;

                        byte[] dataBuffer = new byte[header.Length + imageDescriptor.Length + length];

                        Buffer.BlockCopy(header.DataGram, 0, dataBuffer, arrayIndex, (int)header.Length);
                        arrayIndex += (int)header.Length;

                        Buffer.BlockCopy(imageDescriptor.DataGram, 0, dataBuffer, arrayIndex, (int)imageDescriptor.Length);
                        arrayIndex += (int)imageDescriptor.Length;

                        Buffer.BlockCopy(data, index, dataBuffer, arrayIndex, length);
                        index += length;

                        DataGrams.Add(new DataGram(dataBuffer, (int)sequenceID));

                    }
                    else
                    {
                        if ((data.Length - index) >= DataGramMaxSize)
                        {
                            length = DataGramMaxSize;
                        }
                        else
                        {
                            length = (data.Length - index);
                        }
                        // Incremented before the header is built, so the second fragment is
                        // numbered 2.
                        sequenceID++;
                        header = new BinaryMessageHeader(token, srcID, destId, BinaryMessageHeader.Version);
                        header.Type = 1;
                        header.BlockID = blockID;
                        header.MaxSequence = maxSequence;
                        header.SequenceNumber = sequenceID;

                        byte[] dataBuffer = new byte[(header.Length) + length];

                        Buffer.BlockCopy(header.DataGram, 0, dataBuffer, arrayIndex, (int)header.Length);
                        arrayIndex += (int)header.Length;

                        Buffer.BlockCopy(data, index, dataBuffer, arrayIndex, length);
                        index += length;

                        DataGrams.Add(new DataGram(dataBuffer, (int)sequenceID));
                    }

                }
                catch (Exception ex)
                {
                    // A failing fragment goes to ExceptionHandler and the loop carries on, so that
                    // fragment is absent from DataGrams.
                    new ExceptionHandler(ex);
                }
            }
        }

        internal class BinaryImageDataFragment
        {
            public byte[] DataBlock
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Status Information
        /// </summary>
        public string StatusMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the header built last, which is the final fragment's header.
        /// </summary>
        public BinaryMessageHeader MessageHeader
        {
            get
            {
                return header;
            }
        }

        public List<DataGram> DataGrams
        {
            get;
            private set;
        }
        public uint MaxSequenceNumber
        {
            get
            {
                return header.MaxSequence;
            }
        }

        public int RetransmitCounter
        {
            get;
            set;
        }
    }
}
