/*
 * Carries the update instruction, index and count for an update to a pointer list.
 */
using Quamero.Data.IHO.Data;

namespace Quamero.Data.IHO.Model
{
    public interface IPointerRecordControl
    {
        UpdateInstruction UpdateInstruction { get; }
        int Index { get; }
        int Count { get; }
    }
}
