/*
 * Opens a cell file and returns its whole content as a memory stream positioned at the start; the
 * file handle is closed before returning, and the caller owns the returned stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quamero.Data.S101
{
    public class S101File
    {
        public Stream OpenDecode(string cellPath)
        {
            if (!File.Exists(cellPath))
            {
                // A missing path is reported up front, before any read is attempted.
                throw new FileNotFoundException("Cell does not exist", cellPath);
            }
            Stream stream = File.OpenRead(cellPath);
            stream = LoadCellToMemory(stream);
            S101Decoder decoder = new S101Decoder();
            return stream;
        }
        private Stream LoadCellToMemory(Stream inputStream)
        {
            MemoryStream memoryStream = new MemoryStream();
            inputStream.CopyTo(memoryStream);
            inputStream.Close();
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
