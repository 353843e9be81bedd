/*
 * Identifies an object by producing agency, identification number and subdivision, plus a settable
 * ulong identifier.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IObjectIdentification
    {
        ushort ProducingAgency { get; }
        uint FeatureIdentificationNumber { get; }
        ushort FeatureIdentificationSubdivision { get; }
        ulong ObjectIdentifier { get; set; }
    }
}
