using System;
using System.Text;

namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// Decodes byte data into a Message.
    /// </summary>
    public class Decoder
    {
        /// <summary>
        /// State of the decoder.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Looking for the ATTN byte that indicate the start of a message.
            /// </summary>
            Seeking,

            /// <summary>
            /// Reading 7 byte header block.
            /// </summary>
            ReadingHeader,

            /// <summary>
            /// Reading body (if any).
            /// </summary>
            ReadingBody
        }

        /// <summary>
        /// Marker to print out all messages received (including debug messages).
        /// </summary>
        public bool fullDump;

        /// <summary>
        /// Current state of the decoder.
        /// </summary>
        private State state;

        /// <summary>
        /// ATTN type of the message currently being decoded.
        /// </summary>
        private ATTN attn;

        /// <summary>
        /// 7-byte header block being read.
        /// </summary>
        private System.IO.MemoryStream header;

        /// <summary>
        /// Number of bytes in body (or header) left to read.
        /// </summary>
        private int toReceive;

        /// <summary>
        /// Message body (if any) being read.
        /// </summary>
        private System.IO.MemoryStream body;

        /// <summary>
        /// Event fired whenever a message has been decoded.
        /// </summary>
        public event EventHandler MessageReceived;

        /// <summary>
        /// Adds data to the decoder.
        /// </summary>
        /// <param name="bytes">Source of bytes.</param>
        /// <param name="offset">Offset in byte to start reading from.</param>
        /// <param name="length">Number of bytes to decode (all if -1).</param>
        public void AddBytes(byte[] bytes, int offset = 0, int length = -1)
        {
            // Offset is added after the length, so length counts bytes from offset; with -1 the
            // length is the number of bytes remaining after offset.
            int max = (length == -1) ? bytes.Length - offset : length;
            max += offset;
            for (int pos = offset; pos < max; pos++)
            {
                this.AddByte(bytes[pos]);
            }
        }

        /// <summary>
        /// Gets or sets the most recently decoded message.
        /// </summary>
        public Message CurrentMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Resets the state machine to waiting for a new message.
        /// </summary>
        public void Reset()
        {
            this.state = State.Seeking;
            this.attn = ATTN.Unknown;
            this.header = null;
            this.body = null;
        }

        /// <summary>
        /// Advances the decoder one byte.
        /// </summary>
        /// <param name="b">Byte to add to the decoder.</param>
        private void AddByte(byte b)
        {
            switch (this.state)
            {
                case State.Seeking:
                    // Any other byte is skipped, which resynchronises on the next ATTN byte after
                    // noise.
                    if (b == (byte)ATTN.Ack)
                    {
                        this.attn = ATTN.Ack;
                    }
                    else if (b == (byte)ATTN.Command)
                    {
                        this.attn = ATTN.Command;
                    }
                    else if (b == (byte)ATTN.Nack)
                    {
                        this.attn = ATTN.Nack;
                    }

                    // Reset sets attn to Unknown; this test assumes Unknown is 0.
                    if (this.attn != 0)
                    {
                        this.StartHeader();
                    }
                    else
                    {
                        this.Reset();
                    }

                    break;

                case State.ReadingHeader:
                    this.header.WriteByte(b);

                    // toReceive is 7 and the ATTN byte is already written, so this fires after six
                    // more bytes.
                    if (this.header.Position == this.toReceive)
                    {
                        if (this.CheckBlock(this.header))
                        {
                            this.StartBodyOrReset();
                        }
                        else
                        {
                            // On a bad header the bytes read so far are dropped and not searched
                            // again for a start byte.
                            this.Reset();
                        }
                    }

                    break;

                case State.ReadingBody:
                    this.body.WriteByte(b);
                    if (this.body.Position == this.toReceive)
                    {
                        if (this.CheckBlock(this.body))
                        {
                            this.OutputMessage();
                        }

                        // The state is reset whether the body checksum passed or not; a bad body
                        // is silently dropped.
                        this.Reset();
                    }

                    break;
            }
        }

        /// <summary>
        /// Starts reading the header block of a message.
        /// </summary>
        private void StartHeader()
        {
            this.header = new System.IO.MemoryStream();
            this.header.WriteByte((byte)this.attn);
            this.toReceive = 7;
            this.state = State.ReadingHeader;
        }

        /// <summary>
        /// Checks that the checksum of a block is OK.
        /// </summary>
        /// <param name="stream">Stream to sum.</param>
        /// <returns>True if the block is OK.</returns>
        private bool CheckBlock(System.IO.MemoryStream stream)
        {
            byte[] contents = stream.ToArray();
            int sum = 0;
            int counter = 0;
            foreach (byte b in contents)
            {
                sum = sum + b;
                counter++;
            }

            // A block is valid when its bytes sum to 255 modulo 256, matching the NOT checksums
            // the encoder writes.
            return (sum & 255) == 255;
        }

        /// <summary>
        /// Starts reading the body block of a message.
        /// </summary>
        private void StartBodyOrReset()
        {
            // Byte 5 is the payload length; one more for the payload checksum. A length of 0 means
            // no body.
            this.toReceive = 1 + this.header.ToArray()[5];
            if (this.toReceive == 1)
            {
                this.OutputMessage();
                this.Reset();
            }
            else
            {
                this.body = new System.IO.MemoryStream();
                this.state = State.ReadingBody;
            }
        }

        /// <summary>
        /// Output the decoded message.
        /// </summary>
        private void OutputMessage()
        {
            byte[] headerData = this.header.ToArray();
            // Bytes 2 to 4 of the header are the command signature.
            string mi = System.Text.Encoding.ASCII.GetString(headerData, 2, Message.CommandSignatureLength);
            byte[] dataBuffer;
            if (this.body != null)
            {
                // The trailing checksum byte is left out of the payload.
                dataBuffer = new byte[this.toReceive - 1];
                this.body.Position = 0;
                this.body.Read(dataBuffer, 0, dataBuffer.Length);
            }
            else
            {
                dataBuffer = new byte[0];
            }

            this.CurrentMessage = null;
            switch (this.attn)
            {
                case ATTN.Ack:
                    this.CurrentMessage = new Ack(mi, dataBuffer);
                    break;
                case ATTN.Command:
                    this.CurrentMessage = new Command(mi, dataBuffer);
                    break;
                case ATTN.Nack:

                    this.CurrentMessage = new Nack(mi, dataBuffer);
                    break;

                default:
                    // Cannot happen while only three ATTN values start a header.
                    throw new InvalidOperationException("Unknown message decoded");
            }

            if (this.CurrentMessage != null)
            {
                EventHandler handler = this.MessageReceived;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
