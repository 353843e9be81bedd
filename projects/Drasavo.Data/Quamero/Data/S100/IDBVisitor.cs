/*
 * Contract for writing or reading an IDBItem with binary streams, along with the file version in
 * use.
 */
using System.IO;

namespace Quamero.Data.S100
{
    public interface IDBVisitor
    {
        void WriteVisit(IDBItem ds, BinaryWriter w);

        void ReadVisit(IDBItem ds, BinaryReader r);

        int FileVersion { get; }
    }
}
