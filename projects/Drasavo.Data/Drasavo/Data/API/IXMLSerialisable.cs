/*
 * Contract for types that write themselves to an open file stream.
 */
using System.IO;

namespace Drasavo.Data.API
{
    public interface IXMLSerialisable
    {
        void WriteToStream(FileStream fs);
    }


}
