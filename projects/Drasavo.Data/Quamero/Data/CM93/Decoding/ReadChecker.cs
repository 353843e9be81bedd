/*
 * Captures a stream and its position at construction; both constructors store the same two values.
 * Length defaults to -1 and nothing in the class reads it. Dispose does nothing, so wrapping one
 * in a using block leaves the stream and its position unchanged.
 */
using System;
using System.IO;

namespace Quamero.Data.CM93.Decoding
{
    internal class ReadChecker : IDisposable
    {
        private readonly Stream _stream;
        private readonly long _start;

        public long Length { get; set; } = -1;

        public ReadChecker(BinaryReader reader)
        {
            this._stream = reader.BaseStream;
            this._start = reader.BaseStream.Position;
        }

        public ReadChecker(Stream stream)
        {
            this._stream = stream;
            this._start = stream.Position;
        }

        public void Dispose()
        {
        }
    }
}
