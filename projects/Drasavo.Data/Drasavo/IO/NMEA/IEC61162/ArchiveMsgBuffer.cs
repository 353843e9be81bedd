/*
 * Declares the callback that receives a block ID with its message bytes.
 */
namespace Drasavo.IO.NMEA.IEC61162
{
    public delegate void OnProcessCompleteMessage(int blockID, byte[] msgData);
}
