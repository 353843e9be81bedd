/*
 * Declares OnUpload, an async callback that receives a file name.
 */
using System.Threading.Tasks;

namespace Quamero.Core.FileLogger
{
    public delegate Task OnUpload(string filename);
}
