/*
 * Turns a stream of S-63 cipher text into plain bytes, one 8-byte block at a time. Read copies
 * bytes out of the decrypted block in plainBlock and calls NextBlock whenever that block is used
 * up; NextBlock pulls the next cipher block from the base stream. Read and Seek share blockLength,
 * blockOffset and position to map the caller's offset onto the base stream, whose own position can
 * be up to one block ahead. The static Transform works on whole buffers and touches no stream
 * state.
 */
using System;
using System.IO;

using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Drasavo.Data.Encryption
{
    /// <summary>
    /// Read-only stream that decrypts S-63 data (Blowfish, ECB, 8-byte blocks) from the base
    /// stream as it is read. The cipher is BouncyCastle's BlowfishEngine. Over a seekable base it
    /// seeks too (ECB blocks decrypt on their own), so a ZipArchive can read it in place.
    /// </summary>
    public class BlowfishStream : Stream
    {
        #region Class Fields
        const int cBlockSize = 8;
        readonly Stream baseStream;
        readonly BlowfishEngine engine = new BlowfishEngine();
        readonly byte[] cipherBlock = new byte[cBlockSize];
        readonly byte[] plainBlock = new byte[cBlockSize];
        /// <summary>
        /// Count of valid bytes in plainBlock: 8 for a full block, fewer for a short tail, and 0
        /// when no block is loaded, so the next Read must fetch one.
        /// </summary>
        int blockLength;
        int blockOffset;
        /// <summary>
        /// Offset of the plain data the caller has consumed, kept apart from the base stream's
        /// position, which sits at the end of the loaded block.
        /// </summary>
        long position;
        #endregion

        #region Constructors
        public BlowfishStream(byte[] key, Stream baseStream)
        {
            this.baseStream = baseStream;
            // Passing false sets the engine to decrypt, which is the only direction the stream
            // uses.
            engine.Init(false, new KeyParameter(key));
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Encrypts or decrypts whole 8-byte blocks with the key; the length must be a multiple
        /// of 8.
        /// </summary>
        public static byte[] Transform(byte[] key, byte[] data, bool encrypt)
        {
            if (data.Length % cBlockSize != 0)
            {
                throw new ArgumentException("Data must be a multiple of 8 bytes", "data");
            }
            var engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(key));
            byte[] result = new byte[data.Length];
            // In ECB each block is processed on its own at the same offset, so an empty array
            // gives an empty result.
            for (int i = 0; i < data.Length; i += cBlockSize)
            {
                engine.ProcessBlock(data, i, result, i);
            }
            return result;
        }
        #endregion

        #region Stream
        public override bool CanRead => true;
        public override bool CanSeek => baseStream.CanSeek;
        public override bool CanWrite => false;
        public override long Length => baseStream.Length;

        public override long Position
        {
            get => position;
            set => Seek(value, SeekOrigin.Begin);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            // Loops until count bytes are copied or the base stream ends, so a short return means
            // the data has run out.
            while (total < count)
            {
                if (blockOffset >= blockLength && !NextBlock())
                {
                    break;
                }
                int n = Math.Min(count - total, blockLength - blockOffset);
                Buffer.BlockCopy(plainBlock, blockOffset, buffer, offset + total, n);
                blockOffset += n;
                total += n;
            }
            position += total;
            return total;
        }

        /// <summary>
        /// A short last block (the data is not a multiple of 8) is passed through as it is.
        /// </summary>
        bool NextBlock()
        {
            int read = 0;
            while (read < cBlockSize)
            {
                // The base Read may return fewer bytes than asked for, so reading goes on until
                // the block is full or the stream ends.
                int n = baseStream.Read(cipherBlock, read, cBlockSize - read);
                if (n == 0)
                {
                    break;
                }
                read += n;
            }
            if (read == 0)
            {
                return false;
            }
            if (read == cBlockSize)
            {
                engine.ProcessBlock(cipherBlock, 0, plainBlock, 0);
            }
            else
            {
                // A tail shorter than 8 bytes, for example 5, is copied undecrypted, and
                // blockLength becomes 5.
                Buffer.BlockCopy(cipherBlock, 0, plainBlock, 0, read);
            }
            blockLength = read;
            blockOffset = 0;
            return true;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!baseStream.CanSeek)
            {
                throw new NotSupportedException();
            }
            long target = origin == SeekOrigin.Begin ? offset
                : origin == SeekOrigin.Current ? position + offset
                : Length + offset;
            // Rounds the target down to the start of its block. For target 13, blockStart is 8,
            // the block from 8 to 15 is decrypted, and blockOffset becomes 5. At a boundary such
            // as 16 nothing is loaded, and the next Read fetches that block.
            long blockStart = target - target % cBlockSize;
            baseStream.Position = blockStart;
            blockLength = 0;
            blockOffset = 0;
            if (target > blockStart && NextBlock())
            {
                // The clamp makes a target inside or past a short last block leave nothing to
                // read, instead of reading beyond blockLength.
                blockOffset = (int)Math.Min(target - blockStart, blockLength);
            }
            position = target;
            return position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapper owns the base stream and disposes it along with itself.
                baseStream.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
