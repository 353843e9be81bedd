using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Drasavo.ADPSDK.ADSD.Common
{
    /// <summary>
    /// One request to the viewer: the action name, then the argument count and each argument, all
    /// written as 7-bit length-prefixed UTF-8 strings, the format the reply is read back in.
    /// </summary>
    public class ActionPacket
    {
        public ActionPacket(string action, IEnumerable<string> args)
        {
            this.Action = action;
            this.Args = args?.ToArray() ?? new string[0];
        }

        public string Action { get; }

        public string[] Args { get; }

        // ---------------------------------------------------------------------------------------
        public void Write(Stream stream)
        {
            using var writer = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true);

            writer.Write(this.Action);
            writer.Write(this.Args.Length);

            foreach (var arg in this.Args)
            {
                writer.Write(arg ?? string.Empty);
            }

            writer.Flush();
        }
    }
}
