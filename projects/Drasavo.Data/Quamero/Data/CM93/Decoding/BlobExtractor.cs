/*
 * Copies a byte range of a seekable stream into a new in-memory stream that starts at position 0.
 * GetSection checks the requested range against the source length, then Extract seeks to the
 * offset and copies in fixed-size chunks while holding a lock on the source stream. Disposing the
 * extractor closes the wrapped stream, so the caller gives up ownership of it.
 */
using System;
using System.IO;

namespace Quamero.Data.CM93.Decoding
{
    public class BlobExtractor : IDisposable
    {
        private readonly Stream blobStream;
        private bool disposedValue = false;

        public BlobExtractor(Stream blobStream)
        {
            if (blobStream == null)
                throw new ArgumentNullException("blobStream");
            this.blobStream = blobStream;
        }

        /// <summary>
        /// get a data section from a blob
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns>the extracted data as a stream</returns>
        public Stream GetSection(long offset, long length)
        {
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");
            // The whole range must lie inside the source: on a 15-byte stream, offset 10 with
            // length 5 passes, while length 6 throws.
            if ((offset + length) > blobStream.Length)
                throw new ArgumentOutOfRangeException("Offset + length exceeds the stream length");

            var outputStream = new MemoryStream();
            Extract(offset, length, outputStream);
            outputStream.Position = 0;
            return outputStream;
        }

        /// <summary>
        /// extract a section of data from a blob file 
        /// and write it to an output stream
        /// </summary>
        /// <param name="blobOffset"></param>
        /// <param name="sectionLength"></param>
        /// <param name="outStream"></param>
        private void Extract(long blobOffset, long sectionLength, Stream outStream)
        {
            // The seek and the reads run as one unit, so another call that locks the same stream
            // cannot move its position midway.
            lock (blobStream)
            {
                blobStream.Position = blobOffset;

                var buffer = new byte[16384];
                long toRead = sectionLength;
                while (toRead > 0)
                {
                    // Each pass reads at most one buffer: a 40000-byte section is read as 16384,
                    // 16384 and then 7232 bytes.
                    long len = (toRead < buffer.Length) ? toRead : buffer.Length;
                    int read = blobStream.Read(buffer, 0, (int)len);
                    // A read of 0 bytes means the source has ended, so the output can be shorter
                    // than requested.
                    if (read == 0)
                        break;
                    toRead -= read;
                    outStream.Write(buffer, 0, read);
                }
                outStream.Flush();
                outStream.Position = 0;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // This flag makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    blobStream.Close();
                    blobStream.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
