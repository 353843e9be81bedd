/*
 * Reads a signature file as plain text lines and exposes its parts as single lines, as multi-line
 * blocks, or as bytes parsed from hex. Every accessor requires exactly 16 lines; otherwise it
 * returns an empty string, or bytes built from one. The values sit on the odd line indexes 1 to
 * 15. The blocks copy whole runs of lines, including the even lines between values.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Drasavo.Data.General;
using Drasavo.IO;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public class ENCSignature
    {
        /// <summary>
        /// Stays empty when the file is missing or cannot be read, which sends every accessor down
        /// its empty branch.
        /// </summary>
        private string[] lines = new string[0];

        public ENCSignature(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    lines = File.ReadAllLines(fileName);
                }
                catch (Exception ex)
                {
                    // The read error is passed to ExceptionHandler instead of being thrown, so
                    // construction still completes.
                    new ExceptionHandler(ex);
                }
            }
        }

        public string DSSignatureRComponent
        {
            get
            {
                // Any count other than 16, such as a file cut short at 15 lines, yields an empty
                // string instead of an index error.
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[1];
            }
        }

        public string DSSignatureSComponent
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[3];
            }
        }

        public string SASignatureRComponent
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[5];
            }
        }

        public string SASignatureSComponent
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[7];
            }
        }

        public string BigP
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[9];
            }
        }

        public string BigQ
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[11];
            }
        }

        public string BigG
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[13];
            }
        }

        public string BigY
        {
            get
            {
                if (lines.Count() != 16)
                {
                    return string.Empty;
                }
                return lines[15];
            }
        }

        public string SASignedDigitalServerSignature
        {
            get
            {
                string strOut = string.Empty;
                if (lines.Count() == 16)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 4; i <= 15; i++)
                    {
                        sb.AppendLine(lines[i]);
                    }

                    strOut = sb.ToString();
                }
                return strOut;
            }
        }

        public byte[] SASignature
        {
            get
            {
                // The R and S text are concatenated, spaces and dots are removed, and the result
                // is parsed as hex. This gives the same bytes as passing the text through ToBytes.
                return ByteArrayConverter.StringToByteArray(this.Strip(this.SASignatureRComponent + this.SASignatureSComponent));
            }
        }

        public string PublicKey
        {
            get
            {
                string strOut = string.Empty;
                if (lines.Count() == 16)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 8; i <= 15; i++)
                    {
                        sb.AppendLine(lines[i]);
                    }

                    strOut = sb.ToString();
                }
                return strOut;
            }
        }

        public string SADigitalCertificate
        {
            get
            {
                string strOut = string.Empty;
                if (lines.Count() == 16)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 4; i <= 15; i++)
                    {
                        sb.AppendLine(lines[i]);
                    }

                    strOut = sb.ToString();
                }
                return strOut;
            }
        }

        public byte[] DSSignature
        {
            get {
                string sigString = this.DSSignatureRComponent + this.DSSignatureSComponent;
                return this.ToBytes(sigString);
            }
        }

        public byte[] BigPBytes { get { return this.ToBytes(this.BigP); } }

        public byte[] BigQBytes { get { return this.ToBytes(this.BigQ); } }

        public byte[] BigGBytes { get { return this.ToBytes(this.BigG); } }

        public byte[] BigYBytes { get { return this.ToBytes(this.BigY); } }

        private string Strip(string hexString)
        {
            // Removes every space and dot, so "1A 2B.3C" becomes "1A2B3C".
            return hexString.Replace(" ", string.Empty).Replace(".", string.Empty);
        }

        /// <summary>
        /// String simply must be hex with a multiple of two length.
        /// </summary>
        /// <remarks>This method is probably best kept private
        /// (consider yourself lucky if you have to use it, you should never need to!)</remarks>
        private byte[] ToBytes(string hexString)
        {
            return ByteArrayConverter.StringToByteArray(this.Strip(hexString));
        }

    }
}
