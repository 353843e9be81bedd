/*
 * DecodeMsg builds an AISMsg from any non-empty sentence and discards it, and GetCheckSum computes
 * an NMEA-style XOR checksum.
 */
namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// modified ref: http://code.google.com/p/nmea-decoder/
    /// </summary>
    public class Decoder
    {
        public void DecodeMsg(string strMsg)
        {
            if (!string.IsNullOrEmpty(strMsg))
            {
                AISMsg NmeaMsg = new AISMsg(strMsg);
            }
        }

        public static byte GetCheckSum(string source)
        {
            // XORs every ASCII byte of source; an empty string gives 0. Example: "AB" gives 0x41 ^
            // 0x42 = 0x03.
            byte bRet = 0;
            byte[] sourceChars = System.Text.Encoding.ASCII.GetBytes(source);
            for (int i = 0; i < sourceChars.Length; i++)
            {
                bRet ^= sourceChars[i];
            }

            return bRet;
        }
    }
}
