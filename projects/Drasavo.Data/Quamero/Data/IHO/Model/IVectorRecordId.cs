/*
 * Identifies a vector record by record name, number, ulong identifier, version and update
 * instruction.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IVectorRecordId
    {
        RecordName RecordName { get; }
        uint RecordIdentificationNumber { get; }
        ulong RecordIdentifier { get; }
        int RecordVersion { get; }
        UpdateInstruction RecordUpdateInstruction { get; }
    }
}
