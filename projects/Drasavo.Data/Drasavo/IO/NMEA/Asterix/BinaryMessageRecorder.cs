/*
 * Records received datagrams to an append-only binary file and reads them back for replay.
 * LogPacket stamps each packet with a UTC time and a running counter and queues it. A background
 * thread started by StartUp drains that queue every 50 ms and appends each record through
 * WritePacket. LoadForReplay parses the same file with ReadPacket and puts the packets back on
 * PacketQueue, so WritePacket and ReadPacket must keep the same field order and types.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Drasavo.IO.NMEA.Asterix
{

    public class BinaryMessageRecorder
    {
        public string FileName = @"C:\vesselData\Database\bin.dat";
        int sleepTicks = 50;
        bool isRunning;
        readonly object _lock = new object();

        public ConcurrentQueue<Packet> PacketQueue = new ConcurrentQueue<Packet>();

        Thread thread;
        long counter;

        public void LogPacket(IPEndPoint endPoint, byte[] data)
        {
            // The lock keeps counter assignment and enqueueing together, so queued packets carry
            // strictly increasing counters. Packets that arrive before the worker thread has set
            // isRunning are dropped.
            lock (_lock)
            {
                if (isRunning)
                {
                    Packet packet = new Packet(endPoint, counter, DateTime.UtcNow, data);
                    PacketQueue.Enqueue(packet);
                    // The counter is never reset, so numbering continues across ShutDown and
                    // StartUp.
                    counter++;
                }
            }
        }

        public void ShutDown()
        {
            isRunning = false;
            // Waiting two sleep intervals gives the worker loop time to see isRunning as false
            // before the thread reference is dropped; the thread itself is not joined.
            Thread.Sleep(2 * sleepTicks);
            thread = null;
        }

        public void StartUp()
        {
            // Stops any earlier worker first; the new thread sets isRunning itself once it runs.
            ShutDown();
            thread = new Thread(ThreadCycle);
            thread.Start();
        }


        void ThreadCycle()
        {
            isRunning = true;
            while (isRunning)
            {
                Packet packet;

                try
                {
                    // The file is reopened in append mode on every cycle, even when the queue is
                    // empty, so records from successive cycles and sessions build up in one file.
                    using (FileStream fileStream = new FileStream(FileName, FileMode.Append, FileAccess.Write))
                    using (BinaryWriter writer = new BinaryWriter(fileStream))
                    {
                        while (PacketQueue.Count() > 0)
                        {
                            if (PacketQueue.TryDequeue(out packet))
                            {
                                WritePacket(writer, packet);
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }

                Thread.Sleep(sleepTicks);
            }
        }

        public void LoadForReplay() {
            MessageDecoder decoder = new MessageDecoder();

            try
            {
                using (FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                using (BinaryReader reader = new BinaryReader(fileStream))
                {
                    // Reads whole records until the end of the file. An exception from a damaged
                    // or short record goes to ExceptionHandler and leaves the records read so far
                    // queued.
                    while (fileStream.Position < fileStream.Length )
                    {

                        Packet packet = ReadPacket(reader);
                        PacketQueue.Enqueue(packet);
                    }
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }


        }

        /// <summary>
        /// Record layout: length-prefixed address string, 4-byte port, 8-byte counter, 8-byte
        /// DateTime.ToBinary value, 4-byte data length with -1 marking null data, then the data
        /// bytes.
        /// </summary>
        static void WritePacket(BinaryWriter writer, Packet packet)
        {
            writer.Write(packet.Address ?? string.Empty);
            writer.Write(packet.Port);
            writer.Write(packet.Counter);
            writer.Write(packet.TimeStamp.ToBinary());
            if (packet.Data == null)
            {
                writer.Write(-1);
            }
            else
            {
                writer.Write(packet.Data.Length);
                writer.Write(packet.Data);
            }
        }

        static Packet ReadPacket(BinaryReader reader)
        {
            string address = reader.ReadString();
            int port = reader.ReadInt32();
            long packetCounter = reader.ReadInt64();
            DateTime timeStamp = DateTime.FromBinary(reader.ReadInt64());
            int length = reader.ReadInt32();
            // A negative length restores null data, mirroring the -1 written by WritePacket.
            byte[] data = length < 0 ? null : reader.ReadBytes(length);
            return new Packet(new IPEndPoint(IPAddress.Parse(address), port), packetCounter, timeStamp, data);
        }

    }

    [Serializable]
    public class Packet
    {
        public String Address;
        public int Port;
        public long Counter;
        public DateTime TimeStamp;
        public byte[] Data;

        public Packet(IPEndPoint endPoint, long counter, DateTime timestamp, byte[] data)
        {
            this.Address = endPoint.Address.ToString();
            this.Port = endPoint.Port;
            this.Counter = counter;
            this.TimeStamp = timestamp;
            this.Data = data;
        }
    }


}
