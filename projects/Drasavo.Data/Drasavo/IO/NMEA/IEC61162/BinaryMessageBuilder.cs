/*
 * Reassembles binary image transfers from received datagrams and answers them with acknowledgement
 * datagrams. ProcessMessage parses the header and drops datagrams from this unit's own source ID
 * unless loopback testing is on. For data datagrams it reads the descriptor from sequence 1,
 * stores each fragment under its block ID, and tracks the next expected sequence to decide when to
 * send an ack. Per-block state stays in the keyed dictionaries until the block completes, fails
 * its length check or the cache limit is passed, and then CleanUpMemory removes it. A completed
 * block goes to OnProcessCompleteMessage as one buffer in sequence order.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;

namespace Drasavo.IO.NMEA.IEC61162
{
    public class BinaryMessageBuilder
    {
        /// <summary>
        /// Rawdata fragment cachehandler
        /// </summary>
        public int cacheSize = 1024;
        /// <summary>
        /// Lontains header information
        /// </summary>
        public BinaryMessageHeader Header
        {
            get;
            private set;
        }
        /// <summary>
        /// Contains Image Descriptor
        /// </summary>
        public BinaryImageDescriptor Descriptor
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, datagrams carrying this unit's own source ID are processed too; the field is
        /// static, so it applies to every builder.
        /// </summary>
        public static bool LoopBackTesting;
        /// <summary>
        /// Event publications to show status text;
        /// </summary>
        public OnShowText OnShowStatusInfo
        {
            get;
            set;
        }

        public OnShowText OnShowSourceInfo
        {
            get;
            set;
        }
        /// <summary>
        /// Event publications to tell the data;
        /// </summary>
        public OnProcessCompleteMessage OnProcessCompleteMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Receives each ack datagram to send; with no handler set, acks are built but never sent.
        /// </summary>
        public OnSendACKMessage OnSendACKMessage
        {
            get;
            set;
        }
        /// <summary>
        /// Message fragment dictionary;
        /// </summary>
        public ConcurrentDictionary<long, ConcurrentDictionary<long, MessageFragment>> MessageDictionary = new ConcurrentDictionary<long, ConcurrentDictionary<long, MessageFragment>>();
        /// <summary>
        /// Dictionary to hold maximum number of fragments;
        /// </summary>
        public ConcurrentDictionary<long, int> MaxSequenceID = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// Dictionary to hold datatype;
        /// </summary>
        public ConcurrentDictionary<long, string> DataType = new ConcurrentDictionary<long, string>();
        /// <summary>
        /// Dictionary to hold datalength;
        /// </summary>
        public ConcurrentDictionary<long, int> DataLength = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// Dictionary to hold respective status messages
        /// </summary>
        public ConcurrentDictionary<long, string> StatusInfo = new ConcurrentDictionary<long, string>();
        /// <summary>
        /// Set to the ID of the most recently completed block, just before OnProcessCompleteMessage
        /// runs.
        /// </summary>
        public int PreviousBlockID { get; private set; }

        public int MsgCout { get; set; }
        /// <summary>
        /// UdP message processor
        /// </summary>
        /// <param name="data">Received Byte Data</param>
        public void ProcessMessage(byte[] data, bool isRetransmitable = true)
        {
            // The datagram is read front to back. Any exception inside is counted by
            // IEC450Counters and the rest of the datagram is skipped.
            using (MemoryStream stream = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                try
                {
                    // The 6-byte token field keeps its NUL padding; it is trimmed only for the
                    // comparison below and is echoed unchanged in acks.
                    string header = Encoding.ASCII.GetString(reader.ReadBytes(6));
                    ushort version = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));
                    int msgLength;

                    // Version 1 headers have no length field, so their fixed 34 bytes are used;
                    // later versions read the header length from the wire. msgLength is subtracted
                    // later to find the data size.
                    if (version == 1)
                        msgLength = 34;
                    else
                        msgLength = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));

                    string sourceID = Encoding.ASCII.GetString(reader.ReadBytes(6));
                    string destID = Encoding.ASCII.GetString(reader.ReadBytes(6));
                    ushort type = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));
                    int blockID = (int)ByteUtilities.ByteToUInt32(reader.ReadBytes(4));
                    int seqNum = (int)ByteUtilities.ByteToUInt32(reader.ReadBytes(4));
                    int maxSeq = (int)ByteUtilities.ByteToUInt32(reader.ReadBytes(4));
                    ushort ackportNum = 0;

                    //UDP Header Version 2  message contains 38 bytes 
                    //      Common fields of Header = 34 bytes i.e, RaUdP to maxseq (34 bytes)
                    //      Extra fields of Header  = 4 bytes, length    - ushort, 2 bytes
                    //                                   channel   - byte  , and 1 byte
                    //                                   device    - byte  , and 1 byte
                    //                              = 2 + 1 + 1 byes

                    if (version > 1)
                    {
                        reader.ReadByte();
                        reader.ReadByte();
                    }

                    // Recorded for every datagram type, before the source check. Acks built here
                    // carry a maximum of 0, so they never overwrite the stored value.
                    if (maxSeq != 0)
                        MaxSequenceID[blockID] = maxSeq;

                    // A token matching neither string is treated as RaUdP.
                    HeaderToken headerToken = HeaderToken.RaUdP;

                    if (header.TrimEnd('\0') == "RaUdP")
                        headerToken = HeaderToken.RaUdP;
                    else
                        if (header.TrimEnd('\0') == "RrUdP")
                        headerToken = HeaderToken.RrUdP;

                    // Header always reflects the last datagram parsed, whatever its type or
                    // source.
                    Header = new BinaryMessageHeader(headerToken, sourceID, destID, version);
                    Header.BlockID = (uint)blockID;
                    Header.SequenceNumber = (uint)seqNum;
                    Header.MaxSequence = (uint)maxSeq;

                    // The source ID is compared with Constants.SrcID without regard to case, so
                    // this unit's own transmissions are skipped unless LoopBackTesting is set.
                    if (!string.Equals(Constants.SrcID, sourceID, StringComparison.OrdinalIgnoreCase) || LoopBackTesting)
                    {
                        // A block's fragment table is created on its first datagram of any type.
                        if (!MessageDictionary.ContainsKey(blockID))
                            MessageDictionary[blockID] = new ConcurrentDictionary<long, MessageFragment>();

                        // Type 1 is a data fragment, as BinaryImageMessage writes it.
                        if (type == 1)
                        {
                            string.Format("Consume Block = {0} Sequence = {1} of {2}", blockID, seqNum, maxSeq);

                            int descriptorLength = 0;
                            string statusMessage;

                            // Only sequence 1 carries the descriptor; for the others
                            // descriptorLength stays 0 and the data starts right after the header.
                            if (seqNum == 1)
                            {
                                MsgCout = 0;
                                // Marks sequence 1 as the next expected fragment, so the in-order
                                // check below accepts it.
                                nextExpectedByBlock[blockID] = seqNum;
                                // The descriptor's first field is its own total length, as
                                // BinaryImageDescriptor.Length packs it.
                                descriptorLength = (int)ByteUtilities.ByteToUInt32(reader.ReadBytes(4));
                                DataLength[blockID] = (int)ByteUtilities.ByteToUInt32(reader.ReadBytes(4));
                                ByteUtilities.ByteToUInt16(reader.ReadBytes(2));

                                // In version 1 these bytes are channel and device, which are
                                // skipped; later versions hold the ack destination port here.
                                if (version == 1)
                                {
                                    reader.ReadByte();
                                    reader.ReadByte();
                                }
                                else
                                {
                                    ackportNum = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));
                                }

                                int typeLength = reader.ReadByte();
                                // The type string is read with its NUL terminator, because the
                                // sender counts the terminator in the type length.
                                DataType[blockID] = Encoding.ASCII.GetString(reader.ReadBytes(typeLength));

                                // Version 1 has no status-length field, so the status length is
                                // derived from descriptorLength; later versions read it from a
                                // 2-byte field.
                                if (version == 1)
                                {
                                    reader.ReadByte();
                                    int statusLength = descriptorLength - (14 + typeLength);
                                    statusMessage = Encoding.ASCII.GetString(reader.ReadBytes(statusLength));

                                    Descriptor = new BinaryImageDescriptor(DataType[blockID], statusMessage, ackportNum);
                                }
                                else
                                {
                                    int statusLength = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));

                                    statusMessage = Encoding.ASCII.GetString(reader.ReadBytes(statusLength));
                                    Descriptor = new BinaryImageDescriptor(DataType[blockID], statusMessage, ackportNum);
                                }

                                StatusInfo[blockID] = statusMessage;

                                // Raised with the block's status text each time a sequence-1
                                // fragment arrives.
                                this.OnShowStatusInfo?.Invoke(statusMessage);
                            }

                            if (MessageDictionary.ContainsKey(blockID))

                            {
                                // Datagram size minus header and descriptor. Example: a version 1
                                // first datagram of 34 + 18 + 1024 = 1076 bytes gives 1076 - 18 -
                                // 34 = 1024 data bytes.
                                int dataBytesLength = data.Length - descriptorLength - msgLength;
                                byte[] blockImage = reader.ReadBytes(dataBytesLength);

                                MessageFragment fragment = new MessageFragment
                                {
                                    BlockID = blockID,
                                    SequenceID = seqNum,
                                    Data = blockImage
                                };

                                // Keyed by sequence number, so a repeated fragment keeps the first
                                // copy and does not raise the count.
                                MessageDictionary[blockID].TryAdd(fragment.SequenceID, fragment);

                                // The block's next expected sequence and last ack are loaded into
                                // shared fields here and stored back afterwards; a missing entry
                                // yields 0 and null. Example, in a 5-fragment block: fragments 1
                                // and 2 arrive in order, building acks for 1 and then 2 and
                                // leaving 3 expected. If 4 arrives next, the stored ack for 2 is
                                // sent; if 2 arrives again, nothing happens.
                                if (isRetransmitable)
                                {
                                    nextExpectedByBlock.TryGetValue(blockID, out nextExpectedSequencID);
                                    ackByBlock.TryGetValue(blockID, out ackDataGram);
                                    if (seqNum == nextExpectedSequencID)
                                    {

                                        UInt16 ackType = 3;

                                        string format = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", header, version, destID, sourceID, ackType, blockID, seqNum, 0);

                                        // Sized to match BinaryMessageHeader.Length for the
                                        // version: 34 or 38 bytes.
                                        if (version == 1)
                                            ackDataGram = new byte[34];
                                        else
                                            ackDataGram = new byte[38];


                                        byte[] b;
                                        int index = 0;

                                        // The ack echoes the received token, padding included, and
                                        // the received version.
                                        b = Encoding.ASCII.GetBytes(header);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        b = ByteUtilities.UInt16ToByte(version);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        if (version > 1)
                                        {
                                            b = ByteUtilities.UInt16ToByte((ushort)ackDataGram.Length);
                                            b.CopyTo(ackDataGram, index);
                                            index = index + b.Length;
                                        }

                                        // Source is this unit and destination is the sender. The
                                        // index advances by the string's byte count, so the layout
                                        // lines up with the 6-byte ID fields only when
                                        // Constants.SrcID is 6 ASCII characters.
                                        b = Encoding.ASCII.GetBytes(Constants.SrcID);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        b = Encoding.ASCII.GetBytes(sourceID);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        // Type 3 marks an acknowledgement. The block and sequence
                                        // of the fragment being acknowledged follow, then a
                                        // maximum of 0.
                                        b = ByteUtilities.UInt16ToByte(ackType);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        b = ByteUtilities.UInt32ToByte((uint)blockID);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        b = ByteUtilities.UInt32ToByte((uint)seqNum);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        b = ByteUtilities.UInt32ToByte(0);
                                        b.CopyTo(ackDataGram, index);
                                        index = index + b.Length;

                                        if (version > 1)
                                        {
                                            // In later versions, channel and device are written as
                                            // zero bytes.
                                            b = new byte[1];
                                            b.CopyTo(ackDataGram, index);
                                            index = index + b.Length;

                                            b = new byte[1];
                                            b.CopyTo(ackDataGram, index);
                                            index = index + b.Length;
                                        }

                                        nextExpectedSequencID++;


                                        // In-order fragments only update the stored ack. It is
                                        // sent when the last sequence arrives in order, when a gap
                                        // appears, or when a type 2 request asks for it.
                                        if (seqNum == maxSeq)
                                            SendAck();
                                    }
                                    else
                                    {
                                        // A sequence beyond the expected one means a gap, so the
                                        // ack for the last in-order fragment is resent. Before
                                        // sequence 1 has been taken no ack exists, and SendAck
                                        // does nothing.
                                        if (seqNum > nextExpectedSequencID)
                                        {
                                            SendAck();

                                        }
                                    }
                                    nextExpectedByBlock[blockID] = nextExpectedSequencID;
                                    ackByBlock[blockID] = ackDataGram;
                                }
                                // The block is complete when the number of distinct sequence
                                // numbers stored equals its maximum sequence.
                                if (MaxSequenceID.ContainsKey(blockID))
                                {

                                    if (MessageDictionary[blockID].Count() == MaxSequenceID[blockID])
                                    {
                                        long receivedLength = MessageDictionary[blockID].Values.Sum(f => (long)f.Data.Length);
                                        // On a mismatch the block's state is removed and the
                                        // exception reaches the outer catch, which counts it; the
                                        // callback is not raised.
                                        if (receivedLength != DataLength[blockID])
                                        {
                                            CleanUpMemory(blockID);
                                            throw new InvalidDataException("Image length does not match the received fragments");
                                        }

                                        byte[] buffer = new byte[DataLength[blockID]];
                                        int bufferIndex = 0;

                                        // Fragments are copied in sequence order because they may
                                        // have arrived in any order.
                                        foreach (var part in MessageDictionary[blockID].Values.OrderBy(f => f.SequenceID))
                                        {
                                            part.Data.CopyTo(buffer, bufferIndex);
                                            bufferIndex = bufferIndex + part.Data.Length;
                                        }

                                        PreviousBlockID = blockID;

                                        // The callback gets the assembled buffer, then all state
                                        // for the block is removed, so a late duplicate starts a
                                        // fresh table for that ID.
                                        this.OnProcessCompleteMessage?.Invoke(blockID, buffer);

                                        CleanUpMemory(blockID);
                                    }
                                }
                            }
                        }
                        else if ((type == 2) & isRetransmitable)
                        {
                            ackByBlock.TryGetValue(blockID, out ackDataGram);
                            SendAck();
                        }
                        else if (type == 3)
                        {
                            // Type 3 acknowledgements are accepted with no further action.
                            string.Format("Block = {0} Sequence = {1} of {2} acknowledged", blockID, seqNum, maxSeq);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including a length mismatch, increments BinaryFileErrorCount
                    // and is logged.
                    IEC450Counters.IncBinaryFileErrorCount(ex);
                }
            }

            // Runs after every datagram, whether or not it was processed.
            CleanUpMemory();
        }

        /// <summary>
        /// Sends whatever ackDataGram holds at the time of the call, so the block's ack must be
        /// loaded into that field first.
        /// </summary>
        private void SendAck()
        {
            if (OnSendACKMessage != null && ackDataGram != null)

                OnSendACKMessage(ackDataGram);
        }

        /// <summary>
        /// Working copy of the current block's next expected sequence, loaded from and stored back
        /// to nextExpectedByBlock within one ProcessMessage call.
        /// </summary>
        private int nextExpectedSequencID;

        private readonly ConcurrentDictionary<long, int> nextExpectedByBlock = new ConcurrentDictionary<long, int>();

        /// <summary>
        /// The last ack datagram built for each block, resent on gaps and on type 2 requests.
        /// </summary>
        private readonly ConcurrentDictionary<long, byte[]> ackByBlock = new ConcurrentDictionary<long, byte[]>();

        private byte[] ackDataGram;

        /// <summary>
        /// Removes every per-block entry for the ID; keys that are missing are ignored.
        /// </summary>
        private void CleanUpMemory(int blockID)
        {
            ConcurrentDictionary<long, MessageFragment> fragment;

            if (MessageDictionary.TryRemove(blockID, out fragment))

                fragment.Clear();

            int maxSequence;
            MaxSequenceID.TryRemove(blockID, out maxSequence);
            DataLength.TryRemove(blockID, out maxSequence);
            nextExpectedByBlock.TryRemove(blockID, out maxSequence);

            byte[] ack;
            ackByBlock.TryRemove(blockID, out ack);

            string type;
            DataType.TryRemove(blockID, out type);
            StatusInfo.TryRemove(blockID, out type);
        }

        private void CleanUpMemory()
        {
            // Once more than cacheSize (1024 by default) blocks are held, every block is dropped,
            // incomplete ones included. ConcurrentDictionary allows entries to be removed while
            // its keys are enumerated.
            if (MessageDictionary.Count() > cacheSize)
            {
                foreach (var key in MessageDictionary.Keys)
                {
                    int blockID = (int)key;
                    CleanUpMemory(blockID);
                }
            }
        }
    }
}
