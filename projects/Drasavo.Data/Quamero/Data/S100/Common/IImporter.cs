/*
 * Contract for importing from a path while reporting progress, returning a bool result.
 */
using System.Threading.Tasks;

namespace Quamero.Data.S100.Common
{
    public interface IImporter
    {
        Task<bool> Import(string path, IProgressFeedback feedback);
    }
}
