/*
 * Extends a vector record identity with a geometric primitive, an object label and a feature
 * group.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IFeatureRecordId : IVectorRecordId
    {
        GeometricPrimitive ObjectGeometricPrimitive { get; }
        int ObjectLabel { get; }
        int FeatureGroup { get; }
    }
}
