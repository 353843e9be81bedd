/*
 * Contract for objects that write themselves to and read themselves from streams or binary readers
 * and writers.
 */
using System.IO;

namespace Quamero.Data.IHO.Data
{
    public interface IBinaryStreamObject 
    {
        void WriteToStream(Stream s);
        void ReadFromStream(Stream s);
        void Write(BinaryWriter w);
        void Read(BinaryReader r);
    }
}
