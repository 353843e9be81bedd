using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Drasavo.Data.API
{
    /// <summary>
    /// Base of the objects kept as XML (settings, reports, sync events). Writing serialises the
    /// object as its own type; each subclass reads its own content back in ReadFromStream.
    /// </summary>
    public abstract class AbstractXMLSerialisable : IXMLSerialisable
    {
        // --- reading

        public abstract void ReadFromStream(Stream fs);

        // --- writing

        public virtual void WriteToStream(FileStream fs)
        {
            new XmlSerializer(GetType()).Serialize(fs, this);
        }

        /// <summary>
        /// The XML text as WriteToStream would write it (UTF-8), so that it can be stored and read
        /// back from a UTF-8 stream.
        /// </summary>
        public string AsString()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new XmlSerializer(GetType()).Serialize(new StreamWriter(ms, new UTF8Encoding(false)) { AutoFlush = true }, this);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
