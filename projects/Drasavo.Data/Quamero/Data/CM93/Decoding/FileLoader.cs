/*
 * Maps a file into memory and gives out stream or accessor views over the whole mapping. Each
 * property read creates a new view, which the caller must dispose. Once Close or Dispose has run,
 * the mapping field is null and the properties can no longer be used.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace Quamero.Data.CM93.Decoding
{
    public class FileLoader : IDisposable
    {
        private MemoryMappedFile _file;

        public FileLoader(string cellPath)
        {
            // With FileMode.Open the file must already exist.
            _file = MemoryMappedFile.CreateFromFile(cellPath, FileMode.Open);
        }

        public void Close()
        {
            if (null != _file)
                _file.Dispose();
            // Setting the field to null lets Close run again without disposing twice.
            _file = null;
        }

        public MemoryMappedViewStream Stream
        {
            get { return _file.CreateViewStream(); }
        }

        public MemoryMappedViewAccessor View
        {
            get { return _file.CreateViewAccessor(); }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && null != _file)
                Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
