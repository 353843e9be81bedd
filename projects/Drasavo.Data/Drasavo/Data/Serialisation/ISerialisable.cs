/*
 * Contract for types that write their state to a stream and read it back from one.
 */
using System.IO;

namespace Drasavo.Data.Serialisation
{
    public interface ISerialisable
    {
        void WriteToStream(Stream s);
        void ReadFromStream(Stream s);
    }
}
