/*
 * Declares a callback that receives an ENC file name together with its bytes.
 */
using Drasavo.Data.S57;

namespace Drasavo.Data.ENC.OEMProcesses
{
    public delegate void OnFileWrite(string encFileName, byte[] bytes);


}
