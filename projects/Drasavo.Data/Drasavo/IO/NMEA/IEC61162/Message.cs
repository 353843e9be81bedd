using System;
using System.Text;

namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// Implements an encoded IEC 61162-450 message.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Number of bytes in a command signature.
        /// </summary>
        public const int CommandSignatureLength = 3;

        /// <summary>
        /// Maximum number of bytes in the  payload of a message.
        /// </summary>
        public const int MaxPayloadLength = 74;

        /// <summary>
        /// Maximum number of bytes in a message.
        /// </summary>
        public const int MaxMessageLength = ((((1 + 1) + Message.CommandSignatureLength) + 1) + 1 + Message.MaxPayloadLength + 1);

        /// <summary>
        /// Encoded form of the message.
        /// </summary>
        private byte[] message;

        /// <summary>
        /// Initialises a new instance of the Message class.
        /// </summary>
        /// <param name="attn">Type of the message.</param>
        /// <param name="address">Address of the message destination.</param>
        /// <param name="command">Command/response identifier.</param>
        /// <param name="payload">Payload of the message.</param>
        public Message(ATTN attn, Address address, string command, params byte[] payload)
        {
            this.MessageType = attn;
            this.Other = address;
            if ((command == null) || (command.Length != Message.CommandSignatureLength))
            {
                throw new ArgumentException("Command must be given and contain 3 bytes");
            }

            this.MessageID = command;
            if ((payload != null) && (payload.Length > Message.MaxPayloadLength))
            {
                throw new ArgumentException("Payload must be <= 74 bytes");
            }

            this.Payload = payload;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(Message.MaxMessageLength))
            {
                stream.WriteByte((byte)attn);
                stream.WriteByte((byte)address);
                stream.Write(System.Text.Encoding.ASCII.GetBytes(command), 0, Message.CommandSignatureLength);
                stream.WriteByte((byte)((payload != null) ? payload.Length : 0));
                // Header checksum is the bitwise NOT of the byte sum, so the seven header bytes
                // add to 255 modulo 256, as Decoder.CheckBlock expects.
                byte checksum = (byte)~(((byte)attn + (byte)address + (byte)command[0] + (byte)command[1] + (byte)command[2]) + ((payload != null) ? payload.Length : 0));
                stream.WriteByte(checksum);
                // An empty or null payload writes no body and no body checksum, so the message is
                // 7 bytes.
                if ((payload != null) && (payload.Length != 0))
                {
                    stream.Write(payload, 0, payload.Length);
                    this.AddIDCHK(stream, payload);
                }

                this.message = stream.ToArray();
            }
        }

        /// <summary>
        /// Type of a message.
        /// </summary>
        public ATTN MessageType
        {
            get;
            set;
        }

        /// <summary>
        /// Destination or source of a message.
        /// </summary>
        public Address Other
        {
            get;
            set;
        }

        /// <summary>
        /// ID contained in the message.
        /// </summary>
        public string MessageID
        {
            get;
            set;
        }

        /// <summary>
        /// Payload of the message.
        /// </summary>
        public byte[] Payload
        {
            get;
            set;
        }

        /// <summary>
        /// Encoded version of the message.
        /// </summary>
        public byte[] EncodedMessage
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// Checks if the message is type and with the given id (if id is not specified no check is done on that).
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="type">Message typee.</param>
        /// <param name="id">Message id.</param>
        /// <returns>Returns true if the message if of type, has id (if given) and isn't null.</returns>
        public static bool IsCorrect(Message message, ATTN type, string id = null)
        {
            if (message == null)
            {
                return false;
            }

            if (message.MessageType != type)
            {
                return false;
            }

            if (string.IsNullOrEmpty(id))
            {
                return true;
            }

            return message.MessageID == id;
        }

        /// <summary>
        /// Calculates and adds the IDCHK to the given stream, based on the payload.
        /// </summary>
        /// <param name="stream">Stream to write IDCHK to.</param>
        /// <param name="payload">Payload to calculate IDCHK from.</param>
        private void AddIDCHK(System.IO.MemoryStream stream, byte[] payload)
        {
            int sum = 0;
            foreach (byte data in payload)
            {
                sum = sum + data;
            }

            // Same rule as the header: payload plus this byte sum to 255 modulo 256.
            byte idchk = (byte)~sum;
            stream.WriteByte(idchk);
        }

        /// <summary>
        /// Initialises a new instance of the Message class based on an existing one.
        /// </summary>
        /// <param name="raw">Message to copy.</param>
        protected Message(Message raw)
        {
            this.MessageType = raw.MessageType;
            this.Other = raw.Other;
            this.MessageID = raw.MessageID;
            this.Payload = raw.Payload;
            // Shares the encoded array and payload with the source rather than copying them.
            this.message = raw.message;
        }

        /// <summary>
        /// Retrieve a value from the input value
        /// </summary>
        /// <param name="value">Value to read from.</param>
        /// <param name="bit">Index of the bit (0..7) to read</param>
        /// <returns>Value of the bit (0 or 1).</returns>
        public int GetBit(int value, int bit)
        {
            // E.g. value 0b0100, bit 2 gives 1.
            return (value & (1 << bit)) >> bit;
        }
    }

}
